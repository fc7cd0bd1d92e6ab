using Xunit;

public class JoinTests
{
    [Theory]
    [InlineData("abc", "닉네임1", "", "pw", "비밀번호를 입력해주세요.")]
    [InlineData("abc", "닉네임1", "pw", "", "비밀번호 확인을 입력해주세요.")]
    [InlineData("ab", "닉네임1", "pw", "pw", "아이디는 영문,숫자만 가능합니다. (3 ~ 10 자리)")]
    [InlineData("abc!", "닉네임1", "pw", "pw", "아이디는 영문,숫자만 가능합니다. (3 ~ 10 자리)")]
    [InlineData("abc", "닉 네임", "pw", "pw", "닉네임 영문,숫자, 한글만 가능합니다. (3 ~ 10 자리)")]
    [InlineData("abc", "닉네임1", "pw", "wp", "비밀번호와 비밀번호 확인이 맞지 않습니다.")]
    public void Join_form_checks_show_their_message_and_send_nothing(string id, string name, string pass, string compare, string message)
    {
        using (Game game = new Game(false))
        using (Recorder server = new Recorder(game.Port))
        {
            game.Start("scJoin");
            game.Do("type txtUserId " + id, "type txtUserName " + name, "type inputPass " + pass, "type inputPassCompare " + compare, "send scJoin btnJoin_Click");

            Assert.Equal(message, game.Message);
            Assert.Empty(server.Requests);
            game.Do("press okButton");
            Assert.Null(game.Message);
        }
    }
}
