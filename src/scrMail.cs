/*
 * Shows the user's mailbox. Start fills the currency bar and rebuilds the list, spawning one
 * preMail entry per row and handing each its DataRow. Choosing an entry calls btnMail_Click, which
 * shows the mail body and reward and stores the mail number and insert date. btnReceive_click
 * checks that both are set and asks for confirmation. MessageBoxYes then claims the mail with
 * those values, refreshes the bar and rebuilds the list, which also clears the selection.
 */
using System.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class scrMail : MonoBehaviour
{
    ModalPanel ModalPanel;
    DisplayManager DisplayManager;

    clsDb _clsDb = new clsDb();
    clsGeneMethod _clsGeneMethod = new clsGeneMethod();



    //재화바
    public Text txtUserGold, txtUserMny, txtUserExper, txtUserGene;
    public GameObject btnReceive;


    //메일
    public Text txtMailContent;
    public RawImage imgItem;
    public Text txtItemName, txtItemCount;

    public GameObject preMail;
    public Transform MailContent;
    public Scrollbar MailScrollbar;

    /// <summary>
    /// Together these identify the selected mail for the receive procedure; an empty value means
    /// nothing is selected.
    /// </summary>
    public string strSelectMailNo, strSelectMailInsert_Dt;

    void Awake()
    {
        ModalPanel = ModalPanel.Instance();
        DisplayManager = DisplayManager.Instance();
    }
    void Start()
    {
        Screen.SetResolution(1280, 720, true);
        _clsGeneMethod.GetTopInfo(txtUserExper, txtUserGene, txtUserMny, txtUserGold);
        SetUsermail();
    }

    /// <summary>
    /// Clears the details and the selection before rebuilding, so a mail that was just received
    /// cannot be claimed again.
    /// </summary>
    void SetUsermail()
    {
        //메일정보 리셋
        imgItem.texture = null;
        txtItemCount.text = string.Empty;
        txtMailContent.text = string.Empty;
        btnReceive.gameObject.SetActive(false);
        strSelectMailNo = string.Empty;
        strSelectMailInsert_Dt = string.Empty;
        txtItemName.text = string.Empty;

        //기존 메일목록 Clear
        foreach (Transform child in MailContent.transform)
        {
            // Destroy is deferred, so old entries stay until the frame ends while new ones are
            // appended.
            Destroy(child.gameObject);
        }

        //메일 바인드
        DataSet ds = _clsDb.CallProcedure("SP_ucFrmMail_UserMail", new string[] { "@PS_USERID|" + clsVar.strUserId });
        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
        {
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                DataRow drMail = ds.Tables[0].Rows[i];

                GameObject go = Instantiate(preMail);
                scrPreMail script = go.GetComponent<scrPreMail>();
                script.btnMail.transform.Find("txtBtnMail").GetComponent<Text>().text = drMail["MAILTITLE"].ToString();
                script.btnMail.transform.Find("txtBtnMailDate").GetComponent<Text>().text = drMail["INSERT_DT"].ToString();
                script.drMailInfo = drMail;
                go.transform.SetParent(MailContent);
            }

        }
    }

    /// <summary>
    /// Picks the reward icon from type and key. GOODS uses the GOLD, MNY or question-mark icons.
    /// ITEMS loads by image index, so index 12 loads Image/Item/12, and Resources.Load returns null
    /// if the file is missing. STATUS uses EXPER or the question mark. Any other type keeps the
    /// previous texture.
    /// </summary>
    public void btnMail_Click(string strMailNo, string strMailInsert_Dt, string strMailContents,
        string strInfo_Value, string strInfo_Type, string strInfo_Key, string strItemName, string strItemImageIndex)
    {
        txtMailContent.text = strMailContents;
        txtItemCount.text = strInfo_Value;
        if (strInfo_Type == "GOODS")
        {
            if (strInfo_Key == "GOLD")
            {
                imgItem.texture = Resources.Load<Texture2D>("Image/MainUi/gold");
            }
            else if (strInfo_Key == "MNY")
            {
                imgItem.texture = Resources.Load<Texture2D>("Image/MainUi/Mny");
            }
            else
            {
                imgItem.texture = Resources.Load<Texture2D>("Image/Item/QuestionMark");
            }
        }
        else if (strInfo_Type == "ITEMS")
        {
            imgItem.texture = Resources.Load<Texture2D>("Image/Item/" + strItemImageIndex);
        }
        else if (strInfo_Type == "STATUS")
        {
            if (strInfo_Key == "EXPER")
            {
                imgItem.texture = Resources.Load<Texture2D>("Image/MainUi/Exp");
            }
            else
            {
                imgItem.texture = Resources.Load<Texture2D>("Image/Item/QuestionMark");
            }
        }
        txtItemName.text = strItemName;
        btnReceive.gameObject.SetActive(true);
        strSelectMailNo = strMailNo;
        strSelectMailInsert_Dt = strMailInsert_Dt;
    }

    public void btnReceive_click()
    {
        // Both the number and the date must be set, because the receive procedure takes both.
        if (strSelectMailNo == null || strSelectMailNo == string.Empty || 
            strSelectMailInsert_Dt == null || strSelectMailInsert_Dt == string.Empty)
        {
            ModalPanel.MessageBox(null, string.Empty, "수령할 메일을 선택해주세요."
           , null, null, null, MessageBoxOk, false, "Ok");
            return;
        }

        ModalPanel.MessageBox(null, string.Empty, "메일을 수령하시겠습니까?" +
                                        "\r\n수령 시 메일이 삭제 됩니다."
              , MessageBoxYes, MessageBoxNo, null, null, false, "YesNo");

    }

    void MessageBoxOk()
    {
    }
    /// <summary>
    /// Shows RTN_MSG on both success and failure. The currency bar and list are refreshed whatever
    /// the result.
    /// </summary>
    void MessageBoxYes()
    {
        //메일수령 프로시저 호출
        DataSet ds = _clsDb.CallProcedure("SP_ucFrmMail_UPDATE_Receive02", new string[] { "@PS_USERID|" + clsVar.strUserId 
            , "@PS_MAILNO|" + strSelectMailNo, "@PS_INSERT_DT|" + strSelectMailInsert_Dt});
        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
        {
            if (ds.Tables[0].Rows[0]["RTN_CODE"].ToString() != "@OK")
            {
                DisplayManager.DisplayMessage("메일 수령 실패" + "\r\n" + ds.Tables[0].Rows[0]["RTN_MSG"].ToString());
            }
            else
            {
                DisplayManager.DisplayMessage("메일수령 완료" + "\r\n" + ds.Tables[0].Rows[0]["RTN_MSG"].ToString());
            }
        }

        _clsGeneMethod.GetTopInfo(txtUserExper, txtUserGene, txtUserMny, txtUserGold);
        SetUsermail();

    }

    void MessageBoxNo()
    {}


    // Update is called once per frame
    void Update()
    {
        // Escape returns to the main scene.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            SceneManager.LoadScene("scMain");
        }
    }
}
