// Stand-in for the game's stored procedures: expeditions (maps, timers, rewards, finishing early with diamonds).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

public partial class GeneServer
{
    const string FindTimeFormat = "yyyy-MM-dd HH:mm:ss";

    DataTable FindTable()
    {
        return Table("USERFIND", "USERID", "MAPCODE", "END_DT");
    }

    DataRow FindMap(string mapCode)
    {
        return Table("FINDMAP", "MAPCODE").Rows.Cast<DataRow>().FirstOrDefault(r => Text(r["MAPCODE"]) == mapCode);
    }

    DataRow FindOf(string user, string mapCode)
    {
        return FindTable().Rows.Cast<DataRow>().FirstOrDefault(r => Text(r["USERID"]) == user && Text(r["MAPCODE"]) == mapCode);
    }

    /// <summary>Whole seconds from now until a stored time (0 or negative once it has passed).</summary>
    static int FindRemain(object end)
    {
        DateTime time = DateTime.ParseExact(Text(end), FindTimeFormat, CultureInfo.InvariantCulture);
        return (int)Math.Ceiling((time - DateTime.Now).TotalSeconds);
    }

    static string FindAfter(int seconds)
    {
        return DateTime.Now.AddSeconds(seconds).ToString(FindTimeFormat, CultureInfo.InvariantCulture);
    }

    DataSet SP_ucFrmFind_BaseMap(Dictionary<string, string> p)
    {
        DataTable result = NewTable("MAPCODE", "MAPIMAGEINDEX", "MAPNAME", "MAPDESC", "MAPMINEXPER", "MAPMAXEXPER", "FINDSEC", "REWARDNAME", "REWARDQTY");
        foreach (DataRow m in Table("FINDMAP", "MAPCODE", "MAPIMAGEINDEX", "MAPNAME", "MAPDESC", "MAPMINEXPER", "MAPMAXEXPER", "FINDSEC", "REWARDNAME", "REWARDQTY").Rows)
        {
            AddRow(result, m["MAPCODE"], m["MAPIMAGEINDEX"], m["MAPNAME"], m["MAPDESC"], m["MAPMINEXPER"], m["MAPMAXEXPER"], m["FINDSEC"], m["REWARDNAME"], m["REWARDQTY"]);
        }
        return Answer(result);
    }

    DataSet SP_ucFrmFind_UserFind(Dictionary<string, string> p)
    {
        DataTable result = NewTable("MAPCODE", "REMAINTIME");
        foreach (DataRow row in FindTable().Rows)
        {
            if (Text(row["USERID"]) == p["PS_USERID"]) AddRow(result, row["MAPCODE"], FindRemain(row["END_DT"]));
        }
        return Answer(result);
    }

    // Refused for an unknown map, a map this user is already exploring, EXPER outside [MAPMINEXPER, MAPMAXEXPER] or no FINDER left;
    // takes one FINDER and starts a timer of FINDSEC seconds.
    DataSet SP_ucFrmFind_INSERT_UserFind(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        DataRow map = FindMap(p["PS_MAPCODE"]);
        if (map == null) return Fail("없는 지역입니다.");
        if (FindOf(user, p["PS_MAPCODE"]) != null) return Fail("이미 탐사 중인 지역입니다.");
        long exper = GetInfo(user, "STATUS", "EXPER");
        if (exper < Int(map["MAPMINEXPER"]) || exper > Int(map["MAPMAXEXPER"]))
        {
            return Fail("입장 가능한 경험치가 아닙니다. (" + Text(map["MAPMINEXPER"]) + " ~ " + Text(map["MAPMAXEXPER"]) + ")");
        }
        if (GetInfo(user, "GOODS", "FINDER") < 1) return Fail("탐색기가 부족합니다.");
        AddInfo(user, "GOODS", "FINDER", -1);
        AddRow(FindTable(), user, map["MAPCODE"], FindAfter(Int(map["FINDSEC"])));
        return Ok("탐사를 시작했습니다.");
    }

    // Refused when the map is not being explored or its timer still runs; gives the map's reward and ends the expedition.
    DataSet SP_ucFrmFind_DELETE_UserFind(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        DataRow find = FindOf(user, p["PS_MAPCODE"]);
        DataRow map = FindMap(p["PS_MAPCODE"]);
        if (find == null || map == null) return Fail("탐사 중인 지역이 아닙니다.");
        int remain = FindRemain(find["END_DT"]);
        if (remain > 0) return Fail("아직 탐사 중입니다. (남은 시간 " + remain + "초)");
        FindTable().Rows.Remove(find);
        AddInfo(user, Text(map["REWARDTYPE"]), Text(map["REWARDKEY"]), Int(map["REWARDQTY"]));
        return Ok("[" + Text(map["MAPNAME"]) + "] 탐사 보상\\r\\n" + Text(map["REWARDNAME"]) + " +" + Text(map["REWARDQTY"]) + " 획득!");
    }

    /// <summary>Diamonds to finish an expedition now: REMAINTIME / 60 + 1 while it runs (as the client's label), else 0.</summary>
    int FindNeedDia(DataRow find)
    {
        int remain = find == null ? 0 : FindRemain(find["END_DT"]);
        return remain > 0 ? remain / 60 + 1 : 0;
    }

    DataSet SP_COMMON_CompleteDia(Dictionary<string, string> p)
    {
        DataTable result = NewTable("NEEDDIA");
        AddRow(result, FindNeedDia(FindOf(p["PS_USERID"], p["PS_MAPCODE"])));
        return Answer(result);
    }

    // Refused when the map is not being explored, is already finished, or the diamonds (MNY) are short; takes NEEDDIA and ends the timer.
    DataSet SP_ucFrmFind_UPDATE_UserFind(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        DataRow find = FindOf(user, p["PS_MAPCODE"]);
        if (find == null) return Fail("탐사 중인 지역이 아닙니다.");
        int need = FindNeedDia(find);
        if (need == 0) return Fail("이미 탐사가 끝났습니다.");
        if (GetInfo(user, "GOODS", "MNY") < need) return Fail("다이아가 부족합니다. (필요 " + need + "개)");
        AddInfo(user, "GOODS", "MNY", -need);
        find["END_DT"] = Now();
        return Ok("탐사를 즉시 완료했습니다.");
    }
}
