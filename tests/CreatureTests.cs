/*
 * Exercises the catalogue and the creature screen with its division, evolution and fusion popups
 * through Game, each test under its own new account. Actions are sent as player commands. Results
 * land in scSpritePopup, which fills its text after a wait of 1.2 s, or 3.3 s for item evolution,
 * and a tap returns to scCreature. Checks read screen texts, list children, USERCREATURE rows, and
 * item counts through Info and SetInfo.
 */
using System.Data;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A new account holds creatures 2 (C001 불씨몬, representative), 3 and 4 (C004 물방울몬) and 5 (C006 새싹몬):
/// the seed's account rival holds creature 1.</summary>
public class CreatureTests
{
    /// <summary>
    /// Logs the given account in and opens scCreature.
    /// </summary>
    static Game Creatures(string id)
    {
        Game game = new Game();
        game.Login(id);
        game.Start("scCreature");
        return game;
    }

    /// <summary>
    /// The filter has no user condition, so it takes the first row holding that creature number.
    /// Null means no row has it, as after division or fusion consumes the creature.
    /// </summary>
    static string Code(Game game, string creatureNo)
    {
        DataRow[] rows = game.Server.State.Tables["USERCREATURE"].Select("CREATURENO = " + creatureNo);
        return rows.Length == 0 ? null : rows[0]["CREATURECODE"].ToString();
    }

    /// <summary>The colour of a creature icon in the list: yellowish when it is the selection.</summary>
    static Color32 Mark(string creatureNo)
    {
        return UnityPlayer.Named(creatureNo).transform.Find("btnDexCreature").Find("Img").GetComponent<UnityEngine.UI.RawImage>().color;
    }


    [Fact]
    public void Catalogue_tabs_list_their_own_groups_once_and_show_the_selected_creature()
    {
        using (Game game = new Game())
        {
            game.Login("dexer");
            game.Start("scDex");
            // Visiting TabTwo twice still leaves 6, 2 and 2 entries, so each tab's list is filled
            // once, not on every visit.
            game.Do("send scDex TabTwo_Change", "send scDex TabThree_Change", "send scDex TabTwo_Change");
            scrDex dex = Object.FindObjectOfType<scrDex>();
            Assert.Equal(new[] { 6, 2, 2 }, new[] { dex.ComContent.childCount, dex.PContent.childCount, dex.DContent.childCount });

            UnityEngine.UI.Slider[] sliders = { dex.sliderHp, dex.sliderAtk, dex.sliderDef, dex.sliderSpd, dex.sliderInt };
            foreach (UnityEngine.UI.Slider slider in sliders) slider.maxValue = 300; // the scene's range; a laid-out slider has 0..1
            // #7 picks the seventh active clone in scene-tree order; its texts and all five
            // sliders must carry 150, 40, 20, 40 and 20.
            game.Do("send preDexCreature(Clone)#7 btnDexCreature_Click");
            Assert.Equal(new[] { "번개쥐", "고급", "불", "150", "40", "20", "40", "20", "볼에 번개를 모으는 크리처입니다." },
                new[] { "txtCreautreName", "txtGrade", "txtCreatype01", "txtHP", "txtATK", "txtDEF", "txtSPD", "txtINT", "txtDesc" }.Select(game.Text));
            Assert.Equal(new[] { 150f, 40f, 20f, 40f, 20f }, sliders.Select(s => s.value));
            game.AssertNoException();
        }
    }

