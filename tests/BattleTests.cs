/*
 * Drives the battle lobby and its battle scenes end to end through Game. Each test logs in bob,
 * opens scBattle and acts with player commands (send, press, key, tap, wait). It then checks both
 * the screen and the server's DataTables. Earlier battles are seeded first because their count
 * decides which battle scene the start button opens. Outcomes are checked as BATTLEHISTORY rows
 * and as counts from the ranking procedure.
 */
using System.Data;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BattleTests
{
    // bob's creatures are 2 (불씨몬, the representative), 3 and 4 (물방울몬) and 5 (새싹몬); rival's 화염몬 is 1.
    static Game Lobby(int battlesBefore = 0)
    {
        Game game = new Game();
        game.Login("bob");
        for (int i = 0; i < battlesBefore; i++)
        {
            game.Sql("EXEC SP_ucFrmBattle_INSERT_BattleHistory @PS_USERID= 'bob',@PI_BATTLESEQ= '1',@PS_BATTLEFIELD= '" + (i + 1) + "'");
            game.Sql("EXEC SP_ucFrmBattle_UPDATE_BattleHistory @PS_USERID= 'bob',@PI_BATTLESEQ= '1',@PS_BATTLERESULT= 'DRAW',@PI_BATTLETIME= '9',@PS_ENEMYUSERID= 'rival',@PS_ENEMYCREATURENO= '1',@PS_WEATHERCODE= '1'");
        }
        game.Start("scBattle");
        return game;
    }

    /// <summary>
    /// Compares user and creature number as strings through ToString. First throws when the account
    /// has no such creature, which fails the test.
    /// </summary>
    static DataRow Creature(Game game, string user, string no)
    {
        return game.Server.State.Tables["USERCREATURE"].Rows.Cast<DataRow>().First(r => r["USERID"].ToString() == user && r["CREATURENO"].ToString() == no);
    }

    static string Text(string path) { return Part(path).GetComponent<Text>().text; }

    /// <summary>
    /// Returns the last of bob's rows in table order, which the tests take as the battle just
    /// played. Last throws when bob has none.
    /// </summary>
    static DataRow LastBattle(Game game)
    {
        return game.Server.State.Tables["BATTLEHISTORY"].Rows.Cast<DataRow>().Last(r => r["USERID"].ToString() == "bob");
    }

    /// <summary>
    /// For PARENT/CHILD it finds the parent through UnityPlayer.Named and then that parent's direct
    /// child with Transform.Find. Only the first two segments are read.
    /// </summary>
    static GameObject Part(string path)
    {
        string[] names = path.Split('/');
        return names.Length == 1 ? UnityPlayer.Named(path) : UnityPlayer.Named(names[0]).transform.Find(names[1]).gameObject;
    }

    /// <summary>
    /// Returns null when the RawImage has no texture; PressAtRain records that state as "none".
    /// </summary>
    static string Face(string path)
    {
        Texture texture = Part(path).GetComponent<RawImage>().texture;
        return texture == null ? null : texture.name;
    }

    /// <summary>Watches the roulette turn until it shows the rain face, then presses the weather button.</summary>
    static void PressAtRain(Game game, string scene)
    {
        var faces = new System.Collections.Generic.HashSet<string>();
        // Polls every 0.02 s for at most 60 rounds. It stops only once three or more distinct
        // faces, "none" included, have shown and the current face is rain. Seeing several faces
        // proves the roulette was turning before the press.
        for (int i = 0; i < 60 && (faces.Count < 3 || Face("imgWeather") != "rain"); i++)
        {
            game.Do("wait 0.02");
            faces.Add(Face("imgWeather") ?? "none");
        }
        Assert.True(faces.Count >= 3);
        // After the press and 0.3 s of frames the face must still be rain, which shows the press
        // fixed the weather where the roulette stood.
        game.Do("send " + scene + " btnWeather_Click", "wait 0.3");
        Assert.Equal("rain", Face("imgWeather"));
    }

    /// <summary>Both labels, health bars and (FIRE under rain) the down arrows; the countdown runs to the start.</summary>
    static void AssertFightersAndCountdown(Game game, float playerHp, float enemyHp)
    {
        Assert.Equal("나의 대표", Text("preCreatureStatPlayer/txtTitle"));
        Assert.Equal("bobnick", Text("preCreatureStatPlayer/txtUserId"));
        Assert.Equal("도전 상대", Text("preCreatureStatEnemy/txtTitle"));
        Assert.Equal("라이벌", Text("preCreatureStatEnemy/txtUserId"));
        // The bars' maxValue is the fighter's health as the scene computed it. Callers pass 96 and
        // 144 for the seeded creatures, and 416 and 48 after the line test sets HP to 500 and 60.
        Assert.Equal(playerHp, Part("preCreatureStatPlayer/PlayerHp").GetComponent<Slider>().maxValue);
        Assert.Equal(enemyHp, Part("preCreatureStatEnemy/PlayerHp").GetComponent<Slider>().maxValue);
        Assert.Equal("Down", Face("preCreatureStatPlayer/imgStatWeather"));
        Assert.Equal("Down", Face("preCreatureStatEnemy/imgStatWeather"));
        Assert.NotNull(UnityPlayer.Named("prePlayer"));
        Assert.NotNull(UnityPlayer.Named("preEnemy"));
        // The countdown reads 3, then "Start!" after three more seconds, then empty one second
        // later. The waits add up, so the order of these checks matters.
        Assert.Equal("3", game.Text("txtCountDown"));
        game.Do("wait 3");
        Assert.Equal("Start!", game.Text("txtCountDown"));
        game.Do("wait 1");
        Assert.Equal(string.Empty, game.Text("txtCountDown"));
    }

    static void EscapeRecordsTheLoss(Game game)
    {
        // Escape opens the confirmation, and yesButton ends the battle as a loss and returns to
        // the lobby. The row names rival's creature 1 and weather code "2", as recorded after the
        // press at rain.
        game.Do("key Escape");
        Assert.Equal("대전을 종료하시겠습니까?\r\n종료시 패배하며 상대방 승점이 올라갑니다.", game.Message);
        game.Do("press yesButton");
        Assert.Equal("scBattle", Game.Scene);
        DataRow battle = LastBattle(game);
        Assert.Equal("LOSE", battle["BATTLERESULT"]);
        Assert.Equal("rival", battle["ENEMYUSERID"]);
        Assert.Equal("1", battle["ENEMYCREATURENO"]);
        Assert.Equal("2", battle["WEATHERCODE"]);
        game.AssertNoException();
    }

    [Fact]
    public void Lobby_shows_the_creatures_selects_one_and_makes_it_the_representative()
    {
        using (Game game = Lobby())
        {
            // The lobby opens on the representative, creature 2, and lists all four of bob's
            // creatures.
            Assert.Equal("불씨몬", game.Text("txtCreautreName"));
            Assert.Equal(4, UnityPlayer.Named("CreatureContent").transform.childCount);
            foreach (string slider in new[] { "sliderHp", "sliderAtk", "sliderDef", "sliderSpd", "sliderInt" })
            {
                UnityPlayer.Named(slider).GetComponent<Slider>().maxValue = 500; // as the scene's sliders are laid out
            }

            // Selecting creature 5 fills the detail texts in this order and moves the HP and speed
            // sliders to 140 and 15. The same command returns the screen text.
            string screen = game.Do("send 5 btnDexCreature_Click");

            Assert.Contains("txtCreautreName: 새싹몬\ntxtGrade: 일반\ntxtCreatype01: 풀\ntxtFatigue: 5\ntxtHP: 140\ntxtATK: 25\ntxtDEF: 30\ntxtSPD: 15\ntxtINT: 25", screen);
            Assert.Equal(140f, UnityPlayer.Named("sliderHp").GetComponent<Slider>().value);
            Assert.Equal(15f, UnityPlayer.Named("sliderSpd").GetComponent<Slider>().value);
            // The selected icon is tinted with blue 115, while the others keep blue 255.
            Color32 marked = UnityPlayer.Named("5").transform.Find("btnDexCreature").Find("Img").GetComponent<RawImage>().color;
            Color32 other = UnityPlayer.Named("3").transform.Find("btnDexCreature").Find("Img").GetComponent<RawImage>().color;
            Assert.Equal(115, marked.b);
            Assert.Equal(255, other.b);

            // Setting the representative asks first. Yes moves BATTLESEQ 1 from creature 2 to
            // creature 5, leaves creature 2 with an empty string, and the lobby shows the new one.
            game.Do("send scBattle btnBattelSeq1_Click");
            Assert.Equal("대표크리처로 설정하시겠습니까?", game.Message);
            game.Do("press yesButton");

            Assert.Equal("1", Creature(game, "bob", "5")["BATTLESEQ"]);
            Assert.Equal("", Creature(game, "bob", "2")["BATTLESEQ"]);
            Assert.Equal("새싹몬", game.Text("txtCreautreName"));
        }
    }

    [Fact]
    public void Speed_battle_fixes_the_weather_counts_down_and_escape_records_the_loss()
    {
        using (Game game = Lobby())
        {
            // With no earlier battles the start button opens scBattleRun, and the representative's
            // FATIGUE reads "4" at once.
            game.Do("send scBattle btnBattle_Click");
            Assert.Equal("scBattleRun", Game.Scene);
            Assert.Equal("4", Creature(game, "bob", "2")["FATIGUE"]);

            PressAtRain(game, "scBattleRun");
            AssertFightersAndCountdown(game, 96, 144);
            EscapeRecordsTheLoss(game);
            // The escape loss counts for rival in the ranking procedure, so rival's CNT is "1"
            // after bob's single battle.
            DataTable ranking = game.Sql("EXEC SP_ucFrmRank_Search @PS_USERID= 'bob'", 2);
            Assert.Equal("1", ranking.Rows.Cast<DataRow>().First(r => r["USERNAME"].ToString() == "라이벌")["CNT"].ToString());
        }
    }

    [Fact]
    public void Fight_battle_fixes_the_weather_counts_down_and_escape_records_the_loss()
    {
        using (Game game = Lobby(2))
        {
            // Two earlier battles send the same button to scBattleFight; weather, fighters and
            // escape are checked as in the speed battle.
            game.Do("send scBattle btnBattle_Click");
            Assert.Equal("scBattleFight", Game.Scene);

            PressAtRain(game, "scBattleFight");
            AssertFightersAndCountdown(game, 96, 144);
            EscapeRecordsTheLoss(game);
        }
    }

    [Theory]
    [InlineData(0, "scBattleRun")]
    [InlineData(1, "scBattleLine")]
    [InlineData(2, "scBattleFight")]
    public void Escape_while_the_weather_turns_records_the_loss_and_leaves(int battlesBefore, string scene)
    {
        using (Game game = Lobby(battlesBefore))
        {
            game.Do("send scBattle btnBattle_Click");
            Assert.Equal(scene, Game.Scene);

            // Escape comes before any weather press, while the roulette still turns, and the loss
            // is still written with rival as enemy.
            game.Do("key Escape", "press yesButton");

            Assert.Equal("scBattle", Game.Scene);
            Assert.Equal(new object[] { "LOSE", "rival" }, new[] { LastBattle(game)["BATTLERESULT"], LastBattle(game)["ENEMYUSERID"] });
            game.AssertNoException();
        }
    }

    [Theory]
    [InlineData(0, "scBattleRun")]
    [InlineData(1, "scBattleLine")]
    public void Health_drains_by_the_second_also_at_ten_frames_a_second(int battlesBefore, string scene)
    {
        using (Game game = Lobby(battlesBefore))
        {
            // Both fighters get 500 HP so neither falls while health is measured. Waiting 4.5 s
            // passes the 3 s countdown and the second of "Start!".
            Creature(game, "bob", "2")["HP"] = "500";
            Creature(game, "rival", "1")["HP"] = "500";
            game.Do("send scBattle btnBattle_Click", "send " + scene + " btnWeather_Click", "wait 4.5");
            scrRunPlayer player = UnityPlayer.Named("prePlayer").GetComponent<scrRunPlayer>();
            float hp = player.floatHP, time = Time.time;

            // Ten frames run by hand 0.1 s apart, ten a second instead of sixty. The HP lost per
            // second of Time.time must still lie between 59 and 61, about 60 HP over the roughly
            // one second measured. So the drain follows elapsed time, not the frame count.
            for (int frame = 0; frame < 10; frame++)
            {
                System.Threading.Thread.Sleep(100);
                PlayerLoop.RunFrame();
            }

            Assert.InRange((hp - player.floatHP) / (Time.time - time), 59f, 61f);
        }
    }

    [Fact]
    public void Line_battle_drains_health_until_one_side_loses_and_the_win_shows_in_the_ranking()
    {
        using (Game game = Lobby(1))
        {
            // Rival gets 60 HP and no defence against bob's 500. The bars read 416 and 48, and
            // three seconds after the countdown rival has lost. The label shows the win, the row
            // says WIN with a BATTLETIME of 1 to 3, and a tap returns to the lobby.
            Creature(game, "bob", "2")["HP"] = "500";
            Creature(game, "rival", "1")["HP"] = "60";
            Creature(game, "rival", "1")["DEF"] = "0";
            game.Do("send scBattle btnBattle_Click");
            Assert.Equal("scBattleLine", Game.Scene);

            PressAtRain(game, "scBattleLine");
            AssertFightersAndCountdown(game, 416, 48);
            game.Do("wait 3");

            Assert.Equal("승리", game.Text("txtCountDown"));
            Assert.Equal("화면을 터치하여 나가기", game.Text("txtHelpWeather"));
            DataRow battle = LastBattle(game);
            Assert.Equal("WIN", battle["BATTLERESULT"]);
            Assert.InRange(int.Parse(battle["BATTLETIME"].ToString()), 1, 3);
            game.Do("tap");
            Assert.Equal("scBattle", Game.Scene);

            // The ranking screen then lists bobnick with a count of 1 for that win.
            string screen = game.Start("scRanking");
            Assert.Contains("txtUserName: bobnick\ntxtCnt: 1", screen);
            game.AssertNoException();
        }
    }

    [Fact]
    public void Setting_a_representative_with_none_selected_shows_its_message()
    {
        using (Game game = Lobby())
        {
            // After btnBattleCreature1_Click, setting the representative shows only the
            // select-a-creature message, and creature 2 keeps BATTLESEQ 1.
            game.Do("send scBattle btnBattleCreature1_Click", "send scBattle btnBattelSeq1_Click");

            Assert.Equal("크리처를 선택해주세요.", game.Message);
            game.Do("press okButton");
            Assert.Equal("1", Creature(game, "bob", "2")["BATTLESEQ"]);
        }
    }

    [Theory]
    [InlineData("BATTLESEQ", "", "대표크리처를 설정해주세요.")]
    [InlineData("FATIGUE", "0", "피로도를 모두 소모하여\r\n시작할 수 없습니다.")]
    public void Starting_without_a_representative_or_fatigue_shows_its_message(string column, string value, string message)
    {
        using (Game game = new Game())
        {
            game.Login("bob");
            // The row is changed after login but before the lobby opens, so the lobby reads the
            // emptied BATTLESEQ or the fatigue of 0.
            Creature(game, "bob", "2")[column] = value;
            game.Start("scBattle");

            game.Do("send scBattle btnBattle_Click");

            Assert.Equal(message, game.Message);
            Assert.Equal("scBattle", Game.Scene);
            // BATTLEHISTORY may not exist yet, so either a missing table or an empty one shows
            // that no battle was recorded.
            DataTable battles = game.Server.State.Tables["BATTLEHISTORY"];
            Assert.True(battles == null || battles.Rows.Count == 0);
        }
    }
}
