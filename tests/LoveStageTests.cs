/*
 * Exercises scLove, the creature selection popup, scStage and scStageBattle for bob. The helpers
 * fill love slots directly on the server, read back bob's unloved creatures and slots, and open
 * scLove, so each test starts from a known slot layout. The tests cover the stat box filled by a
 * tap, adding stats and what they cost, making added stats permanent, cancelling a love with its
 * refund, and adding a love creature through the popup, along with its refusals. They also cover
 * entering stages, the battle screen and its escape, and a love creature's idle movement.
 */
using System.Data;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LoveStageTests
{
    /// <summary>Logs bob in, puts his first `loved` creatures in love slots (server side) and opens scLove from scMain (after the day check).</summary>
    static Game Love(int loved = 1)
    {
        Game game = new Game();
        game.Login("bob");
        // Free is called with index 0 every time, because a creature that was just inserted drops
        // out of the unloved list. With loved = 2, bob's first and then his second creature are
        // put into love slots.
        for (int i = 0; i < loved; i++) game.Sql("EXEC SP_ucFrmLove_INSERT_LoveCreature @PS_USERID= 'bob',@PI_LOVESEQ= '',@PI_CREATURENO= '" + Free(game, 0) + "'");
        // Escape dismisses what is open on scMain after login, before the love button is sent.
        game.Do("key Escape", "send scMain btnLove_Click");
        return game;
    }

    /// <summary>The number of bob's n-th creature that is not loved yet.</summary>
    static string Free(Game game, int n)
    {
        // Rows come back in the order the procedure returns them, so index 0 is the first unloved
        // creature.
        return game.Sql("EXEC SP_pupLoveSelete_UserCreature @PS_USERID= 'bob'").Rows[n]["CREATURENO"].ToString();
    }

    static DataRow Slot(Game game, string seq = "1")
    {
        // A slot with no creature gives an empty table, which becomes null here so tests can
        // assert an empty slot.
        DataTable rows = game.Sql("EXEC SP_ucFrmLove_LoveCreature @PS_USERID= 'bob',@PS_LOVESEQ= '" + seq + "'");
        return rows.Rows.Count == 0 ? null : rows.Rows[0];
    }


    [Fact]
    public void Love_creatures_show_with_labels_tap_fills_the_box_and_add_stat_charges_and_rolls()
    {
        using (Game game = Love())
        {
            Assert.Equal("scLove", Game.Scene);
            Assert.Equal("bobnick", UnityPlayer.Named("preCreatureStat1").transform.Find("txtTitle").GetComponent<Text>().text);
            Assert.Equal("불씨몬", UnityPlayer.Named("preCreatureStat1").transform.Find("txtUserId").GetComponent<Text>().text);
            // Until a creature is tapped, the stat box is empty.
            Assert.Equal(string.Empty, game.Text("txtTHp"));

            game.Do("tap prePlayer1");
            // Total HP is base plus added: 120 + 0 before any stat is added.
            Assert.Equal("120", game.Text("txtTHp"));
            Assert.Equal("120", game.Text("txtBHp"));
            Assert.Equal("0", game.Text("txtAHp"));
            Assert.Equal("일반", game.Text("txtGrade"));
            Assert.Equal("불", game.Text("txtCreType01"));
            Assert.NotEqual(string.Empty, game.Text("txtRanking"));
            Assert.Equal("50%", game.Text("txtHpRate"));

            // A successful add raises the total to 121 = 120 + 1 and costs 50 experience (1,000 to
            // 950) and 100 gold (5,000 to 4,900). The creature's HP slider takes the new total as
            // its maximum.
            string screen = game.Do("send scLove btnAddHp_Click");
            Assert.Contains("displayText: 스텟강화 성공", screen);
            Assert.Equal("121", game.Text("txtTHp"));
            Assert.Equal("1", game.Text("txtAHp"));
            Assert.Equal("950", game.Text("txtUserExper"));
            Assert.Equal("4,900", game.Text("txtUserGold"));
            Assert.Equal(121f, UnityPlayer.Named("preCreatureStat1").transform.Find("PlayerHp").GetComponent<Slider>().maxValue);

            // The second add fails. The added HP stays 1 on screen and on the server, yet another
            // 50 experience is spent (950 to 900).
            screen = game.Do("send scLove btnAddHp_Click");
            Assert.Contains("displayText: 스텟강화 실패", screen);
            Assert.Equal("1", game.Text("txtAHp"));
            Assert.Equal("900", game.Text("txtUserExper"));
            Assert.Equal("1", Slot(game)["AHP"].ToString());
            game.AssertNoException();
        }
    }

    [Fact]
    public void Add_stat_short_of_experience_is_refused_with_the_reason()
    {
        using (Game game = Love())
        {
            // With 10 experience, less than the 50 needed, the attack add is refused and no gold
            // is charged.
            game.SetInfo("bob", "EXPER", "10");
            game.Do("tap prePlayer1", "send scLove btnAddAtk_Click");

            Assert.Equal("스텟강화 실패\r\n경험치가 부족합니다. (필요 경험치 50)", game.Message);
            Assert.Equal("0", game.Text("txtAAtk"));
            Assert.Equal("5,000", game.Text("txtUserGold"));
        }
    }

    [Fact]
    public void Fix_stats_asks_with_the_item_count_and_makes_the_added_stats_permanent()
    {
        using (Game game = Love())
        {
            // One defence point is added so there is something to make permanent. The question
            // names the item count the server will take.
            game.Do("tap prePlayer1", "send scLove btnAddDef_Click", "send scLove btnFixStat_Click");
            Assert.Equal("[불씨몬] 크리처의 애정스탯을 영구적용 하시겠습니까?\r\n사념 유전자 조각 [1]개가 소요됩니다.", game.Message);

            string screen = game.Do("press yesButton");
            // Fixing moves the added point into the base (ADef 0, BDef 21) and takes one
            // ITEM000003, from 10 to 9, both on screen and on the server.
            Assert.Contains("애정 스탯 영구적용 완료", screen);
            Assert.Equal("0", game.Text("txtADef"));
            Assert.Equal("21", game.Text("txtBDef"));
            Assert.Equal("9", game.Text("txtUserItem000003"));
            Assert.Equal("9", game.Info("bob", "ITEM000003"));
        }
    }

    [Fact]
    public void Fix_and_cancel_with_nothing_selected_or_fix_with_no_added_stats_show_their_messages()
    {
        using (Game game = Love())
        {
            // Both buttons check for a selected creature first. After a tap, fixing with no added
            // stats gets its own message.
            game.Do("send scLove btnFixStat_Click");
            Assert.Equal("애정스탯을 영구적용할 크리처를 선택해주세요.", game.Message);
            game.Do("press okButton", "send scLove btnLoveCancel_Click");
            Assert.Equal("선택된 애정크리처가 없습니다.", game.Message);
            game.Do("press okButton", "tap prePlayer1", "send scLove btnFixStat_Click");
            Assert.Equal("영구적용할 스탯이 없습니다.", game.Message);
        }
    }

    [Fact]
    public void Cancel_love_asks_then_removes_the_creature_and_refunds_half_the_experience()
    {
        using (Game game = Love())
        {
            // A speed point is added first, so the cancel has experience to refund.
            game.Do("tap prePlayer1", "send scLove btnAddSpd_Click", "send scLove btnLoveCancel_Click");
            Assert.StartsWith("불씨몬을(를)\r\n애정취소하시겠습니까?", game.Message);

            // Cancelling removes the creature from the screen and from its slot, and refunds half
            // of the 50 spent: 1,000 − 50 + 25 = 975.
            string screen = game.Do("press yesButton");
            Assert.DoesNotContain("불씨몬", screen);
            // UnityPlayer.Named throws ArgumentException for an object that is not there.
            Assert.Throws<System.ArgumentException>(() => UnityPlayer.Named("prePlayer1"));
            Assert.Equal(string.Empty, game.Text("txtTHp"));
            Assert.Null(Slot(game));
            Assert.Equal("975", game.Text("txtUserExper"));
        }
    }

    [Fact]
    public void Add_love_creature_through_the_popup_puts_it_in_a_free_slot()
    {
        using (Game game = Love())
        {
            // The popup's entries are named by creature number. The loved creature must therefore
            // be absent, and the next free one can be tapped by its number.
            string loved = Slot(game)["CREATURENO"].ToString();
            string next = Free(game, 0);
            // Cancel leaves the popup and returns to scLove with nothing chosen.
            game.Do("send scLove btnLove_Click", "send scSelectCreaturePopup btnCancel_Click");
            Assert.Equal("scLove", Game.Scene);
            game.Do("send scLove btnLove_Click");
            Assert.Equal("scSelectCreaturePopup", Game.Scene);
            // Three of bob's 4 creatures remain unloved after the one in slot 1.
            Assert.Equal(3, game.Sql("EXEC SP_pupLoveSelete_UserCreature @PS_USERID= 'bob'").Rows.Count);
            Assert.Throws<System.ArgumentException>(() => UnityPlayer.Named(loved));

            game.Do("send " + next + " btnDexCreature_Click");
            // Tapping a creature fills the popup's description with its name, grade and stats.
            Assert.StartsWith("물방울몬\r\n\r\n등급 : 일반\r\nHP : 130", game.Text("txtDesc"));
            game.Do("send scSelectCreaturePopup btnSelect_Click");
            Assert.Equal("애정크리처로 선택하시겠습니까?", game.Message);

            string screen = game.Do("press yesButton");
            Assert.Equal("scLove", Game.Scene);
            Assert.Contains("txtUserId: 물방울몬", screen);
            // The new creature goes into slot 2, the first free slot.
            Assert.Equal(next, Slot(game, "2")["CREATURENO"].ToString());
        }
    }

    [Fact]
    public void Add_love_refuses_without_a_choice_a_free_love_bag_or_a_free_slot()
    {
        using (Game game = Love(0))
        {
            // Love(0) leaves every slot empty. Select with no creature chosen is refused, and
            // Escape closes the popup back to scLove.
            game.Do("send scLove btnLove_Click", "send scSelectCreaturePopup btnSelect_Click");
            Assert.Equal("크리처를 선택해주세요.", game.Message);
            game.Do("press okButton", "key Escape");
            Assert.Equal("scLove", Game.Scene);

            // After two slots are filled on the server, the love button reports a lack of love
            // bags and points to the shop.
            game.Sql("EXEC SP_ucFrmLove_INSERT_LoveCreature @PS_USERID= 'bob',@PI_LOVESEQ= '',@PI_CREATURENO= '" + Free(game, 0) + "'");
            game.Sql("EXEC SP_ucFrmLove_INSERT_LoveCreature @PS_USERID= 'bob',@PI_LOVESEQ= '',@PI_CREATURENO= '" + Free(game, 0) + "'");
            game.Do("send scLove btnLove_Click");
            Assert.Equal("애정가방이 부족합니다.\r\n상점에서 구매할 수 있습니다.", game.Message);

            // After the SHOP03 purchase and a third insert on the server, the button reports that
            // every love creature is registered.
            game.Sql("EXEC SP_ucFrmShop_INSERT_Purchase @PS_USERID= 'bob',@PS_SHOPNO= 'SHOP03'");
            game.Sql("EXEC SP_ucFrmLove_INSERT_LoveCreature @PS_USERID= 'bob',@PI_LOVESEQ= '',@PI_CREATURENO= '" + Free(game, 0) + "'");
            // The trip to scStage and back with Escape loads scLove again after the server-side
            // changes.
            game.Do("press okButton", "send scLove btnStage_Click", "key Escape", "send scLove btnLove_Click");
            Assert.Equal("애정크리처가 전부 등록 되어있습니다.", game.Message);
            Assert.Equal("scLove", Game.Scene);
        }
    }

    [Fact]
    public void Stage_list_opens_the_fight_with_a_love_creature()
    {
        using (Game game = Love())
        {
            string screen = game.Do("send scLove btnStage_Click");
            Assert.Equal("scStage", Game.Scene);
            Assert.Contains("txtStageTitle: 새싹 언덕", screen);
            Assert.Contains("txtStageTitle: 비 내리는 호수", screen);

            game.Do("send STAGE02 btnEnter_Click");
            Assert.Equal("scStageBattle", Game.Scene);
            // The chosen stage code is left in scrStageBattle.strStageCode.
            Assert.Equal("STAGE02", scrStageBattle.strStageCode);
        }
    }

    [Fact]
    public void Stage_refuses_a_stage_cleared_today_and_a_user_without_love_creatures()
    {
        using (Game game = Love(0))
        {
            // With no love creature, the enter button refuses, and okButton goes back to scLove.
            game.Do("send scLove btnStage_Click", "send STAGE01 btnEnter_Click");
            Assert.Equal("등록된 애정크리처가 없습니다.\r\n애정크리처를 등록해주세요.", game.Message);
            game.Do("press okButton");
            Assert.Equal("scLove", Game.Scene);

            // A WIN in bob's history blocks STAGE01, and okButton then stays on scStage.
            game.Sql("EXEC SP_ucFrmStage_Insert_StageHistory @PS_USERID= 'bob',@PS_STAGECODE= 'STAGE01',@PS_STAGERESULT= 'WIN',@PI_STAGETIME= '9'");
            game.Do("send scLove btnStage_Click", "send STAGE01 btnEnter_Click");
            Assert.Equal("해당스테이지는 클리어했습니다.\r\n내일 다시 클리어할 수 있습니다.", game.Message);
            game.Do("press okButton");
            Assert.Equal("scStage", Game.Scene);
        }
    }

    [Fact]
    public void Stage_fight_shows_weather_fighters_and_escape_records_a_loss()
    {
        using (Game game = Love(2))
        {
            string screen = game.Do("send scLove btnStage_Click", "send STAGE02 btnEnter_Click");
            // STAGE02 shows rain as its weather and 파도몬 as its enemy, and each love creature
            // appears with its own stat box.
            Assert.Equal("rain", UnityPlayer.Named("imgWeather").GetComponent<RawImage>().texture.name);
            Assert.Contains("txtTitle: 비 내리는 호수", screen);
            Assert.Contains("txtUserId: 파도몬", screen);
            Assert.Contains("txtTitle: 불씨몬", screen);
            Assert.Contains("txtTitle: 물방울몬", screen);
            Assert.Equal(240f, UnityPlayer.Named("preCreatureStatEnemy").transform.Find("PlayerHp").GetComponent<Slider>().maxValue);
            Assert.Equal(96f, UnityPlayer.Named("preCreatureStatPlayer0").transform.Find("PlayerHp").GetComponent<Slider>().maxValue);
            Assert.Equal(156f, UnityPlayer.Named("preCreatureStatPlayer1").transform.Find("PlayerHp").GetComponent<Slider>().maxValue);
            // For each pairing of a love creature with the enemy, the type counter table must hold
            // exactly one row in each direction.
            string enemy = UnityPlayer.Named("preEnemy").GetComponent<scrStageEnemy>().drInfo["CRETYPE01"].ToString();
            foreach (string mine in new[] { "prePlayer0", "prePlayer1" }.Select(n => UnityPlayer.Named(n).GetComponent<scrStagePlayer>().drInfo["CRETYPE01"].ToString()))
            {
                Assert.Single(clsVar.dtTypeCounter.Select("CRETYPE = '" + mine + "' AND ATKCRETYPE = '" + enemy + "'"));
                Assert.Single(clsVar.dtTypeCounter.Select("CRETYPE = '" + enemy + "' AND ATKCRETYPE = '" + mine + "'"));
            }

            // Escape asks to leave. Pressing yes returns to scStage, and the server records a LOSE
            // for bob.
            game.Do("key Escape");
            Assert.Equal("위험구역을 벗어나시겠습니까?", game.Message);
            game.Do("press yesButton");
            Assert.Equal("scStage", Game.Scene);
            DataTable history = game.Server.State.Tables["STAGEHISTORY"];
            Assert.Equal("LOSE", history.Rows.Cast<DataRow>().Single(r => r["USERID"].ToString() == "bob")["STAGERESULT"].ToString());
            game.AssertNoException();
        }
    }

    [Fact]
    public void Stage_fight_that_gets_no_fighters_ends_and_leaves_on_a_tap()
    {
        // Without a server, the battle scene gets no fighters.
        using (Game game = new Game(withServer: false))
        {
            game.Start("scStageBattle");
            // After 1.2 seconds the countdown shows a draw, and the log holds no line naming
            // scrStageBattle.Update.
            game.Do("wait 1.2");
            Assert.Equal("무승부", game.Text("txtCountDown"));
            Assert.DoesNotContain(game.Log, line => line.Contains("scrStageBattle.Update"));
            // A tap leaves the ended battle for scStage.
            game.Do("tap");
            Assert.Equal("scStage", Game.Scene);
        }
    }

    [Fact]
    public void Love_creature_that_rolls_stand_stands_still()
    {
        using (Game game = Love())
        {
            scrLoveCreature creature = UnityPlayer.Named("prePlayer1").GetComponent<scrLoveCreature>();
            // movementFlag is private, so reflection is used to set it. 0 is the value this test
            // treats as standing.
            System.Reflection.FieldInfo flag = typeof(scrLoveCreature).GetField("movementFlag", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            for (int tries = 0; tries < 5; tries++)
            {
                flag.SetValue(creature, 0);
                Vector3 before = creature.transform.position;
                game.Do("wait 0.1");
                // The creature may roll a new flag during the wait. If it does, the try is
                // repeated, up to five times, and the test fails if no try keeps 0.
                if ((int)flag.GetValue(creature) != 0) continue;
                // A try that kept 0 must leave the position unchanged.
                Assert.Equal(before, creature.transform.position);
                return;
            }
            Assert.Fail("the creature never kept its stand roll");
        }
    }
}
