/*
 * Runs the real-money shop screen. Start shows the player's top-bar values through
 * clsGeneMethod.GetTopInfo. Fulfill records a completed Unity IAP purchase on the server and
 * reports the outcome, and closing that report refreshes the top bar.
 */
using UnityEngine;
using System.Data;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

public class scrMnyShop : MonoBehaviour
{
    private ModalPanel ModalPanel;
    private DisplayManager DisplayManager;
    public Text txtUserGold, txtUserMny, txtUserExper, txtUserGene;

    clsDb _clsDb = new clsDb();

    clsGeneMethod _clsGeneMethod = new clsGeneMethod();

    private void Awake()
    {
        ModalPanel = ModalPanel.Instance();
        DisplayManager = DisplayManager.Instance();
    }

    private void Start()
    {
        Screen.SetResolution(1280, 720, true);

        _clsGeneMethod.GetTopInfo(txtUserExper, txtUserGene, txtUserMny, txtUserGold);
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            SceneManager.LoadScene("scShop");
        }
    }

    /// <summary>
    /// 구매 성공 처리
    /// </summary>
    public void Fulfill(Product product)
    {
        // Sends the product's definition id as the shop number together with its transactionID. A
        // null product does nothing. If the call returns no rows, no message appears and the top
        // bar is not refreshed.
        if (product != null)
        {
            DataSet dsShop = _clsDb.CallProcedure("SP_MnyShop_INSERT_Purchase02", new string[] { "@PS_USERID|" + clsVar.strUserId, "@PS_SHOPNO|" + product.definition.id
                                                                                                , "@PS_TRANSACTIONID|" + product.transactionID});

            if (dsShop != null && dsShop.Tables.Count > 0 && dsShop.Tables[0].Rows.Count > 0)
            {
                if (dsShop.Tables[0].Rows[0]["RTN_CODE"].ToString() != "@OK")
                {
                    ModalPanel.MessageBox(null, string.Empty, "구매 실패\r\n" + dsShop.Tables[0].Rows[0]["RTN_MSG"].ToString(), null, null, null, MessageBoxOk, false, "Ok");
                }
                else
                {
                    ModalPanel.MessageBox(null, string.Empty, "구매 성공\r\n" + dsShop.Tables[0].Rows[0]["RTN_MSG"].ToString(), null, null, null, MessageBoxOk, false, "Ok");
                }
            }
        }
    }

    private void MessageBoxOk()
    {
        // Re-reads the top-bar values so a granted purchase shows without leaving the scene.
        _clsGeneMethod.GetTopInfo(txtUserExper, txtUserGene, txtUserMny, txtUserGold);
    }
}
