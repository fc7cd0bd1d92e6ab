/*
 * Forwards the clicked mail's row fields to the parent scrMail. The contents have literal "\r\n"
 * sequences replaced with real line breaks.
 */
using System;
using System.Data;

using UnityEngine;
using UnityEngine.UI;


public class scrPreMail : MonoBehaviour
{
    public Button btnMail;
    public DataRow drMailInfo;

    public void btnMail_Clck()
    {
        scrMail _scrMail = GetComponentInParent<scrMail>();

        _scrMail.btnMail_Click(
        drMailInfo["MAILNO"].ToString(),
        drMailInfo["INSERT_DT"].ToString(),
        drMailInfo["MAILCONTENTS"].ToString().Replace("\\r\\n","\r\n"),
        drMailInfo["INFO_VALUE"].ToString(),
        drMailInfo["INFO_TYPE"].ToString(),
        drMailInfo["INFO_KEY"].ToString(),
        drMailInfo["ITEMNAME"].ToString(),
        drMailInfo["ITEMIMAGEINDEX"].ToString()
        );
        

    }
}
