/*
 * Static state shared by all scripts: the id that clsEncryption derives its key from, connection
 * and user details, the local version VersionCheck compares, enable/disable colours and the
 * type-matchup table.
 */
using UnityEngine;
using System.Data;

public class clsVar : MonoBehaviour
{
    public static string strMakeId = "YOUR_MAKE_ID";

    public static string strConnectionString;
    public static string strUserId;
    public static string strUserName;
    public static string strVersion = "1025";
    public static string strFirstConnect = "N";

    public static Color colorEnable = Color.white;
    public static Color colorDisable = new Color32(211, 211, 211, 255); //lightgray

    public static DataTable dtTypeCounter;

    public static bool isDayCheckPopup = true;
}
