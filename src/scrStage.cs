/*
 * Lists the player's stages and decides whether a chosen stage may be entered. SettingStage makes
 * one prefab clone per row, named after its STAGECODE, with a title, a description and the first
 * creature sprite found for the row's image index. btnEnter_Click stores the stage code in
 * scrStageBattle's static field, then asks the server whether the stage was already cleared and
 * whether a love creature is registered. Entry is blocked with a message in either case. Escape
 * loads the love scene.
 */
using System;
using System.Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class scrStage : MonoBehaviour 
{
    private ModalPanel ModalPanel;
    private DisplayManager DisplayManager;

    public Text txtUserGold;
    public Text txtUserMny;
    public Text txtUserExper;
    public Text txtUserGene;

    public GameObject preStage;
    public Transform StageContent;
    public Scrollbar StageScrollbar;
    private string strSelectShopNo;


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

        SettingStage();
    }
    private void SettingStage()
    {

        // Old entries are destroyed before the list is rebuilt.
        foreach (Transform child in StageContent)
        {
            GameObject.Destroy(child.gameObject);

            Screen.SetResolution(1280, 720, true);
        }
            

        DataSet dsLog = _clsDb.CallProcedure("SP_ucFrmStage_StageInfoUser", new string[] { "@PS_USERID|" + clsVar.strUserId });

        if (dsLog != null)
        {
            if (dsLog.Tables.Count > 0)
            {
                if (dsLog.Tables[0].Rows.Count > 0)
                {
                    for(int i=0;i<dsLog.Tables[0].Rows.Count;i++)
                    {
                        DataRow dr = dsLog.Tables[0].Rows[i];

                        GameObject clone = Instantiate(preStage);
                        scrPreStage sp = clone.GetComponent<scrPreStage>();

                        // Renaming the component renames the clone, so each entry's object carries
                        // its stage code as its name.
                        sp.name = dsLog.Tables[0].Rows[i]["STAGECODE"].ToString();

                        sp.txtStageTitle.text = dr["STAGENAME"].ToString();
                        // Literal backslash-r-backslash-n pairs in the stored description become
                        // real line breaks.
                        sp.txtStageDesc.text = dr["STAGEDESC"].ToString().Replace("\\r\\n", "\r\n");

                        Sprite[] textures;
                        string strPath = "Image/Creature/"+ dr["CREATUREIMGINDEX"].ToString();
                        textures = Resources.LoadAll<Sprite>(strPath);

                        // The first sprite at the path is shown; with none found the prefab image
                        // stays.
                        if(textures !=null && textures.Length > 0)
                        {
                            sp.imgCreatrue.sprite = textures[0];
                        }

                        clone.transform.SetParent(StageContent);
                    }
                }
            }
        }

    }

    public void btnEnter_Click(string strStageCode)
    {
        // The static code is set before the checks, so it holds this stage even when entry is
        // refused.
        scrStageBattle.strStageCode = strStageCode;

        DataSet ds = _clsDb.CallProcedure("SP_ucFrmStage_UserCheck", new string[] { "@PS_USERID|" + clsVar.strUserId, "@PS_STAGECODE|" + strStageCode });

        if (ds != null)
        {
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // A CLEARCOUNT above 0 blocks entry, and the value must parse as an integer.
                    // Otherwise a LOVECOUNT of 0 or less in table 1 blocks entry, and Ok moves to
                    // the love scene through MessageBoxOkMove.
                    if (int.Parse(ds.Tables[0].Rows[0]["CLEARCOUNT"].ToString()) > 0)
                    {
                        this.ModalPanel.MessageBox(null, string.Empty, "해당스테이지는 클리어했습니다.\r\n내일 다시 클리어할 수 있습니다.", null, null, null, MessageBoxOk, false, "Ok");
                        return;
                    }
                    else
                    {
                        if (int.Parse(ds.Tables[1].Rows[0]["LOVECOUNT"].ToString()) <= 0)
                        {
                            this.ModalPanel.MessageBox(null, string.Empty, "등록된 애정크리처가 없습니다.\r\n애정크리처를 등록해주세요.", null, null, null, MessageBoxOkMove, false, "Ok");
                            return;
                        }
                    }
                }
            }
        }
        // Reached when both checks pass, and also when the check returns no set, no table or no
        // row.
        SceneManager.LoadScene("scStageBattle");
    }

    void MessageBoxNo()
    {

    }

    void MessageBoxOk()
    {
    }
    void MessageBoxOkMove()
    {
        SceneManager.LoadScene("scLove");
    }
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            SceneManager.LoadScene("scLove");
        }
    }

}
