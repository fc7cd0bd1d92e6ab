// Stand-in for the game's stored procedures: stages (scStage, scStageBattle).
using System.Collections.Generic;
using System.Data;
using System.Linq;

public partial class GeneServer
{
    DataTable StageTable()
    {
        return Table("STAGE", "STAGECODE", "STAGENAME", "STAGEDESC", "CREATURECODE", "WEATHERCODE", "INFO_TYPE", "INFO_KEY", "INFO_VALUE");
    }

    DataTable StageHistory()
    {
        return Table("STAGEHISTORY", "USERID", "STAGECODE", "STAGERESULT", "STAGETIME", "INSERT_DT");
    }

    int StageWinsToday(string user, string stage)
    {
        return StageHistory().Rows.Cast<DataRow>().Count(r => Text(r["USERID"]) == user && Text(r["STAGECODE"]) == stage
            && Text(r["STAGERESULT"]) == "WIN" && Text(r["INSERT_DT"]).StartsWith(Today()));
    }

    DataSet SP_ucFrmStage_StageInfoUser(Dictionary<string, string> p)
    {
        DataTable result = NewTable("STAGECODE", "STAGENAME", "STAGEDESC", "CREATUREIMGINDEX", "WEATHERCODE", "CLEARCOUNT");
        foreach (DataRow stage in StageTable().Rows)
        {
            AddRow(result, stage["STAGECODE"], stage["STAGENAME"], stage["STAGEDESC"], Species(Text(stage["CREATURECODE"]))["CREATUREIMGINDEX"],
                stage["WEATHERCODE"], StageWinsToday(p["PS_USERID"], Text(stage["STAGECODE"])));
        }
        return Answer(result);
    }

    DataSet SP_ucFrmStage_UserCheck(Dictionary<string, string> p)
    {
        DataTable clear = NewTable("CLEARCOUNT");
        AddRow(clear, StageWinsToday(p["PS_USERID"], p["PS_STAGECODE"]));
        DataTable love = NewTable("LOVECOUNT");
        AddRow(love, LoveSlots(p["PS_USERID"]).Count);
        return Answer(clear, love);
    }

    /// <summary>T0 the user's love creatures (base + love stats), T1R0 the stage boss; all under the stage's weather.</summary>
    DataSet SP_ucFrmStage_FightBattleCreature(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        DataTable team = NewTable(BattleFighterColumns);
        DataTable boss = NewTable(BattleFighterColumns);
        boss.Columns.Add("WEATHERCODE");
        boss.Columns.Add("CREATURETITLE");
        DataRow stage = StageTable().Rows.Cast<DataRow>().FirstOrDefault(r => Text(r["STAGECODE"]) == p["PS_STAGECODE"]);
        if (stage == null) return Answer(team, boss);
        string weather = Text(stage["WEATHERCODE"]);
        foreach (DataRow slot in LoveSlots(user))
        {
            DataRow creature = BattleOwned(user, Text(slot["CREATURENO"]));
            int[] stats = BattleStats.Select(s => Int(creature[s]) + Int(slot["A" + s])).ToArray();
            DataRow species = Species(Text(creature["CREATURECODE"]));
            BattleFighter(team, user, Text(creature["CREATURENO"]), species, stats, weather, Text(species["CREATURENAME"]), BattleUserName(user));
        }
        DataRow bossSpecies = Species(Text(stage["CREATURECODE"]));
        DataRow row = BattleFighter(boss, "", "", bossSpecies, BattleStatsOf(bossSpecies), weather, "", "");
        row["WEATHERCODE"] = weather;
        row["CREATURETITLE"] = stage["STAGENAME"];
        return Answer(team, boss);
    }

    DataSet SP_ucFrmStage_Insert_StageHistory(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        DataRow stage = StageTable().Rows.Cast<DataRow>().FirstOrDefault(r => Text(r["STAGECODE"]) == p["PS_STAGECODE"]);
        if (stage == null) return Fail("스테이지를 찾을 수 없습니다.");
        bool firstWin = p["PS_STAGERESULT"] == "WIN" && StageWinsToday(user, Text(stage["STAGECODE"])) == 0;
        AddRow(StageHistory(), user, stage["STAGECODE"], p["PS_STAGERESULT"], p["PI_STAGETIME"], Now());
        if (!firstWin) return Ok("스테이지 결과가 기록되었습니다.");
        AddInfo(user, Text(stage["INFO_TYPE"]), Text(stage["INFO_KEY"]), long.Parse(Text(stage["INFO_VALUE"])));
        return Ok("스테이지 클리어 보상을 받았습니다.");
    }
}
