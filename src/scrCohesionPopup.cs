/*
 * Shows the user's items in a scrolling grid and lets one be chosen as the cohesion item for
 * another open scene. Start loads the items and sizes the content area. btnItem_Click records the
 * choice in static fields. btnCohesion_Click passes the item code to scrEgg, puts its image on the
 * button named btnCohesionItem and unloads this popup scene, while cancel and Escape clear the
 * choice and unload the popup.
 */
using System.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class scrCohesionPopup : MonoBehaviour
{
    private ModalPanel ModalPanel;
    private DisplayManager DisplayManager;
    public static DataRow DataInfo;
    public static string strPopType;

    public Text txtDesc;

    public GameObject preItem;
    public Transform ItemContent;
    public Scrollbar ItemScrollbar;

    /// <summary>
    /// Static, so they outlive this component; Start and btnCancel_Click reset them to empty, and
    /// an empty code blocks btnCohesion_Click.
    /// </summary>
    public static string strSelectItemCode = string.Empty;
    public static string strSelectItemName = string.Empty;
    public static string strSelectImageKey = string.Empty;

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
        //default
        strSelectItemCode = string.Empty;
        strSelectItemName = string.Empty;
        strSelectImageKey = string.Empty;

        // Setting Up Resolution
        Screen.SetResolution(1280, 720, true);

        DataSet ds = _clsDb.CallProcedure("SP_pupEggCohesion_UserItem", new string[] {
                                "@PS_USERID|" + clsVar.strUserId,
                                "@PS_INFO_TYPE|ITEMS"
                            });
        if (ds != null && ds.Tables.Count > 0)
        {
            // Height fits rows of 9 items with 10 units of spacing each, using integer division:
            // 20 items with 100-unit prefabs give 1 + (1 + 2) * 110 = 331.
            ItemContent.GetComponent<RectTransform>().sizeDelta = new Vector2(ItemContent.GetComponent<RectTransform>().sizeDelta.x
                                                                                                                            , 1
                                                                                                                            + (1 + ds.Tables[0].Rows.Count / 9)
                                                                                                                            * (preItem.GetComponent<RectTransform>().sizeDelta.y + 10));

            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                GameObject goPreItem = Instantiate(preItem);
                scrPreItem scrPreItem = goPreItem.GetComponent<scrPreItem>();
                scrPreItem.drInfo = ds.Tables[0].Rows[i];
                string ImageKey = ds.Tables[0].Rows[i]["ITEMIMAGEINDEX"].ToString();
                scrPreItem.txtItemCount.text = ds.Tables[0].Rows[i]["INFO_VALUE"].ToString();
                // Each cell's image is loaded from Image/Item/ using the row's image key.
                scrPreItem.btnItem.transform.Find("imgItem").GetComponent<RawImage>().texture = Resources.Load("Image/Item/" + ImageKey, typeof(Texture)) as Texture;
                goPreItem.transform.SetParent(ItemContent);
            }
        }
    }

    public void btnItem_Click(string strDesc, DataRow dr)
    {
        txtDesc.text = strDesc;

        strSelectItemCode = dr["ITEMCODE"].ToString();
        strSelectItemName = dr["ITEMNAME"].ToString();
        strSelectImageKey = dr["ITEMIMAGEINDEX"].ToString();
    }

    public void btnCancel_Click()
    {
        strSelectItemCode = string.Empty;
        strSelectItemName = string.Empty;
        strSelectImageKey = string.Empty;

        SceneManager.UnloadSceneAsync("scCohesionPopup");
    }

    public void btnCohesion_Click()
    {
        // With no selection, only a notice is shown and the popup stays open.
        if (string.IsNullOrEmpty(strSelectItemCode))
        {
            this.ModalPanel.MessageBox(
                                        null,
                                        string.Empty,
                                        "응집유전자를 선택해주세요.", null, null,
                                        null,
                                        MessageBoxOk, false, "Ok");

            return;
        }

        scrEgg.strCohesionItemCode = strSelectItemCode;

        // The target button is found by name across the loaded scenes, so the scene holding it
        // must still be open under the popup.
        Button btnCohesion = GameObject.Find("btnCohesionItem").GetComponent<Button>();
        btnCohesion.transform.GetComponentInChildren<RawImage>().texture = Resources.Load("Image/Item/" + strSelectImageKey, typeof(Texture)) as Texture;

        SceneManager.UnloadSceneAsync("scCohesionPopup");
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
            btnCancel_Click();
        }
    }
}
