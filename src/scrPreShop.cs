/*
 * Forwards the purchase click, identified by this object's name, to the parent scrShop.
 */
using UnityEngine;
using UnityEngine.UI;

public class scrPreShop : MonoBehaviour
{
    public RawImage imgShop;
    public Text txtShopDesc;
    public Text txtShopTitle;
    public Button btnPurchase;

    public void btnPurchase_Click()
    {
        scrShop _Shop = GetComponentInParent<scrShop>();
        _Shop.btnPurchase_Click(this.name);
    }
}
