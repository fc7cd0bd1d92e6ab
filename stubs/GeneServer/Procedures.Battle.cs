// Stand-in for the game's stored procedures: PvP battles (scBattle lobby, scBattleRun, scBattleLine, scBattleFight).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

public partial class GeneServer
{
    static readonly string[] BattleStats = { "HP", "ATK", "DEF", "SPD", "INT" };

    static readonly string[] BattleFighterColumns = { "USERID", "CREATURENO", "CREATURENAME", "CREATUREIMGINDEX", "CREATUREGROUPCODE", "CRETYPE01", "ATKRANGE",
        "HP", "ATK", "DEF", "SPD", "INT", "SKILLTYPE", "SKILLCONST", "SKILLTIME", "USERTITLE", "USERNAME", "RATEVALUE" };

    DataTable BattleCreatures()
    {
        return Table("USERCREATURE", "USERID", "CREATURENO", "CREATURECODE", "HP", "ATK", "DEF", "SPD", "INT", "FATIGUE", "BATTLESEQ");
    }

    DataTable BattleHistory()
    {
        return Table("BATTLEHISTORY", "USERID", "BATTLESEQ", "BATTLEFIELD", "ENEMYUSERID", "ENEMYCREATURENO", "BATTLERESULT", "BATTLETIME", "WEATHERCODE", "INSERT_DT");
    }

    DataRow BattleOwned(string user, string creatureNo)
    {
        return BattleCreatures().Rows.Cast<DataRow>().FirstOrDefault(r => Text(r["USERID"]) == user && Text(r["CREATURENO"]) == creatureNo);
    }

    DataRow BattleRepresentative(string user)
    {
        return BattleCreatures().Rows.Cast<DataRow>().FirstOrDefault(r => Text(r["USERID"]) == user && Text(r["BATTLESEQ"]) == "1");
    }

    string BattleUserName(string user)
    {
        DataRow row = Table("USERS", "USERID", "USERNAME").Rows.Cast<DataRow>().FirstOrDefault(r => Text(r["USERID"]) == user);
        return row == null ? user : Text(row["USERNAME"]);
    }

