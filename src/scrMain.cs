/*
 * Drives the main hub scene. On start it fills the top status texts and the user name, then loads
 * three things from stored procedures: the main notice, the event page address and the chat
 * button's label. It then rebuilds the chat list and lights the mail, quest and daily-check
 * buttons. Each result is a DataSet, and every read checks for a null set, at least one table and
 * one row before touching row 0. Chat sends, the quit and logout confirmations and the menu
 * buttons run through ModalPanel callbacks or scene loads, and the Escape key opens the quit
 * prompt.
 */
using System;
using System.Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class scrMain : MonoBehaviour
{
    private int ExitCount;

    /// <summary>
    /// Prefab cloned once per chat row; it must carry a ChatContent component, since
    /// GridViewBinding fills its three text fields directly.
    /// </summary>
    public GameObject preChatObject;
    public Transform ChatContent;

    public Text txtUserGold;
    public Text txtUserMny;
    public Text txtUserExper;
    public Text txtUserGene;
    public Text txtUserName;
    public InputField inputChat;
    public Text txtNotice;
    public Text btnTxtChat;

    public Button btnChat;
    public Scrollbar ChatScrollbar;

    public Button btnMail;
    public Button btnQuest;
    public Button btnCheck;

    private ModalPanel ModalPanel;
    private DisplayManager DisplayManager;

    private clsUtill _clsUtill = new clsUtill();
    private clsDb _clsDb = new clsDb();
    private clsGeneMethod _clsGeneMethod = new clsGeneMethod();


    private string strMessageReturn = string.Empty;
    /// <summary>
    /// Default address opened by btnHomePage_Click; Start replaces it with the EVENT notice
    /// contents when that query returns a row.
    /// </summary>
    private string strEventPage = "https://community.example/events";
    void Awake()
    {
        // Singletons are fetched in Awake so they are ready before Start can open a message box.
        ModalPanel = ModalPanel.Instance();
        DisplayManager = DisplayManager.Instance();
    }

    void Start()
    {
        Screen.SetResolution(1280, 720, true);
        _clsGeneMethod.GetTopInfo(txtUserExper, txtUserGene, txtUserMny, txtUserGold);
        txtUserName.text = clsVar.strUserName;

        DataSet ds;

        // Procedure parameters are passed as 'name|value' strings; the notice type MAIN selects
        // the text shown in txtNotice.
        ds = _clsDb.CallProcedure("SP_COMMON_NOTICE", new string[] { "@PS_NOTICETYPE|MAIN" });

        if (ds != null)
        {
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // The stored text holds the literal characters backslash, r, backslash, n;
                    // Replace turns each such pair into a real line break, so a stored 'A\r\nB'
                    // shows as two lines.
                    txtNotice.text = ds.Tables[0].Rows[0]["NOTICECONTENTS"].ToString().Replace("\\r\\n", "\r\n");
                }
            }
        }

        ds = null;

        ds = _clsDb.CallProcedure("SP_COMMON_NOTICE", new string[] { "@PS_NOTICETYPE|EVENT" });

        if (ds != null)
        {
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // Only the first row's contents are used, unchanged, as the address for
                    // btnHomePage_Click.
                    strEventPage = ds.Tables[0].Rows[0]["NOTICECONTENTS"].ToString();
                }
            }
        }

        // Looks up the CHAT group's GOLD code; its NAME is shown in brackets inside the chat
        // button's label.
        ds = _clsDb.CallProcedure("SP_COMMON_CODE", new string[] { "@PS_GROUPCODE|CHAT", "@PS_CODE|GOLD" });

        if (ds != null)
        {
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    btnTxtChat.text = "전송(" + ds.Tables[0].Rows[0]["NAME"].ToString() + ")";
                }
            }
        }

        // The chat list is built before the highlight check, which may send the player on to the
        // daily-check scene.
        GridViewBinding();

        CheckHightLight();

        // The first-connect flag is cleared only when the player presses Ok, through
        // MessageBoxFirstOk.
        if (clsVar.strFirstConnect == "Y")
        {
            this.ModalPanel.MessageBox(null, string.Empty, "안녕하세요\r\n게임 플레이방법은 퀘스트를 완료하면서 익혀보세요.\r\n퀘스트는 화면 우측상단에서 확인할 수 있습니다.", null, null, null, MessageBoxFirstOk, false, "Ok");
        }
    }

    /// <summary>
    /// Turns the imgLight child of the mail, quest and daily-check buttons on or off, reading one
    /// flag from each of three result tables. A failed version check shows an update prompt and
    /// stops before any query.
    /// </summary>
    private void CheckHightLight()
    {
        if(!_clsUtill.VersionCheck())
        {
            // Ok opens the store page through MessageBoxVersionOk; the return below leaves every
            // highlight in its prefab state.
            this.ModalPanel.MessageBox(null, string.Empty, "버전이 업데이트 되었습니다.\r\n최신버전을 받아주세요.", null, null, null, MessageBoxVersionOk, false, "Ok");

            return;
        }
        

        DataSet dsRtn = _clsDb.CallProcedure("SP_frmMain_MenuStatus", new string[] { "@PS_USERID|" + clsVar.strUserId });

        // All three tables must exist and each must hold a row, since row 0 of tables 0, 1 and 2
        // is read; otherwise every light is left as it was.
        if (dsRtn == null || dsRtn.Tables.Count < 3 || dsRtn.Tables[0].Rows.Count == 0 || dsRtn.Tables[1].Rows.Count == 0 || dsRtn.Tables[2].Rows.Count == 0)
        {
            return;
        }

        if (dsRtn.Tables[0].Rows[0]["MAIL"].ToString() == "Y")
        {
            // Each button needs a child named imgLight with a RawImage component for this chain to
            // resolve.
            btnMail.transform.Find("imgLight").GetComponent<RawImage>().gameObject.SetActive(true);
        }
        else
        {
            btnMail.transform.Find("imgLight").GetComponent<RawImage>().gameObject.SetActive(false);
        }

        if (dsRtn.Tables[1].Rows[0]["QUEST"].ToString() == "Y")
        {
            btnQuest.transform.Find("imgLight").GetComponent<RawImage>().gameObject.SetActive(true);
        }
        else
        {
            btnQuest.transform.Find("imgLight").GetComponent<RawImage>().gameObject.SetActive(false);
        }

        if (dsRtn.Tables[2].Rows[0]["DAYCHECK"].ToString() == "Y")
        {
            btnCheck.transform.Find("imgLight").GetComponent<RawImage>().gameObject.SetActive(true);
            // With the daily check pending and isDayCheckPopup set, the player is sent straight to
            // the check scene.
            if(clsVar.isDayCheckPopup == true)
            { SceneManager.LoadScene("scCheck"); }

        }
        else
        {
            btnCheck.transform.Find("imgLight").GetComponent<RawImage>().gameObject.SetActive(false);
        }
    }
    void MessageBoxVersionOk()
    {
        Application.OpenURL("market://details?id=com.Company.GeneEgg");
    }

    void Update()
    {
        // 안드로이드 백버튼 처리
        if (Input.GetKeyUp(KeyCode.Escape))
        {

            // Yes quits the application through MessageBoxYes; No does nothing.
            this.ModalPanel.MessageBox(null, string.Empty, "종료하시겠습니까?", MessageBoxYes, MessageBoxNo, null, null, false, "YesNo");

        }
    }
    void MessageBoxYes()
    {
        Application.Quit();
    }
    /// <summary>
    /// Clears every PlayerPrefs key and writes the change to disk before the login scene loads, so
    /// nothing stored there carries over.
    /// </summary>
    void MessageBoxLogoutYes()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        SceneManager.LoadScene("scLogin");
    }
    void MessageBoxNo()
    {

    }

    void MessageBoxOk()
    {
    }

    void MessageBoxFirstOk()
    {
        clsVar.strFirstConnect = "N";
    }

    void ClearExitCount()
    {
        ExitCount = 0;
    }

    /// <summary>
    /// Rebuilds the chat list. Old entries are destroyed, then each row of the chat query becomes a
    /// prefab clone showing its user id, message and insert time, parented under ChatContent.
    /// Destroy takes effect at the end of the frame, so the old rows disappear after the new ones
    /// have been added.
    /// </summary>
    void GridViewBinding()
    {
        foreach (Transform child in ChatContent)
            GameObject.Destroy(child.gameObject);

        DataSet dsLog = _clsDb.CallProcedure("SP_ucFrmMain_Chat", new string[] { });

        if (dsLog != null)
        {
            if (dsLog.Tables.Count > 0)
            {
                if (dsLog.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < dsLog.Tables[0].Rows.Count; i++)
                    {
                        GameObject clone = Instantiate(preChatObject);
                        ChatContent cc = clone.GetComponent<ChatContent>();
                        cc.txtChatId.text = dsLog.Tables[0].Rows[i]["USERID"].ToString();
                        cc.txtChatContent.text = dsLog.Tables[0].Rows[i]["CHATCONTENTS"].ToString();
                        cc.txtChatTime.text = dsLog.Tables[0].Rows[i]["INSERT_DT"].ToString();

                        clone.transform.SetParent(ChatContent);
                    }

                    // The scrollbar is set to its 0 end only when rows were added; an empty result
                    // leaves it where it was.
                    ChatScrollbar.value = 0;
                }
            }
        }

    }

    /// <summary>
    /// Sends the chat text. Empty input gets an Ok message and no call. Otherwise the insert runs,
    /// the field is cleared, and the top info and the chat list are both reloaded.
    /// </summary>
    public void btnChat_Click()
    {
        if (inputChat.text == string.Empty)
        {
            this.ModalPanel.MessageBox(null, string.Empty, "내용을 입력해주세요", null, null, null, MessageBoxOk, false, "Ok");
            return;
        }
        else
        {
            _clsDb.CallProcedure("SP_ucFrmMain_INSERT_Chat", new string[] { "@PS_USERID|" + clsVar.strUserId, "@PS_CHATCONTENTS|" + inputChat.text});
        }

        inputChat.text = string.Empty;

        // Top info is re-read after the insert so any change the send made to the shown values
        // appears at once.
        _clsGeneMethod.GetTopInfo(txtUserExper, txtUserGene, txtUserMny, txtUserGold);

        GridViewBinding();

    }

    public void btnMail_Click()
    {
        SceneManager.LoadScene("scMail");
    }

    public void btnRanking_Click()
    {
        SceneManager.LoadScene("scRanking");
    }

    public void btnDex_Click()
    {
        SceneManager.LoadScene("scDex");
    }

    public void btnShop_Click()
    {
        SceneManager.LoadScene("scShop");
    }

    public void btnItem_Click()
    {
        SceneManager.LoadScene("scItem");
    }

    public void btnLove_Click()
    {
        SceneManager.LoadScene("scLove");
    }

    public void btnBattle_Click()
    {
        SceneManager.LoadScene("scBattle");
    }

    public void btnCreature_Click()
    {
        SceneManager.LoadScene("scCreature");
    }

    public void btnEgg_Click()
    {
        SceneManager.LoadScene("scEgg");
    }

    public void btnFind_Click()
    {
        SceneManager.LoadScene("scFind");
    }
    public void btnQuest_Click()
    {
        SceneManager.LoadScene("scQuest");
    }

    public void btnCheck_Click()
    {
        SceneManager.LoadScene("scCheck");
    }

    public void btnLogout_Click()
    {
        this.ModalPanel.MessageBox(null, string.Empty, "로그아웃 하시겠습니까??", MessageBoxLogoutYes, MessageBoxNo, null, null, false, "YesNo");
    }

    /// <summary>
    /// Opens strEventPage, which holds either the default address or the one loaded in Start.
    /// </summary>
    public void btnHomePage_Click()
    {
        Application.OpenURL(strEventPage);
    }

}
