/*
 * Logs a user in. Start restores the saved ID and password from PlayerPrefs, checks the app
 * version, and tries an automatic login when both fields are filled. ClickLogin checks the
 * credentials with SP_ucLOGIN_check and checks the version again. It then copies the reply into
 * the static clsVar fields read by later scenes, records the login time, saves the credentials and
 * loads scMain.
 */
using System;
using System.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class scrLogin : MonoBehaviour
{
    public InputField infieldUserId;
    public InputField infieldPass;

    public Text txtLoginResult;

    private string strNewVersion;

    private ModalPanel ModalPanel;
    private DisplayManager DisplayManager;

    private clsDb _clsDb = new clsDb();
    private clsUtill _clsUtill = new clsUtill();

    private void Awake()
    {
        ModalPanel = ModalPanel.Instance();
        DisplayManager = DisplayManager.Instance();
    }

    private void Start()
    {
        Screen.SetResolution(1280, 720, true);

        if (PlayerPrefs.HasKey("ID"))
        {
            infieldUserId.text = PlayerPrefs.GetString("ID");
        }
        if (PlayerPrefs.HasKey("PASS"))
        {
            infieldPass.text = PlayerPrefs.GetString("PASS");
        }

        // A failed version check shows the update prompt and returns, so no automatic login is
        // tried.
        if (!_clsUtill.VersionCheck())
        {
            ModalPanel.MessageBox(null, string.Empty, "버전이 업데이트 되었습니다.\r\n최신버전을 받아주세요."
                , null, null, null, MessageBoxVersionOk, false, "Ok");
            return;
        }

        // Logs in automatically only when both restored values are non-empty, as happens after an
        // earlier successful login saved them.
        if (infieldUserId.text != string.Empty && infieldPass.text != string.Empty)
        {
            ClickLogin();
        }
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void ClickLogin()
    {
        try
        {
            DataSet dsLogin = _clsDb.CallProcedure("SP_ucLOGIN_check"
                , "@PS_USERID|" + infieldUserId.text
                , "@PS_USERPW|" + infieldPass.text
            );

            // A null reply or one with no rows leaves the screen unchanged.
            if (dsLogin != null && dsLogin.Tables.Count > 0 && dsLogin.Tables[0].Rows.Count > 0)
            {
                // Any code other than "@OK" shows RTN_MSG, with the literal line-break pairs
                // turned into real breaks, and stops.
                if (dsLogin.Tables[0].Rows[0]["RTN_CODE"].ToString() != "@OK")
                {
                    ModalPanel.MessageBox(null, string.Empty, dsLogin.Tables[0].Rows[0]["RTN_MSG"].ToString().Replace("\\r\\n", "\r\n")
                        , null, null, null, MessageBoxOk, false, "Ok");
                    return;
                }

                if (!_clsUtill.VersionCheck())
                {
                    ModalPanel.MessageBox(null, string.Empty, "버전이 업데이트 되었습니다.\r\n최신버전을 받아주세요."
                        , null, null, null, MessageBoxVersionOk, false, "Ok");
                    return;
                }

                // On success RTN_MSG is kept as strFirstConnect. The second table becomes
                // dtTypeCounter and the third supplies USERNAME. A reply with fewer tables throws,
                // and the catch below handles it.
                clsVar.strFirstConnect = dsLogin.Tables[0].Rows[0]["RTN_MSG"].ToString();

                clsVar.strUserId = infieldUserId.text;
                clsVar.dtTypeCounter = dsLogin.Tables[1];
                clsVar.strUserName = dsLogin.Tables[2].Rows[0]["USERNAME"].ToString();



                // The result of the login-time update replaces dsLogin and is not read.
                dsLogin = _clsDb.CallProcedure("SP_ucFrmLogin_UPDATE_LoginTime"
                    , "@PS_USERID|" + clsVar.strUserId
                );

                // Saved so that the next Start fills both fields and logs in automatically.
                PlayerPrefs.SetString("ID", infieldUserId.text);
                PlayerPrefs.SetString("PASS", infieldPass.text);
                PlayerPrefs.Save();

                SceneManager.LoadScene("scMain");
            }
            else
            {
            }
        }
        catch (Exception ee)
        {
            // The full exception text, stack trace included, is written to the result label.
            txtLoginResult.text = ee.ToString();
        }
    }

    public void btnJoin_Click()
    {
        SceneManager.LoadScene("scJoin");
    }

    private void MessageBoxOk()
    {
    }



    /// <summary>
    /// Opens the app's store page so the user can install the newer build.
    /// </summary>
    void MessageBoxVersionOk()
    {
        //구글스토어 링크
        Application.OpenURL("market://details?id=com.Company.GeneEgg");
    }





    public void ClickbntExit()
    {
        // Unity ignores Quit inside the editor, so there the log line below is the only visible
        // effect.
        Application.Quit();
        Debug.Log("종료");
    }
}
