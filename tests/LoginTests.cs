using Xunit;

public class LoginTests
{
    [Fact]
    public void Login_without_an_answering_server_shows_the_version_message()
    {
        using (Game game = new Game(false))
        {
            game.Start("scLogin");

            Assert.Equal("버전이 업데이트 되었습니다.\r\n최신버전을 받아주세요.", game.Message);
            game.Do("press okButton");
            Assert.Contains("[OpenURL] market://details?id=com.Company.GeneEgg", game.Log);
            Assert.Equal("scLogin", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
    }
}
