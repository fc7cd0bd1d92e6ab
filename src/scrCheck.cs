/// <summary>
/// Shows the day-check list. Start fills the four top-bar labels through clsGeneMethod.GetTopInfo.
/// It then builds one preCheck row per database entry for the current user under CheckContent. Each
/// row's scrPreQeust receives its DataRow and display fields, and btnComplete_Click posts a
/// DAYCHECK record and shows the returned message. The OK callback of that message box,
/// MessageBoxOk, re-reads the labels and rebuilds the list so the changed flags appear on screen.
/// Escape clears the shared day-check popup flag and returns to scMain.
/// </summary>
public class scrCheck : UnityEngine.MonoBehaviour
{
	private ModalPanel ModalPanel;
	private DisplayManager DisplayManager;

	public UnityEngine.UI.Text txtUserGold;
	public UnityEngine.UI.Text txtUserMny;
	public UnityEngine.UI.Text txtUserExper;
	public UnityEngine.UI.Text txtUserGene;

	public UnityEngine.GameObject preCheck;
	public UnityEngine.Transform CheckContent;
	public UnityEngine.UI.Scrollbar CheckScrollbar;

	private clsDb _clsDb = new clsDb();
	private clsUtill _clsUtill = new clsUtill();
	private clsGeneMethod _clsGeneMethod = new clsGeneMethod();

	private void Awake()
	{
		ModalPanel = global::ModalPanel.Instance();
		DisplayManager = global::DisplayManager.Instance();
	}

	private void Start()
	{
		UnityEngine.Screen.SetResolution(1280, 720, true);
		_clsGeneMethod.GetTopInfo(txtUserExper, txtUserGene, txtUserMny, txtUserGold);
		SetUserCheck();
	}

	private void Update()
	{
		if (UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Escape))
		{
			// Reset before the scene change, because static clsVar state outlives the scene load.
			clsVar.isDayCheckPopup = false;
			UnityEngine.SceneManagement.SceneManager.LoadScene("scMain");
		}
	}

	private void SetUserCheck()
	{
		// Old rows are removed first so a rebuild triggered from MessageBoxOk does not duplicate
		// them; Destroy itself only takes effect at the end of the frame.
		foreach (UnityEngine.Transform item in CheckContent.transform)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		// Procedure parameters are passed as "name|value" strings; a null result, no table or zero
		// rows leaves the list empty.
		System.Data.DataSet dataSet = _clsDb.CallProcedure("SP_ucFrmCHECK_UserCheck", "@PS_USERID|" + clsVar.strUserId,"@PS_CHECKTYPE|DAYCHECK");
		if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
		{
			for (int i = 0; i < dataSet.Tables[0].Rows.Count; i++)
			{
				System.Data.DataRow dataRow = dataSet.Tables[0].Rows[i];
				UnityEngine.GameObject clone = UnityEngine.Object.Instantiate(preCheck);
				scrPreQeust pm = clone.GetComponent<scrPreQeust>();
				pm.drInfo = dataRow;
				// Stored names hold literal backslash-r-backslash-n pairs, which are turned here
				// into real line breaks.
				pm.txtQuestDesc.text = dataRow["CHECKNAME"].ToString().Replace("\\r\\n", "\r\n");
				pm.txtRewardCount.text = dataRow["INFO_VALUE"].ToString();
				pm.txtRewardItemName.text = dataRow["ITEMNAME"].ToString();
				_clsUtill.BindItemImage(pm.imgRewardItem,dataRow["INFO_TYPE"].ToString(), dataRow["INFO_KEY"].ToString(), dataRow["ITEMIMAGEINDEX"].ToString());
				// RECEIVEFLAG "Y" only greys the row. The complete button depends solely on
				// TODAY_RECEIVEFLAG, so any value other than "Y", empty included, hides it.
				if (dataRow["RECEIVEFLAG"].ToString() == "Y")
				{
					clone.GetComponent<UnityEngine.UI.Image>().color = UnityEngine.Color.gray;
				}
				if (dataRow["TODAY_RECEIVEFLAG"].ToString() == "Y")
				{
					pm.btnComplete.gameObject.SetActive(true);
				}
				else
				{
					pm.btnComplete.gameObject.SetActive(false);
				}
				clone.transform.SetParent(CheckContent);
			}
		}
	}

	public void btnComplete_Click(System.Data.DataRow DR)
	{
		System.Data.DataSet dataSet = new System.Data.DataSet();
		dataSet = _clsDb.CallProcedure("SP_ucFrmCheck_INSERT_Check", "@PS_USERID|" + clsVar.strUserId, "@PS_CHECKTYPE|DAYCHECK", "@PS_CHECKCODE|%");
		if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
		{
			// Only RTN_CODE "@OK" counts as success, yet both branches show RTN_MSG with
			// MessageBoxOk as the callback, so the screen refreshes either way; an empty result
			// shows no dialog at all.
			if (dataSet.Tables[0].Rows[0]["RTN_CODE"].ToString() != "@OK")
			{
				ModalPanel.MessageBox(null, string.Empty, "출석체크 실패\r\n" + dataSet.Tables[0].Rows[0]["RTN_MSG"].ToString(), null, null, null, MessageBoxOk, false, "Ok");
			}
			else
			{
				ModalPanel.MessageBox(null, string.Empty, "출석체크 완료\r\n" + dataSet.Tables[0].Rows[0]["RTN_MSG"].ToString(), null, null, null, MessageBoxOk, false, "Ok");
			}
		}
	}

	private void MessageBoxOk()
	{
		_clsGeneMethod.GetTopInfo(txtUserExper, txtUserGene, txtUserMny, txtUserGold);
		SetUserCheck();
	}
}