    [Fact]
    public void Creature_list_shows_the_selection_its_actions_and_the_help_texts()
    {
        using (Game game = Creatures("keeper"))
        {
            scrCreature screen = Object.FindObjectOfType<scrCreature>();
            // List entries are named by creature number, in the order 2, 3, 4, 5.
            Assert.Equal(new[] { "2", "3", "4", "5" }, screen.CreatureContent.Cast<Transform>().Select(t => t.name));

            game.Do("send 2 btnDexCreature_Click");
            Assert.StartsWith("불씨몬\r\n\r\n등급 : 일반\r\nHP : 120", game.Text("txtDesc"));
            Assert.EndsWith("작은 불씨를 품은 크리처입니다.", game.Text("txtDesc"));
            // Creature 2 offers gene evolution, item evolution and division but not fusion.
            // Creature 3 below offers all but gene evolution, so the buttons follow the selection.
            Assert.Equal(new[] { true, true, false, true }, new[] { screen.btnGeneEvo, screen.btnItemEvo, screen.btnFusion, screen.btnDivision }.Select(b => b.activeSelf));
            // Selecting a creature tints its icon (255, 255, 115); selecting another restores
            // white.
            Assert.Equal(new Color32(255, 255, 115, 255), Mark("2"));

            game.Do("send 3 btnDexCreature_Click");
            Assert.Equal(new[] { false, true, true, true }, new[] { screen.btnGeneEvo, screen.btnItemEvo, screen.btnFusion, screen.btnDivision }.Select(b => b.activeSelf));
            Assert.Equal(new Color32(255, 255, 255, 255), Mark("2"));

            // The Q buttons only replace txtDesc with a help text headed by the action's name and
            // a blank line.
            game.Do("send scCreature btnQDivision_Click");
            Assert.StartsWith("분해\r\n\r\n", game.Text("txtDesc"));
            game.Do("send scCreature btnQGeneEvo_Click");
            Assert.StartsWith("일반진화\r\n\r\n", game.Text("txtDesc"));
            game.Do("send scCreature btnQItemEvo_Click");
            Assert.StartsWith("도구진화\r\n\r\n", game.Text("txtDesc"));
            game.Do("send scCreature btnQFusion_Click");
            Assert.StartsWith("합성진화\r\n\r\n", game.Text("txtDesc"));
            game.AssertNoException();
        }
    }

    [Fact]
    public void An_action_with_nothing_selected_asks_for_a_creature()
    {
        using (Game game = Creatures("idle"))
        {
            string[][] cases =
            {
                new[] { "btnDivision_Click", "분해할 크리처를 선택해주세요." }, new[] { "btnGeneEvo_Click", "진화할 크리처를 선택해주세요." },
                new[] { "btnItemEvo_Click", "진화할 크리처를 선택해주세요." }, new[] { "btnFusion_Click", "합성할 크리처를 선택해주세요." },
            };
            foreach (string[] c in cases)
            {
                // Each message is closed with okButton before the next case, and the screen never
                // leaves scCreature.
                game.Do("send scCreature " + c[0]);
                Assert.Equal(c[1], game.Message);
                game.Do("press okButton");
            }
            Assert.Equal("scCreature", Game.Scene);
        }
    }

    [Fact]
    public void Division_removes_the_creature_and_the_popup_shows_the_gain()
    {
        using (Game game = Creatures("breaker"))
        {
            // The confirmation names 새싹몬. The popup text stays empty until the 1.2 s wait, then
            // reports the gain of 1 and 5.
            game.Do("send 5 btnDexCreature_Click", "send scCreature btnDivision_Click");
            Assert.Equal("[새싹몬] 크리처를 분해하시겠습니까?", game.Message);

            game.Do("press yesButton");
            Assert.Equal("scSpritePopup", Game.Scene);
            Assert.Equal("", game.Text("txtDesc"));
            game.Do("wait 1.2");
            Assert.Equal("[새싹몬] 분해 완료\r\n강화유전자 1개, 유전자조각 5개를 획득했습니다.", game.Text("txtDesc"));

            game.Do("tap");
            Assert.Equal("scCreature", Game.Scene);
            Assert.Equal(new[] { "2", "3", "4" }, Object.FindObjectOfType<scrCreature>().CreatureContent.Cast<Transform>().Select(t => t.name));
            // The gene label reads 55, five above the 50 a new account holds in the gene-evolution
            // test.
            Assert.Equal("55", game.Text("txtUserGene"));
            Assert.Equal("11", game.Info("breaker", "ITEM000002"));
        }
    }

    [Fact]
    public void Gene_evolution_shows_its_cost_evolves_and_charges_the_genes()
    {
        using (Game game = Creatures("grower"))
        {
            // The cost message shows 10 pieces of the 50 held. Yes turns creature 2 from C001 into
            // C002, and after the tap the label reads 40, which is 50 minus 10.
            game.Do("send 2 btnDexCreature_Click", "send scCreature btnGeneEvo_Click");
            Assert.Equal("[불씨몬] 크리처를 진화하시겠습니까?\r\n\r\n유전자조각 10개를 사용하여\r\n[화염몬](으)로 진화합니다.\r\n(보유 유전자조각 50개)", game.Message);

            game.Do("press yesButton", "wait 1.2");
            Assert.Equal("[불씨몬]이(가)\r\n[화염몬](으)로 진화했습니다!", game.Text("txtDesc"));
            Assert.Equal("C002", Code(game, "2"));

            game.Do("tap");
            Assert.Equal("40", game.Text("txtUserGene"));
        }
    }

