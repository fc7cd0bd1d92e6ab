// Stand-in for the game's stored procedures: love creatures (scLove, scSelectCreaturePopup).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

public partial class GeneServer
{
    DataTable LoveTable()
    {
        return Table("LOVECREATURE", "USERID", "LOVESEQ", "CREATURENO", "AHP", "AATK", "ADEF", "ASPD", "AINT", "SPENTEXPER", "TRYCOUNT");
    }

    /// <summary>The user's love slots by LOVESEQ; slots whose creature is gone are freed.</summary>
    List<DataRow> LoveSlots(string user)
    {
        DataTable table = LoveTable();
        foreach (DataRow gone in table.Rows.Cast<DataRow>().Where(r => Text(r["USERID"]) == user && BattleOwned(user, Text(r["CREATURENO"])) == null).ToList())
        {
            table.Rows.Remove(gone);
        }
        return table.Rows.Cast<DataRow>().Where(r => Text(r["USERID"]) == user).OrderBy(r => Int(r["LOVESEQ"])).ToList();
    }

    DataRow LoveSlot(string user, string seq)
    {
        return LoveSlots(user).FirstOrDefault(r => Text(r["LOVESEQ"]) == seq);
    }

    DataSet SP_ucFrmLove_LoveCreature(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        DataTable result = NewTable("LOVESEQ", "CREATURENO", "CREATURENAME", "CREATUREIMGINDEX", "CREATUREGROUPCODE", "GRADE", "GRADENAME", "CRETYPE01NAME", "USERTITLE", "RANKING");
        foreach (string stat in BattleStats)
        {
            result.Columns.Add("T" + stat);
            result.Columns.Add("B" + stat);
            result.Columns.Add("A" + stat);
            result.Columns.Add(stat + "SUCESSRATE");
        }
        foreach (DataRow slot in LoveSlots(user).Where(r => Like(Text(r["LOVESEQ"]), p["PS_LOVESEQ"])))
        {
            DataRow creature = BattleOwned(user, Text(slot["CREATURENO"]));
            DataRow species = Species(Text(creature["CREATURECODE"]));
            int total = BattleStats.Sum(s => Int(creature[s]) + Int(slot["A" + s]));
            int ranking = 1 + BattleCreatures().Rows.Cast<DataRow>().Count(r => BattleStats.Sum(s => Int(r[s])) > total);
            DataRow row = AddRow(result, slot["LOVESEQ"], slot["CREATURENO"], species["CREATURENAME"], species["CREATUREIMGINDEX"], species["CREATUREGROUPCODE"],
                species["GRADE"], species["GRADENAME"], species["CRETYPE01NAME"], BattleUserName(user), ranking);
            foreach (string stat in BattleStats)
            {
                row["T" + stat] = Text(Int(creature[stat]) + Int(slot["A" + stat]));
                row["B" + stat] = Text(Int(creature[stat]));
                row["A" + stat] = Text(Int(slot["A" + stat]));
                row[stat + "SUCESSRATE"] = "50";
            }
        }
        return Answer(result);
    }

    DataSet SP_ucFrmLove_UPDATE_LoveCreature(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        DataRow slot = LoveSlot(user, p["PI_LOVESEQ"]);
        if (slot == null) return Fail("애정크리처를 찾을 수 없습니다.");
        string stat = p["PS_ADDTYPE"].ToUpperInvariant();
        if (!BattleStats.Contains(stat)) return Fail("강화할 스탯이 올바르지 않습니다.");
        int count = Math.Max(1, Int(p["PI_ADDCOUNT"]));
        long exper = long.Parse(Code("LOVE", "ADDEXPER")) * count;
        long gold = long.Parse(Code("LOVE", "ADDGOLD")) * count;
        DataRow creature = BattleOwned(user, Text(slot["CREATURENO"]));
        long genes = Int(creature[stat]) + Int(slot["A" + stat]) >= 3000 ? count : 0;
        if (GetInfo(user, "STATUS", "EXPER") < exper) return Fail("경험치가 부족합니다. (필요 경험치 " + exper + ")");
        if (GetInfo(user, "GOODS", "GOLD") < gold) return Fail("골드가 부족합니다. (필요 골드 " + gold + ")");
        if (GetInfo(user, "ITEMS", "ITEM000001") < genes) return Fail("유전자조각이 부족합니다. (필요 " + genes + "개)");
        AddInfo(user, "STATUS", "EXPER", -exper);
        AddInfo(user, "GOODS", "GOLD", -gold);
        if (genes > 0) AddInfo(user, "ITEMS", "ITEM000001", -genes);
        slot["SPENTEXPER"] = Text(Int(slot["SPENTEXPER"]) + exper);
        int tries = Int(slot["TRYCOUNT"]) + 1;
        slot["TRYCOUNT"] = Text(tries);
        // Every other try of a slot succeeds: the 1st, 3rd, 5th... try adds the stat, the 2nd, 4th... fails.
        if (tries % 2 == 0) return Ok("스탯 강화에 실패했습니다.", "200");
        slot["A" + stat] = Text(Int(slot["A" + stat]) + count);
        return Ok(stat + " +" + count);
    }

