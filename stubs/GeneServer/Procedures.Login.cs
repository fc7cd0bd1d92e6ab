// Stand-in for the game's stored procedures: version check codes (more come with the login issue).
using System.Collections.Generic;
using System.Data;

public partial class GeneServer
{
    DataSet SP_COMMON_CODE(Dictionary<string, string> p)
    {
        DataTable result = NewTable("GROUPCODE", "CODE", "NAME");
        foreach (DataRow row in Table("CODE", "GROUPCODE", "CODE", "NAME").Rows)
        {
            if (Text(row["GROUPCODE"]) == p["PS_GROUPCODE"] && Like(Text(row["CODE"]), p["PS_CODE"]))
            {
                AddRow(result, row["GROUPCODE"], row["CODE"], row["NAME"]);
            }
        }
        return Answer(result);
    }
}