    [Fact]
    public void Gene_evolution_with_too_few_genes_is_refused_with_the_reason()
    {
        using (Game game = Creatures("poor"))
        {
            // With the pieces set to 5, below the 10 needed, yes is refused. The scene stays,
            // displayText gives both numbers, and the code stays C001.
            game.SetInfo("poor", "ITEM000001", 5);
            game.Do("send 2 btnDexCreature_Click", "send scCreature btnGeneEvo_Click", "press yesButton");

            Assert.Equal("scCreature", Game.Scene);
            Assert.Equal("크리처 진화 실패\r\n유전자조각이 부족합니다. (필요 10개, 보유 5개)", game.Text("displayText"));
            Assert.Equal("C001", Code(game, "2"));
        }
    }

    [Fact]
    public void Item_evolution_with_the_creatures_own_tool_evolves_it()
    {
        using (Game game = Creatures("tooler"))
        {
            game.Do("send 2 btnDexCreature_Click", "send scCreature btnItemEvo_Click");
            // The second and third active txtItemCount show the held counts 2 and 1 of the listed
            // items.
            Assert.Equal(new[] { "2", "1" }, new[] { game.Text("txtItemCount#2"), game.Text("txtItemCount#3") });

            // Choosing the first tool and pressing plus once makes the confirmation offer one 불꽃의
            // 돌 for 500 gold.
            game.Do("send preItem(Clone) btnItem_Click", "send scEvoItemPopup btnPlus_Click", "send scEvoItemPopup btnEvo_Click");
            Assert.Equal("불꽃의 돌\r\n\r\n불 속성 크리처를 진화시키는 돌입니다.", game.Text("txtDesc"));
            Assert.StartsWith("[불꽃의 돌]을(를) 1개 사용하여\r\n진화를 시도하시겠습니까?\r\n\r\n진화 비용 : 골드 500", game.Message);

            // Success shows spriteResult, makes creature 2 C003 and leaves ITEM000010 at 1 of the
            // 2 held. After the tap the gold reads 4,500 with a thousands separator.
            game.Do("press yesButton", "wait 3.3");
            Assert.Equal("[불씨몬]이(가)\r\n[용암몬](으)로 진화했습니다!", game.Text("txtDesc"));
            Assert.NotNull(GameObject.Find("spriteResult"));
            Assert.Equal("C003", Code(game, "2"));
            Assert.Equal("1", game.Info("tooler", "ITEM000010"));

            game.Do("tap");
            Assert.Equal("4,500", game.Text("txtUserGold"));
        }
    }

    [Fact]
    public void Item_evolution_with_another_tool_uses_it_up_for_nothing()
    {
        using (Game game = Creatures("misfit"))
        {
            // Creature 3 does not react to the stone, but both typed stones are spent, so
            // ITEM000010 goes from 2 to 0. The code stays C004, no spriteResult appears and
            // RTN_POSITION reads 200.
            game.Do("send 3 btnDexCreature_Click", "send scCreature btnItemEvo_Click", "send preItem(Clone) btnItem_Click",
                "type txtItemCount 2", "send scEvoItemPopup btnEvo_Click", "press yesButton", "wait 3.3");

            Assert.Equal("[불꽃의 돌]에 반응하지 않았습니다.\r\n아무 일도 일어나지 않았습니다.", game.Text("txtDesc"));
            Assert.Equal("200", scrSpritePopup.DataInfo["RTN_POSITION"].ToString());
            Assert.Null(Object.FindObjectsOfType<SpriteRenderer>().FirstOrDefault(r => r.name == "spriteResult"));
            Assert.Equal("C004", Code(game, "3"));
            Assert.Equal("0", game.Info("misfit", "ITEM000010"));
        }
    }

