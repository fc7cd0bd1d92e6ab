/*
 * Builds an EXEC statement for a named stored procedure from "name|value" argument strings, sends
 * it through a GeneWebservice call and returns the DataSet that comes back. Any exception is
 * logged and an empty DataSet is returned.
 */
using System.Data;
using System;
using UnityEngine;

public class clsDb : MonoBehaviour
{
    public DataSet CallProcedure(string strProcedureName, params string[] strParamAndValue)
    {
        DataSet dataReturn = new DataSet();

        try
        {
            GeneWebservice objGeneWs = new GeneWebservice();
            string strParamAndValueTemp = string.Empty;

            for (int i = 0;  i < strParamAndValue.Length; i++)
            {
                // Each argument is split at '|' and the second piece is its value, with single
                // quotes doubled so the value stays inside its quoted literal; {"@A|x", "@B|O'k"}
                // gives @A= 'x',@B= 'O''k'.
                string[] arrTemp = strParamAndValue[i].Split('|');
                string strParamName = arrTemp[0];
                string strValue = arrTemp[1].Replace("'", "''");

                strParamAndValueTemp = strParamAndValueTemp + strParamName + "= '" + strValue + "'";

                if (i < strParamAndValue.Length - 1)
                {
                    strParamAndValueTemp += ",";
                }
            }

            dataReturn = objGeneWs.wsCallStoredProcedure01("EXEC " + strProcedureName + " " + strParamAndValueTemp);

            return dataReturn;
        }
        catch(Exception ee)
        {
            Debug.LogException(ee);
            return dataReturn;
        }
    }
}
