/*
 * Runs a one-on-one line battle scene. On start it reads how many weathers to cycle and a
 * per-second HP drain from a stored procedure, then cycles a weather picture until the button is
 * pressed. The click locks in the shown weather, loads both creatures' rows, spawns the player on
 * the right and the enemy on the left with HP bars, and starts a countdown, star spawning and a
 * weather particle effect. Update moves through the phases in order using the flags
 * isSelectWeather, isCountDown, isGameStart and isGameEnd, all sharing the one timer floatTime.
 * When a side's HP runs out, the result is saved once and a tap returns to the scBattle scene.
 */
using System.Data;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// LineBattle 화면
/// </summary>
public class scrBattleLine : MonoBehaviour
{
    #region 선언
    /// <summary>
    /// Star prefab that CreateStar spawns at either side of the screen every 0.2 seconds once the
    /// button starts the battle.
    /// </summary>
    public GameObject preStar;
    /// <summary>
    /// Shows the weather currently picked by the cycling in Update; it is made transparent when the
    /// remainder is 0.
    /// </summary>
    public RawImage imgWeather;
    public Text txtHelpWeather;
    /// <summary>
    /// Shows the countdown and then the result text; Update reads this text back to step the
    /// countdown, so it must hold "3", "2", "1" or "Start!" while counting.
    /// </summary>
    public Text txtCountDown;
    public Button btnWeather;
    public GameObject preCreature;
    public GameObject preCreatureStat;

    clsDb _clsDb = new clsDb();
    clsUtill _clsUtill = new clsUtill();

    /// <summary>
    /// Weather code sent with the creature query and saved with the result: "1" sun, "2" rain, "3"
    /// snow, "4" sand, "5" wind, "6" no picture; it stays "0" until the first 0.08 second tick.
    /// </summary>
    string strSelectWeather = "0";
    /// <summary>
    /// Phase flags switched on one after another: picking (from Start), countdown (from the click),
    /// battle (after "Start!") and end (when an HP reaches zero).
    /// </summary>
    bool isSelectWeather = false;
    bool isCountDown = false;
    bool isGameStart = false;
    bool isGameEnd = false;
    public bool isFinish = false;

    /// <summary>
    /// First rows of the two tables returned by the click; drEnemy stays null until then, and
    /// SaveBattleResult reads it through the null-conditional operator.
    /// </summary>
    DataRow drPlayer;
    DataRow drEnemy;
    /// <summary>
    /// Row count of the weather table from Start, used as the divisor in the cycling; with 4 rows
    /// only the codes 6, 1, 2 and 3 come up.
    /// </summary>
    int intWeatherCount = 0;
    int intWeather = 0;
    /// <summary>
    /// HP removed from both sides each second of battle, read from the NAME column of the second
    /// table in Start.
    /// </summary>
    int intUseHp = 0;

    float floatBattleTime = 0;
    /// <summary>
    /// One timer shared by the picking, countdown and end phases; each phase change zeroes it, and
    /// nothing adds to it during the battle.
    /// </summary>
    float floatTime = 0;

    /// <summary>
    /// Particle system created under the camera by the click for rain, snow, sand and wind.
    /// </summary>
    ParticleSystem particle;

    //싱글톤 미리 생성
    ModalPanel ModalPanel;
    DisplayManager DisplayManager;
    #endregion

    #region 화면 로딩(준비)
    void Awake()
    {
        // Keeps the device screen from dimming during the battle.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        //Modal 
        ModalPanel = ModalPanel.Instance();
        // Both singletons are looked up in Awake, ahead of any Update that may open ModalPanel.
        DisplayManager = DisplayManager.Instance();
    }

    void Start()
    {
        // Forces a 1280 by 720 full-screen mode.
        Screen.SetResolution(1280, 720, true);

        DataSet ds = new DataSet();

        // Parameters are passed as "name|value" strings.
        ds = _clsDb.CallProcedure("SP_ucFrmBattle_LineBattleCont"
                                                                , new string[] { "@PS_USERID|" + clsVar.strUserId });

        if (ds != null)
        {
            // Only table 0 is checked, yet table 1 is read next, so both tables must come back
            // when table 0 has rows.
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                intWeatherCount = ds.Tables[0].Rows.Count;
                // Convert.ToInt16 requires NAME to be an integer in 16-bit range; for example "20"
                // gives a drain of 20 HP per second.
                intUseHp = Convert.ToInt16(ds.Tables[1].Rows[0]["NAME"].ToString());
            }
        }

