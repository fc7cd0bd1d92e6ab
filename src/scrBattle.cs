/*
 * Drives the battle lobby screen: it shows the user's top-bar counters, a lead-creature slot, a
 * grid of owned creatures and a stat panel for whichever creature is chosen. Start fills
 * everything through setUserCreature, which rebuilds the slot and grid from two stored procedure
 * results. Clicking a grid icon stores its row in drSelectCreature, and clicking the lead slot
 * clears it; confirming btnBattelSeq1_Click writes the chosen creature as lead and rebuilds.
 * btnBattle_Click needs a bound lead slot and remaining fatigue, records a battle history row and
 * loads the scene named by the returned battle field. Escape returns to scMain.
 */
using System;
using System.Data;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

public class scrBattle : MonoBehaviour {
	/// <summary>
	/// Singletons looked up in Awake, which runs before Start, so they are ready for every button
	/// handler.
	/// </summary>
	ModalPanel ModalPanel;
	DisplayManager DisplayManager;

	public Text txtUserGold;
	public Text txtUserMny;
	public Text txtUserExper;
	public Text txtUserGene;

	/// <summary>
	/// Prefab cloned once per owned creature into CreatureContent by setUserCreature.
	/// </summary>
	public GameObject preCreature;
	public Transform CreatureContent;
	public Scrollbar CreatureScrollbar;

	/// <summary>
	/// Lead slot bound in place rather than cloned; its scrPreDexCreature.drInfo is what
	/// btnBattle_Click checks and btnBattleCreature1_Click reads.
	/// </summary>
	public GameObject preBattleSeq1;

	public Text txtCreautreName;
	public Text txtGrade;
	public Text txtCreatype01;
	public Text txtFatigue;
	public Slider sliderHp;
	public Slider sliderAtk;
	public Slider sliderDef;
	public Slider sliderSpd;
	public Slider sliderInt;
	public Text txtHP;
	public Text txtATK;
	public Text txtDEF;
	public Text txtSPD;
	public Text txtINT;

	GameObject goSelectObject;
    /// <summary>
    /// Row of the creature chosen from the grid, or null when none is chosen; btnBattelSeq1_Click
    /// refuses to continue while it is null.
    /// </summary>
    DataRow drSelectCreature;
    
	clsUtill _clsUtill = new clsUtill();
	clsDb _clsDb = new clsDb();
	clsGeneMethod _clsGeneMethod = new clsGeneMethod();

	private void Awake() {
		ModalPanel = ModalPanel.Instance();
		DisplayManager = DisplayManager.Instance();
	}

	// Use this for initialization
	void Start () {
		// Forces a full-screen 1280 by 720 resolution each time this scene starts.
		Screen.SetResolution(1280, 720, true);

		_clsGeneMethod.GetTopInfo(txtUserExper, txtUserGene, txtUserMny, txtUserGold);

		setUserCreature();

		// Turning the slider components off keeps users from dragging them, while code still sets
		// their values.
		sliderHp.enabled = false;
		sliderAtk.enabled = false;
		sliderDef.enabled = false;
		sliderSpd.enabled = false;
		sliderInt.enabled = false;
	}

