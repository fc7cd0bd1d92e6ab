/*
 * Shows the current user's item inventory. Start fills the top resource texts, asks
 * SP_ucFrmITEM_UserItem for the ITEMS info of clsVar.strUserId, and instantiates one item prefab
 * per row under ItemContent. Each prefab keeps its whole DataRow, shows INFO_VALUE as its count
 * and loads an icon from Resources. btnItem_Click only copies a given string into txtDesc, and
 * Escape returns to scMain.
 */
using System.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class scrItem : MonoBehaviour
{
    private ModalPanel ModalPanel;
    private DisplayManager DisplayManager;

    public Text txtUserGold;
    public Text txtUserMny;
    public Text txtUserExper;
    public Text txtUserGene;
    public Text txtDesc;
    public GameObject preItem;
    public Transform ItemContent;
    public Scrollbar ItemScrollbar;
    private clsDb _clsDb = new clsDb();
    private clsGeneMethod _clsGeneMethod = new clsGeneMethod();

    private void Awake()
    {
        ModalPanel = ModalPanel.Instance();
        DisplayManager = DisplayManager.Instance();
    }

    // Use this for initialization
    private void Start()
    {
        Screen.SetResolution(1280, 720, true);

        _clsGeneMethod.GetTopInfo(txtUserExper, txtUserGene, txtUserMny, txtUserGold);

        DataSet dsItem = _clsDb.CallProcedure("SP_ucFrmITEM_UserItem"
            , "@PS_USERID|" + clsVar.strUserId
            , "@PS_INFO_TYPE|ITEMS"
        );
        // Only the table count is checked. A table with zero rows simply runs the loop zero times.
        if (dsItem != null && dsItem.Tables.Count > 0)
        {
            for (int nIndex = 0; nIndex < dsItem.Tables[0].Rows.Count; nIndex++)
            {
                GameObject goPreItem = Instantiate(preItem);
                scrPreItem scrPreItem = goPreItem.GetComponent<scrPreItem>();
                //scrPreItem → Item띄우기 소스
                //scrItem → Item내용 소스
                scrPreItem.drInfo = dsItem.Tables[0].Rows[nIndex];
                string strImageIndex = dsItem.Tables[0].Rows[nIndex]["ITEMIMAGEINDEX"].ToString();
                scrPreItem.txtItemCount.text = dsItem.Tables[0].Rows[nIndex]["INFO_VALUE"].ToString();

                // The icon path is Image/Item/ plus ITEMIMAGEINDEX under Resources. The as-cast
                // yields null if nothing loads.
                scrPreItem.btnItem.transform.Find("imgItem").GetComponent<RawImage>().texture = Resources.Load("Image/Item/" + strImageIndex, typeof(Texture)) as Texture;
                goPreItem.transform.SetParent(ItemContent);
            }
        }
    }

    /// <summary>
    /// Whatever text the item button passes replaces the description panel's contents.
    /// </summary>
    public void btnItem_Click(string strDesc)
    {
        txtDesc.text = strDesc;
    }




    // Update is called once per frame
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            SceneManager.LoadScene("scMain");
        }
    }
}
