/*
 * Lists the player's quests and lets finished ones be turned in. Start fills the top status texts
 * and builds the list from a per-user search. Each row becomes a prefab clone holding its DataRow,
 * its texts, a reward icon and a complete button shown only for finished quests. A completion call
 * reports its result in a message box whose Ok callback re-reads the top info and rebuilds the
 * list, so the screen updates only after the player dismisses the box. Escape returns to the main
 * scene.
 */
using System;
using System.Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class scrQuest : MonoBehaviour
{
    private ModalPanel ModalPanel;
    private DisplayManager DisplayManager;

    public Text txtUserGold;
    public Text txtUserMny;
    public Text txtUserExper;
    public Text txtUserGene;

    public GameObject preQuest;
    public Transform QuestContent;
    public Scrollbar QuestScrollbar;

    public string strSelectMailNo;
    public string strSelectMailInsert_Dt;

    private clsDb _clsDb = new clsDb();
    private clsGeneMethod _clsGeneMethod = new clsGeneMethod();

    void Awake()
    {
        ModalPanel = ModalPanel.Instance();
        DisplayManager = DisplayManager.Instance();
    }
    void Start()
    {
        Screen.SetResolution(1280, 720, true);
        _clsGeneMethod.GetTopInfo(txtUserExper, txtUserGene, txtUserMny, txtUserGold);

        SetUserQuest();

    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            SceneManager.LoadScene("scMain");
        }
    }

    /// <summary>
    /// Existing entries are destroyed first, so the repeated calls from MessageBoxOk don't stack
    /// duplicate rows.
    /// </summary>
    void SetUserQuest()
    {
        foreach (Transform child in QuestContent)
            GameObject.Destroy(child.gameObject);

        DataSet dsLog = _clsDb.CallProcedure("SP_ucFrmQuest_Search", new string[] { "@PS_USERID|" + clsVar.strUserId });

        if (dsLog != null)
        {
            if (dsLog.Tables.Count > 0)
            {
                if (dsLog.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < dsLog.Tables[0].Rows.Count; i++)
                    {
                        DataRow dr = dsLog.Tables[0].Rows[i];

                        GameObject clone = Instantiate(preQuest);
                        scrPreQeust pm = clone.GetComponent<scrPreQeust>();

                        // The whole row is kept on the clone, so its QUESTCODE and other columns
                        // stay reachable after this method returns.
                        pm.drInfo = dr;

                        // Literal backslash-r-backslash-n pairs in the stored description become
                        // real line breaks.
                        pm.txtQuestDesc.text = dr["QUESTDESC"].ToString().Replace("\\r\\n", "\r\n");
                        pm.txtRewardCount.text = dr["REWARDITEMQTY"].ToString();
                        pm.txtRewardItemName.text = dr["ITEMNAME"].ToString();

                        // GOLD, MNY and EXPER rewards use fixed main-UI icons. Any other code
                        // loads Image/Item/ followed by ITEMIMAGEINDEX, so index 7 loads
                        // Image/Item/7.
                        if (dr["REWARDITEMCODE"].ToString() == "GOLD")
                        {
                            pm.imgRewardItem.texture = Resources.Load<Texture2D>("Image/MainUi/gold");
                        }
                        else if (dr["REWARDITEMCODE"].ToString() == "MNY")
                        {
                            pm.imgRewardItem.texture = Resources.Load<Texture2D>("Image/MainUi/Mny");
                        }
                        else if (dr["REWARDITEMCODE"].ToString() == "EXPER")
                        {
                            pm.imgRewardItem.texture = Resources.Load<Texture2D>("Image/MainUi/Exp");
                        }
                        else
                        {
                            pm.imgRewardItem.texture = Resources.Load<Texture2D>("Image/Item/" + dr["ITEMIMAGEINDEX"].ToString());
                        }

                        // The complete button is shown only when COMPLETEFLAG is exactly 'Y'.
                        if (dr["COMPLETEFLAG"].ToString() == "Y")
                        {
                            pm.btnComplete.gameObject.SetActive(true);
                        }
                        else
                        {
                            pm.btnComplete.gameObject.SetActive(false);
                        }

                        clone.transform.SetParent(QuestContent);
                    }
                }
            }
        }
    }

    public void btnComplete_Click(DataRow DR)
    {
        DataSet dsLog = new DataSet();

        dsLog = _clsDb.CallProcedure("SP_ucFrmQuest_INSERT_QuestHistory", new string[] { "@PS_USERID|" + clsVar.strUserId, "@PS_QUESTCODE|" + DR["QUESTCODE"].ToString() });

        if (dsLog != null)
        {
            if (dsLog.Tables.Count > 0)
            {
                if (dsLog.Tables[0].Rows.Count > 0)
                {
                    if (dsLog.Tables[0].Rows[0]["RTN_CODE"].ToString() != "@OK")
                    {
                        this.ModalPanel.MessageBox(null, string.Empty, "퀘스트 완료 실패\r\n" + dsLog.Tables[0].Rows[0]["RTN_MSG"].ToString(), null, null, null, MessageBoxOk, false, "Ok");
                    }
                    else
                    {
                        this.ModalPanel.MessageBox(null, string.Empty, "퀘스트 완료\r\n" + dsLog.Tables[0].Rows[0]["RTN_MSG"].ToString(), null, null, null, MessageBoxOk, false, "Ok");

                    }
                }
            }
        }
    }


    /// <summary>
    /// Runs on Ok of either completion box, re-reading balances and the quest list.
    /// </summary>
    void MessageBoxOk()
    {
        _clsGeneMethod.GetTopInfo(txtUserExper, txtUserGene, txtUserMny, txtUserGold);
        SetUserQuest();
    }




}
