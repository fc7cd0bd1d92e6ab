/*
 * Fills a screen's top-bar counters from one user-info stored procedure call for the user in
 * clsVar.strUserId. Each public method makes the same call, walks every row of the first returned
 * table, picks rows by INFO_TYPE and then INFO_KEY, and writes INFO_VALUE as a grouped whole
 * number into the matching Text. The methods differ only in which extra row they show: the
 * five-argument GetTopInfo adds ITEM000002, GetTopInfoFind adds the GOODS key FINDER, and
 * GetTopInfoItem000003 adds ITEM000003. A Text whose row does not come back keeps its previous
 * content.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Data;
using System;
using System.IO.Compression;
using System.Security.Cryptography;

public class clsGeneMethod : MonoBehaviour
{
	/// <summary>
	/// One database helper per instance, shared by every method here; each method makes its own
	/// procedure call through it.
	/// </summary>
	clsDb _clsDb = new clsDb();

	/// <summary>
	/// Shows GOLD, MNY, EXPER and ITEM000001; a Text passed in must be non-null whenever its row is
	/// present, because the matching branch writes straight to its text.
	/// </summary>
	public void GetTopInfo(Text txtExper, Text txtGene, Text txtMny, Text txtGold) {
		// Arguments are written as name|value strings, and % is given for both the type and key
		// parameters; the loop below does its own narrowing, so it expects rows of several types
		// in one result.
		DataSet ds = _clsDb.CallProcedure("SP_ucLOGIN_UserInfo"
					, "@PS_USERID|" + clsVar.strUserId
					, "@PS_INFO_TYPE|%"
					, "@PS_INFO_KEY|%");		
		// Rows are read in order, so if the same type and key come back twice, the later row's
		// value overwrites the earlier one.
		for (int i=0; i < ds.Tables[0].Rows.Count; i++) {
			if (ds.Tables[0].Rows[i]["INFO_TYPE"].ToString() == "GOODS") {
				if(ds.Tables[0].Rows[i]["INFO_KEY"].ToString() == "GOLD") {
					// INFO_VALUE goes through its string form into a 64-bit integer, so text such
					// as 12.5 throws FormatException; n0 adds group separators and no decimals,
					// e.g. 1234567 shows as 1,234,567 under a culture that groups with commas.
					txtGold.text = string.Format("{0:n0}", Convert.ToInt64(ds.Tables[0].Rows[i]["INFO_VALUE"].ToString()));
				} else if(ds.Tables[0].Rows[i]["INFO_KEY"].ToString() == "MNY") {
					txtMny.text = string.Format("{0:n0}", Convert.ToInt64(ds.Tables[0].Rows[i]["INFO_VALUE"].ToString()));
				}
			} else if (ds.Tables[0].Rows[i]["INFO_TYPE"].ToString() == "STATUS") {
				if(ds.Tables[0].Rows[i]["INFO_KEY"].ToString() == "EXPER") {
					txtExper.text = string.Format("{0:n0}", Convert.ToInt64(ds.Tables[0].Rows[i]["INFO_VALUE"].ToString()));
				}
			} else if (ds.Tables[0].Rows[i]["INFO_TYPE"].ToString() == "ITEMS") {
				// Among ITEMS rows only ITEM000001 is shown here; any other item key is skipped.
				if(ds.Tables[0].Rows[i]["INFO_KEY"].ToString() == "ITEM000001") {
					txtGene.text = string.Format("{0:n0}", Convert.ToInt64(ds.Tables[0].Rows[i]["INFO_VALUE"].ToString()));
				}
			}
		}
	}

    /// <summary>
    /// Same as the four-argument version plus ITEM000002 in txtGene02; note that the second
    /// parameter receives ITEM000002 and the third ITEM000001, so callers must keep that order.
    /// </summary>
    public void GetTopInfo(Text txtExper, Text txtGene02, Text txtGene, Text txtMny, Text txtGold)
    {
        DataSet ds = _clsDb.CallProcedure("SP_ucLOGIN_UserInfo"
                    , "@PS_USERID|" + clsVar.strUserId
                    , "@PS_INFO_TYPE|%"
                    , "@PS_INFO_KEY|%");
        // Matching is by exact, case-sensitive string comparison, so a key returned with different
        // casing or padding is silently ignored.
        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
        {
            if (ds.Tables[0].Rows[i]["INFO_TYPE"].ToString() == "GOODS")
            {
                if (ds.Tables[0].Rows[i]["INFO_KEY"].ToString() == "GOLD")
                {
                    txtGold.text = string.Format("{0:n0}", Convert.ToInt64(ds.Tables[0].Rows[i]["INFO_VALUE"].ToString()));
                }
                else if (ds.Tables[0].Rows[i]["INFO_KEY"].ToString() == "MNY")
                {
                    txtMny.text = string.Format("{0:n0}", Convert.ToInt64(ds.Tables[0].Rows[i]["INFO_VALUE"].ToString()));
                }
            }
            else if (ds.Tables[0].Rows[i]["INFO_TYPE"].ToString() == "STATUS")
            {
                if (ds.Tables[0].Rows[i]["INFO_KEY"].ToString() == "EXPER")
                {
                    txtExper.text = string.Format("{0:n0}", Convert.ToInt64(ds.Tables[0].Rows[i]["INFO_VALUE"].ToString()));
                }
            }
            else if (ds.Tables[0].Rows[i]["INFO_TYPE"].ToString() == "ITEMS")
            {
                if (ds.Tables[0].Rows[i]["INFO_KEY"].ToString() == "ITEM000001")
                {
                    txtGene.text = string.Format("{0:n0}", Convert.ToInt64(ds.Tables[0].Rows[i]["INFO_VALUE"].ToString()));
                }
                else if (ds.Tables[0].Rows[i]["INFO_KEY"].ToString() == "ITEM000002")
                {
                    txtGene02.text = string.Format("{0:n0}", Convert.ToInt64(ds.Tables[0].Rows[i]["INFO_VALUE"].ToString()));
                }
            }
        }
    }

    /// <summary>
    /// Variant that also shows the GOODS key FINDER in txtFinder next to GOLD and MNY; among ITEMS
    /// rows only ITEM000001 is used.
    /// </summary>
    public void GetTopInfoFind(Text txtExper, Text txtFinder, Text txtGene, Text txtMny, Text txtGold)
    {
        DataSet ds = _clsDb.CallProcedure("SP_ucLOGIN_UserInfo"
                    , "@PS_USERID|" + clsVar.strUserId
                    , "@PS_INFO_TYPE|%"
                    , "@PS_INFO_KEY|%");
        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
        {
            if (ds.Tables[0].Rows[i]["INFO_TYPE"].ToString() == "GOODS")
            {
                if (ds.Tables[0].Rows[i]["INFO_KEY"].ToString() == "GOLD")
                {
                    txtGold.text = string.Format("{0:n0}", Convert.ToInt64(ds.Tables[0].Rows[i]["INFO_VALUE"].ToString()));
                }
                else if (ds.Tables[0].Rows[i]["INFO_KEY"].ToString() == "MNY")
                {
                    txtMny.text = string.Format("{0:n0}", Convert.ToInt64(ds.Tables[0].Rows[i]["INFO_VALUE"].ToString()));
                }
                else if (ds.Tables[0].Rows[i]["INFO_KEY"].ToString() == "FINDER")
                {
                    // FINDER is parsed and formatted like the other counters, so it too must be an
                    // integer string.
                    txtFinder.text = string.Format("{0:n0}", Convert.ToInt64(ds.Tables[0].Rows[i]["INFO_VALUE"].ToString()));
                }
            }
            else if (ds.Tables[0].Rows[i]["INFO_TYPE"].ToString() == "STATUS")
            {
                if (ds.Tables[0].Rows[i]["INFO_KEY"].ToString() == "EXPER")
                {
                    txtExper.text = string.Format("{0:n0}", Convert.ToInt64(ds.Tables[0].Rows[i]["INFO_VALUE"].ToString()));
                }
            }
            else if (ds.Tables[0].Rows[i]["INFO_TYPE"].ToString() == "ITEMS")
            {
                if (ds.Tables[0].Rows[i]["INFO_KEY"].ToString() == "ITEM000001")
                {
                    txtGene.text = string.Format("{0:n0}", Convert.ToInt64(ds.Tables[0].Rows[i]["INFO_VALUE"].ToString()));
                }
            }
        }
    }

    /// <summary>
    /// Variant that shows ITEM000003 in txtItem000003 where the five-argument GetTopInfo would show
    /// ITEM000002; GOODS rows other than GOLD and MNY are ignored.
    /// </summary>
    public void GetTopInfoItem000003(Text txtExper, Text txtItem000003, Text txtGene, Text txtMny, Text txtGold)
    {
        DataSet ds = _clsDb.CallProcedure("SP_ucLOGIN_UserInfo"
                    , "@PS_USERID|" + clsVar.strUserId
                    , "@PS_INFO_TYPE|%"
                    , "@PS_INFO_KEY|%");
        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
        {
            if (ds.Tables[0].Rows[i]["INFO_TYPE"].ToString() == "GOODS")
            {
                if (ds.Tables[0].Rows[i]["INFO_KEY"].ToString() == "GOLD")
                {
                    txtGold.text = string.Format("{0:n0}", Convert.ToInt64(ds.Tables[0].Rows[i]["INFO_VALUE"].ToString()));
                }
                else if (ds.Tables[0].Rows[i]["INFO_KEY"].ToString() == "MNY")
                {
                    txtMny.text = string.Format("{0:n0}", Convert.ToInt64(ds.Tables[0].Rows[i]["INFO_VALUE"].ToString()));
                }
            }
            else if (ds.Tables[0].Rows[i]["INFO_TYPE"].ToString() == "STATUS")
            {
                if (ds.Tables[0].Rows[i]["INFO_KEY"].ToString() == "EXPER")
                {
                    txtExper.text = string.Format("{0:n0}", Convert.ToInt64(ds.Tables[0].Rows[i]["INFO_VALUE"].ToString()));
                }
            }
            else if (ds.Tables[0].Rows[i]["INFO_TYPE"].ToString() == "ITEMS")
            {
                if (ds.Tables[0].Rows[i]["INFO_KEY"].ToString() == "ITEM000001")
                {
                    txtGene.text = string.Format("{0:n0}", Convert.ToInt64(ds.Tables[0].Rows[i]["INFO_VALUE"].ToString()));
                }
                else if (ds.Tables[0].Rows[i]["INFO_KEY"].ToString() == "ITEM000003")
                {
                    // Same conversion rule as the other counters: a non-integer INFO_VALUE for
                    // ITEM000003 throws before later rows are read.
                    txtItem000003.text = string.Format("{0:n0}", Convert.ToInt64(ds.Tables[0].Rows[i]["INFO_VALUE"].ToString()));
                }
            }
        }
    }
}
