/*
 * Drives one exploration slot whose remaining seconds are held as a string set from outside. Every
 * frame it reapplies one of three UI states: idle when the string is empty, exploring while it is
 * positive, and finished at 0 or below. Clicks on either button forward this object's name to the
 * parent scrFind.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class scrPreFind : MonoBehaviour
{
    private clsUtill _clsUtill = new clsUtill();

    public RawImage imgFind;
    public Text txtFindDesc;
    public Text txtRemainTime;
    public string strRemainTime;
    public Button btnFind;
    public Button btnComplete;
    public GameObject preFind;
    /// <summary>
    /// Collects fractional seconds between frames so the countdown drops only by whole seconds.
    /// </summary>
    float floatTime;

    private void Update()
    {
        // A null or empty time means idle. Explore is enabled, instant complete is disabled, and
        // the value is normalised to empty.
        if (strRemainTime != null && strRemainTime != string.Empty)
        {
            // Finished: the find button turns into an enabled red "done" button, and instant
            // complete is disabled.
            if (Convert.ToInt32(strRemainTime) <= 0)
            {
                Text txt01 = btnFind.transform.Find("txtBtnFind").GetComponent<Text>();
                txt01.color = Color.red;
                txt01.text = "완료";

                btnFind.enabled = true;
                btnFind.GetComponent<Image>().color = clsVar.colorEnable;

                txtRemainTime.color = Color.red;
                // Clamps a negative remainder to "0" so the display never shows a negative time.
                strRemainTime = "0";
                Text txt02 = btnComplete.transform.Find("txtBtnComplete").GetComponent<Text>();
                txt02.text = "즉시완료";
                btnComplete.enabled = false;
                btnComplete.GetComponent<Image>().color = clsVar.colorDisable;
            }
            else
            {
                Text txt01 = btnFind.transform.Find("txtBtnFind").GetComponent<Text>();
                txt01.color = Color.black;
                txt01.text = "탐사중";

                btnFind.enabled = false;
                btnFind.GetComponent<Image>().color = clsVar.colorDisable;

                txtRemainTime.color = Color.black;
                Text txt02 = btnComplete.transform.Find("txtBtnComplete").GetComponent<Text>();
                // The instant-complete label includes the value CalcDiaByTime returns for the
                // current remaining time.
                txt02.text = "즉시완료(" + _clsUtill.CalcDiaByTime(strRemainTime) + ")";

                btnComplete.enabled = true;
                btnComplete.GetComponent<Image>().color = clsVar.colorEnable;

                // Subtracts whole elapsed seconds and keeps the fraction. For example, floatTime
                // at 1.3 takes 1 off the time and leaves 0.3, and a 2.4 s frame takes 2 off.
                floatTime += Time.deltaTime;
                if (Math.Floor(Convert.ToDouble(floatTime)) >= 1)
                {
                    strRemainTime = Convert.ToString(Convert.ToInt32(strRemainTime) - Convert.ToInt32(Math.Floor(Convert.ToDouble(floatTime))));
                    floatTime -= Convert.ToSingle(Math.Floor(Convert.ToDouble(floatTime)));
                }
            }

            txtRemainTime.text = _clsUtill.CalcTimeToString(strRemainTime);
        }
        else
        {
            Text txt01 = btnFind.transform.Find("txtBtnFind").GetComponent<Text>();
            txt01.color = Color.black;
            txt01.text = "탐사";

            btnFind.enabled = true;
            btnFind.GetComponent<Image>().color = clsVar.colorEnable;

            txtRemainTime.text = string.Empty;
            strRemainTime = string.Empty;
            btnComplete.enabled = false;
            btnComplete.GetComponent<Image>().color = clsVar.colorDisable;
        }
    }

    public void btnFind_Click()
    {
        scrFind _Find = GetComponentInParent<scrFind>();
        _Find.preFind_Click(this.name);
    }

    public void btnComplete_Click()
    {
        scrFind _Find = GetComponentInParent<scrFind>();
        _Find.preComplete_Click(this.name);
    }


}
