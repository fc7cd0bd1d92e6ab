/*
 * Creature index screen with three tabs whose group codes are COM, POKEMON and DIGIMON. Start
 * fills the top labels, loads the user's index rows once into DS_CREATUREINDEX and builds the COM
 * tab. The tab handlers build the other tabs on demand from that same DataSet, filtering it by
 * CREATUREGROUPCODE. A tab that already holds icons is not rebuilt until the scene reloads.
 * Clicking an icon shows that row's name, grade, type, five stats as sliders and numbers, and its
 * description.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Data;

using UnityEngine.SceneManagement;

public class scrDex : UnityEngine.MonoBehaviour {

	ModalPanel	ModalPanel;
	DisplayManager DisplayManager;

	public UnityEngine.UI.Text txtUserGold;
	public UnityEngine.UI.Text txtUserMny;
	public UnityEngine.UI.Text txtUserExper;
	public UnityEngine.UI.Text txtUserGene;

	public UnityEngine.UI.Toggle tglCom;
	public UnityEngine.UI.Toggle tglP;
	public UnityEngine.UI.Toggle tglD;

	public UnityEngine.GameObject preDexCreature;
	public UnityEngine.Transform ComContent;
	public UnityEngine.UI.Scrollbar ComScrollbar;
	public UnityEngine.Transform PContent;
	public UnityEngine.UI.Scrollbar PScrollbar;
	public UnityEngine.Transform DContent;
	public UnityEngine.UI.Scrollbar DScrollbar;

	/// <summary>
	/// Loaded once in Start and shared by all tabs, so tab switches filter it without another
	/// database call.
	/// </summary>
	public System.Data.DataSet DS_CREATUREINDEX;



	#region 유틸펑션

	clsUtill _clsUtill = new clsUtill();
	clsDb _clsDb = new clsDb();
	clsGeneMethod _clsGeneMethod = new clsGeneMethod();

	#endregion
	#region 도감

	public UnityEngine.UI.Text txtCreautreName;
	public UnityEngine.UI.Text txtGrade;
	public UnityEngine.UI.Text txtCreatype01;

	public UnityEngine.UI.Slider sliderHp;
	public UnityEngine.UI.Slider sliderAtk;
	public UnityEngine.UI.Slider sliderDef;
	public UnityEngine.UI.Slider sliderSpd;
	public UnityEngine.UI.Slider sliderInt;

	public UnityEngine.UI.Text txtHP;
	public UnityEngine.UI.Text txtATK;
	public UnityEngine.UI.Text txtDEF;
	public UnityEngine.UI.Text txtSPD;
	public UnityEngine.UI.Text txtINT;

	public UnityEngine.UI.Text txtDesc;


	#endregion

	void Awake () {
		ModalPanel = ModalPanel.Instance();
		DisplayManager = DisplayManager.Instance();
	}

	// Use this for initialization
	void Start () {
		UnityEngine.Screen.SetResolution (1280, 720, true);

		_clsGeneMethod.GetTopInfo(txtUserExper,txtUserGene,txtUserMny,txtUserGold);

		DS_CREATUREINDEX = _clsDb.CallProcedure ("SP_ucFrmDex_UserCreature", "@PS_USERID|" + clsVar.strUserId);
		if (DS_CREATUREINDEX != null && DS_CREATUREINDEX.Tables.Count > 0) {
			CreateucDexCreature ("COM");
		}

		// Sliders are disabled so they only display stats; btnDexCreature_Click still sets their
		// values from code.
		sliderHp.enabled = false;
		sliderAtk.enabled = false;
		sliderDef.enabled = false;
		sliderSpd.enabled = false;
		sliderInt.enabled = false;
	}

	private void CreateucDexCreature(string strCreatureGroup) {
		// Cleared on every tab switch, even when the tab is already built and the method returns
		// early.
		txtDesc.text = string.Empty;
		if (DS_CREATUREINDEX == null || DS_CREATUREINDEX.Tables.Count == 0)
		{
			return;
		}
		// The filter expression is built by string concatenation; only the three fixed group codes
		// are passed in.
		System.Data.DataRow[] drArrayCreatureIndex = DS_CREATUREINDEX.Tables[0].Select("CREATUREGROUPCODE = '" + strCreatureGroup + "'");

		// The guard reads childCount, so only a tab that received at least one icon is skipped on
		// later visits.
		if(strCreatureGroup == "COM")
		{
			if(ComContent.childCount > 0)
			{
				return;
			}
		}else if(strCreatureGroup == "POKEMON")
		{
			if(PContent.childCount > 0)
			{
				return;
			}
		}else if(strCreatureGroup == "DIGIMON")
		{
			if(DContent.childCount > 0)
			{
				return;
			}
		}

		// An empty group skips the loop and leaves that tab's height and children as they were, so
		// every later visit runs the Select again.
		for (int i = 0; i < drArrayCreatureIndex.Length; i++)
		{
			UnityEngine.GameObject goDexCreature = UnityEngine.Object.Instantiate(preDexCreature);

			_clsUtill.BindIconCreature(goDexCreature, drArrayCreatureIndex[i]);

			// Each group parents its icons to its own tab's content and sizes that content.
			if(strCreatureGroup == "COM")
			{
				// Height is 1 + (1 + count/8) * (prefab height + 10), using integer division with
				// eight icons per row. For example, 20 entries with a 90-unit prefab give 20/8 = 2
				// and 3*100 + 1 = 301. It is recomputed on each iteration with the same count, so
				// the result equals a single assignment.
				ComContent.GetComponent<RectTransform>().sizeDelta = new Vector2(ComContent.GetComponent<RectTransform>().sizeDelta.x, 1 + (1 + drArrayCreatureIndex.Length / 8) * (preDexCreature.GetComponent<RectTransform>().sizeDelta.y + 10));
				goDexCreature.transform.SetParent(ComContent);

			}else if(strCreatureGroup == "POKEMON")
			{
				PContent.GetComponent<RectTransform>().sizeDelta = new Vector2(PContent.GetComponent<RectTransform>().sizeDelta.x, 1 + (1 + drArrayCreatureIndex.Length / 8) * (preDexCreature.GetComponent<RectTransform>().sizeDelta.y + 10));
				goDexCreature.transform.SetParent(PContent);
			}else if(strCreatureGroup == "DIGIMON")
			{
				DContent.GetComponent<RectTransform>().sizeDelta = new Vector2(DContent.GetComponent<RectTransform>().sizeDelta.x, 1 + (1 + drArrayCreatureIndex.Length / 8) * (preDexCreature.GetComponent<RectTransform>().sizeDelta.y + 10));
				goDexCreature.transform.SetParent(DContent);
			}
		}
	}

	public void btnDexCreature_Click(System.Data.DataRow DR)
	{
			txtCreautreName.text = DR["CREATURENAME"].ToString();
			txtGrade.text = DR["GRADENAME"].ToString();
			txtCreatype01.text = DR["CRETYPE01NAME"].ToString();

			// float.Parse throws on empty or non-numeric stat text and follows the current
			// culture's decimal format. Slider clamps the value to its min/max, while the text
			// fields below show the raw values.
			sliderHp.value = float.Parse(DR["HP"].ToString());
			sliderAtk.value = float.Parse(DR["ATK"].ToString());
			sliderDef.value = float.Parse(DR["DEF"].ToString());
			sliderSpd.value = float.Parse(DR["SPD"].ToString());
			sliderInt.value = float.Parse(DR["INT"].ToString());

			txtHP.text = DR["HP"].ToString();
			txtATK.text = DR["ATK"].ToString();
			txtDEF.text = DR["DEF"].ToString();
			txtSPD.text = DR["SPD"].ToString();
			txtINT.text = DR["INT"].ToString();

			txtDesc.text = DR["CREATUREDESC"].ToString();
	}

	/// <summary>
	/// Tab handlers; selecting a tab that is already built only clears the description.
	/// </summary>
	public void TabOne_Change()
	{
		CreateucDexCreature ("COM");
	}

	public void TabTwo_Change()
	{
		CreateucDexCreature ("POKEMON");
	}

	public void TabThree_Change()
	{
		CreateucDexCreature ("DIGIMON");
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