    /// <summary>
    /// Rebuilds the whole panel from the server: clears the selection, removes old grid icons,
    /// blanks the stat labels, binds the lead slot, then clones one icon per owned creature.
    /// </summary>
    void setUserCreature()
    {
        drSelectCreature = null;
        foreach (Transform tf in CreatureContent.transform) {
			Destroy(tf.gameObject);
		}

		txtCreautreName.text = string.Empty;
		txtGrade.text = string.Empty;
		txtCreatype01.text = string.Empty;
		txtFatigue.text = string.Empty;
		sliderHp.value = 0;
		sliderAtk.value = 0;
		sliderDef.value = 0;
		sliderSpd.value = 0;
		sliderInt.value = 0;

		DataSet ds = _clsDb.CallProcedure("SP_ucFrmBattle_BattleSeq"
					, "@PS_USERID|" + clsVar.strUserId);
		// Only the first row of the first table is taken as the lead; if none comes back, the slot
		// keeps whatever it was bound to before.
		if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) {
			DataRow dr = ds.Tables[0].Rows[0];
			_clsUtill.BindIconCreature(preBattleSeq1, dr);
			preBattleSeq1.GetComponent<scrPreDexCreature>().btnDexCreature_Click();
		}
		ds = null;
        ds = _clsDb.CallProcedure("SP_ucFrmBattle_UserCreature"
					, "@PS_USERID|" + clsVar.strUserId);		
        if (ds != null && ds.Tables.Count > 0)
        {
            // Height fits 1 + count/7 rows (integer division) of icon height plus 10, plus 1; e.g.
            // 15 creatures with 100-high icons give 3 rows and 1 + 3 * 110 = 331, and 14 creatures
            // also give 3 rows.
            CreatureContent.GetComponent<RectTransform>().sizeDelta = new Vector2(CreatureContent.GetComponent<RectTransform>().sizeDelta.x, 1 + (1 + ds.Tables[0].Rows.Count / 7) * (preCreature.GetComponent<RectTransform>().sizeDelta.y + 10));
			for (int i = 0; i < ds.Tables[0].Rows.Count; i++) {
                DataRow dr = ds.Tables[0].Rows[i];
				GameObject go = Instantiate (preCreature);
				_clsUtill.BindIconCreature(go, dr);
				go.transform.SetParent(CreatureContent);
			}
		}
    }
    
	/// <summary>
	/// Shows the lead slot's creature and clears drSelectCreature, so the set-lead button then
	/// refuses until a grid icon is chosen again.
	/// </summary>
	public void btnBattleCreature1_Click() {
		drSelectCreature = null;

		scrPreDexCreature scrCreature = preBattleSeq1.GetComponent<scrPreDexCreature>();
		txtCreautreName.text = scrCreature.drInfo["CREATURENAME"].ToString();
		txtGrade.text = scrCreature.drInfo["GRADENAME"].ToString();
		txtCreatype01.text = scrCreature.drInfo["CRETYPE01NAME"].ToString();
		txtFatigue.text = scrCreature.drInfo["FATIGUE"].ToString();
		// float.Parse uses the current culture, so a value like 1.5 can fail where the decimal
		// separator is a comma.
		sliderHp.value = float.Parse(scrCreature.drInfo["HP"].ToString());
		sliderAtk.value = float.Parse(scrCreature.drInfo["ATK"].ToString());
		sliderDef.value = float.Parse(scrCreature.drInfo["DEF"].ToString());
		sliderSpd.value = float.Parse(scrCreature.drInfo["SPD"].ToString());
		sliderInt.value = float.Parse(scrCreature.drInfo["INT"].ToString());
		txtHP.text = scrCreature.drInfo["HPTEXT"].ToString();
		txtATK.text = scrCreature.drInfo["ATKTEXT"].ToString();
		txtDEF.text = scrCreature.drInfo["DEFTEXT"].ToString();
		txtSPD.text = scrCreature.drInfo["SPDTEXT"].ToString();
		txtINT.text = scrCreature.drInfo["INTTEXT"].ToString();

		for (int i = 0; i < CreatureContent.childCount; i++) {
			Transform tf = CreatureContent.GetChild(i);
			if (tf != null) {
				// Every grid child must contain a btnDexCreature child with an Img RawImage; the
				// icon whose object name equals CREATURENO is tinted yellow and all others are
				// reset to white.
				Button btn = tf.Find("btnDexCreature").GetComponent<Button>();
				if (tf.name == scrCreature.drInfo["CREATURENO"].ToString()) {
					btn.transform.Find("Img").GetComponent<RawImage>().color = new Color32(255, 255, 115, 255);
				} else {
					btn.transform.Find("Img").GetComponent<RawImage>().color = new Color32(255, 255, 255, 255);
				}
			}
		}
	}

	/// <summary>
	/// Same display as the lead-slot handler, but the row is kept as the selection that the
	/// set-lead confirmation will use.
	/// </summary>
	public void btnDexCreature_Click(DataRow DR) {
		drSelectCreature = DR;
		txtCreautreName.text = drSelectCreature["CREATURENAME"].ToString();
		txtGrade.text = drSelectCreature["GRADENAME"].ToString();
		txtCreatype01.text = drSelectCreature["CRETYPE01NAME"].ToString();
		txtFatigue.text = drSelectCreature["FATIGUE"].ToString();
		sliderHp.value = float.Parse(drSelectCreature["HP"].ToString());
		sliderAtk.value = float.Parse(drSelectCreature["ATK"].ToString());
		sliderDef.value = float.Parse(drSelectCreature["DEF"].ToString());
		sliderSpd.value = float.Parse(drSelectCreature["SPD"].ToString());
		sliderInt.value = float.Parse(drSelectCreature["INT"].ToString());
		txtHP.text = drSelectCreature["HPTEXT"].ToString();
		txtATK.text = drSelectCreature["ATKTEXT"].ToString();
		txtDEF.text = drSelectCreature["DEFTEXT"].ToString();
		txtSPD.text = drSelectCreature["SPDTEXT"].ToString();
		txtINT.text = drSelectCreature["INTTEXT"].ToString();

		for (int i = 0; i < CreatureContent.childCount; i++) {
			Transform tf = CreatureContent.GetChild(i);
			if (tf != null) {
				Button btn = tf.Find("btnDexCreature").GetComponent<Button>();
				if (tf.name == drSelectCreature["CREATURENO"].ToString()) {
					btn.transform.Find("Img").GetComponent<RawImage>().color = new Color32(255, 255, 115, 255);
				} else {
					btn.transform.Find("Img").GetComponent<RawImage>().color = new Color32(255, 255, 255, 255);
				}
			}
		}
	}

	/// <summary>
	/// Without a selection it shows an Ok-only notice; otherwise it asks Yes/No and only Yes runs
	/// MessageBoxBattleSeqYes.
	/// </summary>
	public void btnBattelSeq1_Click() {
		if (drSelectCreature == null) {
			ModalPanel.MessageBox(null, string.Empty, "크리처를 선택해주세요.", null, null, null
				, new UnityEngine.Events.UnityAction(MessageBoxOk), false, "Ok");	
		} else {
			ModalPanel.MessageBox(null, string.Empty, "대표크리처로 설정하시겠습니까?"
				, new UnityEngine.Events.UnityAction(MessageBoxBattleSeqYes), new UnityEngine.Events.UnityAction(MessageBoxNo), null, null, false, "YesNo");
		}
		
	}

	void MessageBoxBattleSeqYes() {
		DataSet ds = _clsDb.CallProcedure("SP_ucFrmBattle_INSERT_BattleSeq"
					, "@PS_USERID|" + clsVar.strUserId
					, "@PI_CREATURENO|" + drSelectCreature["CREATURENO"].ToString()
					, "@PI_BATTLESEQ|1");
		if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) {
			if (ds.Tables[0].Rows[0]["RTN_CODE"].ToString() != "@OK") {
				DisplayManager.DisplayMessage("대표설정 실패\r\n" + ds.Tables[0].Rows[0]["RTN_MSG"].ToString());
			}
			setUserCreature();
		}
	}

	public void btnBattle_Click() {
		scrPreDexCreature scrCreature = preBattleSeq1.GetComponent<scrPreDexCreature>();

		// A lead slot that was never bound has null drInfo, so a battle cannot start.
		if (scrCreature.drInfo == null) {
			ModalPanel.MessageBox(null, string.Empty, "대표크리처를 설정해주세요.", null, null, null
				, new UnityEngine.Events.UnityAction(MessageBoxOk), false, "Ok");	
			return;
		}

		DataSet ds = new System.Data.DataSet();
		ds = _clsDb.CallProcedure("SP_ucFrmBattle_BattleSeq"
					, "@PS_USERID|" + clsVar.strUserId);
		if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) {
            // Fatigue of zero or less blocks the battle; Convert.ToInt16 throws if the value lies
            // outside -32768 to 32767.
            if (Convert.ToInt16(ds.Tables[0].Rows[0]["FATIGUE"].ToString()) <= 0) {
				ModalPanel.MessageBox(null, string.Empty, "피로도를 모두 소모하여\r\n시작할 수 없습니다.", null, null, null
					, new UnityEngine.Events.UnityAction(MessageBoxOk), false, "Ok");	
				return;
			}
			
			// Relies on a second result table whose first row holds BTLFIELD.
			string strBattleField = ds.Tables[1].Rows[0]["BTLFIELD"].ToString();
			ds = null;
			ds = _clsDb.CallProcedure("SP_ucFrmBattle_INSERT_BattleHistory"
					, "@PS_USERID|" + clsVar.strUserId
					, "@PI_BATTLESEQ|1"
					, "@PS_BATTLEFIELD|" + strBattleField);				
			// The field selects the scene: 1 loads scBattleRun, 2 loads scBattleLine and 3 loads
			// scBattleFight; any other value loads nothing, although the history row has already
			// been written.
			if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0) {
				if (strBattleField == "1") {
                    UnityEngine.SceneManagement.SceneManager.LoadScene("scBattleRun");
                } else if (strBattleField == "2") {
                    UnityEngine.SceneManagement.SceneManager.LoadScene("scBattleLine");
                } else if (strBattleField == "3") {
                    UnityEngine.SceneManagement.SceneManager.LoadScene("scBattleFight");
                }
			}
		}
	}

	/// <summary>
	/// Empty callbacks handed to the dialog for No and Ok; choosing them changes no state here.
	/// </summary>
	void MessageBoxNo() {
	}

	void MessageBoxOk() {
	}

	// Update is called once per frame
	void Update () {
		// Checked every frame, so a release of Escape leaves this screen for scMain.
		if (Input.GetKeyUp (KeyCode.Escape)) {
			SceneManager.LoadScene("scMain");
		}
	}
}