    DataSet SP_ucFrmLove_DELETE_LoveCreature(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        DataRow slot = LoveSlot(user, p["PI_LOVESEQ"]);
        if (slot == null || Text(slot["CREATURENO"]) != p["PI_CREATURENO"]) return Fail("애정크리처를 찾을 수 없습니다.");
        long refund = Int(slot["SPENTEXPER"]) / 2;
        AddInfo(user, "STATUS", "EXPER", refund);
        LoveTable().Rows.Remove(slot);
        return Ok("애정취소 되었습니다. 경험치 " + refund + " 반환");
    }

    DataSet SP_ucFrmLove_NeedFixItem(Dictionary<string, string> p)
    {
        DataRow slot = LoveSlot(p["PS_USERID"], p["PI_LOVESEQ"]);
        int sum = slot == null ? 0 : BattleStats.Sum(s => Int(slot["A" + s]));
        DataTable result = NewTable("SUMSTAT", "NEEDQTY");
        // One ITEM000003 per added point.
        AddRow(result, sum, sum);
        return Answer(result);
    }

    DataSet SP_ucFrmLove_Insert_FixStat(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        DataRow slot = LoveSlot(user, p["PI_LOVESEQ"]);
        if (slot == null) return Fail("애정크리처를 찾을 수 없습니다.");
        int need = BattleStats.Sum(s => Int(slot["A" + s]));
        if (need == 0) return Fail("영구적용할 스탯이 없습니다.");
        if (GetInfo(user, "ITEMS", "ITEM000003") < need) return Fail("사념 유전자 조각이 부족합니다.\\r\\n(필요 " + need + "개)");
        AddInfo(user, "ITEMS", "ITEM000003", -need);
        DataRow creature = BattleOwned(user, Text(slot["CREATURENO"]));
        foreach (string stat in BattleStats)
        {
            creature[stat] = Text(Int(creature[stat]) + Int(slot["A" + stat]));
            slot["A" + stat] = "0";
        }
        slot["SPENTEXPER"] = "0";
        return Ok("사념 유전자 조각 " + need + "개를 사용했습니다.");
    }

    DataSet SP_pupLoveSelete_UserCreature(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        List<string> inSlots = LoveSlots(user).Select(r => Text(r["CREATURENO"])).ToList();
        DataTable result = BattleLobbyTable();
        foreach (DataRow creature in BattleCreatures().Rows.Cast<DataRow>().Where(r => Text(r["USERID"]) == user && !inSlots.Contains(Text(r["CREATURENO"]))))
        {
            BattleLobbyRow(result, creature);
        }
        return Answer(result);
    }

    DataSet SP_ucFrmLove_INSERT_LoveCreature(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        if (BattleOwned(user, p["PI_CREATURENO"]) == null) return Fail("크리처를 찾을 수 없습니다.");
        List<DataRow> slots = LoveSlots(user);
        if (slots.Any(r => Text(r["CREATURENO"]) == p["PI_CREATURENO"])) return Fail("이미 애정크리처입니다.");
        if (slots.Count >= Int(Code("LOVE", "MAXLOVESEQ"))) return Fail("애정크리처가 전부 등록 되어있습니다.");
        if (slots.Count >= GetInfo(user, "GOODS", "LOVEBAG")) return Fail("애정가방이 부족합니다.");
        int seq = 1;
        while (slots.Any(r => Int(r["LOVESEQ"]) == seq)) seq++;
        AddRow(LoveTable(), user, seq, p["PI_CREATURENO"], 0, 0, 0, 0, 0, 0, 0);
        return Ok("애정크리처로 등록되었습니다.");
    }
}
