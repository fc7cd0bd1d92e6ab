// Stand-in for the game's stored procedures: the creature catalogue, the user's creatures, division, evolutions and fusion.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

public partial class GeneServer
{
    DataTable CreatureTable()
    {
        return Table("USERCREATURE", "USERID", "CREATURENO", "CREATURECODE", "HP", "ATK", "DEF", "SPD", "INT", "FATIGUE", "BATTLESEQ");
    }

    DataRow CreatureOf(string user, string creatureNo)
    {
        return CreatureTable().Rows.Cast<DataRow>().FirstOrDefault(r => Text(r["USERID"]) == user && Text(r["CREATURENO"]) == creatureNo);
    }

    DataRow CreatureItem(string code)
    {
        return Table("ITEM", "ITEMCODE", "ITEMNAME", "ITEMKIND", "ITEMIMAGEINDEX", "ITEMDESC").Rows.Cast<DataRow>().FirstOrDefault(r => Text(r["ITEMCODE"]) == code);
    }

    /// <summary>The user's items of one ITEMKIND (EVO, COHESION) that they still hold.</summary>
    DataSet CreatureKindItems(string user, string kind)
    {
        DataTable result = NewTable("ITEMCODE", "ITEMNAME", "ITEMDESC", "ITEMIMAGEINDEX", "INFO_VALUE");
        foreach (DataRow item in Table("ITEM").Rows)
        {
            long count = GetInfo(user, "ITEMS", Text(item["ITEMCODE"]));
            if (Text(item["ITEMKIND"]) == kind && count > 0) AddRow(result, item["ITEMCODE"], item["ITEMNAME"], item["ITEMDESC"], item["ITEMIMAGEINDEX"], count);
        }
        return Answer(result);
    }

    /// <summary>Why a creature cannot be given up (the representative, or one in a love slot), or null.</summary>
    string CreatureKeepReason(DataRow creature)
    {
        if (Text(creature["BATTLESEQ"]) == "1") return "대표 크리처는 사용할 수 없습니다.";
        DataTable love = State.Tables["LOVECREATURE"];
        if (love != null && love.Columns.Contains("USERID") && love.Columns.Contains("CREATURENO")
            && love.Rows.Cast<DataRow>().Any(r => Text(r["USERID"]) == Text(creature["USERID"]) && Text(r["CREATURENO"]) == Text(creature["CREATURENO"])))
        {
            return "애정 크리처로 등록된 크리처는 사용할 수 없습니다.";
        }
        return null;
    }

    /// <summary>The user's creatures joined with their species, those that keep(creature, species) accepts.</summary>
    DataSet CreatureList(string user, Func<DataRow, DataRow, bool> keep)
    {
        DataTable result = NewTable("CREATURENO", "CREATURECODE", "CREATURENAME", "CREATUREIMGINDEX", "CREATUREGROUPCODE", "GRADE", "GRADENAME",
            "CRETYPE01", "CRETYPE01NAME", "HP", "ATK", "DEF", "SPD", "INT", "FATIGUE", "BATTLESEQ", "CREATUREDESC", "GENEEVOFLAG", "ITEMEVOFLAG", "FUSIONFLAG");
        foreach (DataRow row in CreatureTable().Rows)
        {
            DataRow species = Species(Text(row["CREATURECODE"]));
            if (Text(row["USERID"]) != user || species == null || !keep(row, species)) continue;
            AddRow(result, row["CREATURENO"], row["CREATURECODE"], species["CREATURENAME"], species["CREATUREIMGINDEX"], species["CREATUREGROUPCODE"],
                species["GRADE"], species["GRADENAME"], species["CRETYPE01"], species["CRETYPE01NAME"], row["HP"], row["ATK"], row["DEF"], row["SPD"], row["INT"],
                row["FATIGUE"], row["BATTLESEQ"], species["CREATUREDESC"], CreatureFlag(species, "GENEEVOCODE"), CreatureFlag(species, "ITEMEVOCODE"), CreatureFlag(species, "FUSIONCODE"));
        }
        return Answer(result);
    }

    static string CreatureFlag(DataRow species, string column)
    {
        return Text(species[column]) == string.Empty ? "N" : "Y";
    }

    /// <summary>The answer scrSpritePopup reads; CREATUREIMGINDEX is never empty (the first species stands in when none applies).</summary>
    DataSet CreaturePopup(string code, string message, string position, DataRow species, string itemImage = "")
    {
        if (species == null) species = State.Tables["CREATURE"].Rows[0];
        DataTable result = NewTable("RTN_CODE", "RTN_MSG", "RTN_POSITION", "CREATUREIMGINDEX", "GRADE", "ITEMIMAGEINDEX", "CREATURENAME");
        AddRow(result, code, message, position, species["CREATUREIMGINDEX"], species["GRADE"], itemImage, species["CREATURENAME"]);
        return Answer(result);
    }

