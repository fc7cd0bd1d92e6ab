/*
 * Runs a one-on-one race battle in four phases, moved forward in Update by boolean flags: a
 * weather roulette, a three-second countdown, the race, and an exit prompt. Start reads battle
 * settings from the database and scatters obstacles. btnWeather_Click stops the roulette, loads
 * both creatures for the chosen weather code and starts the countdown. During the race, Update
 * drains both creatures' HP, mirrors it to the on-screen sliders and decides the result from each
 * runner's isFinish flag. SaveBattleResult stores the outcome when the race ends or when the
 * player quits with Escape, and the scene then returns to scBattle.
 */
using System;
using System.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class scrBattleRun : MonoBehaviour
{
    public GameObject preObstacle;

    public RawImage imgWeather;
    public Text txtHelpWeather;
    public Text txtCountDown;
    public Button btnWeather;

    public GameObject preCreature;
    public GameObject preCreatureStat;

    /// <summary>
    /// Phase flags; btnWeather_Click and Update switch them in turn so the roulette, countdown,
    /// race and end blocks of Update run one after another.
    /// </summary>
    private bool isSelectWeather;
    private bool isCountDown;
    private bool isGameStart;
    private bool isGameEnd;
    public bool isFinish;
    private DataRow drPlayer;
    private DataRow drEnemy;
    /// <summary>
    /// Weather code sent to the database and used to pick particles; the roulette overwrites it
    /// every 0.08 s, so the value showing at the button press is the one kept. Codes 1 to 5 come
    /// with an image, 6 with none.
    /// </summary>
    private string strSelectWeather = "0";
    /// <summary>
    /// Row count of the first table from Start's query; the roulette cycles intWeather modulo this
    /// count.
    /// </summary>
    private int intWeatherCount;
    private int intWeather;
    /// <summary>
    /// HP drained from both creatures per second of race time, read in Start.
    /// </summary>
    private int intUseHp;
    private float floatBattleTime;
    /// <summary>
    /// Timer shared by the roulette, countdown and end-prompt blocks; it is zeroed on each tick and
    /// when the countdown ends, so the end prompt counts from the moment the race ends.
    /// </summary>
    private float floatTime;
    /// <summary>
    /// Handed to both runners as floatAdjSkill; stays 1 if Start's query returns no rows.
    /// </summary>
    private int intAdjSkill = 1;

    private clsDb _clsDb = new clsDb();
    private clsUtill _clsUtill = new clsUtill();

    ParticleSystem particle;

    private ModalPanel ModalPanel;
    private DisplayManager DisplayManager;

    /// <summary>
    /// Keeps the screen awake for the whole battle and caches the modal and message helpers before
    /// Start runs.
    /// </summary>
    void Awake()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Create the  Modal panel Instance
        this.ModalPanel = ModalPanel.Instance();
        this.DisplayManager = DisplayManager.Instance();
    }

    void Start()
    {
        // Setting Up Resolution
        Screen.SetResolution(1280, 720, true);

        // Table 0 rows count the weather options, table 1 row 0 NAME gives the HP drain per
        // second, table 3 row 0 NAME the skill adjustment; if table 0 is empty the defaults stay
        // (0 options, 0 drain, adjustment 1).
        DataSet ds = new DataSet();
        ds = _clsDb.CallProcedure("SP_ucFrmBattle_SpeedBattleCont", new string[] {
                                "@PS_USERID|" + clsVar.strUserId

                            });
        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
        {
            // 공용변수 세팅
            intWeatherCount = ds.Tables[0].Rows.Count;

            intUseHp = Convert.ToInt16(ds.Tables[1].Rows[0]["NAME"].ToString());

            intAdjSkill = Convert.ToInt16(ds.Tables[3].Rows[0]["NAME"].ToString());
        }

        // Starts the weather roulette on the first Update.
        isSelectWeather = true;

        // OBSTACLE 생성
        for (int i = 0; i <= 15; i++)
        {
            float randomX = Random.Range(14.0f, 135.0f);
            float randomY = Random.Range(4.0f, 8.0f);

            Vector3 creatureLoc = new Vector3(randomX, randomY, 0.0f);

            Instantiate(preObstacle, creatureLoc, Quaternion.identity);
        }
    }

    /// <summary>
    /// The code showing at the press is sent to the database, which returns the player's creature
    /// in table 0 and the opponent in table 1. Each side gets a sprite, colliders, a runner script
    /// with its stats and an HP panel on the Canvas; the roulette then stops and the countdown
    /// begins whether or not rows came back.
    /// </summary>
    public void btnWeather_Click()
    {
        DataSet ds = new DataSet();
        ds = _clsDb.CallProcedure("SP_ucFrmBattle_SpeedBattleCreature", new string[] {
                                "@PS_USERID|" + clsVar.strUserId,
                                "@PI_WEATHERCODE02|" + strSelectWeather
                            });
        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
        {
            drPlayer = ds.Tables[0].Rows[0];
            drEnemy = ds.Tables[1].Rows[0];

            //크리쳐 생성
            GameObject gPlayer = Instantiate(preCreature);
            // The object names prePlayer and preEnemy set below are how Update finds the two
            // runners each frame, so they must match the GameObject.Find calls there.
            gPlayer.tag = "Player";
            gPlayer.layer = 8;
            _clsUtill.BindSpriteCreature(gPlayer, drPlayer["CREATUREIMGINDEX"].ToString(), drPlayer["CREATUREGROUPCODE"].ToString(), 1.0f);
            gPlayer.AddComponent<PolygonCollider2D>();
            gPlayer.AddComponent<CircleCollider2D>();

            // Both runners start from the same point, x 139, y -1.6.
            Vector3 creatureLoc = new Vector2(139.0f, -1.6f);
            gPlayer.transform.position = creatureLoc;

            gPlayer.AddComponent<scrRunPlayer>();
            gPlayer.name = "prePlayer";
            // The circle collider is a trigger and reports overlaps without blocking; the polygon
            // collider stays solid.
            gPlayer.GetComponent<CircleCollider2D>().isTrigger = true;

            scrRunPlayer scrPlayer = gPlayer.GetComponent<scrRunPlayer>();
            scrPlayer.drInfo = drPlayer;
            scrPlayer.floatSpeed = float.Parse(drPlayer["SPD"].ToString());
            scrPlayer.floatHP = float.Parse(drPlayer["HP"].ToString());
            scrPlayer.floatAtk = float.Parse(drPlayer["ATK"].ToString());
            scrPlayer.floatDef = float.Parse(drPlayer["DEF"].ToString());
            scrPlayer.floatint = float.Parse(drPlayer["INT"].ToString());
            scrPlayer.floatAdjSkill = intAdjSkill;
            scrPlayer.jumpVelocity = new Vector2(0f, 5f);

            GameObject gPlayerStat = Instantiate(preCreatureStat, GameObject.Find("Canvas").transform);
            // Update finds this panel by name to refresh the HP bar.
            gPlayerStat.name = "preCreatureStatPlayer";
            // The slider range is the creature's starting HP; the slider is disabled so it cannot
            // be dragged, and Update only writes its value.
            gPlayerStat.transform.Find("PlayerHp").GetComponent<Slider>().maxValue = float.Parse(drPlayer["HP"].ToString());
            gPlayerStat.transform.Find("PlayerHp").GetComponent<Slider>().value = float.Parse(drPlayer["HP"].ToString());
            gPlayerStat.transform.Find("PlayerHp").GetComponent<Slider>().enabled = false;

            gPlayerStat.transform.Find("txtTitle").GetComponent<Text>().text = drPlayer["USERTITLE"].ToString();
            gPlayerStat.transform.Find("txtUserId").GetComponent<Text>().text = drPlayer["USERNAME"].ToString();

            scrPreCreatureStat PlayerStat = gPlayerStat.GetComponent<scrPreCreatureStat>();
            PlayerStat.goTraceObject = gPlayer;
            // 기상특보 반영
            if (float.Parse(drPlayer["RATEVALUE"].ToString()) > 1.0f)
            {
                gPlayerStat.transform.Find("imgStatWeather").GetComponent<RawImage>().texture = Resources.Load("Image/BattleObject/Up") as Texture2D;
                gPlayerStat.transform.Find("imgStatWeather").GetComponent<RawImage>().color = new Color(255f, 255f, 255f, 255f);
            }
            else if (float.Parse(drPlayer["RATEVALUE"].ToString()) < 1.0f)
            {
                gPlayerStat.transform.Find("imgStatWeather").GetComponent<RawImage>().texture = Resources.Load("Image/BattleObject/Down") as Texture2D;
                gPlayerStat.transform.Find("imgStatWeather").GetComponent<RawImage>().color = new Color(255f, 255f, 255f, 255f);
            }

            //Camera 트레이스 반영
            Camera.main.GetComponent<scrCameraTrace>().TraceObject = gPlayer;

            // The same locals are reused to build the enemy side.
            gPlayer = null;
            //크리쳐 생성
            gPlayer = Instantiate(preCreature);
            gPlayer.tag = "Enemy";
            gPlayer.layer = 8;
            _clsUtill.BindSpriteCreature(gPlayer, drEnemy["CREATUREIMGINDEX"].ToString(), drEnemy["CREATUREGROUPCODE"].ToString(), 1.0f);
            // The enemy gets its own sorting layer, so the two sprites overlapping at the shared
            // start point draw in a fixed order.
            gPlayer.GetComponent<SpriteRenderer>().sortingLayerName = "Enemy";

            gPlayer.AddComponent<PolygonCollider2D>();
            gPlayer.AddComponent<CircleCollider2D>();

            creatureLoc = new Vector2(139.0f, -1.6f);
            gPlayer.transform.position = creatureLoc;

            gPlayer.AddComponent<scrRunEnemy>();
            gPlayer.name = "preEnemy";
            gPlayer.GetComponent<CircleCollider2D>().isTrigger = true;

            scrRunEnemy scrEnemy = gPlayer.GetComponent<scrRunEnemy>();
            scrEnemy.drInfo = drEnemy;
            scrEnemy.floatSpeed = float.Parse(drEnemy["SPD"].ToString());
            scrEnemy.floatHP = float.Parse(drEnemy["HP"].ToString());
            scrEnemy.floatAtk = float.Parse(drEnemy["ATK"].ToString());
            scrEnemy.floatDef = float.Parse(drEnemy["DEF"].ToString());
            // The enemy's INT goes through int.Parse, which accepts only whole-number text, while
            // the player's INT is parsed as a float.
            scrEnemy.intInt = int.Parse(drEnemy["INT"].ToString());
            scrEnemy.floatAdjSkill = intAdjSkill;
            scrEnemy.jumpVelocity = new Vector2(0f, 5f);

            gPlayerStat = null;
            gPlayerStat = Instantiate(preCreatureStat, GameObject.Find("Canvas").transform);
            gPlayerStat.name = "preCreatureStatEnemy";
            gPlayerStat.transform.Find("PlayerHp").GetComponent<Slider>().maxValue = float.Parse(drEnemy["HP"].ToString());
            gPlayerStat.transform.Find("PlayerHp").GetComponent<Slider>().value = float.Parse(drEnemy["HP"].ToString());
            gPlayerStat.transform.Find("PlayerHp").GetComponent<Slider>().enabled = false;

            gPlayerStat.transform.Find("txtTitle").GetComponent<Text>().text = drEnemy["USERTITLE"].ToString();
            gPlayerStat.transform.Find("txtUserId").GetComponent<Text>().text = drEnemy["USERNAME"].ToString();

            PlayerStat = null;
            PlayerStat = gPlayerStat.GetComponent<scrPreCreatureStat>();
            PlayerStat.goTraceObject = gPlayer;
            // 기상특보 반영
            if (float.Parse(drEnemy["RATEVALUE"].ToString()) > 1.0f)
            {
                gPlayerStat.transform.Find("imgStatWeather").GetComponent<RawImage>().texture = Resources.Load("Image/BattleObject/Up") as Texture2D;
                gPlayerStat.transform.Find("imgStatWeather").GetComponent<RawImage>().color = new Color(255f, 255f, 255f, 255f);
            }
            else if (float.Parse(drEnemy["RATEVALUE"].ToString()) < 1.0f)
            {
                gPlayerStat.transform.Find("imgStatWeather").GetComponent<RawImage>().texture = Resources.Load("Image/BattleObject/Down") as Texture2D;
                gPlayerStat.transform.Find("imgStatWeather").GetComponent<RawImage>().color = new Color(255f, 255f, 255f, 255f);
            }
        }

        // Resets the shared timer so the first countdown step waits a full second.
        floatTime = 0;
        isSelectWeather = false;

        txtHelpWeather.text = string.Empty;
        isCountDown = true;
        txtCountDown.text = "3";
        // Disables the button so the weather cannot be picked twice.
        btnWeather.enabled = false;

        // Codes 1 and 6 add no effect; codes 2 to 5 spawn a particle prefab as a child of the main
        // camera so the effect moves with the view, and keep its ParticleSystem in particle.
        switch (strSelectWeather)
        {
            // 맑음
            case "1":
            case "6":
                break;

            case "2":
                GameObject particleRain = Instantiate(Resources.Load("Prefabs/particleRain") as GameObject, Camera.main.transform);
                particle = particleRain.GetComponent<ParticleSystem>();
                break;

            case "3":
                //눈
                GameObject particleSnow = Instantiate(Resources.Load("Prefabs/particleSnow") as GameObject, Camera.main.transform);
                ParticleSystem.MainModule mmSnow = base.GetComponent<ParticleSystem>().main;

                particle = particleSnow.GetComponent<ParticleSystem>();
                break;

            case "4":
                //모래바람
                GameObject particleSand = Instantiate(Resources.Load("Prefabs/particleSand") as GameObject, Camera.main.transform); // 이미지 불러와서 파티클 시스템에 추가
                ParticleSystem.MainModule mmSand = base.GetComponent<ParticleSystem>().main;

                particle = particleSand.GetComponent<ParticleSystem>();
                // Setting a component's name renames its GameObject.
                particle.name = "particleSand";
                break;

            case "5":
                //강풍

                GameObject particleWind = Instantiate(Resources.Load("Prefabs/particleWind") as GameObject, Camera.main.transform); // 이미지 불러와서 파티클 시스템에 추가
                ParticleSystem.MainModule mmWind = base.GetComponent<ParticleSystem>().main;

                particle = particleWind.GetComponent<ParticleSystem>();
                particle.name = "particleWind";

                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Roulette: every 0.08 s intWeather steps by one, and its remainder by intWeatherCount
        // picks the weather. With 6 options, intWeather 7 gives 7 % 6 = 1, which shows the sun and
        // sets code 1; remainder 0 clears the image and sets code 6.
        if (isSelectWeather)
        {
            floatTime += Time.deltaTime;

            if (floatTime >= 0.08f)
            {
                intWeather = intWeather + 1;

                // The <= tests act as equality because lower remainders are caught by earlier
                // branches; a remainder above 5 matches none and keeps the previous weather.
                if (intWeather % intWeatherCount <= 0)
                {
                    imgWeather.texture = null;
                    // Alpha 0 hides the empty image.
                    imgWeather.color = new Color(255f, 255f, 255f, 0f);
                    strSelectWeather = "6";
                }
                else if (intWeather % intWeatherCount <= 1)
                {
                    imgWeather.texture = Resources.Load("Image/Weather/sun") as Texture2D;
                    imgWeather.color = new Color(255f, 255f, 255f, 255f);
                    strSelectWeather = "1";
                }
                else if (intWeather % intWeatherCount <= 2)
                {
                    imgWeather.texture = Resources.Load("Image/Weather/rain") as Texture2D;
                    imgWeather.color = new Color(255f, 255f, 255f, 255f);
                    strSelectWeather = "2";
                }
                else if (intWeather % intWeatherCount <= 3)
                {
                    imgWeather.texture = Resources.Load("Image/Weather/snow") as Texture2D;
                    imgWeather.color = new Color(255f, 255f, 255f, 255f);
                    strSelectWeather = "3";
                }
                else if (intWeather % intWeatherCount <= 4)
                {
                    imgWeather.texture = Resources.Load("Image/Weather/sand") as Texture2D;
                    imgWeather.color = new Color(255f, 255f, 255f, 255f);
                    strSelectWeather = "4";
                }
                else if (intWeather % intWeatherCount <= 5)
                {
                    imgWeather.texture = Resources.Load("Image/Weather/wind") as Texture2D;
                    imgWeather.color = new Color(255f, 255f, 255f, 255f);
                    strSelectWeather = "5";
                }

                floatTime = 0;
            }
        }

        // Countdown: once per second the text goes 3, 2, 1, Start!, then blank, and only then does
        // the race begin.
        if (isCountDown)
        {
            floatTime += Time.deltaTime;

            if (floatTime >= 1.0f)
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
                }
                else
                {
                    // Numeric text is parsed and lowered by one, so 3 becomes 2.
                    txtCountDown.text = Convert.ToString(Convert.ToInt16(txtCountDown.text) - 1);
                }

                floatTime = 0;
            }
        }

        // Race: runs every frame until a runner finishes and looks up both runners and both HP
        // panels by name each time.
        if (isGameStart)
        {
            GameObject goPlayer = GameObject.Find("prePlayer");
            GameObject goEnemy = GameObject.Find("preEnemy");
            scrRunPlayer scrPlayer = goPlayer.GetComponent<scrRunPlayer>();
            scrRunEnemy scrEnemy = goEnemy.GetComponent<scrRunEnemy>();

            floatBattleTime += Time.deltaTime;

            // Releases both runners and enables attacks every frame while the race lasts.
            scrPlayer.isStop = false;
            scrEnemy.isStop = false;
            scrPlayer.isAttack = true;
            scrEnemy.isAttack = true;

            // The drain scales with frame time and totals intUseHp per second; with intUseHp 2 and
            // a 0.02 s frame, each creature loses 0.04 HP.
            scrPlayer.floatHP = scrPlayer.floatHP - (intUseHp * Time.deltaTime);
            scrEnemy.floatHP = scrEnemy.floatHP - (intUseHp * Time.deltaTime);

            GameObject.Find("preCreatureStatPlayer").transform.Find("PlayerHp").GetComponent<Slider>().value = scrPlayer.floatHP;
            GameObject.Find("preCreatureStatEnemy").transform.Find("PlayerHp").GetComponent<Slider>().value = scrEnemy.floatHP;

            // The player's flag is checked first: both finished is a draw, only the player a win,
            // only the enemy a loss.
            if (scrPlayer.isFinish)
            {
                if (scrEnemy.isFinish)
                {
                    txtCountDown.text = "무승부";

                    // The isGameEnd guard makes sure the result is written only once.
                    if (!isGameEnd)
                    {
                        SaveBattleResult("DRAW");
                    }
                }
                else
                {
                    txtCountDown.text = "승리";

                    if (!isGameEnd)
                    {
                        SaveBattleResult("WIN");
                    }
                }

                txtCountDown.alignment = TextAnchor.MiddleLeft;

                // Clearing isGameStart stops this block from running again, and both runners are
                // halted.
                isGameStart = false;
                scrPlayer.isStop = true;
                scrEnemy.isStop = true;
                scrPlayer.isAttack = false;
                scrEnemy.isAttack = false;
                isGameEnd = true;
            }
            else if (scrEnemy.isFinish)
            {
                txtCountDown.alignment = TextAnchor.MiddleLeft;

                txtCountDown.text = "패배";

                if (!isGameEnd)
                {
                    SaveBattleResult("LOSE");
                }

                isGameStart = false;
                scrPlayer.isStop = true;
                scrEnemy.isStop = true;
                scrPlayer.isAttack = false;
                scrEnemy.isAttack = false;
                isGameEnd = true;
            }
        }

        // End prompt: one second after the race ends the exit hint appears, and mouse button 0
        // going down returns to scBattle.
        if (isGameEnd)
        {
            floatTime += Time.deltaTime;

            if (floatTime > 1.0f)
            {
                txtHelpWeather.text = "화면을 터치하여 나가기";
                if (Input.GetMouseButtonDown(0))
                {
                    SceneManager.LoadScene("scBattle");
                }
            }
        } else
        {
            // Before the race ends, Escape asks for confirmation; yes records a loss and leaves,
            // no does nothing.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                this.ModalPanel.MessageBox(
                           null,
                           string.Empty,
                           "대전을 종료하시겠습니까?\r\n종료시 패배하며 상대방 승점이 올라갑니다.",
                           MessageBoxBattleYes,
                           MessageBoxNo,
                           null, null,
                           false, "YesNo");
            }
        }

    }

    /// <summary>
    /// Quitting counts as a loss, and the loss is saved before the scene changes.
    /// </summary>
    void MessageBoxBattleYes()
    {
        SaveBattleResult("LOSE");
        SceneManager.LoadScene("scBattle");
    }

    void MessageBoxNo()
    {
    }

    /// <summary>
    /// Battle time goes through Math.Round, which rounds halves to even, so 12.6 s sends 13 and
    /// 12.5 s sends 12. If no opponent is loaded yet, as with Escape during the roulette, drEnemy
    /// is null, the ?. operator yields null, and the enemy parameters are sent with empty values.
    /// </summary>
    void SaveBattleResult(string strResult)
    {
        DataSet ds = new DataSet();
        ds = _clsDb.CallProcedure("SP_ucFrmBattle_UPDATE_BattleHistory", new string[] {
                                "@PS_USERID|" + clsVar.strUserId,
                                "@PI_BATTLESEQ|" + "1",
                                "@PS_BATTLERESULT|" + strResult,
                                "@PI_BATTLETIME|" + Convert.ToInt16(System.Math.Round(floatBattleTime)),
                                "@PS_ENEMYUSERID|" + drEnemy?["USERID"].ToString(),
                                "@PS_ENEMYCREATURENO|" + drEnemy?["CREATURENO"].ToString(),
                                "@PS_WEATHERCODE|" + strSelectWeather
                            });
    }
}
