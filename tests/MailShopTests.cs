/*
 * Runs the mail, quest, daily check, shop, money shop, item and ranking screens end to end through
 * a Game harness. Each test logs in as bob, opens a scene or is led to one, sends button handlers
 * by object name and answers the popup. It then checks the shown text, component state and the
 * stored procedures behind it. Seeded data gives bob 5,000 gold and 100 diamonds, and most
 * expected totals are that start plus one reward or minus one price. Some tests call stored
 * procedures first to put the server into the state under test.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

public class MailShopTests
{
    /// <summary>
    /// Looks up a scene object by its reference name through UnityPlayer.Named and returns its
    /// component of type T, so tests can read fields that the text dump does not show, such as
    /// textures and active flags.
    /// </summary>
    static T Row<T>(string reference) where T : Component { return UnityPlayer.Named(reference).GetComponent<T>(); }

    [Fact]
    public void Mail_shows_its_attachment_and_receiving_it_adds_it_and_removes_the_mail()
    {
        // Each test owns its Game and disposes it at the end of the using block.
        using (Game game = new Game())
        {
            game.Login("bob");
            game.Start("scMail");
            // Clicking the first mail row fills the detail panel that the following asserts read.
            game.Do("send preMail(Clone) btnMail_Clck");

            Assert.Equal("크리처 세계에 오신 것을 환영합니다.\r\n선물을 받아주세요.", game.Text("txtMailContent"));
            Assert.Equal("골드", game.Text("txtItemName"));
            Assert.Equal("1000", game.Text("txtItemCount"));
            Assert.Equal("gold", Row<scrMail>("scMail").imgItem.texture.name);
            Assert.True(Row<scrMail>("scMail").btnReceive.activeSelf);

            game.Do("send scMail btnReceive_click");
            // Receiving asks a yes/no question first; nothing is credited until yes is pressed.
            Assert.Equal("메일을 수령하시겠습니까?\r\n수령 시 메일이 삭제 됩니다.", game.Message);
            string screen = game.Do("press yesButton");

            // 6,000 is the starting 5,000 gold plus the 1,000 gold attachment.
            Assert.Contains("txtUserGold: 6,000", screen);
            Assert.Contains("displayText: 메일수령 완료\n    골드 1000 획득", screen);
            // The mail row's button text is gone, so the list was rebuilt without the received
            // mail.
            Assert.DoesNotContain("txtBtnMail", screen);
            // The server agrees: bob has no mail left.
            Assert.Equal(0, game.Sql("EXEC SP_ucFrmMail_UserMail @PS_USERID= 'bob'").Rows.Count);
            game.AssertNoException();
        }
    }

    [Fact]
    public void Receive_without_a_selected_mail_asks_to_select_one()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            game.Start("scMail");
            // With no row clicked first, the receive handler answers with a prompt instead of a
            // confirmation.
            game.Do("send scMail btnReceive_click");

            Assert.Equal("수령할 메일을 선택해주세요.", game.Message);
            // Gold stays at the starting 5,000 because nothing was received.
            Assert.Contains("txtUserGold: 5,000", game.Do("press okButton"));
        }
    }

    [Fact]
    public void Quest_met_is_completed_once_for_its_reward()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            string screen = game.Start("scQuest");

            // The first quest shows progress 3/3, so its condition is met and its complete button
            // is active, while the row named #5 is not met.
            Assert.Contains("txtQuestDesc: 크리처를 3마리 모으세요.\n    (3/3)\ntxtRewardCount: 500\ntxtRewardItemName: 골드", screen);
            Assert.True(Row<scrPreQeust>("preQuest(Clone)").btnComplete.activeSelf);
            Assert.False(Row<scrPreQeust>("preQuest(Clone)#5").btnComplete.activeSelf);

            game.Do("send preQuest(Clone) btnComplete_Click");
            Assert.Equal("퀘스트 완료\r\n골드 500 획득", game.Message);
            screen = game.Do("press okButton");

            // 5,500 is 5,000 plus the 500 gold reward, and the completed quest drops out of the
            // list.
            Assert.Contains("txtUserGold: 5,500", screen);
            Assert.DoesNotContain("크리처를 3마리", screen);
            // Recording the same quest again makes the procedure return @ERR, which shows the
            // completion was stored once.
            Assert.Equal("@ERR", game.Sql("EXEC SP_ucFrmQuest_INSERT_QuestHistory @PS_USERID= 'bob',@PS_QUESTCODE= 'Q001'").Rows[0]["RTN_CODE"]);
        }
    }

    [Fact]
    public void Quest_not_met_is_refused_with_the_reason()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            game.Start("scQuest");
            // This row's condition stands at 4 of 8, so completing it is refused and the message
            // carries the current progress.
            game.Do("send preQuest(Clone)#5 btnComplete_Click");

            Assert.Equal("퀘스트 완료 실패\r\n아직 조건을 달성하지 못했습니다. (4/8)", game.Message);
            // The quest stays listed with its reward after the refusal.
            Assert.Contains("txtRewardItemName: 불꽃의 돌", game.Do("press okButton"));
        }
    }

    [Fact]
    public void Daily_check_opens_by_itself_gives_todays_reward_and_then_stays_closed()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            // Login alone lands on scCheck because today's check is unclaimed.
            Assert.Equal("scCheck", Game.Scene);
            Assert.True(Row<scrPreQeust>("preCheck(Clone)").btnComplete.activeSelf);
            // Only today's row can be claimed; the next row's button is inactive.
            Assert.False(Row<scrPreQeust>("preCheck(Clone)#2").btnComplete.activeSelf);

            game.Do("send preCheck(Clone) btnComplete_Click");
            Assert.Equal("출석체크 완료\r\n골드 500 획득", game.Message);
            string screen = game.Do("press okButton");

            Assert.Contains("txtUserGold: 5,500", screen);
            // A claimed row turns grey and the next row still cannot be claimed.
            Assert.Equal(Color.gray, Row<UnityEngine.UI.Image>("preCheck(Clone)").color);
            Assert.False(Row<scrPreQeust>("preCheck(Clone)#2").btnComplete.activeSelf);

            game.Do("key Escape");
            Assert.Equal("scMain", Game.Scene);
            // Back on scMain the check button's light is off.
            Assert.False(Row<scrMain>("scMain").btnCheck.transform.Find("imgLight").gameObject.activeSelf);
            // Setting the popup flag and restarting scMain does not reopen scCheck, since today's
            // check is now claimed.
            clsVar.isDayCheckPopup = true;
            game.Start("scMain");
            Assert.Equal("scMain", Game.Scene);
        }
    }

    [Fact]
    public void Second_daily_check_the_same_day_is_refused_with_the_reason()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            // Claims today's check on the server before the screen opens, which also credits the
            // 500 gold seen below.
            game.Sql("EXEC SP_ucFrmCheck_INSERT_Check @PS_USERID= 'bob',@PS_CHECKTYPE= 'DAYCHECK',@PS_CHECKCODE= '%'");
            game.Start("scCheck");
            // Clicking the next row still meets the once-per-day rule.
            game.Do("send preCheck(Clone)#2 btnComplete_Click");

            Assert.Equal("출석체크 실패\r\n오늘은 이미 출석체크를 했습니다. 내일 다시 와주세요.", game.Message);
            Assert.Contains("txtUserGold: 5,500", game.Do("press okButton"));
        }
    }

    [Fact]
    public void Shop_purchase_takes_diamonds_and_gives_the_goods()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            // Leaves the auto-opened scCheck with Escape, then opens the shop from scMain.
            string screen = game.Do("key Escape", "send scMain btnShop_Click");
            Assert.Contains("txtShopDesc: 유전자조각 30개를 받습니다.\ntxtShopTitle: 유전자조각 상자\ntxtBtnPurchase: 20", screen);

            game.Do("send SHOP05 btnPurchase_Click");
            Assert.Equal("다이아 [20]를 소모하여\r\n유전자조각 상자을(를) 구매하시겠습니까?", game.Message);
            screen = game.Do("press yesButton");

            // Diamonds drop from 100 to 80 by the price of 20, and genes rise from 50 to 80 by the
            // 30 in the box.
            Assert.Contains("txtUserMny: 80\ntxtUserExper: 1,000\ntxtUserGene: 80", screen);
            Assert.Contains("displayText: 구매 성공\n    유전자조각 30 획득", screen);
            // The item screen shows the same 80 genes, so the purchase reached the inventory.
            Assert.Contains("txtItemCount: 80", game.Do("key Escape", "send scMain btnItem_Click"));
        }
    }

    [Fact]
    public void Shop_purchase_with_too_few_diamonds_is_refused_with_the_reason()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            // Leaves 5 diamonds, below the 10 that SHOP01 costs.
            game.SetInfo("bob", "MNY", 5);
            game.Start("scShop");
            string screen = game.Do("send SHOP01 btnPurchase_Click", "press yesButton");

            Assert.Contains("displayText: 구매 실패\n    다이아가 부족합니다. (필요 10)", screen);
            // The failed purchase leaves the 5 diamonds untouched.
            Assert.Contains("txtUserMny: 5", screen);
        }
    }

    [Fact]
    public void Money_shop_fulfilled_product_credits_its_diamonds()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            Assert.Contains("txtUserMny: 100", game.Start("scMnyShop"));

            // Calls the fulfil path directly with a built product, so no store is involved;
            // mny_100 credits 100 diamonds, taking 100 to 200.
            Row<scrMnyShop>("scMnyShop").Fulfill(new Product { definition = { id = "mny_100" }, transactionID = "T1" });
            Assert.Equal("구매 성공\r\n다이아 100 지급", game.Message);
            Assert.Contains("txtUserMny: 200", game.Do("press okButton"));
        }
    }

    [Fact]
    public void Money_shop_transaction_used_before_is_refused()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            // Records transaction T1 on the server first, which already brings diamonds to 200.
            game.Sql("EXEC SP_MnyShop_INSERT_Purchase02 @PS_USERID= 'bob',@PS_SHOPNO= 'mny_100',@PS_TRANSACTIONID= 'T1'");
            game.Start("scMnyShop");

            // Fulfilling the same transaction ID again is refused, and the balance stays at 200.
            Row<scrMnyShop>("scMnyShop").Fulfill(new Product { definition = { id = "mny_100" }, transactionID = "T1" });
            Assert.Equal("구매 실패\r\n이미 처리된 결제입니다.", game.Message);
            Assert.Contains("txtUserMny: 200", game.Do("press okButton"));
        }
    }

    [Fact]
    public void Items_show_their_counts_and_a_selected_ones_name_and_description()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            string screen = game.Start("scItem");
            Assert.Contains("txtItemCount: 50\ntxtItemCount: 10\ntxtItemCount: 10\ntxtItemCount: 2\ntxtItemCount: 1\ntxtItemCount: 1", screen);

            // Selecting the second item fills the description panel with its name, a blank line
            // and its text.
            game.Do("send preItem(Clone)#2 btnItem_Click");
            Assert.Equal("강화유전자\r\n\r\n알의 포인트 한도를 늘려줍니다.\r\n크리처를 분해하면 얻을 수 있습니다.", game.Text("txtDesc"));
        }
    }

    [Fact]
    public void Ranking_shows_battle_wins_and_strongest_creatures_of_all_accounts()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            // Inserts a battle and then updates it as a win for bob against rival, giving bob one
            // win.
            game.Sql("EXEC SP_ucFrmBattle_INSERT_BattleHistory @PS_USERID= 'bob',@PI_BATTLESEQ= '1',@PS_BATTLEFIELD= '1'");
            game.Sql("EXEC SP_ucFrmBattle_UPDATE_BattleHistory @PS_USERID= 'bob',@PI_BATTLESEQ= '1',@PS_BATTLERESULT= 'WIN',@PI_BATTLETIME= '10',@PS_ENEMYUSERID= 'rival',@PS_ENEMYCREATURENO= '1',@PS_WEATHERCODE= '1'");
            string screen = game.Start("scRanking");

            // The wins board ranks bob's 1 win above rival's 0.
            Assert.Contains("txtRanking: 1\ntxtUserName: bobnick\ntxtCnt: 1\ntxtRanking: 2\ntxtUserName: 라이벌\ntxtCnt: 0\n", screen);
            // The creature board spans all accounts: rival's 305 ranks above bob's 235, and the
            // creature images are checked in the same order.
            Assert.Contains("txtRanking: 1\ntxtUserName: 라이벌\ntxtCnt: 305\ntxtRanking: 2\ntxtUserName: bobnick\ntxtCnt: 235\n", screen);
            Assert.Equal("com0021", Row<scrPreRanking>("preRackingCreature(Clone)").imgCreature.sprite.name);
            Assert.Equal("com0061", Row<scrPreRanking>("preRackingCreature(Clone)#2").imgCreature.sprite.name);
            game.AssertNoException();
        }
    }
}
