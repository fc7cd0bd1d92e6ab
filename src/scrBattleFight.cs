/*
 * Runs one battle scene. A weather roulette cycles until the button is pressed, and the chosen
 * weather code is sent to a stored procedure that returns the player's and the enemy's creatures.
 * Both creatures are spawned with stat panels, a countdown starts the fight, and Update watches
 * both HP values to decide win, lose or draw and save the result. Progress moves through the flags
 * isSelectWeather, isCountDown, isGameStart and isGameEnd in that order, and each phase reuses and
 * resets the one floatTime accumulator. Leaving early with Escape records a loss before returning
 * to the "scBattle" scene.
 */
using System;
using System.Data;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class scrBattleFight : MonoBehaviour
{
    private clsDb _clsDb = new clsDb();
    private clsUtill _clsUtill = new clsUtill();
    ModalPanel ModalPanel;
    DisplayManager DisplayManager;

    public RawImage imgWeather;
    public Text txtHelpWeather;
    public Text txtCountDown;
    public Button btnWeather;
    public GameObject preCreature;
    public GameObject preCreatureStat;

    bool isSelectWeather;
    bool isCountDown;
    bool isGameStart;
    bool isGameEnd;
    public bool isFinish;
    /// <summary>
    /// Holds the weather code of the image the roulette shows right now. Its value at the moment of
    /// the click is what the creature query receives and what picks the particle effect.
    /// </summary>
    string strSelectWeather = "0";

    /// <summary>
    /// Number of weather rows loaded in Start, used as the modulus that picks the roulette image.
    /// </summary>
    int intWeatherCount;
    int intWeather;
    DataRow drPlayer;
    DataRow drEnemy;
    /// <summary>
    /// Both adjustments default to 1 and are overwritten in Start only when the query returns rows.
    /// The same values are copied to both fighters.
    /// </summary>
    int intAdjAttack = 1;
    int intAdjSkill = 1;
    int intUseHp;

    /// <summary>
    /// Accumulates only while isGameStart is set and is sent as the battle time when the result is
    /// saved.
    /// </summary>
    float floatBattleTime;
    /// <summary>
    /// One timer shared by the roulette, the countdown and the end screen. Each phase resets it so
    /// the next phase starts from 0.
    /// </summary>
    float floatTime;
    
    GameObject gPrePlayer;
    GameObject gPreEnemy;
    scrFightPlayer gScrFightPlayer;
    scrFightEnemy gScrFightEnemy;
    ParticleSystem particle;

    // Awake
    private void Awake()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;// AlwaysOn
        // vSync is set to 0 because Unity ignores targetFrameRate while vSync is on.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;

        this.ModalPanel = ModalPanel.Instance();
        this.DisplayManager = DisplayManager.Instance();

        
    }

    // Start is called before the first frame update
    void Start()
    {
        Screen.SetResolution(1280, 720, true);

        DataSet dsTemp01 = new DataSet();
        // Parameters are passed as "name|value" strings. Table 0 lists the weathers, and tables 2
        // and 3 each supply one NAME value for the attack and skill adjustments.
        dsTemp01 = _clsDb.CallProcedure("SP_ucFrmBattle_FightBattleCont", new string[] {
            "@PS_USERID|" + clsVar.strUserId
        });

        // If the query fails or table 0 is empty, intWeatherCount stays 0 and both adjustments
        // keep their default of 1.
        if (dsTemp01 != null && dsTemp01.Tables.Count > 0 && dsTemp01.Tables[0].Rows.Count > 0)
        {
            intWeatherCount = dsTemp01.Tables[0].Rows.Count;
            // Convert.ToInt16 throws if NAME is not an integer within the short range.
            intAdjAttack = Convert.ToInt16(dsTemp01.Tables[2].Rows[0]["NAME"].ToString());
            intAdjSkill = Convert.ToInt16(dsTemp01.Tables[3].Rows[0]["NAME"].ToString());
        }

        // Starts the roulette, which Update begins cycling on the next frame.
        isSelectWeather = true;
    }

    public void btnWeather_Click()
    {
        // 대전사용 크리쳐 정보 조회
        DataSet dsTemp01 = new DataSet();
        // Sends the weather code frozen by this click. Row 0 of table 0 is the player's creature
        // and row 0 of table 1 is the enemy's.
        dsTemp01 = _clsDb.CallProcedure("SP_ucFrmBattle_FightBattleCreature", new string[] {
            "@PS_USERID|" + clsVar.strUserId,
            "@PI_WEATHERCODE02|" + strSelectWeather
        });

        if (dsTemp01 != null && dsTemp01.Tables.Count > 0 && dsTemp01.Tables[0].Rows.Count > 0)
        {
            drPlayer = dsTemp01.Tables[0].Rows[0];
            drEnemy = dsTemp01.Tables[1].Rows[0];

            // Player creature: tag Player, layer 10, placed at x = 20. The enemy below mirrors it
            // with layer 11 at x = -20.
            GameObject gTemp01 = Instantiate(preCreature);

            gTemp01.tag = "Player";
            gTemp01.layer = 10;
            _clsUtill.BindSpriteCreature(gTemp01, drPlayer["CREATUREIMGINDEX"].ToString(), drPlayer["CREATUREGROUPCODE"].ToString(), 1);

            gTemp01.AddComponent<PolygonCollider2D>();

            gTemp01.AddComponent<CircleCollider2D>();
            gTemp01.transform.position = new Vector2(20, -7);
            gTemp01.AddComponent<scrFightPlayer>();
            gTemp01.name = "prePlayer";
            // The trigger circle's radius is ATKRANGE divided by 100, so an ATKRANGE of 250 gives
            // a radius of 2.5 world units.
            gTemp01.GetComponent<CircleCollider2D>().radius  = float.Parse(drPlayer["ATKRANGE"].ToString()) / 100;
            gTemp01.GetComponent<CircleCollider2D>().isTrigger = true;
            scrFightPlayer _Player = gTemp01.GetComponent<scrFightPlayer>();

            // Stats are read back from the row as strings and parsed with float.Parse, which uses
            // the current culture.
            _Player.drInfo = drPlayer;
            _Player.floatSpeed = float.Parse(drPlayer["SPD"].ToString());
            _Player.floatHP = float.Parse(drPlayer["HP"].ToString());
            _Player.floatAtk = float.Parse(drPlayer["ATK"].ToString());
            _Player.floatDef = float.Parse(drPlayer["DEF"].ToString());
            _Player.floatint = float.Parse(drPlayer["INT"].ToString());
            _Player.floatAdjAtk = intAdjAttack;
            _Player.floatAdjSkill = intAdjSkill;
            // Velocity stays zero until the countdown finishes and sets the starting jump.
            _Player.jumpVelocity = new Vector2(0, 0);
            _Player.strCreType01 = drPlayer["CRETYPE01"].ToString();
            _Player.preAttack = (GameObject)Resources.Load("Prefabs/preAttack");
            _Player.preSkill = (GameObject)Resources.Load("Prefabs/preSkill");

            // The stat panel is created under the Canvas and set to follow the creature through
            // goTraceObject. Its slider starts full at the creature's HP.
            GameObject gTemp02 = Instantiate(preCreatureStat, GameObject.Find("Canvas").transform);
            gTemp02.name = "preCreatureStatPlayer";
            gTemp02.transform.Find("PlayerHp").GetComponent<Slider>().maxValue = float.Parse(drPlayer["HP"].ToString());
            gTemp02.transform.Find("PlayerHp").GetComponent<Slider>().value = float.Parse(drPlayer["HP"].ToString());
            // The Slider component is disabled so the bar only displays the value and cannot be
            // dragged.
            gTemp02.transform.Find("PlayerHp").GetComponent<Slider>().enabled = false;
            gTemp02.transform.Find("txtTitle").GetComponent<Text>().text = drPlayer["USERTITLE"].ToString();
            gTemp02.transform.Find("txtUserId").GetComponent<Text>().text = drPlayer["USERNAME"].ToString();
            scrPreCreatureStat _Stat = gTemp02.GetComponent<scrPreCreatureStat>();
            _Stat.goTraceObject = gTemp01;
            // A RATEVALUE above 1 shows the Up icon and one below 1 shows the Down icon. Exactly 1
            // leaves the prefab's image unchanged.
            if (float.Parse(drPlayer["RATEVALUE"].ToString()) > 1)
            {
                gTemp02.transform.Find("imgStatWeather").GetComponent<RawImage>().texture = Resources.Load<Texture2D>("Image/BattleObject/Up");
                gTemp02.transform.Find("imgStatWeather").GetComponent<RawImage>().color = new Color(255, 255, 255, 255);
            }
            else if(float.Parse(drPlayer["RATEVALUE"].ToString()) < 1)
            {
                gTemp02.transform.Find("imgStatWeather").GetComponent<RawImage>().texture = Resources.Load<Texture2D>("Image/BattleObject/Down");
                gTemp02.transform.Find("imgStatWeather").GetComponent<RawImage>().color = new Color(255, 255, 255, 255);
            }
            

            // Update keeps these references to read HP and to stop or release the fighter.
            gPrePlayer = gTemp01;
            gScrFightPlayer = _Player;

            gTemp01 = null;

            gTemp01 = Instantiate(preCreature);

            gTemp01.tag = "Enemy";
            gTemp01.layer = 11;
            _clsUtill.BindSpriteCreature(gTemp01, drEnemy["CREATUREIMGINDEX"].ToString(), drEnemy["CREATUREGROUPCODE"].ToString(), -1);
            // Puts the enemy's sprite on the "Enemy" sorting layer.
            gTemp01.GetComponent<SpriteRenderer>().sortingLayerName = "Enemy";
            gTemp01.AddComponent<PolygonCollider2D>();


            gTemp01.AddComponent<CircleCollider2D>();
            gTemp01.transform.position = new Vector2(-20, -7);
            gTemp01.AddComponent<scrFightEnemy>();
            gTemp01.name = "preEnemy";
            gTemp01.GetComponent<CircleCollider2D>().radius = float.Parse(drEnemy["ATKRANGE"].ToString()) / 100;
            gTemp01.GetComponent<CircleCollider2D>().isTrigger = true;
            scrFightEnemy _Enemy = gTemp01.GetComponent<scrFightEnemy>();

            _Enemy.drInfo = drEnemy;
            _Enemy.floatSpeed = float.Parse(drEnemy["SPD"].ToString());
            _Enemy.floatHP = float.Parse(drEnemy["HP"].ToString());
            _Enemy.floatAtk = float.Parse(drEnemy["ATK"].ToString());
            _Enemy.floatDef = float.Parse(drEnemy["DEF"].ToString());
            _Enemy.floatint = float.Parse(drEnemy["INT"].ToString());
            _Enemy.floatAdjAtk = intAdjAttack;
            _Enemy.floatAdjSkill = intAdjSkill;
            _Enemy.jumpVelocity = new Vector2(0, 0);
            _Enemy.strCreType01 = drEnemy["CRETYPE01"].ToString();
            _Enemy.preAttack = (GameObject)Resources.Load("Prefabs/preAttack");
            _Enemy.preSkill = (GameObject)Resources.Load("Prefabs/preSkill");

            gTemp02 = null;

            gTemp02 = Instantiate(preCreatureStat, GameObject.Find("Canvas").transform);
            gTemp02.name = "preCreatureStatEnemy";
            gTemp02.transform.Find("PlayerHp").GetComponent<Slider>().maxValue = float.Parse(drEnemy["HP"].ToString());
            gTemp02.transform.Find("PlayerHp").GetComponent<Slider>().value = float.Parse(drEnemy["HP"].ToString());
            gTemp02.transform.Find("PlayerHp").GetComponent<Slider>().enabled = false;
            gTemp02.transform.Find("txtTitle").GetComponent<Text>().text = drEnemy["USERTITLE"].ToString();
            gTemp02.transform.Find("txtUserId").GetComponent<Text>().text = drEnemy["USERNAME"].ToString();
            _Stat = null;
            _Stat = gTemp02.GetComponent<scrPreCreatureStat>();
            _Stat.goTraceObject = gTemp01;
            if (float.Parse(drEnemy["RATEVALUE"].ToString()) > 1)
            {
                gTemp02.transform.Find("imgStatWeather").GetComponent<RawImage>().texture = Resources.Load<Texture2D>("Image/BattleObject/Up");
                gTemp02.transform.Find("imgStatWeather").GetComponent<RawImage>().color = new Color(255, 255, 255, 255);
            }
            else if (float.Parse(drEnemy["RATEVALUE"].ToString()) < 1)
            {
                gTemp02.transform.Find("imgStatWeather").GetComponent<RawImage>().texture = Resources.Load<Texture2D>("Image/BattleObject/Down");
                gTemp02.transform.Find("imgStatWeather").GetComponent<RawImage>().color = new Color(255, 255, 255, 255);
            }

            gPreEnemy = gTemp01;
            gScrFightEnemy = _Enemy;
        }

        // These steps run whether or not rows came back. The roulette stops, the countdown label
        // starts at "3", and the button is disabled so a second click cannot spawn another pair.
        floatTime = 0;
        isSelectWeather = false;
        txtHelpWeather.text = string.Empty;

        isCountDown = true;
        txtCountDown.text = "3";
        btnWeather.enabled = false;
        // Codes "1" and "6" spawn no effect. Codes "2" to "5" instantiate a particle prefab as a
        // child of the main camera so it stays in view, and keep its ParticleSystem in particle.
        switch (strSelectWeather)
        {
            case "1":
            case "6":
                break;
            case "2":
                GameObject gTemp01 = Instantiate((GameObject)Resources.Load("Prefabs/particleRain"), Camera.main.transform);
                particle = gTemp01.GetComponent<ParticleSystem>();
                break;
            case "3":
                gTemp01 = Instantiate((GameObject)Resources.Load("Prefabs/particleSnow"), Camera.main.transform);
                var main = this.GetComponent<ParticleSystem>().main;
                particle = gTemp01.GetComponent<ParticleSystem>();
                break;
            case "4":
                gTemp01 = Instantiate((GameObject)Resources.Load("Prefabs/particleSand"), Camera.main.transform);
                main = this.GetComponent<ParticleSystem>().main;
                particle = gTemp01.GetComponent<ParticleSystem>();
                particle.name = "particleSand";
                break;
            case "5":
                gTemp01 = Instantiate((GameObject)Resources.Load("Prefabs/particleWind"), Camera.main.transform);
                main = this.GetComponent<ParticleSystem>().main;
                particle = gTemp01.GetComponent<ParticleSystem>();
                particle.name = "particleWind";
                break;
            default:
                break;
        }
        
    }

    void Update()
    {

        // Every 0.08 s intWeather advances, and its remainder by intWeatherCount picks the image
        // and code. For example, with 6 weathers and intWeather at 8, 8 % 6 = 2 selects rain and
        // code "2". A remainder of 0 hides the image and sets code "6". A remainder above 5
        // matches no branch and keeps the previous selection.
        if (isSelectWeather)
        {
            floatTime += Time.deltaTime;

            if (floatTime >= 0.08f)
            {
                intWeather += 1;

                if (intWeather % intWeatherCount <= 0)
                {
                    imgWeather.texture = null;
                    imgWeather.color = new Color(255, 255, 255, 0);
                    strSelectWeather = "6";
                }
                else if (intWeather % intWeatherCount <= 1)
                {
                    imgWeather.texture = Resources.Load<Texture2D>("Image/Weather/sun");
                    imgWeather.color = new Color(255, 255, 255, 255);
                    strSelectWeather = "1";
                }
                else if (intWeather % intWeatherCount <= 2)
                {
                    imgWeather.texture = Resources.Load<Texture2D>("Image/Weather/rain");
                    imgWeather.color = new Color(255, 255, 255, 255);
                    strSelectWeather = "2";
                }
                else if (intWeather % intWeatherCount <= 3)
                {
                    imgWeather.texture = Resources.Load<Texture2D>("Image/Weather/snow");
                    imgWeather.color = new Color(255, 255, 255, 255);
                    strSelectWeather = "3";
                }
                else if (intWeather % intWeatherCount <= 4)
                {
                    imgWeather.texture = Resources.Load<Texture2D>("Image/Weather/sand");
                    imgWeather.color = new Color(255, 255, 255, 255);
                    strSelectWeather = "4";
                }
                else if (intWeather % intWeatherCount <= 5)
                {
                    imgWeather.texture = Resources.Load<Texture2D>("Image/Weather/wind");
                    imgWeather.color = new Color(255, 255, 255, 255);
                    strSelectWeather = "5";
                }

                floatTime = 0;
            }
        }

        // The label ticks once per second through "3", "2", "1", "Start!" and then clears, so the
        // fighters are released about four seconds after the click.
        if (isCountDown)
        {
            floatTime += Time.deltaTime;

            if (floatTime >= 1f)
            {
                if (txtCountDown.text == "1")
                {
                    txtCountDown.text = "Start!";
                }
                else if (txtCountDown.text == "Start!")
                {
                    txtCountDown.text = string.Empty;
                    floatTime = 0;

                    isCountDown = false;
                    isGameStart = true;
                    // Releases both fighters in the same frame and gives each the same upward
                    // velocity of (0, 6).
                    gScrFightPlayer.isStop = false;
                    gScrFightEnemy.isStop = false;
                    gScrFightPlayer.jumpVelocity = new Vector2(0, 6);
                    gScrFightEnemy.jumpVelocity = new Vector2(0, 6);
                }
                else
                {
                    // Parses the current label as a number and shows the next lower value.
                    txtCountDown.text = Convert.ToString(Convert.ToInt16(txtCountDown.text) - 1);
                }

                // Also resets after the start, so floatTime stays 0 through the fight and counts
                // again only once isGameEnd is set.
                floatTime = 0;
            }
        }

        if (isGameStart)
        {
            floatBattleTime += Time.deltaTime;

            // The player's HP is checked first, so both reaching 0 in the same frame counts as a
            // draw. Each defeated creature loses its PolygonCollider2D.
            if (gScrFightPlayer.floatHP <= 0)
            {
                if (gScrFightEnemy.floatHP <= 0)
                {
                    txtCountDown.text = "무승부";
                    // isGameEnd guards the save, and isGameStart is cleared in the same pass, so
                    // the result is written once.
                    if (!isGameEnd)
                    {
                        Destroy(gPrePlayer.GetComponent<PolygonCollider2D>());
                        Destroy(gPreEnemy.GetComponent<PolygonCollider2D>());
                        SaveBattleResult("DRAW");
                    }

                }
                else
                {
                    txtCountDown.text = "패배";
                    if (!isGameEnd)
                    {
                        Destroy(gPrePlayer.GetComponent<PolygonCollider2D>());
                        SaveBattleResult("LOSE");
                    }
                }

                // Freezes both fighters and clears their attack flags so nothing continues after
                // the result.
                isGameStart = false;
                gScrFightPlayer.isStop = true;
                gScrFightEnemy.isStop = true;
                gScrFightPlayer.isAttack = false;
                gScrFightEnemy.isAttack = false;

                isGameEnd = true;
            }
            else if (gScrFightEnemy.floatHP <= 0)
            {
                txtCountDown.text = "승리";
                if (!isGameEnd)
                {
                    Destroy(gPreEnemy.GetComponent<PolygonCollider2D>());
                    SaveBattleResult("WIN");
                }
                isGameStart = false;
                gScrFightPlayer.isStop = true;
                gScrFightEnemy.isStop = true;
                gScrFightPlayer.isAttack = false;
                gScrFightEnemy.isAttack = false;

                isGameEnd = true;
            }
        }

        // More than one second after the end, the exit prompt appears, and a tap or left click
        // loads "scBattle".
        if (isGameEnd)
        {
            floatTime += Time.deltaTime;
            if (floatTime > 1f)
            {
                txtHelpWeather.text = "화면을 터치하여 나가기";

                if (Input.GetMouseButtonDown(0))
                {
                    SceneManager.LoadScene("scBattle");
                }
            }
        }
        else
        {
            // Escape works only before the battle ends. It opens a Yes/No box whose Yes leads to
            // MessageBoxBattleYes and whose No leads to MessageBoxNo.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                this.ModalPanel.MessageBox(null, string.Empty, "대전을 종료하시겠습니까?\r\n종료시 패배하며 상대방 승점이 올라갑니다.", new UnityAction(MessageBoxBattleYes), new UnityAction(MessageBoxNo), null, null, false, "YesNo");
            }
        }
    }

    private void MessageBoxBattleYes()
    {
        // Records a loss and then leaves. This can also run during the roulette, before any
        // creature is loaded.
        SaveBattleResult("LOSE");
        SceneManager.LoadScene("scBattle");
    }

    /// <summary>
    /// Empty handler, so choosing No lets the battle continue unchanged.
    /// </summary>
    private void MessageBoxNo()
    {
    }

    /// <summary>
    /// Writes one battle history row with BATTLESEQ fixed at 1. Battle time is rounded with
    /// Math.Round, which rounds ties to even (12.5 gives 12 and 12.6 gives 13), and ToInt16 caps it
    /// at 32767. If drEnemy was never loaded, the null-conditional sends empty enemy id and
    /// creature number values.
    /// </summary>
    void SaveBattleResult(string strResult)
    {
        DataSet dsTemp01 = new DataSet();
        dsTemp01 = _clsDb.CallProcedure("SP_ucFrmBattle_UPDATE_BattleHistory", new string[] {
            "@PS_USERID|" + clsVar.strUserId,
            "@PI_BATTLESEQ|1",
            "@PS_BATTLERESULT|" + strResult,
            "@PI_BATTLETIME|" + Convert.ToInt16(Math.Round(floatBattleTime, 0)),
            "@PS_ENEMYUSERID|" + drEnemy?["USERID"].ToString(),
            "@PS_ENEMYCREATURENO|" + drEnemy?["CREATURENO"].ToString(),
            "@PS_WEATHERCODE|" + strSelectWeather
        });
    }
}
