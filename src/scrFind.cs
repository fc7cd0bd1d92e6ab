/*
 * Builds a scrollable list of exploration maps and handles starting, finishing and instantly
 * completing an exploration for the current user through stored procedures. Start fills the top
 * resource texts. SetBaseMap then creates one prefab per map, named by its MAPCODE, and
 * SetUserFind writes each running exploration's remaining time onto the matching prefab. A click
 * stores the map code in strSelectMapCode before it opens a confirm box, because the Yes callbacks
 * read that field rather than taking a parameter. After a database change, the top texts and
 * remaining times are reloaded through SetUserFind.
 */
using System;
using UnityEngine;
using System.Data;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class scrFind : MonoBehaviour
{
    ModalPanel ModalPanel;
    DisplayManager DisplayManager;

    public Text txtUserGold;
    public Text txtUserMny;
    public Text txtUserExper;
    public Text txtUserGene;
    public Text txtUserFiner;

    public GameObject preFind;
    public Transform FindContent;

    public Scrollbar FindScrollbar;

    /// <summary>
    /// Map code of the entry last clicked. Both click handlers set it, and the start of every
    /// SetUserFind call clears it.
    /// </summary>
    string strSelectMapCode;

    clsDb _clsDb = new clsDb();

    clsGeneMethod _clsGeneMethod = new clsGeneMethod();


    void Awake()
    {
        ModalPanel = ModalPanel.Instance();
        DisplayManager = DisplayManager.Instance();
    }

    // Use this for initialization
    void Start ()
    {
        Screen.SetResolution(1280, 720, true);

		_clsGeneMethod.GetTopInfoFind(txtUserExper, txtUserFiner, txtUserGene, txtUserMny, txtUserGold);

        SetBaseMap();
		SetUserFind();
        
    }



    void SetBaseMap()
    {
        // Each row of the first returned table becomes one list entry. A null result, no tables or
        // zero rows leave the list empty.
        DataSet dsBaseMap = _clsDb.CallProcedure("SP_ucFrmFind_BaseMap");
		if (dsBaseMap != null && dsBaseMap.Tables.Count > 0 && dsBaseMap.Tables[0].Rows.Count > 0)
        {
			for (int nIndex = 0; nIndex < dsBaseMap.Tables[0].Rows.Count; nIndex++)
			{
				GameObject goPreFind = Instantiate(preFind);
				scrPreFind scrPreFind = goPreFind.GetComponent<scrPreFind> ();
				// Setting name on the component renames its GameObject, so GameObject.Find with a
				// MAPCODE reaches this entry later in SetUserFind and in the click handlers.
				scrPreFind.name = dsBaseMap.Tables[0].Rows [nIndex] ["MAPCODE"].ToString ();
				// The texture is loaded from Resources under Image/Map/, using MAPIMAGEINDEX as
				// the file name. A missing asset leaves the texture null.
				scrPreFind.imgFind.texture=Resources.Load<Texture2D> ("Image/Map/" + dsBaseMap.Tables [0].Rows [nIndex] ["MAPIMAGEINDEX"].ToString ());
				// The stored text holds literal backslash-r-backslash-n pairs. The pattern
				// "\\r\\n" is replaced with a real line break, so the name, the description and
				// the "min ~ max" experience range show as separate paragraphs.
				scrPreFind.txtFindDesc.text=(dsBaseMap.Tables[0].Rows [nIndex] ["MAPNAME"].ToString () 
					+ "\\r\\n\\r\\n" + dsBaseMap.Tables [0].Rows [nIndex] ["MAPDESC"].ToString () 
					+ "\\r\\n\\r\\n입장가능 경험치 : " + dsBaseMap.Tables [0].Rows [nIndex] ["MAPMINEXPER"].ToString ()
					+ " ~ " + dsBaseMap.Tables [0].Rows [nIndex] ["MAPMAXEXPER"].ToString ()
				).Replace ("\\r\\n", "\r\n");

				// The instant-complete button starts disabled on every entry.
				scrPreFind.btnComplete.enabled = false;


                // Parenting under FindContent puts the entry into the scroll view's layout.
                goPreFind.transform.SetParent(FindContent);

			}
        }
    }




	/// <summary>
	/// Sets the user find / 2020-06-03
	/// </summary>
	void SetUserFind()
    {
		strSelectMapCode = String.Empty;
		DataSet dsFindList = _clsDb.CallProcedure("SP_ucFrmFind_UserFind", "@PS_USERID|" + clsVar.strUserId);

		// Remaining time is blanked on every entry first. A map with no row in the new result, for
		// example one whose exploration was just deleted, therefore shows no time.
		UnityEngine.Object[] allObjects = GameObject.FindObjectsOfType(typeof(scrPreFind));
		for (int nIndex = 0; nIndex < allObjects.Length; nIndex++)
		{
			scrPreFind scrPreFind = (scrPreFind)allObjects[nIndex];

			scrPreFind.strRemainTime = String.Empty;
		}


		if (dsFindList != null && dsFindList.Tables.Count > 0 && dsFindList.Tables[0].Rows.Count > 0)
        {
            for (int nIndex = 0; nIndex < dsFindList.Tables[0].Rows.Count; nIndex++)
            {
				// Finds the entry by the MAPCODE name given in SetBaseMap. Rows whose map has no
				// active entry are skipped.
				GameObject goFindList = GameObject.Find(dsFindList.Tables[0].Rows[nIndex]["MAPCODE"].ToString());
				if (goFindList != null)
                {
					scrPreFind scrPreFind = goFindList.GetComponent<scrPreFind>();
					scrPreFind.strRemainTime=dsFindList.Tables[0].Rows[nIndex]["REMAINTIME"].ToString();
                }
            }
        }

    }



	/// <summary>
	/// Preins the find_ click. / 2020-06-04
	/// </summary>
	/// <param name="strPrefabName">String prefab name.</param>
	public void preFind_Click(string strPrefabName)
	{
		DataSet dsResult;
		Text txtBtnFind=GameObject.Find(strPrefabName).GetComponent<scrPreFind>().btnFind.transform.Find("txtBtnFind").GetComponent<Text>();
		if (txtBtnFind != null)
		{
			// Stored before the dialog opens, because MessageBoxFindYes reads it when Yes is
			// pressed.
			strSelectMapCode=strPrefabName;

			// The label text chooses the branch. The first label asks for confirmation, and the
			// second deletes the user's row for this map at once. Any other label does nothing.
			if (txtBtnFind.text == "탐사")
			{
				this.ModalPanel.MessageBox(null, string.Empty, "탐사를 시작합니다.", MessageBoxFindYes, MessageBoxFindNo, null, MessageBoxOk, false, "YesNo");
			}
			else if (txtBtnFind.text == "완료")
			{
				dsResult = _clsDb.CallProcedure("SP_ucFrmFind_DELETE_UserFind"
					, "@PS_USERID|" + clsVar.strUserId
					, "@PS_MAPCODE|" + strSelectMapCode
				);
				// A reply with no rows shows nothing. Both the failure box and the success box use
				// MessageBoxFindOkRefresh, so the texts and times reload once OK is pressed.
				if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
				{
					if(dsResult.Tables[0].Rows[0]["RTN_CODE"].ToString() != "@OK") 
					{
						ModalPanel.MessageBox(null, string.Empty, "탐사완료 실패\r\n" + dsResult.Tables[0].Rows[0]["RTN_MSG"].ToString()
							, null, null, null, MessageBoxFindOkRefresh, false, "Ok");
					}
					else
					{
						// Only this success message turns the literal line-break pairs in RTN_MSG
						// into real breaks.
						ModalPanel.MessageBox(null, string.Empty, "탐사 완료 \r\n\r\n"+ dsResult.Tables[0].Rows[0]["RTN_MSG"].ToString().Replace("\\r\\n", "\r\n")
							, null, null, null, MessageBoxFindOkRefresh, false, "Ok");
					}
				}
			}

		}
	}


	/// <summary>
	/// Preins the complete_ click. / 2020-06-04
	/// </summary>
	/// <param name="strPrefabName">String prefab name.</param>
	public void preComplete_Click(string strPrefabName)
	{
		Text txtBtnFind=GameObject.Find(strPrefabName).GetComponent<scrPreFind>().btnFind.transform.Find("txtBtnFind").GetComponent<Text>();
		if (txtBtnFind != null)
		{
			strSelectMapCode=strPrefabName;

			// Fetches the diamond cost for instant completion. A reply without rows returns
			// silently, with no dialog.
			DataSet dsResult=_clsDb.CallProcedure("SP_COMMON_CompleteDia"
				, "@PS_USERID|"+clsVar.strUserId
				, "@PS_MAPCODE|"+strSelectMapCode
				);
			if (dsResult == null || dsResult.Tables.Count == 0 || dsResult.Tables[0].Rows.Count == 0)
			{
				return;
			}

			// Shows the NEEDDIA value from the first row. Yes runs MessageBoxCompleteYes on
			// strSelectMapCode.
			this.ModalPanel.MessageBox(null, string.Empty, "즉시완료 하시겠습니까?\r\n\r\n 다이아["+dsResult.Tables [0].Rows [0] ["NEEDDIA"].ToString()+"]개가 소모 됩니다.", MessageBoxCompleteYes, MessageBoxCompleteNo, null, null, false, "YesNo");
		}
	}



	// 탐사시작
	void MessageBoxFindYes()
	{
		// Inserts an exploration for the selected map. Only "@OK" reloads the top texts and the
		// remaining times; any other code sends RTN_MSG to DisplayManager.
		DataSet dsResult=_clsDb.CallProcedure("SP_ucFrmFind_INSERT_UserFind"
			, "@PS_USERID|" + clsVar.strUserId
			, "@PS_MAPCODE|" + strSelectMapCode
		);
		if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
		{
			if(dsResult.Tables[0].Rows[0]["RTN_CODE"].ToString() != "@OK") 
			{
				DisplayManager.DisplayMessage("탐사시작 실패\r\n" + dsResult.Tables[0].Rows[0]["RTN_MSG"].ToString());
			}
			else
			{
				_clsGeneMethod.GetTopInfoFind(txtUserExper, txtUserFiner, txtUserGene, txtUserMny, txtUserGold);

				SetUserFind();

			}
		}
	}
	void MessageBoxFindNo()
	{
	}



	// 즉시완료
	void MessageBoxCompleteYes()
	{
		DataSet dsResult = null;


		dsResult = _clsDb.CallProcedure("SP_ucFrmFind_UPDATE_UserFind"
			, "@PS_USERID|" + clsVar.strUserId
			, "@PS_MAPCODE|" + strSelectMapCode
		);
		if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
		{
			if(dsResult.Tables[0].Rows[0]["RTN_CODE"].ToString() != "@OK") 
			{
				DisplayManager.DisplayMessage("즉시완료 실패\r\n" + dsResult.Tables[0].Rows[0]["RTN_MSG"].ToString());
			}
			else
			{
			}

			// This reload runs after both success and failure, as long as a row came back.
			_clsGeneMethod.GetTopInfoFind(txtUserExper, txtUserFiner, txtUserGene, txtUserMny, txtUserGold);
			SetUserFind();

		}



	}
	void MessageBoxCompleteNo()
	{
	}


	/// <summary>
	/// OK callback of the finish dialogs. It refreshes the top texts and remaining times, which
	/// also clears strSelectMapCode.
	/// </summary>
	void MessageBoxFindOkRefresh()
    {
		_clsGeneMethod.GetTopInfoFind(txtUserExper, txtUserFiner, txtUserGene, txtUserMny, txtUserGold);

		SetUserFind();
    }


    void MessageBoxOk()
    {

    }



    // Update is called once per frame
    void Update ()
    {
        // Escape, which Unity also reports for the Android back key, returns to scMain.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            SceneManager.LoadScene("scMain");
        }
    }
}
