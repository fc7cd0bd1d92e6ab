/*
 * Handles account sign-up. btnJoin_Click checks the input fields locally, asks the server whether
 * the ID and nickname can be used, then inserts the user, reporting each failure in a message box.
 * Success shows a box whose OK callback returns to the login scene, as cancel does.
 */
using UnityEngine;
using System.Data;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Text.RegularExpressions;

public class scrJoin : MonoBehaviour
{
    public Text txtUserId, txtUserName;
    public InputField inputPass, inputPassCompare;

    ModalPanel ModalPanel;
    DisplayManager DisplayManager;

    clsDb _clsDb = new clsDb();

    private void Awake()
    {
        ModalPanel = ModalPanel.Instance();
        DisplayManager = DisplayManager.Instance();
    }

    public void btnCancel_Click()
    {
        SceneManager.LoadScene("scLogin");
    }
    
    /// <summary>
    /// Checks run in a fixed order and stop at the first failure: empty password, empty
    /// confirmation, an ID of 3 to 10 ASCII letters or digits, a nickname of 3 to 10 letters,
    /// digits or Hangul syllables in the range given, and finally matching passwords.
    /// </summary>
    public void btnJoin_Click()
    {
        if (inputPass.text == string.Empty)
        {
            ModalPanel.MessageBox(null, string.Empty, "비밀번호를 입력해주세요.", null, null, null, MessageBoxOk, false, "Ok");
            return;
        }

        if (inputPassCompare.text == string.Empty)
        {
            ModalPanel.MessageBox(null, string.Empty, "비밀번호 확인을 입력해주세요.", null, null, null, MessageBoxOk, false, "Ok");
            return;
        }


        if (Regex.IsMatch(txtUserId.text, @"^[0-9a-zA-Z]{3,10}$") == false)
        {
            ModalPanel.MessageBox(null, string.Empty, "아이디는 영문,숫자만 가능합니다. (3 ~ 10 자리)", null, null, null, MessageBoxOk, false, "Ok");
            return;
        }

        if (Regex.IsMatch(txtUserName.text, @"^[0-9a-zA-Z가-힗]{3,10}$") == false)
        {
            ModalPanel.MessageBox(null, string.Empty, "닉네임 영문,숫자, 한글만 가능합니다. (3 ~ 10 자리)", null, null, null, MessageBoxOk, false, "Ok");
            return;
        }


        if (inputPass.text != inputPassCompare.text)
        {
            ModalPanel.MessageBox(null, string.Empty, "비밀번호와 비밀번호 확인이 맞지 않습니다.", null, null, null, MessageBoxOk, false, "Ok");
            return;
        }

        DataSet dsJoin = _clsDb.CallProcedure("SP_frmJoin_Check", new string[] { "@PS_USERID|" + txtUserId.text, "@PS_USERNAME|" + txtUserName.text });

        // A non-@OK RTN_CODE from the check stops the join. A result with no rows is not treated
        // as a failure, and the insert still runs.
        if (dsJoin != null && dsJoin.Tables.Count > 0 && dsJoin.Tables[0].Rows.Count > 0)
        {
            if (dsJoin.Tables[0].Rows[0]["RTN_CODE"].ToString() != "@OK")
            {
                ModalPanel.MessageBox(null, string.Empty, "계정 생성 실패\r\n" + dsJoin.Tables[0].Rows[0]["RTN_MSG"].ToString(), null, null, null, MessageBoxOk, false, "Ok");
                return;
            }
        }

        dsJoin = null;
        dsJoin = _clsDb.CallProcedure("SP_frmJoin_INSERT_User", new string[] { "@PS_USERID|" + txtUserId.text, "@PS_USERNAME|" + txtUserName.text, "@PS_USERPW|" + inputPass.text });
        // If the insert returns no rows, no message is shown and the screen stays as it is.
        if (dsJoin != null && dsJoin.Tables.Count > 0 && dsJoin.Tables[0].Rows.Count > 0)
        {
            if (dsJoin.Tables[0].Rows[0]["RTN_CODE"].ToString() != "@OK")
            {
                ModalPanel.MessageBox(null, string.Empty, "계정 생성 실패\r\n" + dsJoin.Tables[0].Rows[0]["RTN_MSG"].ToString(), null, null, null, MessageBoxOk, false, "Ok");
                return;
            }
            ModalPanel.MessageBox(null, string.Empty, "계정 생성 성공\r\n\r\n불건전한 아이디는 변경될 수 있습니다.", null, null, null, MessageBoxComplete, false, "Ok");
        }
    }

    private void MessageBoxOk()
    {
    }

    /// <summary>
    /// Only the success box uses this callback. Failure boxes use the empty MessageBoxOk, so the
    /// user stays on this screen to correct the input.
    /// </summary>
    private void MessageBoxComplete()
    {
        SceneManager.LoadScene("scLogin");
    }
}
