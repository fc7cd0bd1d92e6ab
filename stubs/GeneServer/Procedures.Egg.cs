// Stand-in for the game's stored procedures: the egg (points, hatch timer, hatching) and its cohesion items.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

public partial class GeneServer
{
    DataTable EggTable()
    {
        return Table("USEREGG", "USERID", "USEPOINT", "BASEPOINT", "STATUSPOINT", "RAREPOINT", "COHESIONITEM", "HATCH_DT");
    }

    DataRow EggOf(string user)
    {
        return EggTable().Rows.Cast<DataRow>().FirstOrDefault(r => Text(r["USERID"]) == user);
    }

    /// <summary>The newborn's species: of the cohesion item's type (CODE EGGCOHESION) or any type, the first of the
    /// highest grade up to 1 + RAREPOINT / 10 (the lowest grade when none is that low).</summary>
    DataRow EggSpecies(string cohesion, int rare)
    {
        string type = cohesion == string.Empty ? string.Empty : Code("EGGCOHESION", cohesion, string.Empty);
        List<DataRow> all = State.Tables["CREATURE"].Rows.Cast<DataRow>().ToList();
        List<DataRow> kin = all.Where(r => Text(r["CRETYPE01"]) == type).ToList();
        if (kin.Count == 0) kin = all;
        int grade = 1 + rare / 10;
        return kin.Where(r => Int(r["GRADE"]) <= grade).OrderByDescending(r => Int(r["GRADE"])).FirstOrDefault() ?? kin.OrderBy(r => Int(r["GRADE"])).First();
    }

    DataSet SP_ucFrmEgg_UserEgg(Dictionary<string, string> p)
    {
        DataTable result = NewTable("USEPOINT", "BASEPOINT", "STATUSPOINT", "RAREPOINT", "REMAINTIME", "COHESIONITEM", "ITEMIMAGEINDEX");
        DataRow egg = EggOf(p["PS_USERID"]);
        if (egg != null)
        {
            DataRow item = CreatureItem(Text(egg["COHESIONITEM"]));
            AddRow(result, egg["USEPOINT"], egg["BASEPOINT"], egg["STATUSPOINT"], egg["RAREPOINT"], FindRemain(egg["HATCH_DT"]), egg["COHESIONITEM"],
                item == null ? string.Empty : Text(item["ITEMIMAGEINDEX"]));
        }
        return Answer(result);
    }

    // Refused when an egg already exists, the points pass the screen's limits (10/15/20, EGGBASE/MAXPOINT in all) or the gold
    // (EGGBASE/GOLD), gene pieces (ITEM000001 × points), enhancement genes (ITEM000002 × points above EGGBASE/BASEPOINT)
    // or the chosen cohesion item are short. The egg hatches after EGG/HATCHSEC seconds.
    DataSet SP_ucFrmEgg_INSERT_UserEgg(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"], cohesion = p["PS_COHESIONITEM"];
        int basePoint = Int(p["PI_BASEPOINT"]), stat = Int(p["PI_STATPOINT"]), rare = Int(p["PI_RAREPOINT"]);
        int use = basePoint + stat + rare, gold = Int(Code("EGGBASE", "GOLD"));
        int enhance = Math.Max(0, use - Int(Code("EGGBASE", "BASEPOINT")));
        DataRow item = CreatureItem(cohesion);
        if (EggOf(user) != null) return Fail("이미 생성 중인 알이 있습니다.");
        if (use <= 0) return Fail("1Point 이상 강화해야 알을 생성할 수 있습니다.");
        if (Math.Min(basePoint, Math.Min(stat, rare)) < 0 || basePoint > 10 || stat > 15 || rare > 20 || use > Int(Code("EGGBASE", "MAXPOINT")))
        {
            return Fail("투자할 수 있는 Point를 넘었습니다.");
        }
        if (GetInfo(user, "GOODS", "GOLD") < gold) return Fail("골드가 부족합니다. (필요 " + gold + ")");
        if (GetInfo(user, "ITEMS", "ITEM000001") < use) return Fail("유전자조각이 부족합니다. (필요 " + use + "개)");
        if (GetInfo(user, "ITEMS", "ITEM000002") < enhance) return Fail("강화유전자가 부족합니다. (필요 " + enhance + "개)");
        if (cohesion != string.Empty && (item == null || Text(item["ITEMKIND"]) != "COHESION" || GetInfo(user, "ITEMS", cohesion) < 1))
        {
            return Fail("응집유전자가 없습니다.");
        }
        AddInfo(user, "GOODS", "GOLD", -gold);
        AddInfo(user, "ITEMS", "ITEM000001", -use);
        AddInfo(user, "ITEMS", "ITEM000002", -enhance);
        if (cohesion != string.Empty) AddInfo(user, "ITEMS", cohesion, -1);
        AddRow(EggTable(), user, use, basePoint, stat, rare, cohesion, FindAfter(Int(Code("EGG", "HATCHSEC", "10"))));
        return Ok("알 생성을 시작했습니다.");
    }

    // Refused while the timer runs. Hatching succeeds when at least one point went into 기초 강화 (BASEPOINT >= 1),
    // else RTN_POSITION 200; the egg (and its cohesion item) is gone either way. The newborn has its species' stats.
    DataSet SP_ucFrmEgg_DELETE_UserEgg(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        DataRow egg = EggOf(user);
        if (egg == null) return CreaturePopup("@ERR", "생성 중인 알이 없습니다.", string.Empty, null);
        int remain = FindRemain(egg["HATCH_DT"]);
        if (remain > 0) return CreaturePopup("@ERR", "아직 부화하지 않았습니다. (남은 시간 " + remain + "초)", string.Empty, null);
        DataRow species = EggSpecies(Text(egg["COHESIONITEM"]), Int(egg["RAREPOINT"]));
        bool hatched = Int(egg["BASEPOINT"]) >= 1;
        EggTable().Rows.Remove(egg);
        if (!hatched) return CreaturePopup("@OK", "부화에 실패했습니다.\\r\\n(기초 강화 Point가 없으면 부화하지 않습니다.)", "200", null);
        AddCreature(user, Text(species["CREATURECODE"]));
        return CreaturePopup("@OK", "[" + Text(species["CREATURENAME"]) + "]이(가) 태어났습니다!", string.Empty, species);
    }

    DataSet SP_pupEggCohesion_UserItem(Dictionary<string, string> p)
    {
        return CreatureKindItems(p["PS_USERID"], "COHESION");
    }
}
