using System.Data;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class EggFindTests
{
    /// <summary>
    /// Reads the label of one map's find button: the object named by the map code carries
    /// scrPreFind, and its btnFind has a txtBtnFind child Text. The find tests use it to follow the
    /// button through 탐사, 탐사중 and 완료.
    /// </summary>
    static string FindButton(string map)
    {
        return UnityPlayer.Named(map).GetComponent<scrPreFind>().btnFind.transform.Find("txtBtnFind").GetComponent<Text>().text;
    }


    [Fact]
    public void Egg_points_move_with_buttons_and_sliders_and_the_help_shows()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            game.Start("scEgg");
            // Base goes up twice and down once, ending at 1. Rare goes to 1. The status slider is
            // typed to 3 and then its change handler is sent by hand. The max is raised once. The
            // first assertion then reads used 5 = 1 + 3 + 1 and remaining 1 = max 6 − used 5.
            game.Do("send scEgg btnPlusBasePoint_Click", "send scEgg btnPlusBasePoint_Click", "send scEgg btnPlusRarePoint_Click",
                "send scEgg btnMinusBasePoint_Click", "type sliderStat 3", "send scEgg sliderStat_ValueChanged", "send scEgg btnPlusMaxPoint_Click");

            Assert.Equal(new[] { "6", "1", "5", "1", "3", "1" }, new[] { "txtMaxPoint", "txtRemainPoint", "txtUsePoint", "txtBaseStack", "txtStatusStack", "txtRareStack" }.Select(game.Text));
            Assert.Equal(new[] { "55", "79", "7", "9" }, new[] { "txtPerBase", "txtPerStatus", "txtPerRare", "txtUserGene02" }.Select(game.Text));
            // Each help button replaces txtDesc, so each check has to follow its own button press.
            game.Do("send scEgg btnQBase_Click");
            Assert.Contains("1 Point 당 성공률 : +5%", game.Text("txtDesc"));
            game.Do("send scEgg btnQRare_Click");
            Assert.Contains("10 Point 투자 시 : 25%", game.Text("txtDesc"));
            game.Do("send scEgg btnQMaxPoint_Click");
            Assert.Contains("최대 15Point 강화 가능합니다.", game.Text("txtDesc"));
            // Fails if any script logged an exception at any point in the run, not only during the
            // help presses.
            game.AssertNoException();
        }
    }

    [Fact]
    public void Egg_points_at_their_limits_show_their_messages()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            // The item counts are lowered before Start, so scEgg loads them when it opens.
            game.SetInfo("bob", "ITEM000001", 5);
            game.SetInfo("bob", "ITEM000002", 1);
            game.Start("scEgg");

            // Two max raises in a row: the second one meets the shortage message.
            game.Do("send scEgg btnPlusMaxPoint_Click", "send scEgg btnPlusMaxPoint_Click");
            Assert.Equal("강화 유전자가 부족합니다.", game.Message);
            // Every message is closed with okButton before the next step. Rare at 6 uses up every
            // remaining point.
            game.Do("press okButton", "type sliderRare 6", "send scEgg sliderRare_ValueChanged");
            Assert.Equal("0", game.Text("txtRemainPoint"));
            game.Do("send scEgg btnPlusBasePoint_Click");
            Assert.Equal("남은 Point가 없습니다.", game.Message);
            // With 0 points remaining, lowering the max is refused, and the message asks for
            // invested points to be taken out first.
            game.Do("press okButton", "send scEgg btnMinusMaxPoint_Click");
            Assert.Equal("남은 Point가 없습니다.\r\n강화에 투자된 Point를 빼주세요", game.Message);
            // Rare drops back to 5, which frees one point. Even so, a status point is refused for
            // lack of gene pieces, so txtStatusStack stays 0.
            game.Do("press okButton", "type sliderRare 5", "send scEgg sliderRare_ValueChanged", "send scEgg btnPlusStatusPoint_Click");
            Assert.Equal("유전자조각이 부족하여 더이상 강화할 수 없습니다.", game.Message);
            Assert.Equal("0", game.Text("txtStatusStack"));
        }
    }

    [Fact]
    public void Create_egg_asks_then_charges_and_shows_the_egg_and_its_countdown()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            game.Start("scEgg");
            // With nothing invested, the create button answers with a message instead of asking
            // for confirmation.
            game.Do("send scEgg btnCreate_Click");
            Assert.Equal("1Point 이상 강화해야 알을 생성할 수 있습니다.", game.Message);

            game.Do("press okButton", "send scEgg btnPlusBasePoint_Click", "send scEgg btnPlusRarePoint_Click", "send scEgg btnCreate_Click");
            Assert.Equal("알을 생성하시겠습니까?", game.Message);
            // Nothing is charged until yesButton is pressed. The next checks read both the server
            // state and the screen.
            game.Do("press yesButton");

            // 4000 is bob's starting 5,000 gold less the 1000 creation cost printed on the create
            // button.
            Assert.Equal(new[] { "4000", "48" }, new[] { game.Info("bob", "GOLD"), game.Info("bob", "ITEM000001") });
            // The button switches to its in-progress label, and the stacks show the points saved
            // with the egg.
            Assert.Equal(new[] { "알 생성중", "2", "1", "1", "4,000" }, new[] { "txtBtnCreate", "txtUsePoint", "txtBaseStack", "txtRareStack", "txtUserGold" }.Select(game.Text));
            Assert.Contains(game.Text("txtRemainTime"), new[] { "3초", "2초" }); // the local countdown may have ticked once on a slow run
            Assert.Equal("Egg0", UnityPlayer.Named("imgEgg").GetComponent<RawImage>().texture.name);
            game.AssertNoException();
        }
    }

    [Fact]
    public void Create_egg_with_too_little_gold_is_refused_with_the_reason()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            // 999 is one short of the 1000 that creation needs.
            game.SetInfo("bob", "GOLD", 999);
            game.Start("scEgg");
            game.Do("send scEgg btnPlusBasePoint_Click", "send scEgg btnCreate_Click", "press yesButton");

            // The refusal appears in displayText, not in the message box. The button goes back to
            // its create label with the price.
            Assert.Equal("알 생성 실패\r\n골드가 부족합니다. (필요 1000)", game.Text("displayText"));
            Assert.Equal("생성 (1000)", game.Text("txtBtnCreate"));
            // An empty egg table shows that the server saved nothing for the refused request.
            Assert.Empty(game.Sql("EXEC SP_ucFrmEgg_UserEgg @PS_USERID= 'bob'").Rows);
        }
    }

    [Fact]
    public void Hatch_after_the_countdown_shows_the_new_creature_and_returns_to_the_egg()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            // The egg is made on the server before scEgg opens. The scene therefore starts with an
            // egg in progress and a countdown of about three seconds, which the 3.5-second wait
            // passes.
            game.Sql("EXEC SP_ucFrmEgg_INSERT_UserEgg @PS_USERID= 'bob',@PI_USEPOINT= '1',@PI_BASEPOINT= '1',@PI_STATPOINT= '0',@PI_RAREPOINT= '0',@PS_COHESIONITEM= ''");
            game.Start("scEgg");
            Assert.Equal("알 생성중", game.Text("txtBtnCreate"));
            game.Do("wait 3.5");
            Assert.Equal("완료", game.Text("txtBtnCreate"));

            // Pressing the button on a finished egg hatches it. The 1.3-second wait lets the scene
            // change to scSpritePopup.
            game.Do("send scEgg btnCreate_Click", "wait 1.3");
            Assert.Equal("scSpritePopup", Game.Scene);
            Assert.Equal("[불씨몬]이(가) 태어났습니다!", game.Text("txtDesc"));
            game.Do("tap");
            Assert.Equal("scEgg", Game.Scene);
            Assert.Equal("생성 (1000)", game.Text("txtBtnCreate"));
            // bob has 4 creatures after login, as the failed-hatch test shows, so a successful
            // hatch makes it 5.
            Assert.Equal(5, game.Sql("EXEC SP_ucFrmCreature_UserCreature @PS_USERID= 'bob'").Rows.Count);
            game.AssertNoException();
        }
    }

    [Fact]
    public void Hatch_without_base_points_fails_as_the_server_decides()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            game.Sql("EXEC SP_ucFrmEgg_INSERT_UserEgg @PS_USERID= 'bob',@PI_USEPOINT= '1',@PI_BASEPOINT= '0',@PI_STATPOINT= '1',@PI_RAREPOINT= '0',@PS_COHESIONITEM= ''");
            // Moving HATCH_DT into the past makes the egg finished as soon as scEgg loads, with no
            // wait.
            game.Server.State.Tables["USEREGG"].Rows[0]["HATCH_DT"] = "2000-01-01 00:00:00";
            game.Start("scEgg");
            Assert.Equal("완료", game.Text("txtBtnCreate"));

            game.Do("send scEgg btnCreate_Click", "wait 1.3");
            // The egg has no base point, and the server's answer alone decides the failure. bob
            // keeps his 4 creatures.
            Assert.StartsWith("부화에 실패했습니다.", game.Text("txtDesc"));
            game.Do("tap");
            Assert.Equal("scEgg", Game.Scene);
            Assert.Equal(4, game.Sql("EXEC SP_ucFrmCreature_UserCreature @PS_USERID= 'bob'").Rows.Count);
            game.AssertNoException();
        }
    }

    [Fact]
    public void Cohesion_item_goes_on_the_egg_button_and_into_the_next_egg()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            game.Start("scEgg");
            // Opening the popup and pressing its confirm button before picking an item gives the
            // selection message.
            game.Do("send scEgg btnPlusBasePoint_Click", "send scEgg btnCohesionItem_Click", "send scCohesionPopup btnCohesion_Click");
            Assert.Equal("응집유전자를 선택해주세요.", game.Message);

            // preItem(Clone) is the item entry the popup spawns. Tapping it fills the popup's
            // txtDesc.
            game.Do("press okButton", "send preItem(Clone) btnItem_Click");
            Assert.Equal("응집유전자(불)\r\n\r\n알에 넣으면 불 속성 크리처가 태어납니다.", UnityPlayer.Named("scCohesionPopup").GetComponent<scrCohesionPopup>().txtDesc.text);
            // Confirming with an item chosen unloads the popup and puts the item's picture on
            // scEgg's button.
            game.Do("send scCohesionPopup btnCohesion_Click");
            Assert.False(SceneManager.GetSceneByName("scCohesionPopup").isLoaded);
            Assert.Equal("Item020", GameObject.Find("btnCohesionItem").GetComponentInChildren<RawImage>().texture.name);

            game.Do("send scEgg btnCreate_Click", "press yesButton");
            // Creating the egg uses up the cohesion item: its count goes to 0, and the server's
            // egg row records its code.
            Assert.Equal("0", game.Info("bob", "ITEM000020"));
            Assert.Equal("ITEM000020", game.Sql("EXEC SP_ucFrmEgg_UserEgg @PS_USERID= 'bob'").Rows[0]["COHESIONITEM"]);
            game.AssertNoException();
        }
    }

    [Fact]
    public void Cohesion_popup_closes_by_cancel_and_by_escape_leaving_the_egg_as_it_was()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            game.Start("scEgg");
            // The screen after one rare point is kept as the baseline. Both ways of closing the
            // popup must leave it unchanged.
            string before = game.Do("send scEgg btnPlusRarePoint_Click");
            game.Do("send scEgg btnCohesionItem_Click", "send preItem(Clone) btnItem_Click", "send scCohesionPopup btnCancel_Click");
            Assert.Equal(before, game.Screen);

            game.Do("send scEgg btnCohesionItem_Click", "key Escape");
            Assert.Equal(before, game.Screen);
            // The static choice stays empty even though an item was tapped before the cancel.
            Assert.Equal(string.Empty, scrEgg.strCohesionItemCode);
        }
    }

    [Fact]
    public void Expedition_starts_counts_down_and_completes_with_its_reward()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            // Start returns the screen dump, which lists each map's description, including its
            // experience range.
            string screen = game.Start("scFind");
            Assert.Contains("txtFindDesc: 속삭이는 숲\n    \n    초보 탐사가를 위한 조용한 숲입니다.\n    \n    입장가능 경험치 : 0 ~ 1999", screen);
            Assert.Contains("입장가능 경험치 : 2000 ~ 99999", screen);
            // bob begins with 3 finders, and starting an expedition uses one.
            Assert.Equal("3", game.Text("txtUserFiner"));

            game.Do("send MAP01 btnFind_Click");
            Assert.Equal("탐사를 시작합니다.", game.Message);
            game.Do("press yesButton");
            Assert.Equal("2", game.Text("txtUserFiner"));
            Assert.Equal("탐사중", FindButton("MAP01"));

            // The expedition lasts about three seconds here, so a 3.5-second wait reaches the
            // finished state.
            game.Do("wait 3.5");
            Assert.Equal("완료", FindButton("MAP01"));
            // Pressing the button on a finished expedition claims the reward: bob's 1,000
            // experience plus 500 gives 1,500. The button then returns to its start label.
            game.Do("send MAP01 btnFind_Click");
            Assert.Equal("탐사 완료 \r\n\r\n[속삭이는 숲] 탐사 보상\r\n경험치 +500 획득!", game.Message);
            game.Do("press okButton");
            Assert.Equal("1,500", game.Text("txtUserExper"));
            Assert.Equal("탐사", FindButton("MAP01"));
        }
    }

    [Fact]
    public void Expedition_finished_at_once_takes_the_diamonds_the_server_names()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            game.Start("scFind");
            // btnComplete_Click asks for confirmation and names the diamond cost the server
            // reports.
            game.Do("send MAP02 btnFind_Click", "press yesButton", "send MAP02 btnComplete_Click");
            Assert.Equal("즉시완료 하시겠습니까?\r\n\r\n 다이아[1]개가 소모 됩니다.", game.Message);

            game.Do("press yesButton");
            // bob's diamonds drop by the 1 named in the question, to 99, both on the server and on
            // screen.
            Assert.Equal("99", game.Info("bob", "MNY"));
            Assert.Equal("99", game.Text("txtUserMny"));
            Assert.Equal("완료", FindButton("MAP02"));
        }
    }

    /// <summary>
    /// Each row changes one user value before scFind loads. 2500 experience lies outside MAP01's 0
    /// ~ 1999 range, and 0 finders leaves none to send out.
    /// </summary>
    [Theory]
    [InlineData("MAP01", "EXPER", 2500, "탐사시작 실패\r\n입장 가능한 경험치가 아닙니다. (0 ~ 1999)")]
    [InlineData("MAP01", "FINDER", 0, "탐사시작 실패\r\n탐색기가 부족합니다.")]
    public void Expedition_start_outside_the_range_or_without_a_finder_is_refused(string map, string key, int value, string message)
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            game.SetInfo("bob", key, value);
            game.Start("scFind");
            game.Do("send " + map + " btnFind_Click", "press yesButton");

            // A refusal shows in displayText, the button stays at its start label, and no
            // expedition row is saved.
            Assert.Equal(message, game.Text("displayText"));
            Assert.Equal("탐사", FindButton(map));
            Assert.Empty(game.Sql("EXEC SP_ucFrmFind_UserFind @PS_USERID= 'bob'").Rows);
        }
    }

    [Fact]
    public void Expedition_finish_at_once_with_too_few_diamonds_is_refused()
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            // With 0 diamonds the expedition still starts, but finishing it at once is refused and
            // it keeps running.
            game.SetInfo("bob", "MNY", 0);
            game.Start("scFind");
            game.Do("send MAP01 btnFind_Click", "press yesButton", "send MAP01 btnComplete_Click", "press yesButton");

            Assert.Equal("즉시완료 실패\r\n다이아가 부족합니다. (필요 1개)", game.Text("displayText"));
            Assert.Equal("탐사중", FindButton("MAP01"));
        }
    }
}
