/*
 * Runs one stage battle scene. Start queries the database for the user's battle settings and the
 * stage's creatures, sets the weather icon and particles, and spawns one enemy plus one player
 * creature per returned row, each with a stat panel on the Canvas, keeping them in gGoEnemy and
 * gGoPlayer. Update sums the live HP of each side every frame, decides win, loss or draw once a
 * side reaches zero, saves the result once through SaveStageResult, and waits for a tap to return
 * to scStage. Escape before the end opens a Yes/No box whose Yes records a loss and leaves.
 */
using System;
using UnityEngine;
using System.Data;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class scrStageBattle : MonoBehaviour {
    /// <summary>
    /// Static, so the value keeps across scene loads; Start passes it to the creature query and
    /// SaveStageResult stores it with the result.
    /// </summary>
    public static string strStageCode = string.Empty;
    private clsDb _clsDb                      = new clsDb();
    private clsUtill _clsUtill                = new clsUtill();
    public RawImage imgWeather                = null;
    public Text txtHelpWeather                = null;
    public Text txtCountDown                  = null;

    public GameObject preCreature               = null;
    public GameObject preCreatureStat           = null;

    private bool isSelectWeather              = false;
    private bool isCountDown                  = false;
    private bool isGameStart                  = false;
    private bool isGameEnd                    = false;
    public bool isFinish                      = false;

    private DataRow drPlayer                  = null;
    private DataRow drAlie                    = null;
    private DataRow drEnemy                   = null;

    private int intWeatherCount               = 0;
    private int intWeather                    = 0;
    private int intUseHp                      = 0;
    /// <summary>
    /// Attack and skill multipliers default to 1 and are replaced only when the settings query
    /// returns rows; every spawned creature copies them.
    /// </summary>
    private int intAdjAttack                  = 1;
    private int intAdjSkill                   = 1;
    /// <summary>
    /// Seconds since the scene began, accumulated every frame; rounded and saved as the stage time
    /// when the result is recorded.
    /// </summary>
    private float floatBattleTime             = 0f;
    /// <summary>
    /// Seconds since the battle ended; the exit prompt and tap-to-leave become active once it
    /// passes 1.
    /// </summary>
    private float floatTime                   = 0f;

    private ParticleSystem particle        = null;
    
    /// <summary>
    /// The arrays start empty so Update's HP loops add nothing when Start spawned no creatures;
    /// both sides then total 0 and the battle ends as a draw on the first frame.
    /// </summary>
    GameObject[] gGoPlayer = new GameObject[0];
    GameObject[] gGoEnemy = new GameObject[0];

    private ModalPanel ModalPanel            = null;
    private DisplayManager DisplayManager                  = null;

    void Awake() {
        // With vSync off, Application.targetFrameRate alone caps rendering at 60 frames per
        // second.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;

        ModalPanel = ModalPanel.Instance();
        DisplayManager = DisplayManager.Instance();
    }   

    // Use this for initialization
    void Start () {
        Camera.main.GetComponent<scrCameraTrace02>().floatFixedY = 5f;

        // Forces a 1280 by 720 fullscreen window before the battle objects are created.
        Screen.SetResolution(1280, 720, true);

        DataSet dataSet = new DataSet();
        // Parameters are passed as name|value strings. From this result only the row count of
        // table 0 and the NAME column of the first rows of tables 2 and 3 are used.
        dataSet = _clsDb.CallProcedure("SP_ucFrmBattle_FightBattleCont", new string[] { "@PS_USERID|" + clsVar.strUserId });

        if(dataSet != null)
        {
            if (dataSet.Tables.Count > 0) {
                if (dataSet.Tables[0].Rows.Count > 0) {
                    intWeatherCount = dataSet.Tables[0].Rows.Count;
                    // These lookups read tables 2 and 3 whenever table 0 has rows, so the
                    // procedure must then return at least four tables, each with a row; NAME must
                    // be integer text within Int16 range or Convert throws.
                    intAdjAttack = Convert.ToInt16(dataSet.Tables[2].Rows[0]["NAME"].ToString());
                    intAdjSkill = Convert.ToInt16(dataSet.Tables[3].Rows[0]["NAME"].ToString());
                }
            }
        }

        dataSet = null;
        // Second query: table 0 holds one row per player creature and the first row of table 1 the
        // enemy, including the stage weather code; nothing is spawned unless table 0 has at least
        // one row.
        dataSet = _clsDb.CallProcedure("SP_ucFrmStage_FightBattleCreature", new string[] { "@PS_USERID|" + clsVar.strUserId, "@PS_STAGECODE|" + strStageCode });

        if(dataSet != null) {
            if (dataSet.Tables.Count > 0) {
                if (dataSet.Tables[0].Rows.Count > 0) {
                    string weatherCode = dataSet.Tables[1].Rows[0]["WEATHERCODE"].ToString();
                    if (weatherCode == "6") {
                        imgWeather.texture = null;
                        // Code 6 clears the texture and sets alpha 0, hiding the weather icon;
                        // codes 1 to 5 load a texture with an alpha of 255, well above the 0 to 1
                        // range, so the icon shows fully. Any other code leaves the image as set
                        // in the scene.
                        imgWeather.color = new Color(255f, 255f, 255f, 0f);
                    } else if (weatherCode == "1") {
                        imgWeather.texture = Resources.Load<Texture2D>("Image/Weather/sun");
                        imgWeather.color = new Color(255f, 255f, 255f, 255f);
                    } else if (weatherCode == "2") {
                        imgWeather.texture = Resources.Load<Texture2D>("Image/Weather/rain");
                        imgWeather.color = new Color(255f, 255f, 255f, 255f);
                    } else if (weatherCode == "3") {
                        imgWeather.texture = Resources.Load<Texture2D>("Image/Weather/snow");
                        imgWeather.color = new Color(255f, 255f, 255f, 255f);
                    } else if (weatherCode == "4") {
                        imgWeather.texture = Resources.Load<Texture2D>("Image/Weather/sand");
                        imgWeather.color = new Color(255f, 255f, 255f, 255f);
                    } else if (weatherCode == "5") {
                        imgWeather.texture = Resources.Load<Texture2D>("Image/Weather/wind");
                        imgWeather.color = new Color(255f, 255f, 255f, 255f);
                    }

                    switch (weatherCode) {
                        case "2":
                            // Weather codes 2 to 5 also spawn a particle prefab as a child of the
                            // main camera so the effect follows the view; codes 1 and 6 have no
                            // particles. The spawned system is kept in particle.
                            GameObject goRain = Instantiate((GameObject)Resources.Load("Prefabs/particleRain"), Camera.main.transform);
                            particle = goRain.GetComponent<ParticleSystem>();
                            break;
                        case "3":
                            GameObject goSnow = Instantiate((GameObject)Resources.Load("Prefabs/particleSnow"), Camera.main.transform);
                            ParticleSystem.MainModule mainSnow = gameObject.GetComponent<ParticleSystem>().main;
                            particle = goSnow.GetComponent<ParticleSystem>();
                            break;
                        case "4":
                            GameObject goSand = Instantiate((GameObject)Resources.Load("Prefabs/particleSand"), Camera.main.transform);
                            ParticleSystem.MainModule mainSand = gameObject.GetComponent<ParticleSystem>().main;
                            particle = goSand.GetComponent<ParticleSystem>();
                            particle.name = "particleSand";
                            break;
                        case "5":
                            GameObject goWind = Instantiate((GameObject)Resources.Load("Prefabs/particleWind"), Camera.main.transform);
                            ParticleSystem.MainModule mainWind = gameObject.GetComponent<ParticleSystem>().main;
                            particle = goWind.GetComponent<ParticleSystem>();
                            particle.name = "particleWind";
                            break;
                    }

                    // The enemy uses the first row of table 1, the same row that supplied the
                    // weather code.
                    drEnemy = dataSet.Tables[1].Rows[0];

                    //적군
                    GameObject EnemyBattleObj = null;

                    // The enemy starts at x 10 with z 1, tagged Enemy on layer 11, and its x scale
                    // of -100 mirrors it horizontally.
                    EnemyBattleObj = Instantiate(preCreature, new Vector3(10f, 0f, 1f), new Quaternion());
                    EnemyBattleObj.tag = "Enemy";
                    EnemyBattleObj.layer = 11;
                    _clsUtill.BindSpriteCreature(EnemyBattleObj, drEnemy["CREATUREIMGINDEX"].ToString(), drEnemy["CREATUREGROUPCODE"].ToString(), -1f);

                    EnemyBattleObj.transform.localScale = new Vector3(-100f, 100f, 1f);

                    EnemyBattleObj.GetComponent<SpriteRenderer>().sortingLayerName = "Enemy";

                    EnemyBattleObj.AddComponent<CircleCollider2D>();
                    EnemyBattleObj.AddComponent<scrStageEnemy>();

                    EnemyBattleObj.name = "preEnemy";
                    // The trigger circle stands for attack range: ATKRANGE is divided by 100, so
                    // an ATKRANGE of 150 gives a radius of 1.5 units.
                    EnemyBattleObj.GetComponent<CircleCollider2D>().radius = (float.Parse(drEnemy["ATKRANGE"].ToString()) / 100);
                    EnemyBattleObj.GetComponent<CircleCollider2D>().isTrigger = true;

                    scrStageEnemy goStageEnemy = EnemyBattleObj.GetComponent<scrStageEnemy>();
                    goStageEnemy.drInfo = drEnemy;
                    goStageEnemy.floatSpeed = float.Parse(drEnemy["SPD"].ToString());
                    goStageEnemy.floatHP = float.Parse(drEnemy["HP"].ToString());
                    goStageEnemy.floatAtk = float.Parse(drEnemy["ATK"].ToString());
                    goStageEnemy.floatDef = float.Parse(drEnemy["DEF"].ToString());
                    goStageEnemy.floatint = float.Parse(drEnemy["INT"].ToString());
                    // Stats are parsed from the row text with float.Parse, so each column must
                    // hold a number in the current culture's format or Start throws.
                    goStageEnemy.floatAdjAtk = intAdjAttack;
                    goStageEnemy.floatAdjSkill = intAdjSkill;
                    // The enemy gets a jump velocity of 10 on y; players get 6.
                    goStageEnemy.jumpVelocity = new Vector2(0, 10);
                    goStageEnemy.strCreType01 = drEnemy["CRETYPE01"].ToString();
                    goStageEnemy.preAttack = (GameObject)Resources.Load("Prefabs/preAttack");
                    goStageEnemy.preSkill = (GameObject)Resources.Load("Prefabs/preSkill");
                    goStageEnemy.isStop = false;
                    EnemyBattleObj.AddComponent<PolygonCollider2D>();

                    // The stat panel is parented to the Canvas and given the creature as
                    // goTraceObject, so scrPreCreatureStat places it 110 pixels above that
                    // creature's screen position each frame.
                    GameObject goPreCreatureStatEnemy = Instantiate(preCreatureStat, GameObject.Find("Canvas").transform);
                    goPreCreatureStatEnemy.name = "preCreatureStatEnemy";
                    goPreCreatureStatEnemy.transform.Find("PlayerHp").GetComponent<Slider>().maxValue = float.Parse(drEnemy["HP"].ToString());
                    goPreCreatureStatEnemy.transform.Find("PlayerHp").GetComponent<Slider>().value = float.Parse(drEnemy["HP"].ToString());
                    // The HP slider starts full at the creature's HP; disabling the Slider
                    // component keeps it from taking user input.
                    goPreCreatureStatEnemy.transform.Find("PlayerHp").GetComponent<Slider>().enabled = false;
                    goPreCreatureStatEnemy.transform.Find("txtTitle").GetComponent<Text>().text = drEnemy["CREATURETITLE"].ToString();
                    goPreCreatureStatEnemy.transform.Find("txtUserId").GetComponent<Text>().text = drEnemy["CREATURENAME"].ToString();
                    scrPreCreatureStat goPreCreatureStatEnemyMove = goPreCreatureStatEnemy.GetComponent<scrPreCreatureStat>();
                    goPreCreatureStatEnemyMove.goTraceObject = EnemyBattleObj;


                    // RATEVALUE above 1 shows the Up icon and below 1 the Down icon; exactly 1
                    // leaves the icon as the prefab has it.
                    if (float.Parse(drEnemy["RATEVALUE"].ToString()) > 1)
                    {
                        goPreCreatureStatEnemy.transform.Find("imgStatWeather").GetComponent<RawImage>().texture = Resources.Load<Texture2D>("Image/BattleObject/Up");
                        goPreCreatureStatEnemy.transform.Find("imgStatWeather").GetComponent<RawImage>().color = new Color(255f, 255f, 255f, 255f);

                    } else if (float.Parse(drEnemy["RATEVALUE"].ToString()) < 1)
                    {
                        goPreCreatureStatEnemy.transform.Find("imgStatWeather").GetComponent<RawImage>().texture = Resources.Load<Texture2D>("Image/BattleObject/Down");
                        goPreCreatureStatEnemy.transform.Find("imgStatWeather").GetComponent<RawImage>().color = new Color(255f, 255f, 255f, 255f);
                    }

                    // The enemy side has one member, the object just built.
                    gGoEnemy = new GameObject[1];
                    gGoEnemy[0] = EnemyBattleObj;

                    //플레이어
                    gGoPlayer = new GameObject[dataSet.Tables[0].Rows.Count];
                    // One player creature is built per row of table 0, tagged Player on layer 8
                    // and named prePlayer plus the row index; the EnemyBattleObj local is reused
                    // to hold each one.
                    for(int nRow = 0; nRow < dataSet.Tables[0].Rows.Count; nRow++) {
                        drPlayer = dataSet.Tables[0].Rows[nRow];

                        EnemyBattleObj = null;

                        // Players are spaced 0.5 units apart leftward from x 100: row 0 at 100,
                        // row 2 at 99.
                        EnemyBattleObj = Instantiate(preCreature, new Vector3(100f + -0.5f * nRow, 0f), new Quaternion());
                        EnemyBattleObj.tag = "Player";
                        EnemyBattleObj.layer = 8;
                        _clsUtill.BindSpriteCreature(EnemyBattleObj, drPlayer["CREATUREIMGINDEX"].ToString(), drPlayer["CREATUREGROUPCODE"].ToString(), 1f);

                        EnemyBattleObj.AddComponent<PolygonCollider2D>();
                        EnemyBattleObj.AddComponent<CircleCollider2D>();
                        EnemyBattleObj.AddComponent<scrStagePlayer>();

                        EnemyBattleObj.name = "prePlayer" + nRow.ToString();
                        EnemyBattleObj.GetComponent<CircleCollider2D>().radius = (float.Parse(drPlayer["ATKRANGE"].ToString()) / 100);
                        EnemyBattleObj.GetComponent<CircleCollider2D>().isTrigger = true;

                        scrStagePlayer goStagePlayer = EnemyBattleObj.GetComponent<scrStagePlayer>();
                        goStagePlayer.drInfo = drPlayer;
                        goStagePlayer.floatSpeed = float.Parse(drPlayer["SPD"].ToString());
                        goStagePlayer.floatHP = float.Parse(drPlayer["HP"].ToString());
                        goStagePlayer.floatAtk = float.Parse(drPlayer["ATK"].ToString());
                        goStagePlayer.floatDef = float.Parse(drPlayer["DEF"].ToString());
                        goStagePlayer.floatint = float.Parse(drPlayer["INT"].ToString());
                        goStagePlayer.floatAdjAtk = intAdjAttack;
                        goStagePlayer.floatAdjSkill = intAdjSkill;
                        goStagePlayer.strCreType01 = drPlayer["CRETYPE01"].ToString();
                        goStagePlayer.preAttack = (GameObject)Resources.Load("Prefabs/preAttack");
                        goStagePlayer.preSkill = (GameObject)Resources.Load("Prefabs/preSkill");
                        goStagePlayer.isStop = false;
                        goStagePlayer.jumpVelocity = new Vector2(0, 6);

                        goPreCreatureStatEnemy = null;
                        goPreCreatureStatEnemy = Instantiate(preCreatureStat, GameObject.Find("Canvas").transform);

                        goPreCreatureStatEnemy.name = "preCreatureStatPlayer" + nRow.ToString();
                        goPreCreatureStatEnemy.transform.Find("PlayerHp").GetComponent<Slider>().maxValue = float.Parse(drPlayer["HP"].ToString());
                        goPreCreatureStatEnemy.transform.Find("PlayerHp").GetComponent<Slider>().value = float.Parse(drPlayer["HP"].ToString());
                        goPreCreatureStatEnemy.transform.Find("PlayerHp").GetComponent<Slider>().enabled = false;
                        // Player panels show the owning user's title and name, where the enemy
                        // panel shows the creature's own.
                        goPreCreatureStatEnemy.transform.Find("txtTitle").GetComponent<Text>().text = drPlayer["USERTITLE"].ToString();
                        goPreCreatureStatEnemy.transform.Find("txtUserId").GetComponent<Text>().text = drPlayer["USERNAME"].ToString();
                        goPreCreatureStatEnemyMove = null;
                        goPreCreatureStatEnemyMove = goPreCreatureStatEnemy.GetComponent<scrPreCreatureStat>();
                        goPreCreatureStatEnemyMove.goTraceObject = EnemyBattleObj;

                        if (float.Parse(drPlayer["RATEVALUE"].ToString()) > 1)
                        {
                            goPreCreatureStatEnemy.transform.Find("imgStatWeather").GetComponent<RawImage>().texture = Resources.Load<Texture2D>("Image/BattleObject/Up");
                            goPreCreatureStatEnemy.transform.Find("imgStatWeather").GetComponent<RawImage>().color = new Color(255f, 255f, 255f, 255f);

                        } else if (float.Parse(drPlayer["RATEVALUE"].ToString()) < 1)
                        {
                            goPreCreatureStatEnemy.transform.Find("imgStatWeather").GetComponent<RawImage>().texture = Resources.Load<Texture2D>("Image/BattleObject/Down");
                            goPreCreatureStatEnemy.transform.Find("imgStatWeather").GetComponent<RawImage>().color = new Color(255f, 255f, 255f, 255f);
                        }

                        // Each slot holds its row's creature; once a creature is destroyed,
                        // Unity's null comparison treats the slot as null and Update counts it as
                        // zero HP.
                        gGoPlayer[nRow] = EnemyBattleObj;
                    }                  
                }
            }          
        }
    }

	// Update is called once per frame
	void Update () {
        // Keeps counting after the battle ends; the stored time is the value at the moment the
        // result is saved, on the ending frame or when the player quits.
        floatBattleTime += Time.deltaTime;

        float floatAlieHp = 0;
        // Sums HP of living players; null slots and creatures at or below 0 HP add nothing, so a
        // player at -20 HP does not lower the total.
        for(int nRow = 0; nRow < gGoPlayer.Length; nRow++) {
            if(gGoPlayer[nRow] == null) {
                floatAlieHp = floatAlieHp + 0;
            }else if(gGoPlayer[nRow].GetComponent<scrStagePlayer>().floatHP <= 0) {
                floatAlieHp = floatAlieHp + 0;
            } else {
                // While a player still lives and the camera has no target, it is pointed at
                // whichever Player-tagged object FindGameObjectWithTag returns, which need not be
                // a living one.
                if(Camera.main.GetComponent<scrCameraTrace02>().TraceObject == null) {
                    Camera.main.GetComponent<scrCameraTrace02>().TraceObject = GameObject.FindGameObjectWithTag("Player");
                }

                floatAlieHp = floatAlieHp + gGoPlayer[nRow].GetComponent<scrStagePlayer>().floatHP;
            }
        }

        // Once every player is down, the camera is pointed at an Enemy-tagged object each frame.
        if(floatAlieHp <= 0) {
            Camera.main.GetComponent<scrCameraTrace02>().TraceObject = GameObject.FindGameObjectWithTag("Enemy");
        }

        float floatEnemyHp = 0;
        for (int nRow = 0; nRow < gGoEnemy.Length; nRow++) {
            if (gGoEnemy[nRow] == null || gGoEnemy[nRow].GetComponent<scrStageEnemy>().floatHP <= 0) {
                floatEnemyHp = floatEnemyHp + 0;
            } else {
                floatEnemyHp = floatEnemyHp + gGoEnemy[nRow].GetComponent<scrStageEnemy>().floatHP;
            }
        }

        // The player check comes first: both sides at 0 is a draw (무승부), only players at 0 a loss
        // (패배), otherwise enemies at 0 a win (승리). These checks repeat every frame after the end,
        // keeping the label set.
        if(floatAlieHp <= 0) {
            if(floatEnemyHp <= 0) {
                txtCountDown.text = "무승부";

                // isGameEnd is still false only on the first ending frame, so each outcome is
                // saved once.
                if (!isGameEnd)
                    SaveStageResult("DRAW");
            } else {
                txtCountDown.text = "패배";

                if (!isGameEnd)
                    SaveStageResult("LOSE");
            }
            isGameStart = false;
            isGameEnd = true;
        } else if(floatEnemyHp <= 0) {
            txtCountDown.text = "승리";

            if (!isGameEnd)
                SaveStageResult("WIN");

            isGameStart = false;
            isGameEnd = true;
        } 

        // After the end, Escape is ignored; after 1 second the prompt reads "Touch the screen to
        // exit" and mouse button 0 going down loads scStage.
        if (isGameEnd) {
            floatTime += Time.deltaTime;

            if (floatTime > 1f) {
                txtHelpWeather.text = "화면을 터치하여 나가기";

                if (Input.GetMouseButtonDown(0)) {
                    SceneManager.LoadScene("scStage");
                }
            }
        } else {
            // During the battle, releasing Escape asks "Leave the danger zone?" with Yes and No
            // wired to MessageBoxYes and MessageBoxNo.
            if(Input.GetKeyUp(KeyCode.Escape)) {
                ModalPanel.MessageBox(null, string.Empty, "위험구역을 벗어나시겠습니까?", MessageBoxYes, MessageBoxNo, null, null, false, "YesNo");
            }
        }
    }

    /// <summary>
    /// Quitting counts as a loss: the result is saved before leaving for scStage.
    /// </summary>
    void MessageBoxYes() {
        SaveStageResult("LOSE");
        SceneManager.LoadScene("scStage");
    }

    /// <summary>
    /// No does nothing, so the battle continues as before.
    /// </summary>
    void MessageBoxNo() {

    }

    /// <summary>
    /// Records the outcome with user id, stage code, result text and battle time rounded to whole
    /// seconds; Math.Round rounds halves to even, so 42.5 s is stored as 42. The value must fit
    /// Int16 (up to 32767 s) or Convert.ToInt16 throws.
    /// </summary>
    void SaveStageResult(string strResult) {
        DataSet dataSet = new DataSet();
        dataSet = _clsDb.CallProcedure("SP_ucFrmStage_Insert_StageHistory", new string[] { "@PS_USERID|" + clsVar.strUserId,
                                                                                                             "@PS_STAGECODE|" + strStageCode,
                                                                                                             "@PS_STAGERESULT|" + strResult,
                                                                                                             "@PI_STAGETIME|" + Convert.ToInt16(Math.Round(floatBattleTime)) });
    }
}
