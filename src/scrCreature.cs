/*
 * Creature management screen. Start fills the top labels and lists the user's creatures as icons,
 * sizing the scroll content to fit them. Clicking an icon stores its row in drSelectCreature,
 * shows the action buttons its flags allow, highlights it and loads its sprite or animator into
 * goCreature. Every action handler requires that selection. Division and gene evolution confirm
 * with a Yes/No modal, call a stored procedure and, on @OK, hand the result row to scrSpritePopup
 * through static fields before loading its scene. Item evolution and fusion pass the selected row
 * straight to their own popup scenes.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Data;

using UnityEngine.SceneManagement;

public class scrCreature : UnityEngine.MonoBehaviour {

	ModalPanel	ModalPanel;
	DisplayManager DisplayManager;

	public UnityEngine.UI.Text txtUserGold;
	public UnityEngine.UI.Text txtUserMny;
	public UnityEngine.UI.Text txtUserExper;
	public UnityEngine.UI.Text txtUserGene;

	public UnityEngine.GameObject btnGeneEvo;
	public UnityEngine.GameObject btnItemEvo;
	public UnityEngine.GameObject btnDivision;
	public UnityEngine.GameObject btnFusion;

	public UnityEngine.UI.Text txtDesc;


	public UnityEngine.GameObject preCreature;
	public UnityEngine.Transform CreatureContent;
	public UnityEngine.UI.Scrollbar CreatureScrollbar;
	public UnityEngine.GameObject goCreature;

	/// <summary>
	/// Row of the currently selected creature; it is null until an icon is clicked and is reset on
	/// every list rebuild, which is why each action handler checks it first.
	/// </summary>
	private System.Data.DataRow drSelectCreature;

	#region 유틸펑션


	clsUtill _clsUtill = new clsUtill();
	clsDb _clsDb = new clsDb();
	clsGeneMethod _clsGeneMethod = new clsGeneMethod();

	#endregion

	void Awake () {
		ModalPanel = ModalPanel.Instance();
		DisplayManager = DisplayManager.Instance();
	}

	// Use this for initialization
	void Start () {
		UnityEngine.Screen.SetResolution (1280, 720, true);

		_clsGeneMethod.GetTopInfo(txtUserExper,txtUserGene,txtUserMny,txtUserGold);

		setUserCreature ();
	}

	private void setUserCreature() {
		// A rebuild clears the selection and hides all four action buttons, so they only reappear
		// through btnDexCreature_Click.
		drSelectCreature = null;
		txtDesc.text = string.Empty;
		btnGeneEvo.gameObject.SetActive (false);
		btnItemEvo.gameObject.SetActive (false);
		btnDivision.gameObject.SetActive (false);
		btnFusion.gameObject.SetActive (false);

		foreach(UnityEngine.Transform child in CreatureContent.transform)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}

		System.Data.DataSet DS_USERCREATURELIST = _clsDb.CallProcedure("SP_ucFrmCreature_UserCreature", "@PS_USERID|" + clsVar.strUserId);
		if (DS_USERCREATURELIST != null && DS_USERCREATURELIST.Tables.Count > 0)
		{
			// Content height is 1 + (1 + count/7) * (prefab height + 10), using integer division
			// with seven icons per row. For example, 15 creatures with a 100-unit prefab give 15/7
			// = 2 and (1+2)*110 + 1 = 331. A count divisible by 7 still gets an extra row: 14
			// gives 3 rows.
			CreatureContent.GetComponent<RectTransform>().sizeDelta = new Vector2(CreatureContent.GetComponent<RectTransform>().sizeDelta.x, 1 + (1 + DS_USERCREATURELIST.Tables[0].Rows.Count / 7) * (preCreature.GetComponent<RectTransform>().sizeDelta.y + 10));

			for (int i = 0; i < DS_USERCREATURELIST.Tables[0].Rows.Count; i++)
			{
				System.Data.DataRow drUserCreature = DS_USERCREATURELIST.Tables[0].Rows[i];
				UnityEngine.GameObject goUserCreature = UnityEngine.Object.Instantiate(preCreature);

				_clsUtill.BindIconCreature(goUserCreature, drUserCreature);

				goUserCreature.transform.SetParent(CreatureContent);
			}
		}
	}

	/// <summary>
	/// Receives the icon's description text and row. Each evolution and fusion button is shown only
	/// when its flag is exactly "Y", while the division button is shown for any selection.
	/// </summary>
	public void btnDexCreature_Click(string strDesc, System.Data.DataRow DR)
	{
		txtDesc.text = strDesc;
		drSelectCreature = DR;
		if(DR["GENEEVOFLAG"].ToString() == "Y")
		{
			btnGeneEvo.gameObject.SetActive (true);
		}else
		{
			btnGeneEvo.gameObject.SetActive (false);
		}

		if(DR["ITEMEVOFLAG"].ToString() == "Y")
		{
			btnItemEvo.gameObject.SetActive (true);
		}else
		{
			btnItemEvo.gameObject.SetActive (false);
		}

		if(DR["FUSIONFLAG"].ToString() == "Y")
		{
			btnFusion.gameObject.SetActive (true);
		}else
		{
			btnFusion.gameObject.SetActive (false);
		}

		btnDivision.gameObject.SetActive (true);
		// Highlight pass: the child whose GameObject name equals the selected CREATURENO text gets
		// a yellow tint (255,255,115), and every other child is reset to white, which clears the
		// previous highlight.
		for(int i = 0;i<CreatureContent.childCount;i++)
		{
			Transform child = CreatureContent.GetChild(i);
			if(child != null)
			{

				UnityEngine.UI.Button btnDexCreature = child.Find("btnDexCreature").GetComponent<UnityEngine.UI.Button>();
				
				if(child.name == drSelectCreature ["CREATURENO"].ToString())
				{
					btnDexCreature.transform.Find("Img").GetComponent<RawImage> ().color = new Color32 (255 ,255,115, 255);

				}else
				{
					btnDexCreature.transform.Find("Img").GetComponent<RawImage>().color = new Color32( 255 ,255,255, 255);
				}
			}
		}
		// The controller path drops the last character of CREATUREIMGINDEX, while sprites load
		// from the full value. For example, index "ab12" looks for controller "Image/Creature/ab1"
		// and sprites under "Image/Creature/ab12". An empty index makes Substring throw.
		RuntimeAnimatorController runtimeAnimatorController = UnityEngine.Resources.Load("Image/Creature/" + DR ["CREATUREIMGINDEX"].ToString ().Substring (0, DR ["CREATUREIMGINDEX"].ToString ().Length - 1), typeof(RuntimeAnimatorController)) as RuntimeAnimatorController;

		UnityEngine.Sprite[] sprImgArray;

		string strImgPathName = "Image/Creature/" + DR ["CREATUREIMGINDEX"].ToString ();

		// Without a controller the Animator is cleared. With one, it is assigned and scrIdleSprite
		// is given the full sprite path.
		if (runtimeAnimatorController == null) {
			sprImgArray = UnityEngine.Resources.LoadAll<Sprite> (strImgPathName);
			goCreature.GetComponent<Animator> ().runtimeAnimatorController = null;
		} else {
			sprImgArray = UnityEngine.Resources.LoadAll<Sprite> (strImgPathName);
			goCreature.GetComponent<Animator> ().runtimeAnimatorController = runtimeAnimatorController;
			goCreature.GetComponent<scrIdleSprite> ().strImgPathName = strImgPathName;
		}

		// COM creatures are enlarged to 10x10. Other groups keep whatever scale goCreature already
		// has, including one set by an earlier COM selection.
		if(DR["CREATUREGROUPCODE"].ToString() == "COM")
		{
			goCreature.transform.localScale = new Vector3(10,10,1);
		}


	}

	/// <summary>
	/// Only asks for confirmation; the delete happens in MessageBoxDivisionYes when Yes is chosen.
	/// </summary>
	public void btnDivision_Click()
	{
		if(drSelectCreature == null)
		{
			ModalPanel.MessageBox(null, string.Empty, "분해할 크리처를 선택해주세요.", null, null, null, MessageBoxOk, false, "Ok");
			return;
		}

		ModalPanel.MessageBox(null, string.Empty, "[" + drSelectCreature["CREATURENAME"].ToString() + "] 크리처를 분해하시겠습니까?", MessageBoxDivisionYes, MessageBoxNo, null, null, false, "YesNo");
	}

	private void MessageBoxDivisionYes()
	{
		System.Data.DataSet DS_DIVISIONRESULT = null;
		// drSelectCreature is read at callback time, so the selection must stay unchanged between
		// the prompt and the Yes click.
		DS_DIVISIONRESULT = _clsDb.CallProcedure("SP_ucFrmCreature_DELETE_UserCreature", "@PS_USERID|" + clsVar.strUserId, "@PI_CREATURENO|" + drSelectCreature["CREATURENO"]);
		
		if (DS_DIVISIONRESULT != null && DS_DIVISIONRESULT.Tables.Count > 0 && DS_DIVISIONRESULT.Tables[0].Rows.Count > 0)
		{
			if (DS_DIVISIONRESULT.Tables[0].Rows[0]["RTN_CODE"].ToString() != "@OK")
			{
				DisplayManager.DisplayMessage("크리처 분해 실패\r\n" + DS_DIVISIONRESULT.Tables[0].Rows[0]["RTN_MSG"].ToString());
			}
			else
			{
				// Static fields carry the result row, popup type and return scene into
				// scSpritePopup. They must be set before LoadScene, since this scene's objects are
				// unloaded with it.
				scrSpritePopup.strPopType = "DIVISION";
				scrSpritePopup.DataInfo = DS_DIVISIONRESULT.Tables[0].Rows[0];
				scrSpritePopup.strExScene = "scCreature";
				SceneManager.LoadScene("scSpritePopup");
			}
		}
	}


	public void btnGeneEvo_Click()
	{
		if(drSelectCreature == null)
		{
			ModalPanel.MessageBox(null, string.Empty, "진화할 크리처를 선택해주세요.", null, null, null, MessageBoxOk, false, "Ok");
			return;
		}
		else
		{
			// The evolve cost message is read from the first row; without one no dialog is shown.
			System.Data.DataSet DS_CHECKGENEEVOINFO = _clsDb.CallProcedure("SP_ucFrmCreature_CreatureEvoItem", "@PS_USERID|" + clsVar.strUserId, "@PI_CREATURENO|" + drSelectCreature["CREATURENO"], "@PS_EVOTYPE|GENE");
			if (DS_CHECKGENEEVOINFO == null || DS_CHECKGENEEVOINFO.Tables.Count == 0 || DS_CHECKGENEEVOINFO.Tables[0].Rows.Count == 0)
			{
				return;
			}
			
			// MSG text stored with literal backslash-r-backslash-n pairs is converted to real line
			// breaks for the dialog.
			ModalPanel.MessageBox(null, string.Empty, "[" + drSelectCreature["CREATURENAME"].ToString() + "] 크리처를 진화하시겠습니까?\r\n\r\n" + DS_CHECKGENEEVOINFO.Tables[0].Rows[0]["MSG"].ToString().Replace("\\r\\n","\r\n"), MessageBoxGeneEvoYes, MessageBoxNo, null, null, false, "YesNo");
		}
	}
	

	private void MessageBoxGeneEvoYes()
	{
		System.Data.DataSet DS_GENEEVORESULT = null;
		DS_GENEEVORESULT = _clsDb.CallProcedure("SP_ucFrmCreature_UPDATE_UserItemEvo", "@PS_USERID|" + clsVar.strUserId, "@PI_CREATURENO|" + drSelectCreature["CREATURENO"]);
		
		if (DS_GENEEVORESULT != null && DS_GENEEVORESULT.Tables.Count > 0 && DS_GENEEVORESULT.Tables[0].Rows.Count > 0)
		{
			// Same result handling as division: a non-@OK code shows RTN_MSG through
			// DisplayManager, while @OK opens scSpritePopup with type GENEEVO.
			if (DS_GENEEVORESULT.Tables[0].Rows[0]["RTN_CODE"].ToString() != "@OK")
			{
				DisplayManager.DisplayMessage("크리처 진화 실패\r\n" + DS_GENEEVORESULT.Tables[0].Rows[0]["RTN_MSG"].ToString());
			}
			else
			{
				scrSpritePopup.strPopType = "GENEEVO";
				scrSpritePopup.DataInfo = DS_GENEEVORESULT.Tables[0].Rows[0];
				scrSpritePopup.strExScene = "scCreature";
				SceneManager.LoadScene("scSpritePopup");
			}
		}
	}

	public void btnItemEvo_Click()
	{

		if(drSelectCreature == null)
		{
			ModalPanel.MessageBox(null, string.Empty, "진화할 크리처를 선택해주세요.", null, null, null, MessageBoxOk, false, "Ok");
			return;
		}
		else
		{
			// No database call happens here; the selected row itself goes to the popup scene
			// through static fields.
			scrEvoItemPopup.strPopType = "ITEMEVO";
			scrEvoItemPopup.DataInfo = drSelectCreature;
			SceneManager.LoadScene("scEvoItemPopup");
		}

	}

	public void btnFusion_Click()
	{
		if(drSelectCreature == null)
		{
			ModalPanel.MessageBox(null, string.Empty, "합성할 크리처를 선택해주세요.", null, null, null, MessageBoxOk, false, "Ok");
			return;
		}
		else
		{
			scrEvoFusionPopup.strPopType = "FUSION";
			scrEvoFusionPopup.DataInfo = drSelectCreature;
			SceneManager.LoadScene("scEvoFusionPopup");
		}

	}


	/// <summary>
	/// Empty callbacks: closing the OK or No dialog changes nothing on this screen.
	/// </summary>
	private void MessageBoxOk()
	{
	}

	private void MessageBoxNo()
	{

	}

	/// <summary>
	/// The btnQ handlers only replace the description text and leave the selection and action
	/// buttons untouched.
	/// </summary>
	public void btnQDivision_Click()
	{
		txtDesc.text = "분해\r\n\r\n크리처를 분해하여\r\n강화유전자를 획득합니다.\r\n분해된 크리처는 사라집니다.\r\n등급이 높을수록 강화유전자 획득량이 상승하며 낮은 확률로 유전자 응집을 획득할 수 있습니다.";
	}
	
	public void btnQGeneEvo_Click()
	{
		txtDesc.text = "일반진화\r\n\r\n유전자조각을 사용하여 크리처를 진화시킵니다.\r\n분해된 크리처는 사라집니다.";
	}
		
	public void btnQItemEvo_Click()
	{
		txtDesc.text = "도구진화\r\n\r\n진화도구를 사용하여 크리처를 진화시킵니다.\r\n해당 크리처의 진화도구의 종류가 다르거나 수량이 부족하면 진화에 실패합니다.\r\n진화 실패 시에도 사용하였던 도구는 소모됩니다.";
	}
			
	public void btnQFusion_Click()
	{
		txtDesc.text = "합성진화\r\n\r\n2종류의 크리처를 합성하여 크리처를 진화시킵니다.\r\n같은 등급 크리처끼리 합성가능합니다.\r\n자료부족 등급끼리 합성 시에는 자료부족 크리처가 생성됩니다.\r\n조건에 맞는 크리처끼리 합성진화시 100%로 진화에 성공하며 그 외에는 확률적으로 등급이 1단계 상승합니다.\r\n합성 실패시 나중에 선택된 크리처는 사라지며 조건 외 확률은 매우희귀부터 매우 낮아집니다.";
	}


	// Update is called once per frame
	void Update () {
		if (UnityEngine.Input.GetKeyUp(KeyCode.Escape)) // 안드로이드 백키 (예시로서 ESCAPE 로 설정)
		{
			// 뒤로가기, 종료, 취소 등 원하는 행동
			SceneManager.LoadScene("scMain");
		}
	}
}
