/*
 * Checks scJoin. Each invalid form is caught on the client with its own message. A valid form
 * creates the account and returns to scLogin. A taken id or nickname is refused with the server's
 * reason.
 */
using Xunit;

public class JoinTests
{
    [Theory]
    [InlineData("abc", "닉네임1", "", "pw", "비밀번호를 입력해주세요.")]
    [InlineData("abc", "닉네임1", "pw", "", "비밀번호 확인을 입력해주세요.")]
    [InlineData("ab", "닉네임1", "pw", "pw", "아이디는 영문,숫자만 가능합니다. (3 ~ 10 자리)")]
    [InlineData("abc", "닉 네임", "pw", "pw", "닉네임 영문,숫자, 한글만 가능합니다. (3 ~ 10 자리)")]
    [InlineData("abc", "닉네임1", "pw", "wp", "비밀번호와 비밀번호 확인이 맞지 않습니다.")]
    public void Join_form_checks_show_their_message_and_send_nothing(string id, string name, string pass, string compare, string message)
    {
        // Game(false) starts no GeneServer. A Recorder listens on its port instead and only
        // collects request bodies, so an empty list shows the form sent nothing.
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

    [Fact]
    public void Join_creates_the_account_and_returns_to_scLogin()
    {
        using (Game game = new Game())
        {
            game.Start("scLogin");
            // The join scene is reached from scLogin's button, so the return to scLogin after
            // okButton can be checked.
            game.Do("send scLogin btnJoin_Click", "type txtUserId alice", "type txtUserName 앨리스", "type inputPass secret", "type inputPassCompare secret", "send scJoin btnJoin_Click");

            Assert.Equal("계정 생성 성공\r\n\r\n불건전한 아이디는 변경될 수 있습니다.", game.Message);
            game.Do("press okButton");
            Assert.Equal("scLogin", Game.Scene);
            // Table 2 of the login check holds the user row, and its USERNAME proves the nickname
            // was saved.
            Assert.Equal("앨리스", game.Sql("EXEC SP_ucLOGIN_check @PS_USERID= 'alice',@PS_USERPW= 'secret'", 2).Rows[0]["USERNAME"].ToString());
        }
    }

    [Fact]
    public void Join_refuses_an_id_or_a_nickname_that_exists_with_the_servers_reason()
    {
        using (Game game = new Game())
        {
            game.Start("scJoin");
            // rival and the nickname 라이벌 already exist in the server's seed data, so each try
            // breaks exactly one rule.
            game.Do("type txtUserId rival", "type txtUserName 새닉네임", "type inputPass pw", "type inputPassCompare pw", "send scJoin btnJoin_Click");
            Assert.Equal("계정 생성 실패\r\n이미 사용 중인 아이디입니다.", game.Message);

            game.Do("press okButton", "type txtUserId newbie", "type txtUserName 라이벌", "send scJoin btnJoin_Click");
            Assert.Equal("계정 생성 실패\r\n이미 사용 중인 닉네임입니다.", game.Message);
            game.Do("press okButton");
            Assert.Equal("scJoin", Game.Scene);
            // The refused account must not be able to log in: the check answers with a code other
            // than @OK.
            Assert.NotEqual("@OK", game.Sql("EXEC SP_ucLOGIN_check @PS_USERID= 'newbie',@PS_USERPW= 'pw'").Rows[0]["RTN_CODE"].ToString());
        }
    }
}
