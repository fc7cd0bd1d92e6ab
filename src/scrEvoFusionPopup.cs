/*
 * Lets the player pick a second creature to fuse with the creature in DataInfo, which must be set
 * before this scene loads. Start shows the gold cost from the common code table and fills a grid
 * with the candidates returned for that creature. btnDexCreature_Click records a pick in static
 * fields. btnEvo_Click asks for confirmation, and MessageBoxFusionEvoYes then calls the fusion
 * procedure and on success opens scrSpritePopup with the returned row; cancel and Escape go back
 * to scCreature.
 */
using System.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class scrEvoFusionPopup : MonoBehaviour
{
    private ModalPanel ModalPanel;
    private DisplayManager DisplayManager;
    public static DataRow DataInfo;
    public static string strPopType;

    public Text txtDesc;

    public GameObject preDexCreature;
    public Transform CreatureContent;
    public Scrollbar CreatureScrollbar;
    public Text txtBtnEvo;

    /// <summary>
    /// Cleared in Start; an empty number blocks btnEvo_Click.
    /// </summary>
    public static string strSelectCreatureNo;
    public static string strSelectCreatureName;
    clsDb _clsDb = new clsDb();

    void Awake()
    {
        // Create the  Modal panel Instance
        this.ModalPanel = ModalPanel.Instance();
        this.DisplayManager = DisplayManager.Instance();
    }

    // Start is called before the first frame update
    void Start()
    {
        strSelectCreatureNo = string.Empty;
        strSelectCreatureName = string.Empty;

        // Setting Up Resolution
        Screen.SetResolution(1280, 720, true);

        // 진화 합성 코스트 표시
        DataSet ds0 = _clsDb.CallProcedure("SP_COMMON_CODE", new string[] {
                                "@PS_GROUPCODE|EVO" ,
                                "@PS_CODE|GOLD"
                            });
        // The button label shows the cost from row 0 NAME in parentheses on a second line; with no
        // cost row, the label keeps its scene text.
        if (ds0 != null && ds0.Tables.Count > 0 && ds0.Tables[0].Rows.Count > 0)
        {
            txtBtnEvo.text = "합성" + "\r\n(" + ds0.Tables[0].Rows[0]["NAME"].ToString() + ")";
        }

        // 크리처 호출
        DataSet ds = _clsDb.CallProcedure("SP_pupFusionCreature_UserCreature", new string[] {
                                "@PS_USERID|" + clsVar.strUserId,
                                "@PI_CREATURENO01|" + DataInfo["CREATURENO"].ToString()
                            });
        if (ds != null && ds.Tables.Count > 0)
        {

            // Rows hold 8 cells: 10 creatures with 120-unit cells give 1 + (1 + 1) * 130 = 261.
            CreatureContent.GetComponent<RectTransform>().sizeDelta = new Vector2(CreatureContent.GetComponent<RectTransform>().sizeDelta.x
                                                                                                                            , 1
                                                                                                                            + (1 + ds.Tables[0].Rows.Count / 8)
                                                                                                                            * (preDexCreature.GetComponent<RectTransform>().sizeDelta.y + 10));

            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {

                DataRow drPlayer = ds.Tables[0].Rows[i];

                GameObject goDexCreature = Instantiate(preDexCreature);
                scrPreDexCreature scrDexCreature = goDexCreature.GetComponent<scrPreDexCreature>();
                scrDexCreature.drInfo = drPlayer;
                string ImageKey = drPlayer["CREATUREIMGINDEX"].ToString();
                string strGrade = drPlayer["GRADE"].ToString();
                string strPath = "Image/Creature/" + ImageKey;

                // The cell image is the first sprite sliced from the texture at Image/Creature/
                // plus the image key.
                Sprite[] datas = Resources.LoadAll<Sprite>(strPath);

                scrDexCreature.btnDexCreature.transform.Find("imgCreature").GetComponent<Image>().sprite = datas[0];

                // Grade picks the cell background: 2 cyan, 3 purple (120, 43, 144 out of 255), 4
                // orange (255, 127, 0), 5 red, any other value white.
                if (strGrade == "2")
                {
                    scrDexCreature.btnDexCreature.transform.Find("imgBack").GetComponent<RawImage>().color = Color.cyan;
                }
                else if (strGrade == "3")
                {
                    scrDexCreature.btnDexCreature.transform.Find("imgBack").GetComponent<RawImage>().color = new Color(120f / 255f, 43f / 255f, 144f / 255f);
                }
                else if (strGrade == "4")
                {
                    scrDexCreature.btnDexCreature.transform.Find("imgBack").GetComponent<RawImage>().color = new Color(255f / 255f, 127f / 255f, 0f / 255f);
                }
                else if (strGrade == "5")
                {
                    scrDexCreature.btnDexCreature.transform.Find("imgBack").GetComponent<RawImage>().color = Color.red;
                }
                else
                {
                    scrDexCreature.btnDexCreature.transform.Find("imgBack").GetComponent<RawImage>().color = Color.white;
                }

                goDexCreature.transform.SetParent(CreatureContent);
            }
        }
    }

    public void btnDexCreature_Click(string strDesc, DataRow dr)
    {
        txtDesc.text = strDesc;

        strSelectCreatureNo = dr["CREATURENO"].ToString();
        strSelectCreatureName = dr["CREATURENAME"].ToString();
    }

    /// <summary>
    /// Loads scCreature as a full scene, replacing this popup, and Escape in Update does the same.
    /// </summary>
    public void btnCancel_Click()
    {
        SceneManager.LoadScene("scCreature");
    }

    public void btnEvo_Click()
    {
        if (string.IsNullOrEmpty(strSelectCreatureNo))
        {
            this.ModalPanel.MessageBox(
                                        null,
                                        string.Empty,
                                        "합성 할 크리처를 선택해주세요.", null, null,
                                        null,
                                        MessageBoxOk, false, "Ok");

            return;
        }

        // The confirmation names both creatures and warns that the creature is used up even if the
        // fusion fails.
        this.ModalPanel.MessageBox(
                                    null,
                                    string.Empty,
                                    "[" + DataInfo["CREATURENAME"].ToString() + "]와 [" + strSelectCreatureName + "] 를\r\n합성시도 하시겠습니까?\r\n\r\n(합성에 실패 해도 크리처는 소모됩니다.)",
                                    MessageBoxFusionEvoYes,  MessageBoxNo,
                                    null, null,
                                    false, "YesNo");
    }

    void MessageBoxFusionEvoYes()
    {
        DataSet ds = _clsDb.CallProcedure("SP_ucFrmCreature_UPDATE_UserItemEvo03", new string[] {
                                "@PS_USERID|" + clsVar.strUserId,
                                "@PI_CREATURENO01|" + DataInfo["CREATURENO"].ToString(),
                                "@PI_CREATURENO02|" + strSelectCreatureNo
                            });
        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
        {
            // Any RTN_CODE other than @OK shows RTN_MSG and keeps the popup open; on success, the
            // returned row and the return scene scCreature reach scSpritePopup through its static
            // fields before it is loaded.
            if (ds.Tables[0].Rows[0]["RTN_CODE"].ToString() != "@OK")
            {
                this.DisplayManager.DisplayMessage("크리처 합성진화 실패\r\n" + ds.Tables[0].Rows[0]["RTN_MSG"].ToString());
                return;
            } else
            {
                scrSpritePopup.strPopType = "FUSION";
                scrSpritePopup.DataInfo = ds.Tables[0].Rows[0];
                scrSpritePopup.strExScene = "scCreature";

                // 다음 scene 불러오기
                SceneManager.LoadScene("scSpritePopup");
            }
        }
    }

    void MessageBoxOk()
    {

    }

    void MessageBoxNo()
    {

    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            SceneManager.LoadScene("scCreature");
        }
    }
}
