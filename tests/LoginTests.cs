/*
 * Covers scLogin's startup and login. With no server, the version message shows and its ok button
 * opens a store link. A good login opens scMain, saves the id and password in PlayerPrefs, and
 * logs in by itself at the next start. A first login shows the tutorial only once. A wrong
 * password or a changed server version keeps the player on scLogin and saves nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LoginTests
{
    /// <summary>
    /// Records a DAYCHECK row for rival on the server. The login test then expects scMain with no
    /// message open.
    /// </summary>
    const string CheckRival = "EXEC SP_ucFrmCheck_INSERT_Check @PS_USERID= 'rival',@PS_CHECKTYPE= 'DAYCHECK',@PS_CHECKCODE= '%'";

    [Fact]
    public void Login_without_an_answering_server_shows_the_version_message()
    {
        using (Game game = new Game(false))
        {
            game.Start("scLogin");

            Assert.Equal("버전이 업데이트 되었습니다.\r\n최신버전을 받아주세요.", game.Message);
            // The refused connection is logged as an exception, yet the player sees only the
            // version message.
            Assert.Contains("Exception: Error: ConnectFailure (Connection refused)", game.Log);
            game.Do("press okButton");
            // The ok button's OpenURL call, with a market link, appears in the log.
            Assert.Contains(game.Log, line => line.StartsWith("[OpenURL] market://details?id="));
            Assert.Equal("scLogin", Game.Scene);
        }
    }

    [Fact]
    public void Login_opens_scMain_with_the_users_top_bar_and_logs_in_by_itself_at_the_next_start()
    {
        using (Game game = new Game())
        {
            game.Sql(CheckRival);
            game.Start("scLogin");
            game.Do("type infieldUserId rival", "type infieldPass rival123", "send scLogin ClickLogin");

            Assert.Equal("scMain", Game.Scene);
            Assert.Equal("라이벌", game.Text("txtUserName"));
            // The top bar figures come from rival's account in the server's seed data.
            Assert.Equal("3,500", game.Text("txtUserGold"));
            Assert.Equal("50", game.Text("txtUserMny"));
            Assert.Equal("800", game.Text("txtUserExper"));
            Assert.Equal("20", game.Text("txtUserGene"));
            Assert.Null(game.Message);
            Assert.Equal("rival", PlayerPrefs.GetString("ID"));
            Assert.Equal("rival123", PlayerPrefs.GetString("PASS"));

            // Starting scLogin again with the saved PlayerPrefs skips the form and lands on
            // scMain.
            game.Start("scLogin");
            Assert.Equal("scMain", Game.Scene);
            Assert.Equal("라이벌", game.Text("txtUserName"));
        }
    }

    [Fact]
    public void The_first_login_shows_the_tutorial_once()
    {
        using (Game game = new Game())
        {
            game.Sql("EXEC SP_frmJoin_INSERT_User @PS_USERID= 'bob',@PS_USERNAME= 'bobnick',@PS_USERPW= 'pw'");
            game.Sql("EXEC SP_ucFrmCheck_INSERT_Check @PS_USERID= 'bob',@PS_CHECKTYPE= 'DAYCHECK',@PS_CHECKCODE= '%'");
            game.Start("scLogin");
            game.Do("type infieldUserId bob", "type infieldPass pw", "send scLogin ClickLogin");

            Assert.Equal("scMain", Game.Scene);
            Assert.StartsWith("안녕하세요\r\n게임 플레이방법은", game.Message);
            game.Do("press okButton");

            // The second start logs in from PlayerPrefs, and this time no tutorial shows.
            game.Start("scLogin");
            Assert.Equal("scMain", Game.Scene);
            Assert.Null(game.Message);
        }
    }

    [Fact]
    public void A_wrong_password_is_refused_with_the_servers_reason()
    {
        using (Game game = new Game())
        {
            game.Start("scLogin");
            game.Do("type infieldUserId rival", "type infieldPass rival124", "send scLogin ClickLogin");

            Assert.Equal("비밀번호가 맞지 않습니다.", game.Message);
            game.Do("press okButton");
            Assert.Equal("scLogin", Game.Scene);
            // Credentials are saved only on success. Each Game uses its own PlayerPrefs file, so
            // no ID from an earlier test can be present.
            Assert.False(PlayerPrefs.HasKey("ID"));
        }
    }

    [Fact]
    public void A_newer_server_version_blocks_login_with_the_version_message()
    {
        using (Game game = new Game())
        {
            // Changing the server's Version code makes the startup check show the version message.
            // The login button keeps refusing after that message is closed.
            game.Server.State.Tables["CODE"].Select("GROUPCODE = 'Version'")[0]["CODE"] = "1026";
            game.Start("scLogin");
            Assert.Equal("버전이 업데이트 되었습니다.\r\n최신버전을 받아주세요.", game.Message);
            game.Do("press okButton", "type infieldUserId rival", "type infieldPass rival123", "send scLogin ClickLogin");

            Assert.Equal("버전이 업데이트 되었습니다.\r\n최신버전을 받아주세요.", game.Message);
            Assert.Equal("scLogin", Game.Scene);
            Assert.False(PlayerPrefs.HasKey("ID"));
        }
    }
}