    [Fact]
    public void Item_evolution_keeps_the_count_in_bounds_asks_for_a_tool_and_returns()
    {
        using (Game game = Creatures("counter"))
        {
            // Plus twice gives 2; minus twice stops at 1 with a message. A typed 1000 plus one
            // more is refused and stays at 1000.
            game.Do("send 2 btnDexCreature_Click", "send scCreature btnItemEvo_Click", "send scEvoItemPopup btnPlus_Click", "send scEvoItemPopup btnPlus_Click");
            Assert.Equal("2", game.Text("txtItemCount"));
            game.Do("send scEvoItemPopup btnMinus_Click", "send scEvoItemPopup btnMinus_Click");
            Assert.Equal("1개 이상부터 입력가능합니다.", game.Message);
            Assert.Equal("1", game.Text("txtItemCount"));
            game.Do("press okButton", "type txtItemCount 1000", "send scEvoItemPopup btnPlus_Click");
            Assert.Equal("1000개를 초과하여 사용할 수 없습니다.", game.Message);
            Assert.Equal("1000", game.Text("txtItemCount"));

            // Evolving with no tool selected asks for one. Cancel and Escape both return to
            // scCreature and leave the 2 held tools untouched.
            game.Do("press okButton", "send scEvoItemPopup btnEvo_Click");
            Assert.Equal("도구를 선택해주세요.", game.Message);

            game.Do("press okButton", "send scEvoItemPopup btnCancel_Click");
            Assert.Equal("scCreature", Game.Scene);
            game.Do("send 2 btnDexCreature_Click", "send scCreature btnItemEvo_Click", "key Escape");
            Assert.Equal("scCreature", Game.Scene);
            Assert.Equal("2", game.Info("counter", "ITEM000010"));
        }
    }

    [Fact]
    public void Fusion_of_the_same_type_consumes_the_second_and_gives_the_fused_form()
    {
        using (Game game = Creatures("fuser"))
        {
            // The popup lists two candidates. The first is another 물방울몬, so fusion succeeds:
            // creature 3 becomes C005, creature 4 is consumed and the list after the tap is 2, 3,
            // 5.
            game.Do("send 3 btnDexCreature_Click", "send scCreature btnFusion_Click");
            Assert.Equal(2, Object.FindObjectOfType<scrEvoFusionPopup>().CreatureContent.childCount);

            game.Do("send preDexCreature(Clone)#1 btnDexCreature_Click");
            Assert.StartsWith("물방울몬\r\n\r\n등급 : 일반", game.Text("txtDesc"));
            game.Do("send scEvoFusionPopup btnEvo_Click");
            Assert.Equal("[물방울몬]와 [물방울몬] 를\r\n합성시도 하시겠습니까?\r\n\r\n(합성에 실패 해도 크리처는 소모됩니다.)", game.Message);

            game.Do("press yesButton", "wait 1.2");
            Assert.Equal("합성 성공!\r\n[물방울몬]이(가) [파도몬](으)로 진화했습니다!", game.Text("txtDesc"));
            Assert.Equal("C005", Code(game, "3"));
            Assert.Null(Code(game, "4"));

            game.Do("tap");
            Assert.Equal(new[] { "2", "3", "5" }, Object.FindObjectOfType<scrCreature>().CreatureContent.Cast<Transform>().Select(t => t.name));
        }
    }

    [Fact]
    public void Fusion_of_another_type_fails_and_the_second_is_lost()
    {
        using (Game game = Creatures("loser"))
        {
            // The second candidate, 새싹몬, is another type, so fusion fails. Creature 5 disappears,
            // creature 3 stays C004, and RTN_POSITION is 200 as after the failed item evolution.
            game.Do("send 3 btnDexCreature_Click", "send scCreature btnFusion_Click", "send preDexCreature(Clone)#2 btnDexCreature_Click",
                "send scEvoFusionPopup btnEvo_Click", "press yesButton", "wait 1.2");

            Assert.Equal("합성에 실패했습니다.\r\n[새싹몬]은(는) 사라졌습니다.", game.Text("txtDesc"));
            Assert.Equal("200", scrSpritePopup.DataInfo["RTN_POSITION"].ToString());
            Assert.Equal("C004", Code(game, "3"));
            Assert.Null(Code(game, "5"));
        }
    }

    [Fact]
    public void Fusion_with_none_selected_asks_for_one_and_cancel_returns()
    {
        using (Game game = Creatures("waverer"))
        {
            // Evolving with no partner chosen only shows the message. Cancel returns, and waverer
            // still owns all four creatures.
            game.Do("send 3 btnDexCreature_Click", "send scCreature btnFusion_Click", "send scEvoFusionPopup btnEvo_Click");
            Assert.Equal("합성 할 크리처를 선택해주세요.", game.Message);

            game.Do("press okButton", "send scEvoFusionPopup btnCancel_Click");
            Assert.Equal("scCreature", Game.Scene);
            Assert.Equal(4, game.Server.State.Tables["USERCREATURE"].Select("USERID = 'waverer'").Length);
        }
    }
}
