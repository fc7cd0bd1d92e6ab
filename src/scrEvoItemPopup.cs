/*
 * Lets the player pick an owned item and a use count, then try to evolve the creature held in the
 * static DataInfo row with it. Start labels the evolve button from a common-code lookup and builds
 * one icon per owned item. btnItem_Click stores the pick, the plus and minus buttons adjust the
 * count, and btnEvo_Click checks both and fetches a confirmation text. Confirming runs
 * MessageBoxItemEvoYes, which submits the evolution and, on success, hands the result row to
 * scrSpritePopup.
 */
using UnityEngine;
using System;
using System.Data;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class scrEvoItemPopup : MonoBehaviour
{
    /// <summary>
    /// Static, so it keeps its value across scene loads. btnEvo_Click and MessageBoxItemEvoYes read
    /// its CREATURENO column, so it must hold a creature row before either runs.
    /// </summary>
    static public DataRow DataInfo = null;

    private ModalPanel ModalPanel;
    private DisplayManager DisplayManager;
    clsDb _clsDb = new clsDb();

    static public string strPopType = string.Empty;

    public Text txtDesc;
    public Text txtItemCount;
    public GameObject preItem;
    public Transform ItemContent;
    public Scrollbar ItemScrollbar;
    public Text txtBtnEvo;

    /// <summary>
    /// Filled by btnItem_Click and cleared in Start. An empty code makes btnEvo_Click stop with a
    /// prompt to pick an item.
    /// </summary>
    public static string strSelectItemCode = string.Empty, strSelectItemName = string.Empty;

    private void Awake()
    {
        ModalPanel = ModalPanel.Instance();
        DisplayManager = DisplayManager.Instance();
    }

    private void Start()
    {
        strSelectItemCode = string.Empty;
        strSelectItemName = string.Empty;

        Screen.SetResolution(1280, 720, true);
        
        DataSet dsPro = _clsDb.CallProcedure("SP_COMMON_CODE", new string[] { "@PS_GROUPCODE|EVO", "@PS_CODE|GOLD" });
        if (dsPro != null && dsPro.Tables.Count > 0 && dsPro.Tables[0].Rows.Count > 0)
        {
            txtBtnEvo.text = "진화\r\n(" + dsPro.Tables[0].Rows[0]["NAME"] + ")";
        }

        dsPro = null;
        dsPro = _clsDb.CallProcedure("SP_pupEvoItem_UserItem", new string[] { "@PS_USERID|" + clsVar.strUserId, "@PS_INFO_TYPE|ITEMS" });
        if (dsPro != null && dsPro.Tables.Count > 0)
        {
            // Sizes the scroll content for nine icons per row, using height = 1 + (1 + rows / 9) *
            // (icon height + 10) with integer division. For example, 20 items with 100-high icons
            // give 1 + 3 * 110 = 331.
            ItemContent.GetComponent<RectTransform>().sizeDelta = new Vector2(ItemContent.GetComponent<RectTransform>().sizeDelta.x, 1 + (1 + dsPro.Tables[0].Rows.Count / 9) * (preItem.GetComponent<RectTransform>().sizeDelta.y + 10));
            for (int i = 0; i < dsPro.Tables[0].Rows.Count; i++)
            {
                GameObject preIcon = Instantiate(preItem);
                scrPreItem scr = preIcon.GetComponent<scrPreItem>();
                scr.drInfo = dsPro.Tables[0].Rows[i];

                // Each icon gets its row, its owned count from INFO_VALUE and the texture found
                // under Image/Item by ITEMIMAGEINDEX. Resources.Load gives null when no such
                // texture exists.
                string strItemImageIndex = dsPro.Tables[0].Rows[i]["ITEMIMAGEINDEX"].ToString();
                scr.txtItemCount.text = dsPro.Tables[0].Rows[i]["INFO_VALUE"].ToString();
                scr.btnItem.transform.Find("imgItem").GetComponent<RawImage>().texture = (Texture)Resources.Load("Image/Item/" + strItemImageIndex, typeof(Texture));

                preIcon.transform.SetParent(ItemContent);
            }
        }
    }

    /// <summary>
    /// A count of 1000 or more is held at 1000 with a warning instead of being incremented, so this
    /// button never goes past 1000. Text that does not parse as an int resets to 1.
    /// </summary>
    public void btnPlus_Click()
    {
        int checkNum;

        if (int.TryParse(txtItemCount.text, out checkNum))
        {
            if (checkNum >= 1000)
            {
                ModalPanel.MessageBox(null, string.Empty, "1000개를 초과하여 사용할 수 없습니다.", null, null, null, MessageBoxOk, false, "Ok");
                txtItemCount.text = "1000";
                return;
            }

            txtItemCount.text = Convert.ToString(checkNum + 1);
        }
        else
        {
            txtItemCount.text = "1";
        }
    }

    /// <summary>
    /// At the lower bound, 1 or less, including 0 or negative text, is set back to 1 with a
    /// warning. Unparsable text becomes 1 with no message.
    /// </summary>
    public void btnMinus_Click()
    {
        int checkNum;

        if (int.TryParse(txtItemCount.text, out checkNum))
        {
            if (checkNum <= 1)
            {
                ModalPanel.MessageBox(null, string.Empty, "1개 이상부터 입력가능합니다.", null, null, null, MessageBoxOk, false, "Ok");
                txtItemCount.text = "1";
                return;
            }

            txtItemCount.text = Convert.ToString(checkNum - 1);
        }
        else
        {
            txtItemCount.text = "1";
        }
    }

    public void btnItem_Click(string strDesc, DataRow dr)
    {
        txtDesc.text = strDesc;
        strSelectItemCode = dr["ITEMCODE"].ToString();
        strSelectItemName = dr["ITEMNAME"].ToString();
    }

    public void btnCancel_Click()
    {
        SceneManager.LoadScene("scCreature");
    }

    /// <summary>
    /// Accepts counts from 1 to 1000. Above that the count is reset to 1000, at 0 or below it is
    /// reset to 1, and non-numeric text is reset to 1, each with a message and without going
    /// further, so the player must press again.
    /// </summary>
    public void btnEvo_Click()
    {
        int checkNum;

        if (int.TryParse(txtItemCount.text, out checkNum))
        {
            if (checkNum > 1000)
            {
                ModalPanel.MessageBox(null, string.Empty, "1000개를 초과하여 사용할 수 없습니다.", null, null, null, MessageBoxOk, false, "Ok");
                txtItemCount.text = "1000";
                return;
            }
            else if (checkNum <= 0)
            {
                ModalPanel.MessageBox(null, string.Empty, "1개 이상부터 입력가능합니다.", null, null, null, MessageBoxOk, false, "Ok");
                txtItemCount.text = "1";
                return;
            }
        }
        else
        {
            ModalPanel.MessageBox(null, string.Empty, "사용수량에는 숫자를 입력해주세요.", null, null, null, MessageBoxOk, false, "Ok");
            txtItemCount.text = "1";
            return;
        }

        if (string.IsNullOrEmpty(strSelectItemCode))
        {
            ModalPanel.MessageBox(null, string.Empty, "도구를 선택해주세요.", null, null, null, MessageBoxOk, false, "Ok");
            return;
        }

        DataSet dataSet = null;
        // This call only fetches the MSG text for the confirmation. If it returns no row, the
        // click ends without any message.
        dataSet = _clsDb.CallProcedure("SP_ucFrmCreature_CreatureEvoItem", new string[] { "@PS_USERID|" + clsVar.strUserId, "@PI_CREATURENO|" + DataInfo["CREATURENO"].ToString(), "@PS_EVOTYPE|ITEM" });
        if (dataSet == null || dataSet.Tables.Count == 0 || dataSet.Tables[0].Rows.Count == 0)
        {
            return;
        }
        // Literal backslash-r-backslash-n pairs in MSG become real line breaks. Only the Yes
        // callback acts.
        ModalPanel.MessageBox(null, string.Empty, "[" + strSelectItemName + "]을(를) " + txtItemCount.text + "개 사용하여\r\n진화를 시도하시겠습니까?\r\n\r\n" + dataSet.Tables[0].Rows[0]["MSG"].ToString().Replace("\\r\\n", "\r\n") + "\r\n(조건에 맞는 진화가 없어도 도구는 소모됩니다.)", MessageBoxItemEvoYes, MessageBoxNo, null, null, false, "YesNo");
    }

    private void MessageBoxItemEvoYes()
    {
        DataSet dsGeneEvo = null;
        // Sends the count text as it stands, already range-checked by btnEvo_Click. No returned
        // row means nothing happens. An RTN_CODE other than @OK shows RTN_MSG through
        // DisplayManager and stays on this scene.
        dsGeneEvo = _clsDb.CallProcedure("SP_ucFrmCreature_UPDATE_UserItemEvo02", new string[] { "@PS_USERID|" + clsVar.strUserId, "@PI_CREATURENO|" + DataInfo["CREATURENO"].ToString(),
            "@PS_ITEMCODE|" + strSelectItemCode, "@PI_ITEMCOUNT|" + txtItemCount.text});

        if (dsGeneEvo != null && dsGeneEvo.Tables.Count > 0 && dsGeneEvo.Tables[0].Rows.Count > 0)
        {
            if (dsGeneEvo.Tables[0].Rows[0]["RTN_CODE"].ToString() != "@OK")
            {
                DisplayManager.DisplayMessage("크리처 진화 실패\r\n" + dsGeneEvo.Tables[0].Rows[0]["RTN_MSG"].ToString());
                return;
            }
            scrSpritePopup.strPopType = "ITEMEVO";
            // scrSpritePopup reads ITEMIMAGEINDEX, RTN_MSG, RTN_POSITION and, unless RTN_POSITION
            // is 200, CREATUREIMGINDEX and GRADE from this row, then returns to scCreature.
            scrSpritePopup.DataInfo = dsGeneEvo.Tables[0].Rows[0];
            scrSpritePopup.strExScene = "scCreature";
            SceneManager.LoadScene("scSpritePopup");
        }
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
            SceneManager.LoadScene("scCreature");
        }
    }

}