        isSelectWeather = true;
    }

    /// <summary>
    /// 별 만들기
    /// </summary>
    void CreateStar()
    {
        // InvokeRepeating keeps calling this after the end, so this flag is what stops new stars.
        if (!isGameEnd)
        {
            // The integer Range excludes its upper bound, so this yields 1 or 2 with equal chance:
            // 1 spawns at x = 25, 2 at x = -25, with y anywhere from -3 to 12.
            int intRand = UnityEngine.Random.Range(1, 3);
            float randomY = UnityEngine.Random.Range(-3f, 12f);

            if (intRand == 1)
            {
                Instantiate(preStar, new Vector2(25, randomY), Quaternion.identity);
            }
            else
            {
                Instantiate(preStar, new Vector2(-25, randomY), Quaternion.identity);
            }
        }
    }
    #endregion

    #region 화면 UI 클릭 이벤트
    /// <summary>
    /// 전투 시작
    /// </summary>
    public void btnWeather_Click()
    {
        DataSet ds = new DataSet();

        // Sends the weather code on display at the moment of the click, so the click locks in
        // whatever the cycling showed.
        ds = _clsDb.CallProcedure("SP_ucFrmBattle_LineBattleCreature"
                                , new string[] { "@PS_USERID|" + clsVar.strUserId
                                                                    , "@PI_WEATHERCODE02|" + strSelectWeather});

        if (ds != null)
        {
            // Only the first table is checked; table 1 must also carry a row, because the enemy is
            // read from it.
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                //1. 정보 셋
                drPlayer = ds.Tables[0].Rows[0];
                drEnemy = ds.Tables[1].Rows[0];

                //2. 플레이어 셋
                GameObject gePlayer = Instantiate(preCreature);
                gePlayer.tag = "Player";
                gePlayer.layer = 8;

                _clsUtill.BindSpriteCreature(gePlayer
                                            , drPlayer["CREATUREIMGINDEX"].ToString()
                                            , drPlayer["CREATUREGROUPCODE"].ToString(), 1.0f);

                gePlayer.AddComponent<PolygonCollider2D>();
                gePlayer.AddComponent<CircleCollider2D>();

                // The player starts on the right at x = 10; the enemy mirrors it at x = -10, both
                // at y = -1.6.
                gePlayer.transform.position = new Vector2(10, -1.6f);
                gePlayer.AddComponent<scrRunPlayer>();
                gePlayer.name = "prePlayer";

                // Only the circle collider is a trigger; the polygon collider stays solid and is
                // the one Update destroys from the losing side at the end.
                gePlayer.GetComponent<CircleCollider2D>().isTrigger = true;
                scrRunPlayer scr = gePlayer.GetComponent<scrRunPlayer>();
                scr.drInfo = drPlayer;
                scr.floatSpeed = float.Parse(drPlayer["SPD"].ToString());
                // Effective HP is HP plus DEF, each parsed here as a 16-bit integer, so 300 and 50
                // give 350; the same sum sets the bar and, after the countdown, the jump strength.
                scr.floatHP = short.Parse(drPlayer["HP"].ToString()) + short.Parse(drPlayer["DEF"].ToString());
                // Zero jump keeps the creature still through the countdown; Update sets the real
                // jump at "Start!".
                scr.jumpVelocity = new Vector2(0f, 0f);

                GameObject geStatPlayer = Instantiate(preCreatureStat, GameObject.Find("Canvas").transform);
                // Given a fixed name because Update finds this panel by name every frame to set
                // the bar.
                geStatPlayer.name = "preCreatureStatPlayer";
                geStatPlayer.transform.Find("PlayerHp").GetComponent<Slider>().maxValue = float.Parse(drPlayer["HP"].ToString()) + float.Parse(drPlayer["DEF"].ToString());
                geStatPlayer.transform.Find("PlayerHp").GetComponent<Slider>().value = float.Parse(drPlayer["HP"].ToString()) + float.Parse(drPlayer["DEF"].ToString());

                //위에 캔버스로 넣어서 바 작동안되는 문제
                geStatPlayer.transform.Find("PlayerHp").GetComponent<Slider>().enabled = false;

                geStatPlayer.transform.Find("txtTitle").GetComponent<Text>().text = drPlayer["USERTITLE"].ToString();
                geStatPlayer.transform.Find("txtUserId").GetComponent<Text>().text = drPlayer["USERNAME"].ToString();

                scrPreCreatureStat scrCrStatePlayer = geStatPlayer.GetComponent<scrPreCreatureStat>();
                // The stat panel is given the creature it follows.
                scrCrStatePlayer.goTraceObject = gePlayer;

                // RATEVALUE above 1 shows the Up arrow and below 1 the Down arrow; exactly 1
                // leaves the icon as the prefab has it. For example, 1.2 shows Up and 0.8 shows
                // Down.
                if (float.Parse(drPlayer["RATEVALUE"].ToString()) > 1)
                {
                    geStatPlayer.transform.Find("imgStatWeather").GetComponent<RawImage>().texture
                    = Resources.Load("Image/BattleObject/Up") as Texture2D;
                    // Setting this colour makes the icon visible at full opacity.
                    geStatPlayer.transform.Find("imgStatWeather").GetComponent<RawImage>().color = new Color(255, 255, 255, 255);
                }
                else if (float.Parse(drPlayer["RATEVALUE"].ToString()) < 1)
                {
                    geStatPlayer.transform.Find("imgStatWeather").GetComponent<RawImage>().texture
                        = Resources.Load("Image/BattleObject/Down") as Texture2D;
                    geStatPlayer.transform.Find("imgStatWeather").GetComponent<RawImage>().color = new Color(255, 255, 255, 255);
                }

                //3. 적 셋
                gePlayer = null;
                // The same locals are reused for the enemy; the player object remains and is found
                // later by its name prePlayer.
                gePlayer = Instantiate(preCreature);
                gePlayer.tag = "Enemy";
                gePlayer.layer = 8;
                _clsUtill.BindSpriteCreature(gePlayer
                                            , drEnemy["CREATUREIMGINDEX"].ToString()
                                            , drEnemy["CREATUREGROUPCODE"].ToString(), 1.0f);
                // The enemy draws on its own Enemy sorting layer.
                gePlayer.GetComponent<SpriteRenderer>().sortingLayerName = "Enemy";

                gePlayer.AddComponent<PolygonCollider2D>();
                gePlayer.AddComponent<CircleCollider2D>();

                gePlayer.transform.position = new Vector2(-10f, -1.6f);
                gePlayer.AddComponent<scrRunEnemy>();
                gePlayer.name = "preEnemy";

                gePlayer.GetComponent<CircleCollider2D>().isTrigger = true;
                scrRunEnemy scrEnemy = gePlayer.GetComponent<scrRunEnemy>();
                scrEnemy.drInfo = drEnemy;
                scrEnemy.floatSpeed = float.Parse(drEnemy["SPD"].ToString());
                // Enemy HP and DEF are parsed as floats, unlike the player's 16-bit parse.
                scrEnemy.floatHP = float.Parse(drEnemy["HP"].ToString()) + float.Parse(drEnemy["DEF"].ToString());
                scrEnemy.jumpVelocity = new Vector2(0f, 0f);
                scrEnemy.intInt = int.Parse(drEnemy["INT"].ToString());

                geStatPlayer = null;
                geStatPlayer = Instantiate(preCreatureStat, GameObject.Find("Canvas").transform);
                // Named so Update can find the enemy bar by name.
                geStatPlayer.name = "preCreatureStatEnemy";
                geStatPlayer.transform.Find("PlayerHp").GetComponent<Slider>().maxValue = float.Parse(drEnemy["HP"].ToString()) + float.Parse(drEnemy["DEF"].ToString());
                geStatPlayer.transform.Find("PlayerHp").GetComponent<Slider>().value = float.Parse(drEnemy["HP"].ToString()) + float.Parse(drEnemy["DEF"].ToString());

                //위에 캔버스로 넣어서 바 작동안되는 문제
                geStatPlayer.transform.Find("PlayerHp").GetComponent<Slider>().enabled = false;

                geStatPlayer.transform.Find("txtTitle").GetComponent<Text>().text = drEnemy["USERTITLE"].ToString();
                geStatPlayer.transform.Find("txtUserId").GetComponent<Text>().text = drEnemy["USERNAME"].ToString();

                scrCrStatePlayer = null;
                scrCrStatePlayer = geStatPlayer.GetComponent<scrPreCreatureStat>();
                scrCrStatePlayer.goTraceObject = gePlayer;

                if (float.Parse(drEnemy["RATEVALUE"].ToString()) > 1)
                {
                    geStatPlayer.transform.Find("imgStatWeather").GetComponent<RawImage>().texture
                    = Resources.Load("Image/BattleObject/Up") as Texture2D;
                    geStatPlayer.transform.Find("imgStatWeather").GetComponent<RawImage>().color = new Color(255, 255, 255, 255);
                }
                else if (float.Parse(drEnemy["RATEVALUE"].ToString()) < 1)
                {
                    geStatPlayer.transform.Find("imgStatWeather").GetComponent<RawImage>().texture
                    = Resources.Load("Image/BattleObject/Down") as Texture2D;
                    geStatPlayer.transform.Find("imgStatWeather").GetComponent<RawImage>().color = new Color(255, 255, 255, 255);
                }
            }
        }

        //4. 화면 컨트롤
        floatTime = 0;
        isSelectWeather = false;
        txtHelpWeather.text = string.Empty;
        isCountDown = true;
        txtCountDown.text = "3";
        // Disabling the button component stops further clicks, so the battle query and the star
        // timer start only once.
        btnWeather.enabled = false;

        // Stars start at once and then come five a second until CreateStar sees isGameEnd.
        InvokeRepeating("CreateStar", 0f, 0.2f);

        // Sun ("1") and no picture ("6") add no effect, and a code still at "0" matches no case.
        switch (strSelectWeather)
        {
            case "1":
            case "6":
                break;

            case "2":
                // Each effect prefab is parented to the main camera so it moves with the view.
                GameObject gePaticle = Instantiate(Resources.Load("Prefabs/particleRain") as GameObject, Camera.main.transform);
                particle = gePaticle.GetComponent<ParticleSystem>();
                break;

            case "3":
                gePaticle = Instantiate(Resources.Load("Prefabs/particleSnow") as GameObject, Camera.main.transform);
                ParticleSystem.MainModule main = GetComponent<ParticleSystem>().main;
                particle = gePaticle.GetComponent<ParticleSystem>();
                break;

            case "4":
                gePaticle = Instantiate(Resources.Load("Prefabs/particleSand") as GameObject, Camera.main.transform);
                main = GetComponent<ParticleSystem>().main;
                particle = gePaticle.GetComponent<ParticleSystem>();
                // Sand and wind instances get a fixed name in place of the clone name Instantiate
                // gives.
                particle.name = "particleSand";
                break;

            case "5":
                gePaticle = Instantiate(Resources.Load("Prefabs/particleWind") as GameObject, Camera.main.transform);
                main = GetComponent<ParticleSystem>().main;
                particle = gePaticle.GetComponent<ParticleSystem>();
                particle.name = "particleWind";
                break;
        }
    }
    #endregion

    #region 게임 업데이트 규칙
    void Update()
    {
        if (isSelectWeather)
        {
            floatTime += Time.deltaTime;

            // Every 0.08 seconds, about twelve times a second, the counter advances one step.
            if (floatTime >= 0.08f)
            {
                intWeather += 1;

                // The remainder picks the weather. With 6 rows, counter values 1 to 6 give sun,
                // rain, snow, sand, wind and then blank with code "6", and the cycle repeats. With
                // more than 6 rows, remainders of 6 or more match no branch and keep the previous
                // picture and code.
                if (intWeather % intWeatherCount <= 0)
                {
                    imgWeather.texture = null;
                    // Alpha 0 hides the empty picture.
                    imgWeather.color = new Color(255, 255, 255, 0);
                    strSelectWeather = "6";
                }
                else if (intWeather % intWeatherCount <= 1)
                {
                    imgWeather.texture = Resources.Load("Image/Weather/sun") as Texture2D;
                    imgWeather.color = new Color(255, 255, 255, 255);
                    strSelectWeather = "1";
                }
                else if (intWeather % intWeatherCount <= 2)
                {
                    imgWeather.texture = Resources.Load("Image/Weather/rain") as Texture2D;
                    imgWeather.color = new Color(255, 255, 255, 255);
                    strSelectWeather = "2";
                }
                else if (intWeather % intWeatherCount <= 3)
                {
                    imgWeather.texture = Resources.Load("Image/Weather/snow") as Texture2D;
                    imgWeather.color = new Color(255, 255, 255, 255);
                    strSelectWeather = "3";
                }
                else if (intWeather % intWeatherCount <= 4)
                {
                    imgWeather.texture = Resources.Load("Image/Weather/sand") as Texture2D;
                    imgWeather.color = new Color(255, 255, 255, 255);
                    strSelectWeather = "4";
                }
                else if (intWeather % intWeatherCount <= 5)
                {
                    imgWeather.texture = Resources.Load("Image/Weather/wind") as Texture2D;
                    imgWeather.color = new Color(255, 255, 255, 255);
                    strSelectWeather = "5";
                }
                floatTime = 0;
            }
        }

        if (isCountDown)
        {
            floatTime += Time.deltaTime;

            // Once a second the text steps from "3" to "2" to "1" to "Start!" and then clears, so
            // the battle begins four seconds after the click.
            if (floatTime >= 1)
            {
                if (txtCountDown.text == "1")
                {
                    txtCountDown.text = "Start!";
                }
                else if (txtCountDown.text == "Start!")
                {
                    txtCountDown.text = string.Empty;

                    //초기화
                    floatTime = 0;

                    isCountDown = false;
                    isGameStart = true;

                    GameObject objPlayer = GameObject.Find("prePlayer");
                    GameObject objEnemy = GameObject.Find("preEnemy");

                    scrRunPlayer scrPlayer = objPlayer.GetComponent<scrRunPlayer>();
                    scrRunEnemy scrEnemy = objEnemy.GetComponent<scrRunEnemy>();

                    // Jump strength grows with effective HP: 500 HP gives 10 + 500 × 0.002 = 11.
                    scrPlayer.jumpVelocity = new Vector2(0f, 10f + scrPlayer.floatHP * 0.002f);
                    scrEnemy.jumpVelocity = new Vector2(0f, 10f + scrEnemy.floatHP * 0.002f);
                }
                else
                {
                    // Any other text is parsed as a number and lowered by one, which is why the
                    // text must stay numeric until "1".
                    txtCountDown.text = Convert.ToString(Convert.ToInt16(txtCountDown.text) - 1);
                }

                floatTime = 0;
            }
        }

        if (isGameStart)
        {
            // Creatures and bars are looked up by name every frame, so they must keep the names
            // set in btnWeather_Click.
            GameObject objPlayer = GameObject.Find("prePlayer");
            GameObject objEnemy = GameObject.Find("preEnemy");

            scrRunPlayer scrPlayer = objPlayer.GetComponent<scrRunPlayer>();
            scrRunEnemy scrEnemy = objEnemy.GetComponent<scrRunEnemy>();

            floatBattleTime += Time.deltaTime;
            // The drain is scaled by frame time, so it is intUseHp per second; at 20 per second,
            // 350 HP lasts 17.5 seconds if nothing else lowers it.
            scrPlayer.floatHP = scrPlayer.floatHP - (intUseHp * Time.deltaTime);
            scrEnemy.floatHP = scrEnemy.floatHP - (intUseHp * Time.deltaTime);

            GameObject.Find("preCreatureStatPlayer").transform.Find("PlayerHp").GetComponent<Slider>().value = scrPlayer.floatHP;
            GameObject.Find("preCreatureStatEnemy").transform.Find("PlayerHp").GetComponent<Slider>().value = scrEnemy.floatHP;

            // The player is checked first, so when both sides reach zero in the same frame the
            // result is a draw, not a loss.
            if (scrPlayer.floatHP <= 0)
            {
                if (scrEnemy.floatHP <= 0)
                {
                    txtCountDown.text = "무승부";

                    if (!isGameEnd)
                    {
                        // Removes the solid polygon collider from both sides in a draw, or from
                        // the side that ran out otherwise; the trigger circle stays.
                        Destroy(objPlayer.GetComponent<PolygonCollider2D>());
                        Destroy(objEnemy.GetComponent<PolygonCollider2D>());

                        SaveBattleResult("DRAW");
                    }
                }
                else
                {
                    txtCountDown.text = "패배";

                    if (!isGameEnd)
                    {
                        Destroy(objPlayer.GetComponent<PolygonCollider2D>());
                        SaveBattleResult("LOSE");
                    }
                }

                txtCountDown.alignment = TextAnchor.MiddleLeft;
                // Ending the battle phase stops the drain; floatTime is still 0 here from
                // "Start!", so the exit prompt appears one second later.
                isGameStart = false;

                scrPlayer.isStop = true;
                scrEnemy.isStop = true;

                isGameEnd = true;

            }
            else if (scrEnemy.floatHP <= 0)
            {
                txtCountDown.alignment = TextAnchor.MiddleLeft;
                txtCountDown.text = "승리";

                if (!isGameEnd)
                {
                    Destroy(objEnemy.GetComponent<PolygonCollider2D>());

                    SaveBattleResult("WIN");
                }

                isGameStart = false;

                scrPlayer.isStop = true;
                scrEnemy.isStop = true;

                isGameEnd = true;
            }
        }

        if (isGameEnd)
        {
            floatTime += Time.deltaTime;

            if (floatTime > 1)
            {
                txtHelpWeather.text = "화면을 터치하여 나가기";

                // Any tap or left click after the prompt returns to scBattle.
                if (Input.GetMouseButtonDown(0))
                {
                    SceneManager.LoadScene("scBattle");
                }
            }
        }
        else
        {
            // Escape, which is also the Android back button, opens a Yes/No box warning that
            // quitting counts as a loss and raises the opponent's score. It works in any phase
            // before the end, including weather picking.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                this.ModalPanel.MessageBox(null, string.Empty, "대전을 종료하시겠습니까?\r\n종료시 패배하며 상대방 승점이 올라갑니다."
                                                        , () => MessageBoxBattleYes(), () => MessageBoxNo(), null, null, false, "YesNo");
            }
        }
    }
    #endregion

    #region Key 키 조건 처리
    void MessageBoxBattleYes()
    {
        // Quitting records a loss; if the enemy row was never loaded, the enemy fields are sent
        // with empty values.
        SaveBattleResult("LOSE");
        SceneManager.LoadScene("scBattle");
    }

    /// <summary>
    /// Choosing No does nothing here, and the battle goes on.
    /// </summary>
    void MessageBoxNo()
    {
    }
    #endregion

    #region 기타 함수
    /// <summary>
    /// 전투 결과 저장
    /// </summary>
    void SaveBattleResult(string strResult)
    {
        DataSet ds = new DataSet();

        // The returned set is not read; the call only records the user, a fixed sequence of 1, the
        // result, the time, the enemy and the weather code.
        ds = _clsDb.CallProcedure("SP_ucFrmBattle_UPDATE_BattleHistory"
                                , new string[] { "@PS_USERID|" +  clsVar.strUserId
                                                        , "@PI_BATTLESEQ|1"
                                                        , "@PS_BATTLERESULT|" +  strResult
                                                        , "@PI_BATTLETIME|" +  Convert.ToInt16(Math.Round(floatBattleTime))
                                                        , "@PS_ENEMYUSERID|" +  drEnemy?["USERID"].ToString()
                                                        , "@PS_ENEMYCREATURENO|" +  drEnemy?["CREATURENO"].ToString()
                                                        , "@PS_WEATHERCODE|" +  strSelectWeather});
    }
    #endregion
}
