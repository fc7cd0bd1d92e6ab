/*
 * Shows the shop items for the current player and buys one after a confirmation. SettingShop turns
 * each result row into a prefab clone named after its SHOPNO, with a title, description, price and
 * an icon picked from INFO_TYPE and INFO_KEY. btnPurchase_Click stores the chosen shop number and
 * finds the clone by that name to build the confirm text. MessageBoxShopYes then runs the purchase
 * with the stored number, shows the outcome as a display message, and reloads both the top info
 * and the list. Escape returns to the main scene.
 */
using System;
using System.Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class scrShop : MonoBehaviour
{
    private ModalPanel ModalPanel;
    private DisplayManager DisplayManager;

    public Text txtUserGold;
    public Text txtUserMny;
    public Text txtUserExper;
    public Text txtUserGene;

    public GameObject preShop;
    public Transform ShopContent;
    public Scrollbar ShopScrollbar;
    /// <summary>
    /// Set by btnPurchase_Click and read by MessageBoxShopYes, so the choice survives across the
    /// modal callback.
    /// </summary>
    private string strSelectShopNo;


    private clsDb _clsDb = new clsDb();
    private clsGeneMethod _clsGeneMethod = new clsGeneMethod();

    void Awake()
    {
        ModalPanel = ModalPanel.Instance();
        DisplayManager = DisplayManager.Instance();
    }
    private void Start()
    {
        Screen.SetResolution(1280, 720, true);
        _clsGeneMethod.GetTopInfo(txtUserExper, txtUserGene, txtUserMny, txtUserGold);

        SettingShop();
    }
    private void SettingShop()
    {

        // Old clones are destroyed before rebuilding, since the list is reloaded after each
        // answered purchase.
        foreach (Transform child in ShopContent)
            GameObject.Destroy(child.gameObject);

        DataSet dsLog = _clsDb.CallProcedure("SP_ucFrmShop_ShopInfoUser", new string[] { "@PS_USERID|" + clsVar.strUserId });

        if (dsLog != null)
        {
            if (dsLog.Tables.Count > 0)
            {
                if (dsLog.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < dsLog.Tables[0].Rows.Count; i++)
                    {
                        DataRow dr = dsLog.Tables[0].Rows[i];

                        GameObject clone = Instantiate(preShop);
                        scrPreShop ss = clone.GetComponent<scrPreShop>();

                        // Setting name on the component renames the clone's GameObject, and
                        // btnPurchase_Click finds the entry by that name; SHOPNO 12 gives an
                        // object named '12'.
                        ss.name = dsLog.Tables[0].Rows[i]["SHOPNO"].ToString();

                        ss.txtShopTitle.text = dr["SHOPTITLE"].ToString();
                        ss.txtShopDesc.text = dr["SHOPCONTENTS"].ToString().Replace("\\r\\n", "\r\n");
                        // The price text lives in a child named txtBtnPurchase under the purchase
                        // button.
                        ss.btnPurchase.transform.Find("txtBtnPurchase").GetComponent<Text>().text = dr["ITEMPRICE"].ToString();

                        // The icon is picked by type, then by key. Unmatched keys inside a known
                        // type get the question-mark image, while an unmatched INFO_TYPE leaves
                        // the prefab's texture unchanged.
                        if (dr["INFO_TYPE"].ToString() == "GOODS")
                        {
                            if (dr["INFO_KEY"].ToString() == "GOLD")
                            {
                                ss.imgShop.texture = Resources.Load<Texture2D>("Image/MainUi/gold");
                            }
                            else if(dr["INFO_KEY"].ToString() == "FINDER")
                            {
                                ss.imgShop.texture = Resources.Load<Texture2D>("Image/Map/Finder");
                            }
                            else if (dr["INFO_KEY"].ToString() == "LOVEBAG")
                            {
                                ss.imgShop.texture = Resources.Load<Texture2D>("Image/MainUi/LoveBag");
                            }
                            else if (dr["INFO_KEY"].ToString() == "CREABAG")
                            {
                                ss.imgShop.texture = Resources.Load<Texture2D>("Image/MainUi/CreaBag");
                            }
                            else
                            {
                                ss.imgShop.texture = Resources.Load<Texture2D>("Image/Item/QuestionMark");
                            }
                        }
                        else if (dr["INFO_TYPE"].ToString() == "ITEMS")
                        {
                            if (dr["INFO_KEY"].ToString() == "EVORANDOM")
                            {
                                ss.imgShop.texture = Resources.Load<Texture2D>("Image/Item/QuestionMark");
                            }
                            else
                            {
                                // Regular items load Image/Item/ followed by ITEMIMAGEINDEX.
                                ss.imgShop.texture = Resources.Load<Texture2D>("Image/Item/" + dsLog.Tables[0].Rows[i]["ITEMIMAGEINDEX"].ToString());
                            }
                        }
                        else if (dr["INFO_TYPE"].ToString() == "STATUS")
                        {
                            if (dr["INFO_KEY"].ToString() == "EXPER")
                            {
                                ss.imgShop.texture = Resources.Load<Texture2D>("Image/MainUi/Exp");
                            }
                            else if (dr["INFO_KEY"].ToString() == "EXPRANDOM")
                            {
                                ss.imgShop.texture = Resources.Load<Texture2D>("Image/MainUi/Exp");
                            }
                            else
                            {
                                ss.imgShop.texture = Resources.Load<Texture2D>("Image/Item/QuestionMark");
                            }
                        }
                        else if (dr["INFO_TYPE"].ToString() == "EGG")
                        {
                            if (dr["INFO_KEY"].ToString() == "EGG1")
                            {
                                ss.imgShop.texture = Resources.Load<Texture2D>("Image/Egg/Egg6");
                            }
                            else
                            {
                                ss.imgShop.texture = Resources.Load<Texture2D>("Image/Item/QuestionMark");
                            }
                        }
                        clone.transform.SetParent(ShopContent);
                    }
                }
            }
        }

    }

    /// <summary>
    /// Remembers the shop number for MessageBoxShopYes and asks for confirmation, showing the price
    /// and title read from the clone named strShopNo.
    /// </summary>
    public void btnPurchase_Click(string strShopNo)
    {
        strSelectShopNo = string.Empty;
        strSelectShopNo = strShopNo;

        // GameObject.Find returns the first active object with the given name, so shop numbers
        // have to be unique object names in the scene.
        Text txtShopTitle = GameObject.Find(strShopNo).GetComponent<scrPreShop>().txtShopTitle;

        Text btnTxtPurchase = GameObject.Find(strShopNo).GetComponent<scrPreShop>().btnPurchase.transform.Find("txtBtnPurchase").GetComponent<Text>();

        if(btnTxtPurchase !=null)
        {
            // Yes runs MessageBoxShopYes; No does nothing.
            this.ModalPanel.MessageBox(null, string.Empty, "다이아 [" + btnTxtPurchase.text + "]를 소모하여\r\n" + txtShopTitle.text + "을(를) 구매하시겠습니까?", MessageBoxShopYes, MessageBoxNo, null, null, false, "YesNo");

        }
    }


    /// <summary>
    /// Buys the stored shop number. Both the success and failure messages include RTN_MSG, and both
    /// lead to a refresh; a null or empty result shows nothing and skips the refresh.
    /// </summary>
    void MessageBoxShopYes()
    {
        DataSet dl = _clsDb.CallProcedure("SP_ucFrmShop_INSERT_Purchase", new string[] { "@PS_USERID|" + clsVar.strUserId, "@PS_SHOPNO|"+strSelectShopNo});

        if (dl != null)
        {
            if (dl.Tables.Count > 0)
            {
                if (dl.Tables[0].Rows.Count > 0)
                {
                    if (dl.Tables[0].Rows[0]["RTN_CODE"].ToString() != "@OK")
                    {
                        this.DisplayManager.DisplayMessage("구매 실패\r\n" + dl.Tables[0].Rows[0]["RTN_MSG"].ToString());
                    }
                    else
                    {
                        this.DisplayManager.DisplayMessage("구매 성공\r\n" + dl.Tables[0].Rows[0]["RTN_MSG"].ToString());
                        
                    }

                    // The refresh runs whatever RTN_CODE was, so balances and the list are re-read
                    // after every answered purchase.
                    _clsGeneMethod.GetTopInfo(txtUserExper, txtUserGene, txtUserMny, txtUserGold);
                    SettingShop();
                }
            }
        }
    }
    void MessageBoxNo()
    {

    }

    void MessageBoxOk()
    {
    }


    public void btnMnyShop_Click()
    {
        SceneManager.LoadScene("scMnyShop");
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            SceneManager.LoadScene("scMain");
        }
    }


}
