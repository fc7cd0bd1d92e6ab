/*
 * Runs the love-creature screen. Start reads the cost and limit settings and the user's love-bag
 * count, then spawns one creature object and one HP/name panel for each registered love creature.
 * The two are paired by the LOVESEQ suffix in their object names. A left click in Update raycasts
 * to a creature and copies its DataRow into drSelectCreature. The stat-raise, cancel and fix-stat
 * handlers all depend on that selection. Each handler calls a stored procedure, then re-queries
 * the row and rebinds the creature, its panel, the stat box and the top currency bar. ClearForm
 * must run before SetUserLoveCreature because the spawn loop is bounded by intMaxLoveSeq.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Services;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class scrLove : MonoBehaviour
{
    /// <summary>
    /// Resolved in Awake. ModalPanel shows the OK and Yes/No dialogs, and DisplayManager shows
    /// short result messages.
    /// </summary>
    ModalPanel ModalPanel;
    DisplayManager DisplayManager;

    clsDb _clsDb = new clsDb();
    clsGeneMethod _clsGeneMethod = new clsGeneMethod();
    clsUtill _clsUtill = new clsUtill();

    public Text txtUserGold, txtUserMny, txtUserExper, txtUserGene, txtUserItem000003;

    //크리처 능력치
    public Text txtRanking, txtGrade, txtCreType01;
    /// <summary>
    /// Filled by BindStatBox from the row's T-, B- and A-prefixed columns of the same stat name,
    /// and blanked by ClearBox.
    /// </summary>
    public Text txtTHp, txtTAtk, txtTDef, txtTSpd, txtTInt;
    public Text txtBHp, txtBAtk, txtBDef, txtBSpd, txtBInt;
    public Text txtAHp, txtAAtk, txtADef, txtASpd, txtAInt;

    /// <summary>
    /// Filled by BindStatBox from the *SUCESSRATE columns with a percent sign appended; ClearBox
    /// leaves these texts as they are.
    /// </summary>
    public Text txtHpRate, txtAtkRate, txtDefRate, txtSpdRate, txtIntRate;

    public Text txtDesc;

    /// <summary>
    /// Read as text from the common-code NAME column in ClearForm and used only in the description
    /// text; they stay empty if the query returns no rows.
    /// </summary>
    string strAddExper = string.Empty;
    string strAddGold = string.Empty;

    public GameObject preCreatureStat;
    public GameObject preCreature;

    /// <summary>
    /// The last object hit by CastRay. A click that hits nothing leaves it unchanged, so Update
    /// re-reads the previously hit creature.
    /// </summary>
    GameObject goSelectObject;
    /// <summary>
    /// Null means nothing is selected. In that case AddStatus returns silently, while cancel and
    /// fix-stat show a prompt instead.
    /// </summary>
    DataRow drSelectCreature;

    /// <summary>
    /// Loaded from the MAXLOVESEQ setting. If the setting is missing it stays 0, so no creatures
    /// spawn and btnLove_Click always reports the slots as full, because 0 &lt;= any row count.
    /// </summary>
    int intMaxLoveSeq = 0;

    /// <summary>
    /// The user's LOVEBAG goods count. btnLove_Click allows a new love creature only while the
    /// registered count is below this value.
    /// </summary>
    int intLoveBagCount = 0;

    void Awake()
    {
        // Resolved in Awake so the instances exist before Start and the button handlers use them.
        ModalPanel = ModalPanel.Instance();
        DisplayManager = DisplayManager.Instance();
    }
    void Start()
    {
        Screen.SetResolution(1280, 720, true);
        _clsGeneMethod.GetTopInfoItem000003(txtUserExper, txtUserItem000003, txtUserGene, txtUserMny, txtUserGold);
        // ClearForm must come first because it loads intMaxLoveSeq, which bounds the spawn loop in
        // SetUserLoveCreature.
        ClearForm();
        SetUserLoveCreature();
    }

    void ClearForm()
    {
        // Parameters are passed as "name|value" strings. The setting's value comes from the NAME
        // column of the first row.
        DataSet ds = _clsDb.CallProcedure("SP_COMMON_CODE", new string[] { "@PS_GROUPCODE|LOVE", "@PS_CODE|ADDEXPER" });
        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
        {
            strAddExper = ds.Tables[0].Rows[0]["NAME"].ToString();
        }
        ds = null;
        ds = _clsDb.CallProcedure("SP_COMMON_CODE", new string[] { "@PS_GROUPCODE|LOVE", "@PS_CODE|ADDGOLD" });
        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
        {
            strAddGold = ds.Tables[0].Rows[0]["NAME"].ToString();
        }

        //최대 애정크리처 개수
        ds = null;
        ds = _clsDb.CallProcedure("SP_COMMON_CODE", new string[] { "@PS_GROUPCODE|LOVE", "@PS_CODE|MAXLOVESEQ" });
        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
        {
            // Convert.ToInt16 throws on non-numeric text or on values above 32767.
            intMaxLoveSeq = Convert.ToInt16(ds.Tables[0].Rows[0]["NAME"].ToString());
        }

        //애정 가방 개수
        ds = null;
        // Reads the user's LOVEBAG goods count from the INFO_VALUE column.
        ds = _clsDb.CallProcedure("SP_ucLOGIN_UserInfo", new string[] { "@PS_USERID|" + clsVar.strUserId, "@PS_INFO_TYPE|GOODS", "@PS_INFO_KEY|LOVEBAG" });
        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
        {
            intLoveBagCount = Convert.ToInt16(ds.Tables[0].Rows[0]["INFO_VALUE"].ToString());
        }

        //프리팹 제거
        for (int i = 1; i <= intMaxLoveSeq; i++)
        {
            // Probes the names suffixed 1 through intMaxLoveSeq, the same prefixes
            // SetUserLoveCreature gives to spawned objects. Destroy takes effect at the end of the
            // frame.
            GameObject goPlayer = GameObject.Find("prePlayer" + i.ToString());
            GameObject goStat = GameObject.Find("preCreatureStat" + i.ToString());
            if (goPlayer != null)
            {
                Destroy(goPlayer.gameObject);
            }
            if (goStat != null)
            {
                Destroy(goStat.gameObject);
            }
        }

        // Called last so the description can use the settings loaded above.
        ClearBox();

    }

    void ClearBox()
    {
        // Clearing the selection makes the stat buttons do nothing until a creature is clicked
        // again.
        drSelectCreature = null;

        txtGrade.text = string.Empty;
        txtCreType01.text = string.Empty;
        txtRanking.text = string.Empty;

        txtTHp.text = string.Empty;
        txtTAtk.text = string.Empty;
        txtTDef.text = string.Empty;
        txtTSpd.text = string.Empty;
        txtTInt.text = string.Empty;
        txtBHp.text = string.Empty;
        txtBAtk.text = string.Empty;
        txtBDef.text = string.Empty;
        txtBSpd.text = string.Empty;
        txtBInt.text = string.Empty;
        txtAHp.text = string.Empty;
        txtAAtk.text = string.Empty;
        txtADef.text = string.Empty;
        txtASpd.text = string.Empty;
        txtAInt.text = string.Empty;

        // Built from intMaxLoveSeq, strAddExper and strAddGold, so it reflects whatever ClearForm
        // loaded before calling this.
        txtDesc.text = "애정크리처는 계정당 " + intMaxLoveSeq.ToString() + "마리 이며 스탯을 추가로 올릴 수 있습니다.\r\n애정취소 시 투자되었던 스탯은 초기화 되며 경험치 반환 50%, 골드 반환0%." +
            "\r\n\r\n스탯 강화 시도시\r\n경험치 : " + strAddExper + " 소모" +
            "               스탯 3000부터 유전자 1개가 추가로 소모됩니다\r\n" +
            "골드 : " + strAddGold + " 소모";
    }

    void SetUserLoveCreature()
    {
        // Passes % as LOVESEQ, the same argument btnLove_Click uses to get the list whose row
        // count it checks against the limits.
        DataSet ds = _clsDb.CallProcedure("SP_ucFrmLove_LoveCreature", new string[] { "@PS_USERID|" + clsVar.strUserId, "@PS_LOVESEQ|%" });
        if (ds != null && ds.Tables.Count > 0)
        {
            for (int i = 1; i <= intMaxLoveSeq; i++)
            {
                // Spawns at most min(intMaxLoveSeq, row count) creatures. For example, with a
                // limit of 3 and 5 rows it spawns 3. With a limit of 3 and 2 rows it breaks when i
                // is 3.
                if ((i - 1) == ds.Tables[0].Rows.Count)
                {
                    break;
                }

                DataRow dr = ds.Tables[0].Rows[i - 1];
                if (dr != null)
                {
                    // The PolygonCollider2D lets CastRay hit the creature, and scrLoveCreature
                    // holds its row. The name prePlayer plus LOVESEQ is how later code finds it.
                    // Random.Range with int arguments excludes the maximum, so x falls in -18..17.
                    GameObject go = Instantiate(preCreature);
                    _clsUtill.BindSpriteCreature(go, dr["CREATUREIMGINDEX"].ToString(), dr["CREATUREGROUPCODE"].ToString(), 1f);
                    go.AddComponent<PolygonCollider2D>();
                    go.transform.position = new Vector2(UnityEngine.Random.Range(-18, 18), -7f);
                    go.AddComponent<scrLoveCreature>();
                    go.name = "prePlayer" + dr["LOVESEQ"].ToString();
                    scrLoveCreature script = go.GetComponent<scrLoveCreature>();
                    script.drInfo = dr;
                    script.floatSpeed = float.Parse(dr["TSPD"].ToString());
                    // short.Parse throws if THP is not an integer or exceeds 32767.
                    script.floatHP = short.Parse(dr["THP"].ToString());

                    // Parented under Canvas and named preCreatureStat plus LOVESEQ. The slider's
                    // max and value are both THP, so it shows full, and it is disabled so it
                    // cannot be dragged. goTraceObject links the panel to its creature.
                    GameObject preStat = Instantiate(preCreatureStat, GameObject.Find("Canvas").transform);
                    preStat.name = "preCreatureStat" + dr["LOVESEQ"].ToString();
                    preStat.transform.Find("PlayerHp").GetComponent<Slider>().maxValue = float.Parse(dr["THP"].ToString());
                    preStat.transform.Find("PlayerHp").GetComponent<Slider>().value = float.Parse(dr["THP"].ToString());
                    preStat.transform.Find("PlayerHp").GetComponent<Slider>().enabled = false;
                    preStat.transform.Find("txtTitle").GetComponent<Text>().text = dr["USERTITLE"].ToString();
                    preStat.transform.Find("txtUserId").GetComponent<Text>().text = dr["CREATURENAME"].ToString();
                    scrPreCreatureStat scriptStat = preStat.GetComponent<scrPreCreatureStat>();
                    scriptStat.goTraceObject = go;

                }
                else
                {
                    break;
                }

            }
        }
    }

    /// <summary>
    /// Copies the columns into the stat box as text. A missing column makes the DataRow indexer
    /// throw ArgumentException. Called on selection and after every update.
    /// </summary>
    public void BindStatBox(DataRow dr)
    {
        txtTHp.text = dr["THP"].ToString();
        txtTAtk.text = dr["TATK"].ToString();
        txtTDef.text = dr["TDEF"].ToString();
        txtTSpd.text = dr["TSPD"].ToString();
        txtTInt.text = dr["TINT"].ToString();

        txtBHp.text = dr["BHP"].ToString();
        txtBAtk.text = dr["BATK"].ToString();
        txtBDef.text = dr["BDEF"].ToString();
        txtBSpd.text = dr["BSPD"].ToString();
        txtBInt.text = dr["BINT"].ToString();

        txtAHp.text = dr["AHP"].ToString();
        txtAAtk.text = dr["AATK"].ToString();
        txtADef.text = dr["ADEF"].ToString();
        txtASpd.text = dr["ASPD"].ToString();
        txtAInt.text = dr["AINT"].ToString();

        txtGrade.text = dr["GRADENAME"].ToString();
        txtCreType01.text = dr["CRETYPE01NAME"].ToString();
        txtRanking.text = dr["RANKING"].ToString();



        txtHpRate.text = dr["HPSUCESSRATE"].ToString() + "%";
        txtAtkRate.text = dr["ATKSUCESSRATE"].ToString() + "%";
        txtDefRate.text = dr["DEFSUCESSRATE"].ToString() + "%";
        txtSpdRate.text = dr["SPDSUCESSRATE"].ToString() + "%";
        txtIntRate.text = dr["INTSUCESSRATE"].ToString() + "%";
    }

    public void btnAddHp_Click()
    {
        AddStatus("HP");
    }
    public void btnAddAtk_Click()
    {
        AddStatus("ATK");
    }
    public void btnAddDef_Click()
    {
        AddStatus("DEF");
    }
    public void btnAddSpd_Click()
    {
        AddStatus("SPD");
    }
    public void btnAddInt_Click()
    {
        AddStatus("INT");
    }

    void AddStatus(string strAddType)
    {
        if (drSelectCreature == null)
        {
            return;
        }

        DataSet ds = new DataSet();
        ds = _clsDb.CallProcedure("SP_ucFrmLove_UPDATE_LoveCreature", new string[] { "@PS_USERID|" + clsVar.strUserId, "@PI_LOVESEQ|" + drSelectCreature["LOVESEQ"].ToString(), "@PS_ADDTYPE|" + strAddType, "@PI_ADDCOUNT|1" });
        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
        {
            if (ds.Tables[0].Rows[0]["RTN_CODE"].ToString() != "@OK")
            {
                ModalPanel.MessageBox(null, string.Empty, "스텟강화 실패" + "\r\n" + ds.Tables[0].Rows[0]["RTN_MSG"].ToString(),
                   null, null, null, MessageBoxOk, false, "Ok");
            }
            else
            {
                if (ds.Tables[0].Rows[0]["RTN_POSITION"].ToString() == "200")
                {
                    DisplayManager.DisplayMessage("스텟강화 실패");
                }
                else
                {
                    DisplayManager.DisplayMessage("스텟강화 성공");
                }
            }
        }

        //스탯 리바인드
        ds = null;
        // Re-queries only the selected LOVESEQ and uses the first row of the result.
        ds = _clsDb.CallProcedure("SP_ucFrmLove_LoveCreature", new string[] { "@PS_USERID|" + clsVar.strUserId, "@PS_LOVESEQ|" + drSelectCreature["LOVESEQ"].ToString() });
        if (ds != null && ds.Tables.Count > 0)
        {
            GameObject go = GameObject.Find("prePlayer" + drSelectCreature["LOVESEQ"].ToString());
            if (go != null)
            {
                scrLoveCreature script = go.GetComponent<scrLoveCreature>();
                script.drInfo = ds.Tables[0].Rows[0];
                // Both the creature script and drSelectCreature now point to the fresh row. If the
                // creature object is not found, the old row stays selected and is rebound below.
                drSelectCreature = script.drInfo;
                script.floatSpeed = float.Parse(script.drInfo["TSPD"].ToString());
                script.floatHP = short.Parse(script.drInfo["THP"].ToString());

                GameObject goStat = GameObject.Find("preCreatureStat" + drSelectCreature["LOVESEQ"].ToString());
                goStat.transform.Find("PlayerHp").GetComponent<Slider>().maxValue = float.Parse(drSelectCreature["THP"].ToString());
                // Both the max and the value are set to the new THP, so the bar shows full again.
                goStat.transform.Find("PlayerHp").GetComponent<Slider>().value = float.Parse(drSelectCreature["THP"].ToString());

            }
        }
        BindStatBox(drSelectCreature);
        _clsGeneMethod.GetTopInfoItem000003(txtUserExper, txtUserItem000003, txtUserGene, txtUserMny, txtUserGold);
    }
    /// <summary>
    /// Empty callback for dialogs that only need an OK button.
    /// </summary>
    void MessageBoxOk()
    {
    }
    public void btnLoveCancel_Click()
    {
        if (drSelectCreature == null)
        {
            ModalPanel.MessageBox(null, string.Empty, "선택된 애정크리처가 없습니다."
            , null, null, null, MessageBoxOk, false, "Ok");
            return;
        }
        // Yes runs MessageBoxLoveCancelYes; No does nothing.
        ModalPanel.MessageBox(null, string.Empty, drSelectCreature["CREATURENAME"].ToString() + "을(를)\r\n애정취소하시겠습니까?"+
            "\r\n애정취소시 추가된 스탯은 초기화 되며 경험치50%와 골드0%가 반환 됩니다."
           , MessageBoxLoveCancelYes, MessageBoxNo, null, null, false, "YesNo");

    }

    void MessageBoxLoveCancelYes()
    {
        DataSet ds = new DataSet();
        ds = _clsDb.CallProcedure("SP_ucFrmLove_DELETE_LoveCreature", new string[] { "@PS_USERID|" + clsVar.strUserId, "@PI_LOVESEQ|" + drSelectCreature["LOVESEQ"].ToString(), "@PI_CREATURENO|" + drSelectCreature["CREATURENO"].ToString() });
        if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0 || ds.Tables[0].Rows[0]["RTN_CODE"].ToString() != "@OK")
        {
            DisplayManager.DisplayMessage("애정취소 실패");
            return;
        }

        // On success, removes the creature's panel and object by their LOVESEQ names. ClearBox
        // then drops the selection.
        Destroy(GameObject.Find("preCreatureStat" + drSelectCreature["LOVESEQ"].ToString()).gameObject);
        Destroy(GameObject.Find("prePlayer" + drSelectCreature["LOVESEQ"].ToString()).gameObject);

        //스탯박스 초기화
        ClearBox();

        //재화바 리바인드
        _clsGeneMethod.GetTopInfoItem000003(txtUserExper, txtUserItem000003, txtUserGene, txtUserMny ,txtUserGold);


    }

    void MessageBoxNo()
    {
    }


    /// <summary>
    /// Rejects a new love creature when the slots are full, checked first, or when bags run short.
    /// For example, with a limit of 5, 2 bags and 2 registered, the bag message shows. The scene is
    /// reloaded afterwards, so Start rebuilds everything.
    /// </summary>
    public void btnLove_Click()
    {
        //애정창 열개수 검증
        DataSet ds = new DataSet();
        ds = _clsDb.CallProcedure("SP_ucFrmLove_LoveCreature", new string[] { "@PS_USERID|" + clsVar.strUserId, "@PS_LOVESEQ|%" });
        if (ds != null && ds.Tables.Count > 0)
        {
            if (intMaxLoveSeq <= ds.Tables[0].Rows.Count)
            {
                ModalPanel.MessageBox(null, string.Empty, "애정크리처가 전부 등록 되어있습니다."
                  , null, null, null, MessageBoxOk, false, "Ok");
                return;
            }

            if (intLoveBagCount <= ds.Tables[0].Rows.Count)
            {
                ModalPanel.MessageBox(null, string.Empty, "애정가방이 부족합니다." + "\r\n" + "상점에서 구매할 수 있습니다."
                  , null, null, null, MessageBoxOk, false, "Ok");
                return;
            }

            // Records this scene's name in the popup's static field before loading the popup
            // scene.
            scrSelectCreaturePopup.scParentScene = "scLove";
            SceneManager.LoadScene("scSelectCreaturePopup");
        }

    }

    // Update is called once per frame
    void Update()
    {
        // Escape returns to the main scene.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            SceneManager.LoadScene("scMain");
        }

        // After the raycast, only an object carrying scrLoveCreature with a non-null row becomes
        // the selection.
        if (Input.GetMouseButtonDown(0))
        {
            CastRay();

            if (goSelectObject == null || goSelectObject.transform.GetComponent<scrLoveCreature>() == null)
            {
                return;
            }

            DataRow dr = goSelectObject.transform.GetComponent<scrLoveCreature>().drInfo;
            if (dr != null)
            {
                drSelectCreature = dr;
                BindStatBox(drSelectCreature);

            }
        }

    }

    /// <summary>
    /// Converts the mouse position to world space and casts a zero-length ray, which acts as a
    /// point test. It only overwrites goSelectObject on a hit.
    /// </summary>
    void CastRay()
    {
        Vector2 origin = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        RaycastHit2D hit = Physics2D.Raycast(origin, Vector2.zero, 0f);

        if (hit.collider != null)
        {
            goSelectObject = hit.collider.gameObject;
        }
    }

    public void btnFixStat_Click()
    {
        if (drSelectCreature == null)
        {
            ModalPanel.MessageBox(null, string.Empty, "애정스탯을 영구적용할 크리처를 선택해주세요.", null, null, null, MessageBoxOk, false, "Ok");
            return;

        }

        // Asks for SUMSTAT, the stat total to fix, and NEEDQTY, the item cost. If no rows come
        // back, no dialog is shown.
        DataSet ds = _clsDb.CallProcedure("SP_ucFrmLove_NeedFixItem", new string[] { "@PS_USERID|" + clsVar.strUserId, "@PI_LOVESEQ|" + drSelectCreature["LOVESEQ"] });
        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
        {
            // Compared as the text "0", so the check relies on the exact string the procedure
            // returns.
            if (ds.Tables[0].Rows[0]["SUMSTAT"].ToString() == "0")
            {
                ModalPanel.MessageBox(null, string.Empty, "영구적용할 스탯이 없습니다.", null, null, null, MessageBoxOk, false, "Ok");
                return;
            }
            ModalPanel.MessageBox(null, string.Empty, "[" + drSelectCreature["CREATURENAME"].ToString() + "] 크리처의 애정스탯을 영구적용 하시겠습니까?\r\n사념 유전자 조각 [" + ds.Tables[0].Rows[0]["NEEDQTY"].ToString() + "]개가 소요됩니다.",
                 MessageBoxFixYes, MessageBoxNo, null, null, false, "YesNo");

        }
    }


    /// <summary>
    /// Reports the result with RTN_MSG, turning literal backslash-r-backslash-n sequences into real
    /// line breaks. It rebinds only when the fix call returned a row.
    /// </summary>
    void MessageBoxFixYes()
    {
        DataSet ds = _clsDb.CallProcedure("SP_ucFrmLove_Insert_FixStat", new string[] { "@PS_USERID|" + clsVar.strUserId, "@PI_LOVESEQ|" + drSelectCreature["LOVESEQ"] });
        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
        {
            if (ds.Tables[0].Rows[0]["RTN_CODE"].ToString() != "@OK")
            {
                DisplayManager.DisplayMessage("애정 스탯 영구적용 실패" + "\r\n" + ds.Tables[0].Rows[0]["RTN_MSG"].ToString().Replace("\\r\\n", "\r\n"));
            }
            else
            {
                DisplayManager.DisplayMessage("애정 스탯 영구적용 완료" + "\r\n" + ds.Tables[0].Rows[0]["RTN_MSG"].ToString().Replace("\\r\\n", "\r\n"));
            }

            //스탯 리바인드
            ds = null;
            ds = _clsDb.CallProcedure("SP_ucFrmLove_LoveCreature", new string[] { "@PS_USERID|" + clsVar.strUserId, "@PS_LOVESEQ|" + drSelectCreature["LOVESEQ"].ToString() });
            if (ds != null && ds.Tables.Count > 0)
            {
                GameObject go = GameObject.Find("prePlayer" + drSelectCreature["LOVESEQ"].ToString());
                if (go != null)
                {
                    scrLoveCreature script = go.GetComponent<scrLoveCreature>();
                    script.drInfo = ds.Tables[0].Rows[0];
                    drSelectCreature = script.drInfo;
                    script.floatSpeed = float.Parse(script.drInfo["TSPD"].ToString());
                    script.floatHP = short.Parse(script.drInfo["THP"].ToString());

                    GameObject goStat = GameObject.Find("preCreatureStat" + drSelectCreature["LOVESEQ"].ToString());
                    goStat.transform.Find("PlayerHp").GetComponent<Slider>().maxValue = float.Parse(drSelectCreature["THP"].ToString());
                    goStat.transform.Find("PlayerHp").GetComponent<Slider>().value = float.Parse(drSelectCreature["THP"].ToString());

                }
            }
            BindStatBox(drSelectCreature);
            _clsGeneMethod.GetTopInfoItem000003(txtUserExper, txtUserItem000003, txtUserGene, txtUserMny, txtUserGold);
        }


    }

    /// <summary>
    /// Leaves for the stage scene.
    /// </summary>
    public void btnStage_Click()
    {
        SceneManager.LoadScene("scStage");
    }
}