    /// <summary>Weather multiplier of a creature type (seed WEATHERRATE; 1 when the weather does not touch that type).</summary>
    double BattleRate(string weather, string creatureType)
    {
        DataRow row = Table("WEATHERRATE", "WEATHERCODE", "CRETYPE", "RATEVALUE").Rows.Cast<DataRow>()
            .FirstOrDefault(r => Text(r["WEATHERCODE"]) == weather && Text(r["CRETYPE"]) == creatureType);
        return row == null ? 1 : double.Parse(Text(row["RATEVALUE"]), System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>Adds a fighter row: the given stats times the weather multiplier, as integers.</summary>
    DataRow BattleFighter(DataTable table, string user, string creatureNo, DataRow species, int[] stats, string weather, string title, string name)
    {
        double rate = BattleRate(weather, Text(species["CRETYPE01"]));
        DataRow row = AddRow(table, user, creatureNo, species["CREATURENAME"], species["CREATUREIMGINDEX"], species["CREATUREGROUPCODE"], species["CRETYPE01"], species["ATKRANGE"]);
        for (int i = 0; i < BattleStats.Length; i++) row[BattleStats[i]] = Text((int)Math.Round(stats[i] * rate));
        row["SKILLTYPE"] = species["SKILLTYPE"];
        row["SKILLCONST"] = species["SKILLCONST"];
        row["SKILLTIME"] = species["SKILLTIME"];
        row["USERTITLE"] = title;
        row["USERNAME"] = name;
        row["RATEVALUE"] = Text(rate);
        return row;
    }

    int[] BattleStatsOf(DataRow creature)
    {
        return BattleStats.Select(s => Int(creature[s])).ToArray();
    }

    DataTable BattleLobbyTable()
    {
        return NewTable("CREATURENO", "CREATURENAME", "CREATUREIMGINDEX", "CREATUREGROUPCODE", "GRADE", "GRADENAME", "CRETYPE01NAME", "CREATUREDESC", "FATIGUE", "BATTLESEQ",
            "HP", "ATK", "DEF", "SPD", "INT", "HPTEXT", "ATKTEXT", "DEFTEXT", "SPDTEXT", "INTTEXT");
    }

    void BattleLobbyRow(DataTable table, DataRow creature)
    {
        DataRow species = Species(Text(creature["CREATURECODE"]));
        DataRow row = AddRow(table, creature["CREATURENO"], species["CREATURENAME"], species["CREATUREIMGINDEX"], species["CREATUREGROUPCODE"], species["GRADE"], species["GRADENAME"],
            species["CRETYPE01NAME"], species["CREATUREDESC"], creature["FATIGUE"], creature["BATTLESEQ"]);
        foreach (string stat in BattleStats)
        {
            row[stat] = Text(Int(creature[stat]));
            row[stat + "TEXT"] = Text(Int(creature[stat]));
        }
    }

    /// <summary>The opponent: another account's representative, taken in turn by the number of the user's battles.</summary>
    DataRow BattlePickEnemy(string user)
    {
        List<DataRow> others = BattleCreatures().Rows.Cast<DataRow>().Where(r => Text(r["USERID"]) != user && Text(r["BATTLESEQ"]) == "1").ToList();
        if (others.Count == 0) return null;
        int battles = BattleHistory().Rows.Cast<DataRow>().Count(r => Text(r["USERID"]) == user);
        return others[battles % others.Count];
    }

    DataSet SP_ucFrmBattle_BattleSeq(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        DataTable creature = BattleLobbyTable();
        DataRow representative = BattleRepresentative(user);
        if (representative != null) BattleLobbyRow(creature, representative);
        // The field rotates with the number of the user's battles: 1st run (1), 2nd line (2), 3rd fight (3), 4th run...
        int battles = BattleHistory().Rows.Cast<DataRow>().Count(r => Text(r["USERID"]) == user);
        DataTable field = NewTable("BTLFIELD");
        AddRow(field, battles % 3 + 1);
        return Answer(creature, field);
    }

    DataSet SP_ucFrmBattle_UserCreature(Dictionary<string, string> p)
    {
        DataTable result = BattleLobbyTable();
        foreach (DataRow creature in BattleCreatures().Rows.Cast<DataRow>().Where(r => Text(r["USERID"]) == p["PS_USERID"]))
        {
            BattleLobbyRow(result, creature);
        }
        return Answer(result);
    }

    DataSet SP_ucFrmBattle_INSERT_BattleSeq(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        DataRow chosen = BattleOwned(user, p["PI_CREATURENO"]);
        if (chosen == null) return Fail("크리처를 찾을 수 없습니다.");
        foreach (DataRow creature in BattleCreatures().Rows.Cast<DataRow>().Where(r => Text(r["USERID"]) == user))
        {
            creature["BATTLESEQ"] = string.Empty;
        }
        chosen["BATTLESEQ"] = "1";
        return Ok("대표크리처가 설정되었습니다.");
    }

    // The client opens the battle scene on any row, so a battle that cannot be opened answers no row.
    DataSet SP_ucFrmBattle_INSERT_BattleHistory(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        DataRow representative = BattleRepresentative(user);
        DataRow enemy = BattlePickEnemy(user);
        if (representative == null || Int(representative["FATIGUE"]) <= 0 || enemy == null) return Answer(NewTable("RTN_CODE", "RTN_MSG"));
        representative["FATIGUE"] = Text(Int(representative["FATIGUE"]) - 1);
        AddRow(BattleHistory(), user, "1", p["PS_BATTLEFIELD"], enemy["USERID"], enemy["CREATURENO"], "", "", "", Now());
        return Ok(BattleUserName(Text(enemy["USERID"])) + "님과 대전을 시작합니다.");
    }

    /// <summary>T0R0 the user's representative, T1R0 the opponent of the user's latest battle, both under the weather.</summary>
    DataSet BattleFighters(string user, string weather)
    {
        DataTable player = NewTable(BattleFighterColumns);
        DataTable enemy = NewTable(BattleFighterColumns);
        DataRow mine = BattleRepresentative(user);
        if (mine != null) BattleFighter(player, user, Text(mine["CREATURENO"]), Species(Text(mine["CREATURECODE"])), BattleStatsOf(mine), weather, "나의 대표", BattleUserName(user));
        DataRow last = BattleHistory().Rows.Cast<DataRow>().LastOrDefault(r => Text(r["USERID"]) == user);
        DataRow other = last == null ? null : BattleOwned(Text(last["ENEMYUSERID"]), Text(last["ENEMYCREATURENO"]));
        if (other == null) other = BattlePickEnemy(user);
        if (other != null)
        {
            string otherUser = Text(other["USERID"]);
            BattleFighter(enemy, otherUser, Text(other["CREATURENO"]), Species(Text(other["CREATURECODE"])), BattleStatsOf(other), weather, "도전 상대", BattleUserName(otherUser));
        }
        return Answer(player, enemy);
    }

    DataSet SP_ucFrmBattle_SpeedBattleCreature(Dictionary<string, string> p) { return BattleFighters(p["PS_USERID"], p["PI_WEATHERCODE02"]); }

    DataSet SP_ucFrmBattle_LineBattleCreature(Dictionary<string, string> p) { return BattleFighters(p["PS_USERID"], p["PI_WEATHERCODE02"]); }

    DataSet SP_ucFrmBattle_FightBattleCreature(Dictionary<string, string> p) { return BattleFighters(p["PS_USERID"], p["PI_WEATHERCODE02"]); }

    /// <summary>T0 the weather faces (CODE group WEATHER), T1 HP used per second, T2 attack cool-down base, T3 skill cool-down base.</summary>
    DataSet BattleCont()
    {
        DataTable weather = NewTable("CODE", "NAME");
        foreach (DataRow row in Table("CODE", "GROUPCODE", "CODE", "NAME").Rows.Cast<DataRow>().Where(r => Text(r["GROUPCODE"]) == "WEATHER"))
        {
            AddRow(weather, row["CODE"], row["NAME"]);
        }
        DataTable useHp = NewTable("NAME");
        AddRow(useHp, Code("BATTLE", "USEHP", "60"));
        DataTable attack = NewTable("NAME");
        AddRow(attack, Code("BATTLE", "ADJATK", "60"));
        DataTable skill = NewTable("NAME");
        AddRow(skill, Code("BATTLE", "ADJSKILL", "150"));
        return Answer(weather, useHp, attack, skill);
    }

    DataSet SP_ucFrmBattle_SpeedBattleCont(Dictionary<string, string> p) { return BattleCont(); }

    DataSet SP_ucFrmBattle_LineBattleCont(Dictionary<string, string> p) { return BattleCont(); }

    DataSet SP_ucFrmBattle_FightBattleCont(Dictionary<string, string> p) { return BattleCont(); }

    DataSet SP_ucFrmBattle_UPDATE_BattleHistory(Dictionary<string, string> p)
    {
        DataRow open = BattleHistory().Rows.Cast<DataRow>().LastOrDefault(r => Text(r["USERID"]) == p["PS_USERID"] && Text(r["BATTLERESULT"]) == string.Empty);
        if (open == null) return Fail("진행중인 대전이 없습니다.");
        open["BATTLERESULT"] = p["PS_BATTLERESULT"];
        open["BATTLETIME"] = p["PI_BATTLETIME"];
        open["WEATHERCODE"] = p["PS_WEATHERCODE"];
        // A battle left before its fighters were loaded sends no opponent: the one it was opened against stays.
        if (p["PS_ENEMYUSERID"] != string.Empty)
        {
            open["ENEMYUSERID"] = p["PS_ENEMYUSERID"];
            open["ENEMYCREATURENO"] = p["PS_ENEMYCREATURENO"];
        }
        return Ok("대전 결과가 기록되었습니다.");
    }
}
