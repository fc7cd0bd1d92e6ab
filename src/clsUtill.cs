/*
 * Groups display and lookup helpers: a version check against a stored procedure, second-count text
 * formatting, a creature-type colour table, creature sprite, dex icon and item image binding from
 * Resources, and a type-matchup multiplier lookup. VersionCheck reaches the database through the
 * shared clsDb, and CalcTypeCountDamage reads clsVar.dtTypeCounter, which must already be loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Data;
using System;

public class clsUtill : MonoBehaviour
{
    clsDb _clsDb = new clsDb();

    /// <summary>
    /// True only when the first row's CODE from SP_COMMON_CODE (group Version), parsed as a float,
    /// is at most clsVar.strVersion; a null result, no tables or no rows give false. With local
    /// 1025, a server 1020 passes and 1030 fails; a non-numeric CODE throws.
    /// </summary>
    public bool VersionCheck()
    {
        bool check = false;
        DataSet ds = new DataSet();

        ds = _clsDb.CallProcedure("SP_COMMON_CODE",
                                    new string[] { "@PS_GROUPCODE|Version",
                                                "@PS_CODE|%"
                                    }
                                    );

        if (ds != null)
        {
            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    string strVersion = ds.Tables[0].Rows[0]["CODE"].ToString();

                    if (float.Parse(strVersion) <= float.Parse(clsVar.strVersion))
                    {
                        check = true;
                    }
                }
            }
        }

        return check;
    }

    /// <summary>
    /// Splits whole seconds into hour, minute and second text, leaving out zero hours and minutes
    /// but always showing seconds: 3725 gives 1시 2분 5초, 65 gives 1분 5초, 0 gives 0초.
    /// </summary>
    public string CalcTimeToString(string strSec)
    {
        string strResult;
        string strCalc01 = string.Empty;
        string strCalc02 = string.Empty;
        string strCalc03 = string.Empty;

        if (Convert.ToInt32(strSec) / 3600 > 0)
        {
            strCalc01 = Convert.ToString(Convert.ToInt32(strSec) / 3600) + "시 ";
        }

        if ((Convert.ToInt32(strSec) % 3600) / 60 > 0)
        {
            strCalc02 = Convert.ToString((Convert.ToInt32(strSec) % 3600) / 60) + "분 ";
        }

        strCalc03 = Convert.ToString(Convert.ToInt32(strSec) % 60) + "초";
        strResult = strCalc01 + strCalc02 + strCalc03;
        return strResult;
    }

    /// <summary>
    /// Same split as CalcTimeToString with every part always shown, so 65 gives 0시 1분 5초.
    /// </summary>
    public string CalcTimeToStringFormat(string strSec)
    {
        string strResult;
        string strCalc01 = string.Empty;
        string strCalc02 = string.Empty;
        string strCalc03 = string.Empty;

        strCalc01 = Convert.ToString(Convert.ToInt32(strSec) / 3600) + "시 ";
        strCalc02 = Convert.ToString((Convert.ToInt32(strSec) % 3600) / 60) + "분 ";
        strCalc03 = Convert.ToString(Convert.ToInt32(strSec) % 60) + "초";
        strResult = strCalc01 + strCalc02 + strCalc03;
        return strResult;
    }

    /// <summary>
    /// Whole minutes plus one, computed in Int64: 59 gives 1, 60 gives 2, 0 gives 1.
    /// </summary>
    public string CalcDiaByTime(string strSec)
    {
        string strResult = Convert.ToString(Convert.ToInt64(strSec) / 60 + 1);
        return strResult;
    }


    /// <summary>
    /// Type codes match only exactly as spelled here (NOMAL, PSYCHC, ELECTR); any other code,
    /// including case variants, stays opaque white. FIGHT and ROCK share a colour, as do FLYING and
    /// NOMAL.
    /// </summary>
    public Color32 CreType01ToColor(string strCRETYPE01)
    {
        Color32 createColor = new Color32(255, 255, 255, 255);

        switch (strCRETYPE01)
        {
            case "BUG":
                createColor = new Color32(50, 205, 50, 255); //# 녹색
                break;

            case "DARK":
                createColor = new Color32(0, 0, 0, 255); //# 검은색
                break;

            case "DRAGON":
                createColor = new Color32(0, 0, 139, 255); //# 어두운 파란색
                break;

            case "ELECTR":
                createColor = new Color32(255, 255, 0, 255); //# 노란색
                break;

            case "FAIRY":
                createColor = new Color32(255, 192, 203, 255); //# 핑크색
                break;

            case "FIGHT":
                createColor = new Color32(165, 42, 42, 255); //# 갈색
                break;

            case "FIRE":
                createColor = new Color32(255, 0, 0, 255); //# 붉은색
                break;

            case "FLYING":
                createColor = new Color32(211, 211, 211, 255); //# 회색
                break;

            case "GHOST":
                createColor = new Color32(128, 0, 128, 255); //# 보라색
                break;

            case "GRASS":
                createColor = new Color32(0, 128, 0, 255); //# 진한 녹색(연두색이면 GrassGreen) 
                break;

            case "GROUND":
                createColor = new Color32(76, 70, 50, 255); //# 어두운 회색
                break;

            case "ICE":
                createColor = new Color32(173, 216, 230, 255); //# 하늘색
                break;

            case "NOMAL":
                createColor = new Color32(211, 211, 211, 255); //# 회색
                break;

            case "POISON":
                createColor = new Color32(238, 130, 238, 255); //# 연보라색
                break;

            case "PSYCHC":
                createColor = new Color32(255, 105, 180, 255); //# 분홍색
                break;

            case "ROCK":
                createColor = new Color32(165, 42, 42, 255); //# 갈색
                break;

            case "STEEL":
                createColor = new Color32(70, 130, 180, 255); //# SteelBlue
                break;

            case "WATER":
                createColor = new Color32(0, 0, 255, 255); //# 파란색
                break;

            default:
                break;
        }

        

        return createColor;
    }

    /// <summary>
    /// The controller path is the image index minus its last character and the sprite path is the
    /// full index, so index "abc1" looks for controller "abc" and sprites "abc1". The index must be
    /// non-empty and the sprite path must hold at least one sprite.
    /// </summary>
    public void BindSpriteCreature(GameObject preCreature, string strCREATUREIMGINDEX, string strCREATUREGROUPCODE, float floatFLIP)
    {
        RuntimeAnimatorController ComAnimat = (RuntimeAnimatorController)Resources.Load("Image/Creature/" + strCREATUREIMGINDEX.Substring(0, strCREATUREIMGINDEX.Length - 1), typeof(RuntimeAnimatorController));
        Sprite[] creSprite;
        string strPath = "Image/Creature/" + strCREATUREIMGINDEX;

        if (ComAnimat == null)
        {
            creSprite = Resources.LoadAll<Sprite>(strPath);
            // With no controller the Animator is cleared, so the sprite set below stays shown as a
            // still image.
            preCreature.GetComponent<Animator>().runtimeAnimatorController = null;
        }
        else
        {
            creSprite = Resources.LoadAll<Sprite>(strPath);
            preCreature.GetComponent<Animator>().runtimeAnimatorController = ComAnimat;
        }

        if (strCREATUREGROUPCODE == "COM")
        {
            // Only COM creatures are rescaled to 20; floatFLIP sets the x sign, so -1 mirrors
            // horizontally.
            preCreature.transform.localScale = new Vector3(20 * floatFLIP, 20, 1);
        }

        preCreature.GetComponent<SpriteRenderer>().sprite = creSprite[0];
    }

    /// <summary>
    /// Stores the row on the panel's scrPreDexCreature and fills its imgCreature and imgBack
    /// children from the row's columns.
    /// </summary>
    public void BindIconCreature(GameObject pnlCreatureTemp,  DataRow DR)
    {
        scrPreDexCreature scrCreDex = pnlCreatureTemp.GetComponent<scrPreDexCreature>();
        scrCreDex.drInfo = DR;

        // Rows without CREATURENO leave the panel's name unchanged; CREATUREIMGINDEX and GRADE are
        // read in every case.
        if (DR.Table.Columns.Contains("CREATURENO") == true)
        {
            pnlCreatureTemp.name = DR["CREATURENO"].ToString();
        }
        
        string strIMGINDEX = DR["CREATUREIMGINDEX"].ToString();
        string strGRADE = DR["GRADE"].ToString();
        string strPath = "Image/Creature/" + strIMGINDEX;
        Sprite[] creSprite = Resources.LoadAll<Sprite>(strPath);

        // An index with no sprites leaves the previous sprite in place.
        if (creSprite != null && creSprite.Length > 0)
        {
            scrCreDex.btnDexCreature.transform.Find("imgCreature").GetComponent<UnityEngine.UI.Image>().sprite = creSprite[0];
        }

        // GRADE sets the background tint: 2 cyan, 3 purple (120,43,144), 4 orange (255,127,0), 5
        // red, anything else white.
        if (strGRADE == "2")
        {
            scrCreDex.btnDexCreature.transform.Find("imgBack").GetComponent<RawImage>().color = Color.cyan;
        }
        else if (strGRADE == "3")
        {
            scrCreDex.btnDexCreature.transform.Find("imgBack").GetComponent<RawImage>().color = new Color(120 / 255f, 43 / 255f, 144 / 255f);
        }
        else if (strGRADE == "4")
        {
            scrCreDex.btnDexCreature.transform.Find("imgBack").GetComponent<RawImage>().color = new Color(255 / 255f, 127 / 255f, 0 / 255f);
        }
        else if (strGRADE == "5")
        {
            scrCreDex.btnDexCreature.transform.Find("imgBack").GetComponent<RawImage>().color = Color.red;
        }
        else
        {
            scrCreDex.btnDexCreature.transform.Find("imgBack").GetComponent<RawImage>().color = Color.white;
        }
    }

    /// <summary>
    /// GOODS with GOLD or MNY and STATUS with EXPER load fixed MainUi textures, ITEMS loads
    /// Image/Item/ plus the image index, and every other combination clears the texture;
    /// strITEMIMAGEINDEX is read only for ITEMS.
    /// </summary>
    public void BindItemImage(RawImage imgItem, string strINFOTYPE, string strINFOKEY, string strITEMIMAGEINDEX)
    {
        if(strINFOTYPE == "GOODS")
        {
            if (strINFOKEY == "GOLD")
            {
                imgItem.texture = Resources.Load<Texture2D>("Image/MainUi/gold");
            }
            else if (strINFOKEY == "MNY")
            {
                imgItem.texture = Resources.Load<Texture2D>("Image/MainUi/Mny");
            }
            else
            {
                imgItem.texture = null;
            }
        }
        else if (strINFOTYPE == "STATUS")
        {
            if (strINFOKEY == "EXPER")
            {
                imgItem.texture = Resources.Load<Texture2D>("Image/MainUi/Exp");
            }
            else
            {
                imgItem.texture = null;
            }
        }
        else if (strINFOTYPE == "ITEMS")
        {
            imgItem.texture = Resources.Load<Texture2D>("Image/Item/" + strITEMIMAGEINDEX);
        }
        else
        {
            imgItem.texture = null;
        }
    }

    /// <summary>
    /// Filters clsVar.dtTypeCounter to CRETYPE = defender and ATKCRETYPE = attacker, e.g. 'WATER'
    /// and 'FIRE', and returns the first match's RATEVALUE. The 1.0 start value is always
    /// overwritten, so the pair must exist: with no match the indexing throws.
    /// </summary>
    public float CalcTypeCountDamage(string strDEFTYPE, string strATKTYPE)
    {
        float fTypeDamage = 1.0f;
        DataRow[] ArrDRTypeCount = clsVar.dtTypeCounter.Select("CRETYPE = '" + strDEFTYPE + "' AND ATKCRETYPE = '" + strATKTYPE + "'");

        fTypeDamage = float.Parse(ArrDRTypeCount[0]["RATEVALUE"].ToString());
        return fTypeDamage;
    }

    /// <summary>
    /// Alpha 0 hides the image when there is no texture, and a non-zero alpha shows it when there
    /// is one.
    /// </summary>
    public void SetStatusImage(RawImage imgStat, Texture2D texture)
    {
        if(texture != null)
        {
            imgStat.texture = texture;
            imgStat.color = new Color(255,255,255,255);
        }
        else
        {
            imgStat.texture = texture;
            imgStat.color = new Color(255, 255, 255, 0);
        }
    }
}