    /// <summary>Turns a creature into another species, with that species' stats; returns the new species.</summary>
    DataRow CreatureBecome(DataRow creature, string code)
    {
        DataRow species = Species(code);
        creature["CREATURECODE"] = code;
        foreach (string stat in new[] { "HP", "ATK", "DEF", "SPD", "INT" }) creature[stat] = species[stat];
        return species;
    }

    DataSet SP_ucFrmDex_UserCreature(Dictionary<string, string> p)
    {
        DataTable result = NewTable("CREATURECODE", "CREATUREGROUPCODE", "CREATUREIMGINDEX", "GRADE", "CREATURENAME", "GRADENAME", "CRETYPE01NAME",
            "HP", "ATK", "DEF", "SPD", "INT", "CREATUREDESC");
        foreach (DataRow s in State.Tables["CREATURE"].Rows)
        {
            AddRow(result, s["CREATURECODE"], s["CREATUREGROUPCODE"], s["CREATUREIMGINDEX"], s["GRADE"], s["CREATURENAME"], s["GRADENAME"], s["CRETYPE01NAME"],
                s["HP"], s["ATK"], s["DEF"], s["SPD"], s["INT"], s["CREATUREDESC"]);
        }
        return Answer(result);
    }

    DataSet SP_ucFrmCreature_UserCreature(Dictionary<string, string> p)
    {
        return CreatureList(p["PS_USERID"], (row, species) => true);
    }

    // Refused for the representative and a love creature; otherwise the creature is removed for GRADE × ITEM000002
    // and 5 × GRADE ITEM000001 (the gene pieces of the top bar).
    DataSet SP_ucFrmCreature_DELETE_UserCreature(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        DataRow creature = CreatureOf(user, p["PI_CREATURENO"]);
        if (creature == null) return CreaturePopup("@ERR", "없는 크리처입니다.", string.Empty, null);
        DataRow species = Species(Text(creature["CREATURECODE"]));
        string reason = CreatureKeepReason(creature);
        if (reason != null) return CreaturePopup("@ERR", reason, string.Empty, species);
        int genes = Math.Max(1, Int(species["GRADE"]));
        CreatureTable().Rows.Remove(creature);
        AddInfo(user, "ITEMS", "ITEM000002", genes);
        AddInfo(user, "ITEMS", "ITEM000001", 5 * genes);
        return CreaturePopup("@OK", "[" + Text(species["CREATURENAME"]) + "] 분해 완료\\r\\n강화유전자 " + genes + "개, 유전자조각 " + 5 * genes + "개를 획득했습니다.", string.Empty, species);
    }

    DataSet SP_ucFrmCreature_CreatureEvoItem(Dictionary<string, string> p)
    {
        string message;
        if (p["PS_EVOTYPE"] == "ITEM")
        {
            message = "진화 비용 : 골드 " + Code("EVO", "GOLD") + "\\r\\n크리처에 맞는 진화도구일 때만 진화합니다.";
        }
        else
        {
            DataRow creature = CreatureOf(p["PS_USERID"], p["PI_CREATURENO"]);
            DataRow species = creature == null ? null : Species(Text(creature["CREATURECODE"]));
            DataRow target = species == null ? null : Species(Text(species["GENEEVOCODE"]));
            message = target == null ? "유전자 진화를 할 수 없는 크리처입니다."
                : "유전자조각 " + Text(species["GENEEVOQTY"]) + "개를 사용하여\\r\\n[" + Text(target["CREATURENAME"]) + "](으)로 진화합니다."
                  + "\\r\\n(보유 유전자조각 " + GetInfo(p["PS_USERID"], "ITEMS", "ITEM000001") + "개)";
        }
        DataTable result = NewTable("MSG");
        AddRow(result, message);
        return Answer(result);
    }

    // Gene evolution: refused when the species has no GENEEVOCODE or the user holds fewer than GENEEVOQTY ITEM000001.
    DataSet SP_ucFrmCreature_UPDATE_UserItemEvo(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        DataRow creature = CreatureOf(user, p["PI_CREATURENO"]);
        if (creature == null) return CreaturePopup("@ERR", "없는 크리처입니다.", string.Empty, null);
        DataRow species = Species(Text(creature["CREATURECODE"]));
        if (Species(Text(species["GENEEVOCODE"])) == null) return CreaturePopup("@ERR", "유전자 진화를 할 수 없는 크리처입니다.", string.Empty, species);
        int need = Int(species["GENEEVOQTY"]);
        long have = GetInfo(user, "ITEMS", "ITEM000001");
        if (have < need) return CreaturePopup("@ERR", "유전자조각이 부족합니다. (필요 " + need + "개, 보유 " + have + "개)", string.Empty, species);
        AddInfo(user, "ITEMS", "ITEM000001", -need);
        DataRow evolved = CreatureBecome(creature, Text(species["GENEEVOCODE"]));
        return CreaturePopup("@OK", "[" + Text(species["CREATURENAME"]) + "]이(가)\\r\\n[" + Text(evolved["CREATURENAME"]) + "](으)로 진화했습니다!", string.Empty, evolved);
    }

