// Stand-in for the game's database: small helpers over the in-memory state that the procedures share.
using System;
using System.Data;
using System.Globalization;

public partial class GeneServer
{
    /// <summary>The state table of that name, made (or widened) with the given string columns when missing.</summary>
    DataTable Table(string name, params string[] columns)
    {
        DataTable table = State.Tables[name] ?? State.Tables.Add(name);
        foreach (string column in columns)
        {
            if (!table.Columns.Contains(column)) table.Columns.Add(column, typeof(string));
        }
        return table;
    }

    /// <summary>A new answer table whose columns are all strings.</summary>
    static DataTable NewTable(params string[] columns)
    {
        DataTable table = new DataTable();
        foreach (string column in columns) table.Columns.Add(column, typeof(string));
        return table;
    }

    static DataRow AddRow(DataTable table, params object[] values)
    {
        DataRow row = table.NewRow();
        for (int i = 0; i < values.Length; i++) row[i] = Text(values[i]);
        table.Rows.Add(row);
        return row;
    }

    static string Text(object value)
    {
        if (value == null || value == DBNull.Value) return string.Empty;
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    /// <summary>An answer holding the given tables, in order (Tables[0], Tables[1]...).</summary>
    static DataSet Answer(params DataTable[] tables)
    {
        DataSet result = new DataSet("NewDataSet");
        for (int i = 0; i < tables.Length; i++)
        {
            DataTable table = tables[i].DataSet == null ? tables[i] : tables[i].Copy();
            table.TableName = i == 0 ? "Table" : "Table" + i;
            result.Tables.Add(table);
        }
        return result;
    }

    /// <summary>The return-code row the client reads: RTN_CODE ("@OK" or an error code), RTN_MSG, RTN_POSITION.</summary>
    static DataTable Result(string code, string message, string position = "")
    {
        DataTable table = NewTable("RTN_CODE", "RTN_MSG", "RTN_POSITION");
        AddRow(table, code, message, position);
        return table;
    }

    static DataSet Ok(string message, string position = "") { return Answer(Result("@OK", message, position)); }

    static DataSet Fail(string message) { return Answer(Result("@ERR", message)); }

    static int Int(object value)
    {
        string text = Text(value);
        return text == string.Empty ? 0 : (int)Math.Round(double.Parse(text, CultureInfo.InvariantCulture));
    }

    static string Now() { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }

    static string Today() { return DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); }

    /// <summary>SQL LIKE-style match for the '%' wildcard the client sends.</summary>
    static bool Like(string value, string pattern)
    {
        return pattern == null || pattern == "%" || string.Equals(value, pattern, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>NAME of a CODE row (SP_COMMON_CODE's master), or the fallback.</summary>
    string Code(string group, string code, string fallback = "0")
    {
        foreach (DataRow row in Table("CODE", "GROUPCODE", "CODE", "NAME").Rows)
        {
            if (Text(row["GROUPCODE"]) == group && Text(row["CODE"]) == code) return Text(row["NAME"]);
        }
        return fallback;
    }

    DataRow InfoRow(string user, string type, string key)
    {
        DataTable info = Table("USERINFO", "USERID", "INFO_TYPE", "INFO_KEY", "INFO_VALUE");
        foreach (DataRow row in info.Rows)
        {
            if (Text(row["USERID"]) == user && Text(row["INFO_TYPE"]) == type && Text(row["INFO_KEY"]) == key) return row;
        }
        return null;
    }

    /// <summary>A user's goods, status or item count (GOODS/GOLD, STATUS/EXPER, ITEMS/ITEM000001...).</summary>
    long GetInfo(string user, string type, string key)
    {
        DataRow row = InfoRow(user, type, key);
        return row == null ? 0 : long.Parse(Text(row["INFO_VALUE"]), CultureInfo.InvariantCulture);
    }

    /// <summary>Adds delta (may be negative) to a user's goods, status or item count.</summary>
    void AddInfo(string user, string type, string key, long delta)
    {
        DataRow row = InfoRow(user, type, key);
        if (row == null) row = AddRow(Table("USERINFO"), user, type, key, 0);
        row["INFO_VALUE"] = Text(long.Parse(Text(row["INFO_VALUE"]), CultureInfo.InvariantCulture) + delta);
    }

    /// <summary>The species row (CREATURE master) of a code.</summary>
    DataRow Species(string creatureCode)
    {
        foreach (DataRow row in State.Tables["CREATURE"].Rows)
        {
            if (Text(row["CREATURECODE"]) == creatureCode) return row;
        }
        return null;
    }

    /// <summary>Gives a user a new creature of a species, with the species' stats; returns its USERCREATURE row.</summary>
    DataRow AddCreature(string user, string creatureCode)
    {
        DataTable creatures = Table("USERCREATURE", "USERID", "CREATURENO", "CREATURECODE", "HP", "ATK", "DEF", "SPD", "INT", "FATIGUE", "BATTLESEQ");
        int next = 1;
        foreach (DataRow row in creatures.Rows) next = Math.Max(next, Int(row["CREATURENO"]) + 1);
        DataRow species = Species(creatureCode);
        return AddRow(creatures, user, next, creatureCode, species["HP"], species["ATK"], species["DEF"], species["SPD"], species["INT"], Code("BATTLE", "FATIGUE", "5"), "");
    }
}
