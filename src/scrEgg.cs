/*
 * Runs the egg-creation screen. On start it reads the top-bar user values, loads egg constants and
 * per-point rates from two common-code queries, resets the point controls, and then asks the
 * database whether an egg is already in progress. With no egg in progress, the player spends a
 * point budget on three stacks (base, status, rare) through plus/minus buttons or sliders, and
 * each change keeps the remaining, used and percentage texts in step. Confirming calls an insert
 * procedure. With an egg in progress the controls lock, Update counts down the stored seconds, and
 * the create button becomes a collect button that calls a delete procedure and opens the sprite
 * popup scene. Most point bookkeeping lives in Text fields that are parsed back to numbers on
 * every change.
 */
using System;
using System.Data;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class scrEgg : MonoBehaviour
{
    /// <summary>
    /// Fetched in Awake so both are ready before Start or any button handler shows a message.
    /// </summary>
    private ModalPanel ModalPanel;
    private DisplayManager DisplayManager;

    /// <summary>
    /// txtMaxPoint, txtRemainPoint, txtUsePoint and the three stack texts act as the point state
    /// itself: they are parsed with Convert.ToInt16 on each change, so they must hold whole
    /// numbers. The exception is that SetUserEgg blanks txtMaxPoint and txtRemainPoint, which
    /// CalcSliderChangeValue reads as the egg-in-progress state.
    /// </summary>
    public Text txtUserGold
        , txtUserMny
        , txtUserExper
        , txtUserGene
        , txtUserGene02
        , txtDesc
        , txtRemainTime
        , txtBtnCreate
        , txtBtnCohesionItem
        , txtMaxPoint
        , txtRemainPoint
        , txtUsePoint
        , txtBaseStack
        , txtStatusStack
        , txtRareStack
        , txtPerBase
        , txtPerStatus
        , txtPerRare;

    public Button btnCreate
        , btnCohesionItem
        , btnQMaxPoint
        , btnQBase
        , btnQStatus
        , btnQRare
        , btnQCohesion
        , btnMinusMaxPoint
        , btnMinusBasePoint
        , btnMinusStatusPoint
        , btnMinusRarePoint
        , btnPlusMaxPoint
        , btnPlusBasePoint
        , btnPlusStatusPoint
        , btnPlusRarePoint;

    public RawImage imgBtnCohesionItem
                    , imgBtnCreate
                    , imgEgg;
    /// <summary>
    /// Each slider mirrors one stack text. PlusStackBar and MinusStackBar look the slider up by a
    /// GameObject name built from the stack Text's name, so the scene objects must follow that
    /// naming.
    /// </summary>
    public Slider sliderBase
                , sliderStat
                , sliderRare;

    private clsGeneMethod _clsGeneMethod = new clsGeneMethod();
    private clsDb _clsDb = new clsDb();
    private clsUtill _clsUtill = new clsUtill();

    /// <summary>
    /// intBasePoint, intMaxPoint, intEggBase, intEggStat, intEggRare and intEggGold are filled from
    /// the EGGBASE common-code group. intBasePoint is the starting budget and the lowest allowed
    /// max point, intMaxPoint caps txtMaxPoint, the three intEgg values are the 0-point
    /// percentages, and intEggGold is the cost shown on the create button.
    /// </summary>
    private int intBasePoint;
    private int intMaxPoint;
    private int intEggBase;
    private int intEggStat;
    private int intEggRare;
    private int intEggGold;
    /// <summary>
    /// Percentage added per invested point, filled from the EGGRATE group. Shown value = 0-point
    /// value + stack × rate.
    /// </summary>
    private int intBaseRate;
    private int intStatRate;
    private int intRareRate;
    /// <summary>
    /// Accumulates frame time. Update consumes only whole seconds and carries the fraction forward.
    /// </summary>
    private float floatTime;
    public static string strCohesionItemCode = string.Empty;

    /// <summary>
    /// Seconds left on the egg in progress, kept as a string. Empty means there is no countdown,
    /// and both Update and timer1_Tick skip their work.
    /// </summary>
    private string strRemainTime = string.Empty;

    /// <summary>
    /// Per-stack caps. Start copies them into the slider maxValue properties, and the plus and
    /// slider handlers use them as limits. Their sum, 45, is the top threshold in SetUserEgg's egg
    /// image choice.
    /// </summary>
    private int intBaseMax = 10;
    private int intStatMax = 15;
    private int intRareMax = 20;


    private void Awake ()
    {
        ModalPanel = ModalPanel.Instance();
        DisplayManager = DisplayManager.Instance();
    }

	// Use this for initialization
	void Start ()
    {
        Screen.SetResolution(1280, 720, true);

        _clsGeneMethod.GetTopInfo(txtUserExper, txtUserGene02, txtUserGene, txtUserMny, txtUserGold);

        sliderBase.maxValue = intBaseMax;
        sliderStat.maxValue = intStatMax;
        sliderRare.maxValue = intRareMax;

        // Order matters: initContValue writes intBasePoint, intEggGold and the 0-point percentages
        // that SetContValue loads. SetUserEgg runs last so that an egg in progress overwrites the
        // reset state.
        SetContValue();
        initContValue();
        SetUserEgg();
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Counts down only while an egg is in progress. Example: with strRemainTime "100" and
        // floatTime reaching 1.03, the floor is 1, the text becomes "99", timer1_Tick redraws, and
        // 0.03 carries into the next second. A 2.4 s frame subtracts 2.
        if (strRemainTime != null && strRemainTime != string.Empty)
        {
            floatTime += Time.deltaTime;

            if (Math.Floor(Convert.ToDouble(floatTime)) >= 1)
            {
                strRemainTime = Convert.ToString(Convert.ToInt32(strRemainTime) - Math.Floor(Convert.ToDouble(floatTime)));
                timer1_Tick();
                floatTime -= Convert.ToSingle(Math.Floor(Convert.ToDouble(floatTime)));
            }
        }

        // Escape returns to the main scene, except while the cohesion popup is loaded additively
        // on top of this one.
        if (Input.GetKeyUp(KeyCode.Escape) && !SceneManager.GetSceneByName("scCohesionPopup").isLoaded)
        {
            SceneManager.LoadScene("scMain");
        }
    }

    /// <summary>
    /// The create button has three modes, read from its label. 완료 (set by timer1_Tick at zero)
    /// collects the finished egg. 알 생성중 means the countdown is still running, and the click is
    /// ignored. Any other label starts the normal create flow.
    /// </summary>
    public void btnCreate_Click()
    {

        if (txtBtnCreate.text == "완료")
        {
            DataSet ds = null;

            // Asks the server to hand over the finished egg. On @OK, the returned row goes to the
            // sprite popup as hatching data, with this scene as the one to come back to.
            ds = _clsDb.CallProcedure("SP_ucFrmEgg_DELETE_UserEgg", new string[] { "@PS_USERID|" + clsVar.strUserId });

            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                if (ds.Tables[0].Rows[0]["RTN_CODE"].ToString() != "@OK")
                {
                    ModalPanel.MessageBox(null
                        , string.Empty
                        , "알 획득 실패" + "\r\n" + ds.Tables[0].Rows[0]["RTN_MSG"].ToString()
                        , null
                        , null
                        , null
                        , new UnityAction(MessageBoxOk)
                        , false
                        , "Ok");
                }
                else
                {
                    scrSpritePopup.strPopType = "HATCHING";
                    scrSpritePopup.DataInfo = ds.Tables[0].Rows[0];
                    scrSpritePopup.strExScene = "scEgg";
                    SceneManager.LoadScene("scSpritePopup");
                }
                

                
            }

            // Runs after both the failure and success branches. SceneManager.LoadScene takes
            // effect later in the frame, so these refresh calls still run after the popup scene is
            // requested.
            _clsGeneMethod.GetTopInfo(txtUserExper, txtUserGene02, txtUserGene, txtUserMny, txtUserGold);

            SetContValue();

            initContValue();

            SetUserEgg();
        }
        else
        {
            if(txtBtnCreate.text == "알 생성중")
            {
                return;
            }

            // At least one point must be invested across the three stacks before an egg can be
            // created. Points spent only on the max budget do not count.
            if (Convert.ToInt16(txtBaseStack.text) + Convert.ToInt16(txtStatusStack.text) + Convert.ToInt16(txtRareStack.text) == 0)
            {
                ModalPanel.MessageBox(null
                        , string.Empty
                        , "1Point 이상 강화해야 알을 생성할 수 있습니다."
                        , null
                        , null
                        , null
                        , new UnityAction(MessageBoxOk)
                        , false
                        , "Ok");

                return;
            }

            // Yes routes to MessageBoxCreateEgg. No and OK do nothing.
            ModalPanel.MessageBox(null
                        , string.Empty
                        , "알을 생성하시겠습니까?"
                        , new UnityAction(MessageBoxCreateEgg)
                        , new UnityAction(MessageBoxNo)
                        , null
                        , new UnityAction(MessageBoxOk)
                        , false
                        , "YesNo");
        }
        
    }

    /// <summary>
    /// The buyable extra is intMaxPoint − intBasePoint; for example, 20 − 10 shows 10 points.
    /// </summary>
    public void btnQMaxPoint_Click()
    {
        txtDesc.text = "최대사용 Point 강화" + "\r\n" +

                       "\r\n" +
                       "강화 유전자를 사용하여" + "\r\n" +
                       "알 생성 시" + "\r\n" +
                       "투자할 수 있는 Point를 늘려줍니다." + "\r\n" +
                       "최대 " + Convert.ToString(intMaxPoint - intBasePoint) + "Point 강화 가능합니다." +
                       "(강화유전자는 크리처 분해 시 획득할 수 있습니다.)";
    }

    public void btnQBase_Click()
    {
        txtDesc.text = "기초 강화" + "\r\n" +

                       "\r\n" +
                       "크리처 생성 확률을 높여줍니다." + "\r\n" +
                       "기본 생성 성공률 : " + intEggBase + "%" + "\r\n" +
                       "1 Point 당 성공률 : +" + intBaseRate + "%" + "\r\n" +
                       "10 Point 투자 시 : 100%";
    }

    public void btnQStatus_Click()
    {
        txtDesc.text = "능력 강화" + "\r\n" +

                       "\r\n" +
                       "크리처 생성 시 능력치 하한을 높입니다" +
                       "(능력 최대값은 늘어나지 않습니다.)" + "\r\n" +
                       "기본 능력치 범위 : ±30%" + "\r\n" +
                       "1 Point당 하한 상승률 : +" + intStatRate + "%" + "\r\n" +
                       "10 Point 투자 시 마이너스 능력치가 발생되지 않습니다." + "\r\n" +
                       "(기본 능력치가 100일 시 기본 능력치 범위는 70 ~ 130 이며 " +
                       "능력 강화를 10Point할 시 100 ~ 130 능력이 생성됩니다.)";
    }

    /// <summary>
    /// The 10-point figure is computed. For example, intEggRare 5 and intRareRate 2 give 5 + 2 × 10
    /// = 25.
    /// </summary>
    public void btnQRare_Click()
    {
        txtDesc.text = "희귀도 강화" + "\r\n" +

                       "\r\n" +
                       "알 생성 시 희귀 크리처 생성률을 높입니다" + "\r\n" +
                       "기본 희귀도 : " + intEggRare + "%" + "\r\n" +
                       "1 Point 당 성공률 +" + intRareRate + "%" + "\r\n" +
                       "10 Point 투자 시 : " + (intEggRare + (intRareRate * 10)) + "%";
    }

    public void btnQCohesion_Click()
    {
        txtDesc.text = "응집유전자" + "\r\n" +

                       "\r\n" +
                       "응집유전자를 주입하여" + "\r\n" +
                       "확정된 그룹을 탄생시킬 수 있습니다." + "\r\n" +
                       "부화 실패 시에도" + "\r\n" +
                       "응집유전자는 소모됩니다." + "\r\n" +
                       "(응집유전자는 크리처 분해 시 낮은 확률로 획득할 수 있습니다.)";
    }

    /// <summary>
    /// Loaded additively so this scene and its state stay alive underneath; Update's Escape check
    /// depends on that.
    /// </summary>
    public void btnCohesionItem_Click()
    {
        SceneManager.LoadScene("scCohesionPopup", LoadSceneMode.Additive);
    }

    public void btnCohesion_USE()
    {

    }

    #region 계란부화

    /// <summary>
    /// Redraws the create button and the remaining time from strRemainTime. At zero or below, it
    /// switches to the collect state, re-enables the button and clears strRemainTime so Update
    /// stops counting. Otherwise it keeps the button disabled with the in-progress label.
    /// </summary>
    private void timer1_Tick()
    {
        if (strRemainTime != null && strRemainTime != string.Empty)
        {
            if(Convert.ToInt32(strRemainTime) <= 0)
            {
                imgBtnCreate.color = new Color(imgBtnCreate.color.r, imgBtnCreate.color.g, imgBtnCreate.color.b, 0);
                imgBtnCreate.texture = null;
                txtBtnCreate.color = Color.red;
                txtBtnCreate.text = "완료";
                btnCreate.enabled = true;
                btnCreate.GetComponent<Image>().color = clsVar.colorEnable;
                strRemainTime = string.Empty;

                txtRemainTime.color = Color.red;
            }
            else
            {
                imgBtnCreate.color = new Color(imgBtnCreate.color.r, imgBtnCreate.color.g, imgBtnCreate.color.b, 0);
                imgBtnCreate.texture = null;
                txtBtnCreate.color = Color.black;
                txtBtnCreate.text = "알 생성중";
                btnCreate.enabled = false;
                btnCreate.GetComponent<Image>().color = clsVar.colorDisable;

                txtRemainTime.color = Color.black;
            }
            
            // strRemainTime is already empty after the zero branch, so "0" is passed to the
            // formatter in that case.
            txtRemainTime.text = _clsUtill.CalcTimeToString(strRemainTime == string.Empty ? "0" : strRemainTime);
        }
        
        
    }

    #endregion

    #region 화면조작

    /// <summary>
    /// Resets to the no-egg state. Max and remaining points start at intBasePoint, stacks and used
    /// points at 0, sliders and plus buttons are on, minus buttons are off because nothing is
    /// invested yet, and the countdown is cleared.
    /// </summary>
    void initContValue()
    {
        strCohesionItemCode = string.Empty;
        txtBtnCohesionItem.text = "유전자응집";
        imgBtnCohesionItem.texture = null;
        imgEgg.texture = null;
        txtRemainPoint.text = intBasePoint.ToString();
        txtMaxPoint.text = intBasePoint.ToString();
        btnCohesionItem.enabled = true;
        btnCohesionItem.GetComponent<Image>().color = clsVar.colorEnable;
        txtDesc.text = string.Empty;
        imgBtnCreate.color = new Color(imgBtnCreate.color.r, imgBtnCreate.color.g, imgBtnCreate.color.b, 1f);
        imgBtnCreate.texture = Resources.Load<Texture2D>("Image/MainUi/gold");
        txtBtnCreate.color = Color.black;
        txtBtnCreate.text = "생성 (" + intEggGold + ")";
        txtPerBase.text = intEggBase.ToString();
        txtPerStatus.text = intEggStat.ToString();
        txtPerRare.text = intEggRare.ToString();
        txtBaseStack.text = "0";
        txtStatusStack.text = "0";
        txtRareStack.text = "0";
        txtUsePoint.text = "0";

        sliderBase.value = float.Parse(txtBaseStack.text);
        sliderStat.value = float.Parse(txtStatusStack.text);
        sliderRare.value = float.Parse(txtRareStack.text);

        sliderBase.enabled = true;
        sliderStat.enabled = true;
        sliderRare.enabled = true;

        btnPlusMaxPoint.enabled = true;
        btnPlusMaxPoint.GetComponent<Image>().color = clsVar.colorEnable;
        btnPlusBasePoint.enabled = true;
        btnPlusBasePoint.GetComponent<Image>().color = clsVar.colorEnable;
        btnPlusStatusPoint.enabled = true;
        btnPlusStatusPoint.GetComponent<Image>().color = clsVar.colorEnable;
        btnPlusRarePoint.enabled = true;
        btnPlusRarePoint.GetComponent<Image>().color = clsVar.colorEnable;

        btnMinusMaxPoint.enabled = false;
        btnMinusMaxPoint.GetComponent<Image>().color = clsVar.colorDisable;
        btnMinusBasePoint.enabled = false;
        btnMinusBasePoint.GetComponent<Image>().color = clsVar.colorDisable;
        btnMinusStatusPoint.enabled = false;
        btnMinusStatusPoint.GetComponent<Image>().color = clsVar.colorDisable;
        btnMinusRarePoint.enabled = false;
        btnMinusRarePoint.GetComponent<Image>().color = clsVar.colorDisable;

        strRemainTime = string.Empty;
        txtRemainTime.text = string.Empty;
    }

    /// <summary>
    /// Looks up the user's egg in progress. When a row comes back, it restores that egg's points,
    /// locks every control and starts the countdown. When none comes back, the initContValue state
    /// stays as it is.
    /// </summary>
    private void SetUserEgg()
    {
        strCohesionItemCode = string.Empty;
        DataSet ds = _clsDb.CallProcedure("SP_ucFrmEgg_UserEgg", new string[] { "@PS_USERID|" + clsVar.strUserId });
        if(ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
        {
            DataRow row = ds.Tables[0].Rows[0];

            // Blanked so CalcSliderChangeValue skips its budget check while the sliders below are
            // set to the stored points.
            txtMaxPoint.text = string.Empty;
            txtRemainPoint.text = string.Empty;

            //이전 포인트 셋팅

            txtUsePoint.text = row["USEPOINT"].ToString();

            //base
            txtBaseStack.text = row["BASEPOINT"].ToString();
            //stat
            txtStatusStack.text = row["STATUSPOINT"].ToString();
            //rare
            txtRareStack.text = row["RAREPOINT"].ToString();

            sliderBase.value = float.Parse(txtBaseStack.text);
            sliderStat.value = float.Parse(txtStatusStack.text);
            sliderRare.value = float.Parse(txtRareStack.text);

            //비율 슬라이더 옵션 처리
            sliderBase.enabled = false;
            sliderStat.enabled = false;
            sliderRare.enabled = false;

            //계란 기본 성공율 + (스택 * 비율)
            txtPerBase.text = Convert.ToString(intEggBase + (Convert.ToInt16(txtBaseStack.text) * intBaseRate));
            //계란 기본 성공율 + (스택 * 비율)
            txtPerStatus.text = Convert.ToString(intEggStat + (Convert.ToInt16(txtStatusStack.text) * intStatRate));
            //계란 기본 성공율 + (스택 * 비율)
            txtPerRare.text = Convert.ToString(intEggRare + (Convert.ToInt16(txtRareStack.text) * intRareRate));

            btnPlusMaxPoint.enabled = false;
            btnPlusMaxPoint.GetComponent<Image>().color = clsVar.colorDisable;
            btnPlusBasePoint.enabled = false;
            btnPlusBasePoint.GetComponent<Image>().color = clsVar.colorDisable;
            btnPlusStatusPoint.enabled = false;
            btnPlusStatusPoint.GetComponent<Image>().color = clsVar.colorDisable;
            btnPlusRarePoint.enabled = false;
            btnPlusRarePoint.GetComponent<Image>().color = clsVar.colorDisable;

            btnMinusMaxPoint.enabled = false;
            btnMinusMaxPoint.GetComponent<Image>().color = clsVar.colorDisable;
            btnMinusBasePoint.enabled = false;
            btnMinusBasePoint.GetComponent<Image>().color = clsVar.colorDisable;
            btnMinusStatusPoint.enabled = false;
            btnMinusStatusPoint.GetComponent<Image>().color = clsVar.colorDisable;
            btnMinusRarePoint.enabled = false;
            btnMinusRarePoint.GetComponent<Image>().color = clsVar.colorDisable;

            //응집아이템 버튼 비활성화
            btnCohesionItem.enabled = false;

            txtDesc.text = "현재 알 생성 중입니다." + "\r\n" + " 알 생성 완료 후 추가로 알을 생성할 수 있습니다.";
            // Picks the egg image from the total invested points: 0–9 gives Egg0, 10–12 Egg1,
            // 13–14 Egg2, 15–17 Egg3, 18–19 Egg4, 20–44 Egg5 (the last branch also covers 26–44),
            // and 45 or more Egg6.
            int intTotalPoint = Convert.ToInt16(row["RAREPOINT"].ToString())
                                + Convert.ToInt16(row["BASEPOINT"].ToString())
                                + Convert.ToInt16(row["STATUSPOINT"].ToString());

            //계란보여줌
            if (intTotalPoint < 10)
            {
                imgEgg.texture = Resources.Load<Texture2D>("Image/Egg/Egg0");
            }
            else if (intTotalPoint < 13)
            {
                imgEgg.texture = Resources.Load<Texture2D>("Image/Egg/Egg1");
            }
            else if (intTotalPoint < 15)
            {
                imgEgg.texture = Resources.Load<Texture2D>("Image/Egg/Egg2");
            }
            else if (intTotalPoint < 18)
            {
                imgEgg.texture = Resources.Load<Texture2D>("Image/Egg/Egg3");
            }
            else if (intTotalPoint < 20)
            {
                imgEgg.texture = Resources.Load<Texture2D>("Image/Egg/Egg4");
            }
            else if (intTotalPoint < 26)
            {
                imgEgg.texture = Resources.Load<Texture2D>("Image/Egg/Egg5");
            }
            else if (intTotalPoint >= 45)
            {
                imgEgg.texture = Resources.Load<Texture2D>("Image/Egg/Egg6");
            } else
            {
                imgEgg.texture = Resources.Load<Texture2D>("Image/Egg/Egg5");
            }


            // Parsed as whole seconds by Update and timer1_Tick.
            strRemainTime = row["REMAINTIME"].ToString();

            // The cohesion button shows the item image named by the row's index instead of its
            // label.
            imgBtnCohesionItem.texture = Resources.Load<Texture2D>("Image/Item/" + row["ITEMIMAGEINDEX"].ToString());
            txtBtnCohesionItem.text = string.Empty;

            // Called immediately so the button state and time appear without waiting for the first
            // full second in Update.
            timer1_Tick();
        }
    }

    /// <summary>
    /// Matches each row's CODE and parses its NAME as a 16-bit integer. Unknown codes are ignored.
    /// A code missing from the result leaves its field unchanged, which is 0 on the first load. An
    /// empty or null result skips the group entirely.
    /// </summary>
    private void SetContValue()
    {
        DataSet ds = _clsDb.CallProcedure("SP_COMMON_CODE", new string[] { "@PS_GROUPCODE|EGGBASE", "@PS_CODE|%" });
        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
        {
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                if (ds.Tables[0].Rows[i]["CODE"].ToString() == "BASE")
                {
                    intEggBase = Convert.ToInt16(ds.Tables[0].Rows[i]["NAME"].ToString());
                }
                else if (ds.Tables[0].Rows[i]["CODE"].ToString() == "STAT")
                {
                    intEggStat = Convert.ToInt16(ds.Tables[0].Rows[i]["NAME"].ToString());
                }
                else if (ds.Tables[0].Rows[i]["CODE"].ToString() == "RARE")
                {
                    intEggRare = Convert.ToInt16(ds.Tables[0].Rows[i]["NAME"].ToString());
                }
                else if (ds.Tables[0].Rows[i]["CODE"].ToString() == "BASEPOINT")
                {
                    intBasePoint = Convert.ToInt16(ds.Tables[0].Rows[i]["NAME"].ToString());
                }
                else if (ds.Tables[0].Rows[i]["CODE"].ToString() == "MAXPOINT")
                {
                    intMaxPoint = Convert.ToInt16(ds.Tables[0].Rows[i]["NAME"].ToString());
                }
                else if (ds.Tables[0].Rows[i]["CODE"].ToString() == "GOLD")
                {
                    intEggGold = Convert.ToInt16(ds.Tables[0].Rows[i]["NAME"].ToString());
                }
            }
        }

        ds = null;
        // The second group holds the per-point rates, looked up with the same CODE names as the
        // EGGBASE percentages.
        ds = _clsDb.CallProcedure("SP_COMMON_CODE", new string[] { "@PS_GROUPCODE|EGGRATE", "@PS_CODE|%" });
        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
        {
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                if (ds.Tables[0].Rows[i]["CODE"].ToString() == "BASE")
                {
                    intBaseRate = Convert.ToInt16(ds.Tables[0].Rows[i]["NAME"].ToString());
                }
                else if (ds.Tables[0].Rows[i]["CODE"].ToString() == "STAT")
                {
                    intStatRate = Convert.ToInt16(ds.Tables[0].Rows[i]["NAME"].ToString());
                }
                else if (ds.Tables[0].Rows[i]["CODE"].ToString() == "RARE")
                {
                    intRareRate = Convert.ToInt16(ds.Tables[0].Rows[i]["NAME"].ToString());
                }
            }
        }


    }

    /// <summary>
    /// Moves one point from the remaining budget into a stack and returns true only when it did. It
    /// refuses when no points remain, or when txtUserGene equals txtUsePoint, meaning every gene
    /// fragment shown in the top bar is already committed. A stack already at its cap returns false
    /// silently.
    /// </summary>
    bool PlusStackBar(Text txtStack, Button btnPlusStack, Button btnMinusStack, int intMaxStack)
    {
        bool retValue = false;

        if (txtRemainPoint.text == "0")
        {
            ModalPanel.MessageBox(null
                    , string.Empty
                    , "남은 Point가 없습니다."
                    , null
                    , null
                    , null
                    , new UnityAction(MessageBoxOk)
                    , false
                    , "Ok");

            return retValue;
        }

        if (this.txtUserGene.text == this.txtUsePoint.text)
        {
            ModalPanel.MessageBox(null
                    , string.Empty
                    , "유전자조각이 부족하여 더이상 강화할 수 없습니다."
                    , null
                    , null
                    , null
                    , new UnityAction(MessageBoxOk)
                    , false
                    , "Ok");

            return retValue;
        }

        // Example with cap 10 and the stack at 9: the stack becomes 10, remaining drops by 1, used
        // rises by 1, and the plus button turns off. Minus is enabled because the stack is now
        // above 0.
        if (Convert.ToInt16(txtStack.text) < intMaxStack)
        {
            txtStack.text = Convert.ToString(Convert.ToInt16(txtStack.text) + 1);
            btnMinusStack.enabled = true;
            btnMinusStack.GetComponent<Image>().color = clsVar.colorEnable;

            txtRemainPoint.text = Convert.ToString(Convert.ToInt16(txtRemainPoint.text) - 1);
            txtUsePoint.text = Convert.ToString(Convert.ToInt16(txtUsePoint.text) + 1);

            if (Convert.ToInt16(txtStack.text) >= intMaxStack)
            {
                txtStack.text = intMaxStack.ToString();
                btnPlusStack.enabled = false;
                btnPlusStack.GetComponent<Image>().color = clsVar.colorDisable;
            }

            // The slider is found by name. For example, a stack Text named txtBaseStack gives
            // Substring(3, 4) = "Base", so the lookup is "SliderBase".
            GameObject.Find("Slider" + txtStack.name.Substring(3, 4)).GetComponent<Slider>().value = float.Parse(txtStack.text);

            retValue = true;

        }

        return retValue;
    }

    /// <summary>
    /// Reverses PlusStackBar: it returns one point to the remaining budget and needs no budget or
    /// gene checks. Returns false when the stack is already 0.
    /// </summary>
    bool MinusStackBar(Text txtStack, Button btnPlusStack, Button btnMinusStack)
    {
        bool retValue = false;

        if (Convert.ToInt16(txtStack.text) > 0)
        {
            txtStack.text = Convert.ToString(Convert.ToInt16(txtStack.text) - 1);
            btnPlusStack.enabled = true;
            btnPlusStack.GetComponent<Image>().color = clsVar.colorEnable;

            txtRemainPoint.text = Convert.ToString(Convert.ToInt16(txtRemainPoint.text) + 1);
            txtUsePoint.text = Convert.ToString(Convert.ToInt16(txtUsePoint.text) - 1);

            if (Convert.ToInt16(txtStack.text) <= 0)
            {
                txtStack.text = "0";
                btnMinusStack.enabled = false;
                btnMinusStack.GetComponent<Image>().color = clsVar.colorDisable;
            }

            GameObject.Find("Slider" + txtStack.name.Substring(3, 4)).GetComponent<Slider>().value = float.Parse(txtStack.text);

            retValue = true;
        }

        return retValue;
    }

    #endregion

    #region 버튼이벤트

    /// <summary>
    /// Spends one reinforcement gene (txtUserGene02) to raise both max and remaining by 1. For
    /// example, with intBasePoint 10 and intMaxPoint 13, three clicks take max from 10 to 13 and
    /// turn the plus button off.
    /// </summary>
    public void btnPlusMaxPoint_Click()
    {
        if (txtUserGene02.text == "0")
        {
            ModalPanel.MessageBox(null
                    , string.Empty
                    , "강화 유전자가 부족합니다."
                    , null
                    , null
                    , null
                    , new UnityAction(MessageBoxOk)
                    , false
                    , "Ok");

            return;
        }

        //최대폭 증가
        txtMaxPoint.text = Convert.ToString((Convert.ToInt16(txtMaxPoint.text) + 1));
        //남은 폭 증가
        txtRemainPoint.text = Convert.ToString((Convert.ToInt16(txtRemainPoint.text) + 1));
        //강화유전자 갯수 감소
        txtUserGene02.text = Convert.ToString((Convert.ToInt16(txtUserGene02.text) - 1));

        //최대폭이 최대 포인트에 도달하면 플러스 버튼 비활성화
        if (txtMaxPoint.text == intMaxPoint.ToString())
        {
            btnPlusMaxPoint.enabled = false;
            btnPlusMaxPoint.GetComponent<Image>().color = clsVar.colorDisable;
        }

        //다시 늘렸으면 마이너스 버튼은 활성화
        btnMinusMaxPoint.enabled = true;
        btnMinusMaxPoint.GetComponent<Image>().color = clsVar.colorEnable;
    }

    /// <summary>
    /// Refused when remaining is 0, because lowering the max then would leave more points invested
    /// than the budget. Each step refunds one reinforcement gene.
    /// </summary>
    public void btnMinusMaxPoint_Click()
    {
        if (txtRemainPoint.text == "0")
        {
            ModalPanel.MessageBox(null
                    , string.Empty
                    , "남은 Point가 없습니다." + "\r\n" + "강화에 투자된 Point를 빼주세요"
                    , null
                    , null
                    , null
                    , new UnityAction(MessageBoxOk)
                    , false
                    , "Ok");

            return;
        }

        //최대폭 감소
        txtMaxPoint.text = Convert.ToString((Convert.ToInt16(txtMaxPoint.text) - 1));
        //남은 폭 감소
        txtRemainPoint.text = Convert.ToString((Convert.ToInt16(txtRemainPoint.text) - 1));
        txtUserGene02.text = Convert.ToString((Convert.ToInt16(txtUserGene02.text) + 1));

        //최대폭이 기본 포인트까지 줄어들면 마이너스 버튼 비활성화
        if (txtMaxPoint.text == intBasePoint.ToString())
        {
            btnMinusMaxPoint.enabled = false;
            btnMinusMaxPoint.GetComponent<Image>().color = clsVar.colorDisable;
        }

        //다시 줄였으면 플러스 버튼은 활성화
        btnPlusMaxPoint.enabled = true;
        btnPlusMaxPoint.GetComponent<Image>().color = clsVar.colorEnable;
    }



    /// <summary>
    /// The percentage is recomputed only when the stack actually changed. For example, with
    /// intEggBase 50 and intBaseRate 5, a stack of 4 shows 70.
    /// </summary>
    public void btnPlusBasePoint_Click()
    {
        if (PlusStackBar(txtBaseStack, btnPlusBasePoint, btnMinusBasePoint, intBaseMax))
        {
            txtPerBase.text = Convert.ToString(intEggBase + (Convert.ToInt16(txtBaseStack.text) * intBaseRate));
        }
    }

    public void btnMinusBasePoint_Click()
    {
        if (MinusStackBar(txtBaseStack, btnPlusBasePoint, btnMinusBasePoint))
        {
            txtPerBase.text = Convert.ToString(intEggBase + (Convert.ToInt16(txtBaseStack.text) * intBaseRate));
        }
    }



    public void btnPlusStatusPoint_Click()
    {
        if (PlusStackBar(txtStatusStack, btnPlusStatusPoint, btnMinusStatusPoint, intStatMax))
        {
            txtPerStatus.text = Convert.ToString(intEggStat + (Convert.ToInt16(txtStatusStack.text) * intStatRate));
        }
    }

    public void btnMinusStatusPoint_Click()
    {
        if (MinusStackBar(txtStatusStack, btnPlusStatusPoint, btnMinusStatusPoint))
        {
            txtPerStatus.text = Convert.ToString(intEggStat + (Convert.ToInt16(txtStatusStack.text) * intStatRate));
        }
    }



    public void btnPlusRarePoint_Click()
    {
        if (PlusStackBar(txtRareStack, btnPlusRarePoint, btnMinusRarePoint, intRareMax))
        {
            txtPerRare.text = Convert.ToString(intEggRare + (Convert.ToInt16(txtRareStack.text) * intRareRate));
        }
    }

    public void btnMinusRarePoint_Click()
    {
        if (MinusStackBar(txtRareStack, btnPlusRarePoint, btnMinusRarePoint))
        {
            txtPerRare.text = Convert.ToString(intEggRare + (Convert.ToInt16(txtRareStack.text) * intRareRate));
        }
    }

    /// <summary>
    /// 슬라이더로 기초 포인트 값 변경했을 때 발생
    /// </summary>
    public void sliderBase_ValueChanged()
    {

        // Clamps, rounds and budgets the slider first, so the percentage below is computed from
        // the corrected stack text.
        CalcSliderChangeValue(txtBaseStack, sliderBase, btnPlusBasePoint, btnMinusBasePoint, intBaseMax);

        txtPerBase.text = Convert.ToString(intEggBase + (Convert.ToInt16(txtBaseStack.text) * intBaseRate));
    }

    /// <summary>
    /// 슬라이더로 상태포인트 값 변경했을 때 발생
    /// </summary>
    public void sliderStat_ValueChanged()
    {
        CalcSliderChangeValue(txtStatusStack, sliderStat, btnPlusStatusPoint, btnMinusStatusPoint, intStatMax);

        txtPerStatus.text = Convert.ToString(intEggStat + (Convert.ToInt16(txtStatusStack.text) * intStatRate));
    }

    /// <summary>
    /// 슬라이더로 희귀 포인트 값 변경했을 때 발생
    /// </summary>
    public void sliderRare_ValueChanged()
    {
        CalcSliderChangeValue(txtRareStack, sliderRare, btnPlusRarePoint, btnMinusRarePoint, intRareMax);

        txtPerRare.text = Convert.ToString(intEggRare + (Convert.ToInt16(txtRareStack.text) * intRareRate));
    }

    /// <summary>
    /// 슬라이더로 변경시 공통 함수
    /// </summary>
    /// <param name="txtStack">스택 텍스트</param>
    /// <param name="slider">작용되는 슬라이더</param>
    /// <param name="btnPlus">변경시 활성/비활성 상태를 변경할 플러스버튼</param>
    /// <param name="btnMinus">변경시 활성/비활성 상태를 변경할 마이너스버튼</param>
    /// <param name="intMaxStack">해당 슬라이더의 최대값</param>
    private void CalcSliderChangeValue(Text txtStack, Slider slider, Button btnPlus, Button btnMinus, int intMaxStack)
    {
        // Clamps to the stack's range and sets the plus/minus buttons to match. At the cap plus
        // turns off, at 0 minus turns off, and in between both are on.
        if (Convert.ToInt16(slider.value) >= intMaxStack)
        {
            slider.value = intMaxStack;
            btnPlus.enabled = false;
            btnPlus.GetComponent<Image>().color = clsVar.colorDisable;
            btnMinus.enabled = true;
            btnMinus.GetComponent<Image>().color = clsVar.colorEnable;
        }
        else if (Convert.ToInt16(slider.value) <= 0)
        {
            slider.value = 0;
            btnPlus.enabled = true;
            btnPlus.GetComponent<Image>().color = clsVar.colorEnable;
            btnMinus.enabled = false;
            btnMinus.GetComponent<Image>().color = clsVar.colorDisable;
        }
        else
        {
            btnPlus.enabled = true;
            btnPlus.GetComponent<Image>().color = clsVar.colorEnable;
            btnMinus.enabled = true;
            btnMinus.GetComponent<Image>().color = clsVar.colorEnable;

            // Rounds the dragged value to a whole point so the stack text stays parseable by
            // Convert.ToInt16.
            slider.value = float.Parse(Math.Round(Convert.ToDouble(slider.value)).ToString());
        }

        //만약 사용한 포인트가 최대값보다 크다면
        if (txtMaxPoint.text != string.Empty && txtRemainPoint.text != string.Empty)
        {
            // If the three sliders together exceed the max budget, the moved slider is pulled back
            // by the excess. Example: max 10, other sliders at 4 and 3, this one dragged to 6: 10
            // − 13 = −3, so it is set to 3 and remaining becomes 0.
            if ((Convert.ToInt16(txtMaxPoint.text) - (sliderBase.value + sliderStat.value + sliderRare.value)) < 0)
            {
                //원위치
                slider.value = slider.value + (Convert.ToInt16(txtMaxPoint.text) - (sliderBase.value + sliderStat.value + sliderRare.value));
            }
            txtRemainPoint.text = Convert.ToString(Convert.ToInt16(txtMaxPoint.text) - (sliderBase.value + sliderStat.value + sliderRare.value));
        }
        else
        {
            // Blank max and remaining texts mean SetUserEgg is restoring a stored egg, so only
            // rounding applies.
            slider.value = float.Parse(Math.Round(Convert.ToDouble(slider.value)).ToString());
        }

        // The stack and used texts are rewritten from the slider values, keeping them consistent
        // with the plus/minus bookkeeping.
        txtStack.text = slider.value.ToString();
        txtUsePoint.text = (sliderBase.value + sliderStat.value + sliderRare.value).ToString();
    }
    #endregion


    #region 메시지박스 이벤트 영역

    /// <summary>
    /// Does nothing. Passed as the OK action wherever dismissing a message needs no follow-up.
    /// </summary>
    private void MessageBoxOk()
    {
    }

    private void MessageBoxCreateEgg()
    {
        DataSet ds = null;

        ds = _clsDb.CallProcedure("SP_ucFrmEgg_INSERT_UserEgg", new string[] { "@PS_USERID|" + clsVar.strUserId
                                                                                , "@PI_USEPOINT|" + txtUsePoint.text
                                                                                , "@PI_BASEPOINT|" + txtBaseStack.text
                                                                                , "@PI_STATPOINT|" + txtStatusStack.text
                                                                                , "@PI_RAREPOINT|" + txtRareStack.text
                                                                                , "@PS_COHESIONITEM|" + strCohesionItemCode});

        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
        {
            if (ds.Tables[0].Rows[0]["RTN_CODE"].ToString() != "@OK")
            {
                DisplayManager.DisplayMessage("알 생성 실패" + "\r\n" + ds.Tables[0].Rows[0]["RTN_MSG"].ToString());
            }
        }

        _clsGeneMethod.GetTopInfo(txtUserExper, txtUserGene02, txtUserGene, txtUserMny, txtUserGold);

        SetContValue();

        initContValue();

        SetUserEgg();
    }

    private void MessageBoxNo()
    {
    }

    #endregion
}