    DataSet SP_pupEvoItem_UserItem(Dictionary<string, string> p)
    {
        return CreatureKindItems(p["PS_USERID"], "EVO");
    }

    // Item evolution: refused when the items or the gold (EVO/GOLD) are short; both are spent, and the creature evolves
    // only when the item is its species' ITEMEVOITEM, else RTN_POSITION 200.
    DataSet SP_ucFrmCreature_UPDATE_UserItemEvo02(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"], itemCode = p["PS_ITEMCODE"];
        DataRow creature = CreatureOf(user, p["PI_CREATURENO"]);
        if (creature == null) return CreaturePopup("@ERR", "없는 크리처입니다.", string.Empty, null);
        DataRow species = Species(Text(creature["CREATURECODE"]));
        DataRow item = CreatureItem(itemCode);
        int count = Int(p["PI_ITEMCOUNT"]), gold = Int(Code("EVO", "GOLD"));
        if (item == null || count <= 0) return CreaturePopup("@ERR", "사용할 도구와 수량을 확인해주세요.", string.Empty, species);
        string image = Text(item["ITEMIMAGEINDEX"]);
        long have = GetInfo(user, "ITEMS", itemCode);
        if (have < count) return CreaturePopup("@ERR", "[" + Text(item["ITEMNAME"]) + "]이(가) 부족합니다. (보유 " + have + "개)", string.Empty, species, image);
        if (GetInfo(user, "GOODS", "GOLD") < gold) return CreaturePopup("@ERR", "골드가 부족합니다. (필요 " + gold + ")", string.Empty, species, image);
        AddInfo(user, "ITEMS", itemCode, -count);
        AddInfo(user, "GOODS", "GOLD", -gold);
        if (Text(species["ITEMEVOITEM"]) != itemCode || Species(Text(species["ITEMEVOCODE"])) == null)
        {
            return CreaturePopup("@OK", "[" + Text(item["ITEMNAME"]) + "]에 반응하지 않았습니다.\\r\\n아무 일도 일어나지 않았습니다.", "200", species, image);
        }
        DataRow evolved = CreatureBecome(creature, Text(species["ITEMEVOCODE"]));
        return CreaturePopup("@OK", "[" + Text(species["CREATURENAME"]) + "]이(가)\\r\\n[" + Text(evolved["CREATURENAME"]) + "](으)로 진화했습니다!", string.Empty, evolved, image);
    }

    DataSet SP_pupFusionCreature_UserCreature(Dictionary<string, string> p)
    {
        string first = p["PI_CREATURENO01"];
        DataRow creature = CreatureOf(p["PS_USERID"], first);
        string grade = creature == null ? null : Text(Species(Text(creature["CREATURECODE"]))["GRADE"]);
        return CreatureList(p["PS_USERID"], (row, species) => Text(row["CREATURENO"]) != first && Text(species["GRADE"]) == grade && CreatureKeepReason(row) == null);
    }

    // Fusion: refused for a missing or same creature, another grade, a creature 02 that cannot be given up, or short gold.
    // Gold and creature 02 are always spent; creature 01 becomes its species' FUSIONCODE when creature 02 has the same type
    // (CRETYPE01), else RTN_POSITION 200.
    DataSet SP_ucFrmCreature_UPDATE_UserItemEvo03(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        DataRow first = CreatureOf(user, p["PI_CREATURENO01"]), second = CreatureOf(user, p["PI_CREATURENO02"]);
        if (first == null || second == null || first == second) return CreaturePopup("@ERR", "합성할 크리처를 다시 선택해주세요.", string.Empty, null);
        DataRow species = Species(Text(first["CREATURECODE"])), material = Species(Text(second["CREATURECODE"]));
        if (Text(species["GRADE"]) != Text(material["GRADE"])) return CreaturePopup("@ERR", "같은 등급의 크리처끼리만 합성할 수 있습니다.", string.Empty, species);
        string reason = CreatureKeepReason(second);
        if (reason != null) return CreaturePopup("@ERR", reason, string.Empty, species);
        int gold = Int(Code("EVO", "GOLD"));
        if (GetInfo(user, "GOODS", "GOLD") < gold) return CreaturePopup("@ERR", "골드가 부족합니다. (필요 " + gold + ")", string.Empty, species);
        AddInfo(user, "GOODS", "GOLD", -gold);
        CreatureTable().Rows.Remove(second);
        if (Species(Text(species["FUSIONCODE"])) == null || Text(species["CRETYPE01"]) != Text(material["CRETYPE01"]))
        {
            return CreaturePopup("@OK", "합성에 실패했습니다.\\r\\n[" + Text(material["CREATURENAME"]) + "]은(는) 사라졌습니다.", "200", species);
        }
        DataRow fused = CreatureBecome(first, Text(species["FUSIONCODE"]));
        return CreaturePopup("@OK", "합성 성공!\\r\\n[" + Text(species["CREATURENAME"]) + "]이(가) [" + Text(fused["CREATURENAME"]) + "](으)로 진화했습니다!", string.Empty, fused);
    }
}
