/*
 * Checks scMain end to end: the notice and event link, the chat list and its gold price, the mail,
 * quest and check lights, the automatic jump to scCheck, every menu button, logout and quitting.
 * Most tests go through LoginChecked, which registers the account and claims today's check on the
 * server so login stays on scMain. The others use plain Login and expect scCheck first.
 */
using System.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MainTests
{

    /// <summary>
    /// Reports whether the imgLight child under the named button is active, which is how the main
    /// screen flags something to collect.
    /// </summary>
    static bool Light(string button) { return UnityPlayer.Named(button).transform.Find("imgLight").gameObject.activeSelf; }

    /// <summary>Logs in a new account whose daily check is claimed already, so that scMain stays open.</summary>
    static void LoginChecked(Game game, string id)
    {
        game.Sql("EXEC SP_frmJoin_INSERT_User @PS_USERID= '" + id + "',@PS_USERNAME= '" + id + "nick',@PS_USERPW= 'pw'");
        // Claiming the daily check here keeps login on scMain and adds 500 gold, so these tests
        // start at 5,500.
        game.Sql("EXEC SP_ucFrmCheck_INSERT_Check @PS_USERID= '" + id + "',@PS_CHECKTYPE= 'DAYCHECK',@PS_CHECKCODE= '%'");
        game.Login(id);
    }

    [Fact]
    public void Main_shows_the_notice_and_the_home_page_button_opens_the_event_address()
    {
        using (Game game = new Game())
        {
            LoginChecked(game, "bob");

            Assert.Equal("크리처 세계에 오신 것을 환영합니다!\r\n매일 출석하고 퀘스트 보상을 받아가세요.", game.Text("txtNotice"));
            game.Do("send scMain btnHomePage_Click");
            // The click is observed through the log line the harness records when a URL is opened.
            Assert.Contains("[OpenURL] https://events.example/creature/spring", game.Log);
        }
    }

    [Fact]
    public void Main_lists_the_chat_lines()
    {
        using (Game game = new Game())
        {
            // The chat is inserted before login so the list already holds it when scMain loads.
            game.Sql("EXEC SP_ucFrmMain_INSERT_Chat @PS_USERID= 'rival',@PS_CHATCONTENTS= '다들 반가워요'");
            LoginChecked(game, "bob");

            Assert.Equal("rival", game.Text("txtChatId"));
            Assert.Equal("다들 반가워요", game.Text("txtChatContent"));
        }
    }

    [Fact]
    public void A_chat_line_is_added_to_the_list_and_its_price_is_charged()
    {
        using (Game game = new Game())
        {
            LoginChecked(game, "bob");
            // The send button shows the 10 gold price of one chat line.
            Assert.Equal("전송(10)", game.Text("btnTxtChat"));
            Assert.Equal("5,500", game.Text("txtUserGold"));

            game.Do("type inputChat 첫 인사입니다", "send scMain btnChat_Click");

            Assert.Equal("첫 인사입니다", game.Text("txtChatContent"));
            Assert.Equal("bob", game.Text("txtChatId"));
            // 5,490 is 5,500 minus that price, and the input is cleared after sending.
            Assert.Equal("5,490", game.Text("txtUserGold"));
            Assert.Equal("", game.Text("inputChat"));
        }
    }

    [Fact]
    public void An_empty_chat_line_is_refused_with_its_message()
    {
        using (Game game = new Game())
        {
            LoginChecked(game, "bob");
            game.Do("send scMain btnChat_Click");

            Assert.Equal("내용을 입력해주세요", game.Message);
            game.Do("press okButton");
            // Nothing reached the chat table and no gold was charged.
            Assert.Empty(game.Sql("EXEC SP_ucFrmMain_Chat ").Rows);
            Assert.Equal("5,500", game.Text("txtUserGold"));
        }
    }

    [Fact]
    public void The_mail_quest_and_check_lights_follow_the_server()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            game.Do("key Escape");
            Assert.True(Light("btnMail"));
            Assert.True(Light("btnQuest"));
            Assert.True(Light("btnCheck"));

            // Marks bob's first mail received, passing its number and insert date from the mail
            // query.
            DataRow mail = game.Sql("EXEC SP_ucFrmMail_UserMail @PS_USERID= 'bob'").Rows[0];
            game.Sql("EXEC SP_ucFrmMail_UPDATE_Receive02 @PS_USERID= 'bob',@PS_MAILNO= '" + mail["MAILNO"] + "',@PS_INSERT_DT= '" + mail["INSERT_DT"] + "'");
            game.Sql("EXEC SP_ucFrmCheck_INSERT_Check @PS_USERID= 'bob',@PS_CHECKTYPE= 'DAYCHECK',@PS_CHECKCODE= '%'");
            // Claims every quest whose COMPLETEFLAG is Y, so no quest is left to collect.
            foreach (DataRow quest in game.Sql("EXEC SP_ucFrmQuest_Search @PS_USERID= 'bob'").Select("COMPLETEFLAG = 'Y'"))
                game.Sql("EXEC SP_ucFrmQuest_INSERT_QuestHistory @PS_USERID= 'bob',@PS_QUESTCODE= '" + quest["QUESTCODE"] + "'");
            // Reloading scMain rereads the server, and each light is now off.
            game.Start("scMain");
            Assert.False(Light("btnMail"));
            Assert.False(Light("btnQuest"));
            Assert.False(Light("btnCheck"));
        }
    }

    [Fact]
    public void An_unclaimed_daily_check_opens_scCheck_by_itself_until_left()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            Assert.Equal("scCheck", Game.Scene);

            game.Do("key Escape");
            Assert.Equal("scMain", Game.Scene);
            Assert.Equal("bobnick", game.Text("txtUserName"));
        }
    }

    [Fact]
    public void Each_menu_button_loads_its_screen()
    {
        using (Game game = new Game())
        {
            LoginChecked(game, "bob");
            foreach (string menu in new[] { "Mail", "Ranking", "Dex", "Shop", "Item", "Love", "Battle", "Creature", "Egg", "Find", "Quest", "Check" })
            {
                // Restarts scMain each round because the previous click moved to another scene.
                game.Start("scMain");
                game.Do("send scMain btn" + menu + "_Click");
                Assert.Equal("sc" + menu, Game.Scene);
            }
            game.AssertNoException();
        }
    }

    [Fact]
    public void Logout_asks_then_forgets_the_saved_login_and_returns_to_scLogin()
    {
        using (Game game = new Game())
        {
            LoginChecked(game, "bob");
            game.Do("send scMain btnLogout_Click");
            Assert.Equal("로그아웃 하시겠습니까??", game.Message);

            game.Do("press yesButton");
            Assert.Equal("scLogin", Game.Scene);
            // Logout deletes the saved ID key, so restarting scLogin does not log in by itself.
            Assert.False(PlayerPrefs.HasKey("ID"));
            game.Start("scLogin");
            Assert.Equal("scLogin", Game.Scene);
        }
    }

    [Fact]
    public void Escape_asks_whether_to_quit()
    {
        using (Game game = new Game())
        {
            LoginChecked(game, "bob");
            game.Do("key Escape");
            Assert.Equal("종료하시겠습니까?", game.Message);

            // No closes the popup without quitting; a second Escape answered with yes sets the
            // quitting flag.
            game.Do("press noButton");
            Assert.False(Application.isQuitting);
            game.Do("key Escape", "press yesButton");
            Assert.True(Application.isQuitting);
        }
    }
}
