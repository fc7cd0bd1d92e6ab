/*
 * Lists the player's creatures in a scrollable grid so one can be chosen. When the popup was
 * opened from the love scene, the choice is registered as the love creature. Start builds the grid
 * with clsUtill.BindIconCreature, btnDexCreature_Click stores the picked number and name,
 * btnSelect_Click asks for confirmation, and MessageBoxLoveYes saves the pick and returns to
 * scLove.
 */
using UnityEngine;
using System.Data;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class scrSelectCreaturePopup : MonoBehaviour
{
    static public DataRow DataInfo = null;
    /// <summary>
    /// Static and compared in btnSelect_Click. Only the value scLove leads to a confirmation; any
    /// other value makes a valid selection do nothing.
    /// </summary>
    static public string scParentScene = string.Empty;

    private ModalPanel ModalPanel;
    private DisplayManager DisplayManager;

    clsUtill _clsUtill = new clsUtill();
    clsDb _clsDb = new clsDb();

    public Text txtDesc;
    public GameObject preDexCreature;
    public Transform CreatureContent;
    public Scrollbar CreatureScrollbar;
    public string strSelectCreatureNo;
    public string strSelectCreatureName;

    private void Awake()
    {
        ModalPanel = ModalPanel.Instance();
        DisplayManager = DisplayManager.Instance();
    }

    private void Start()
    {
        // Cleared on each start, so an empty number means nothing has been picked yet.
        strSelectCreatureNo = string.Empty;
        strSelectCreatureName = string.Empty;

        Screen.SetResolution(1280, 720, true);

        DataSet dsInfo = _clsDb.CallProcedure("SP_pupLoveSelete_UserCreature", new string[] { "@PS_USERID|" + clsVar.strUserId });
        if (dsInfo != null && dsInfo.Tables.Count > 0)
        {
            // Eight icons per row, using height = 1 + (1 + rows / 8) * (icon height + 10) with
            // integer division. For example, 10 creatures with 100-high icons give 1 + 2 * 110 =
            // 221.
            CreatureContent.GetComponent<RectTransform>().sizeDelta = new Vector2(CreatureContent.GetComponent<RectTransform>().sizeDelta.x, 1 + (1 + dsInfo.Tables[0].Rows.Count / 8) * (preDexCreature.GetComponent<RectTransform>().sizeDelta.y + 10));
            for (int i = 0; i < dsInfo.Tables[0].Rows.Count; i++)
            {
                DataRow dr = dsInfo.Tables[0].Rows[i];
                GameObject preIcon = Instantiate(preDexCreature);
                _clsUtill.BindIconCreature(preIcon, dr);
                preIcon.transform.SetParent(CreatureContent);
            }
        }
    }

    public void btnDexCreature_Click(string strDesc, DataRow dr)
    {
        txtDesc.text = strDesc;
        strSelectCreatureNo = dr["CREATURENO"].ToString();
        strSelectCreatureName = dr["CREATURENAME"].ToString();
    }

    public void btnCancel_Click()
    {
        SceneManager.LoadScene("scLove");
    }

    public void btnSelect_Click()
    {
        if (string.IsNullOrEmpty(strSelectCreatureNo))
        {
            ModalPanel.MessageBox(null, string.Empty, "크리처를 선택해주세요.", null, null, null, MessageBoxOk, false, "Ok");
            return;
        }

        if (scParentScene == "scLove")
        {
            ModalPanel.MessageBox(null, string.Empty, "애정크리처로 선택하시겠습니까?", MessageBoxLoveYes, MessageBoxNo, null, null, false, "YesNo");
        }
    }

    private void MessageBoxLoveYes()
    {
        DataSet dsInfo = new DataSet();
        // The returned DataSet is not inspected, and scLove is loaded whatever the result.
        dsInfo = _clsDb.CallProcedure("SP_ucFrmLove_INSERT_LoveCreature", new string[] { "@PS_USERID|" + clsVar.strUserId, "@PI_LOVESEQ|"
            ,"@PI_CREATURENO|" + strSelectCreatureNo});

        SceneManager.LoadScene("scLove");
    }

    private void MessageBoxOk()
    {
    }

    private void MessageBoxNo()
    {
    }


    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            SceneManager.LoadScene("scLove");
        }
    }
}
