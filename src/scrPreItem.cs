/*
 * Routes a click on an item entry by scene name to the parent controller. It passes text made of
 * the item name, a blank line and the description, with literal "\r\n" sequences turned into line
 * breaks. Outside scItem the row is also passed, and in "scEgg" the receiver is scrCohesionPopup.
 */
using System;
using System.Data;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class scrPreItem : MonoBehaviour
{
    public Button btnItem;
    public Text txtItemCount;
    public DataRow drInfo;

    public void btnItem_Click()
    {
        Scene activeScene = SceneManager.GetActiveScene();
        if (activeScene.name == "scItem")
        {
            scrItem _scrItem = GetComponentInParent<scrItem>();
            _scrItem.btnItem_Click(drInfo["ITEMNAME"].ToString() + "\r\n\r\n" + drInfo["ITEMDESC"].ToString().Replace("\\r\\n", "\r\n"));
        }
        else if (activeScene.name == "scEvoItemPopup")
        {
            scrEvoItemPopup _scrEvoItemPopup = GetComponentInParent<scrEvoItemPopup>();
            _scrEvoItemPopup.btnItem_Click(drInfo["ITEMNAME"].ToString() + "\r\n\r\n" + drInfo["ITEMDESC"].ToString().Replace("\\r\\n", "\r\n"), drInfo);
        }
        else if (activeScene.name == "scEgg")
        {
            scrCohesionPopup _scrCohesionPopup = GetComponentInParent<scrCohesionPopup>();
            _scrCohesionPopup.btnItem_Click(drInfo["ITEMNAME"].ToString() + "\r\n\r\n" + drInfo["ITEMDESC"].ToString().Replace("\\r\\n", "\r\n"), drInfo);
        }
    }
}
