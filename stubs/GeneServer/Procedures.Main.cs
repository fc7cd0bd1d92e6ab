// Stand-in for the game's stored procedures: main screen (notices, menu lights, chat), mail, quests, daily check, ranking.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

public partial class GeneServer
{
    DataRow MainItem(string code)
    {
        return Table("ITEM", "ITEMCODE", "ITEMNAME", "ITEMIMAGEINDEX", "ITEMDESC").Rows.Cast<DataRow>().FirstOrDefault(r => Text(r["ITEMCODE"]) == code);
    }

    string MainRewardName(string type, string key)
    {
        DataRow item = type == "ITEMS" ? MainItem(key) : null;
        if (item != null) return Text(item["ITEMNAME"]);
        switch (key)
        {
            case "GOLD": return "골드";
            case "MNY": return "다이아";
            case "FINDER": return "탐색기";
            case "LOVEBAG": return "애정가방";
            case "CREABAG": return "크리처가방";
            case "EXPER": return "경험치";
            default: return key;
        }
    }

    string MainItemImage(string key)
    {
        DataRow item = MainItem(key);
        return item == null ? string.Empty : Text(item["ITEMIMAGEINDEX"]);
    }

    DataTable MailTable() { return Table("USERMAIL", "USERID", "MAILNO", "MAILTITLE", "MAILCONTENTS", "INFO_TYPE", "INFO_KEY", "INFO_VALUE", "INSERT_DT"); }

    DataTable MainChatTable() { return Table("MAIN_CHAT", "CHATNO", "USERID", "CHATCONTENTS", "INSERT_DT"); }

    DataTable MainBattleTable() { return Table("BATTLEHISTORY", "USERID", "BATTLESEQ", "BATTLEFIELD", "ENEMYUSERID", "ENEMYCREATURENO", "BATTLERESULT", "BATTLETIME", "WEATHERCODE", "INSERT_DT"); }

    DataTable CheckHistoryTable() { return Table("CHECK_HISTORY", "USERID", "CHECKTYPE", "CHECKCODE", "CHECK_DT"); }

    /// <summary>Sends a user a mail with one attachment (INFO_TYPE/INFO_KEY × INFO_VALUE).</summary>
    void MailSend(string user, string title, string contents, string type, string key, long value)
    {
        DataTable mails = MailTable();
        int next = mails.Rows.Cast<DataRow>().Select(r => Int(r["MAILNO"])).DefaultIfEmpty(0).Max() + 1;
        AddRow(mails, user, next, title, contents, type, key, value, Now());
    }

    DataSet SP_COMMON_NOTICE(Dictionary<string, string> p)
    {
        DataTable result = NewTable("NOTICETYPE", "NOTICECONTENTS");
        DataRow notice = Table("NOTICE", "NOTICETYPE", "NOTICECONTENTS").Rows.Cast<DataRow>().LastOrDefault(r => Text(r["NOTICETYPE"]) == p["PS_NOTICETYPE"]);
        if (notice != null) AddRow(result, notice["NOTICETYPE"], notice["NOTICECONTENTS"]);
        return Answer(result);
    }

    DataSet SP_frmMain_MenuStatus(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        DataTable mail = NewTable("MAIL");
        AddRow(mail, MailTable().Rows.Cast<DataRow>().Any(r => Text(r["USERID"]) == user) ? "Y" : "N");
        DataTable quest = NewTable("QUEST");
        AddRow(quest, QuestOpen(user).Any(q => QuestDone(user, q) >= Int(q["QUESTGOAL"])) ? "Y" : "N");
        DataTable check = NewTable("DAYCHECK");
        AddRow(check, !CheckedToday(user) && CheckNext(user) != null ? "Y" : "N");
        return Answer(mail, quest, check);
    }

    DataSet SP_ucFrmMain_Chat(Dictionary<string, string> p)
    {
        DataTable result = NewTable("USERID", "CHATCONTENTS", "INSERT_DT");
        DataTable chat = MainChatTable();
        foreach (DataRow row in chat.Rows.Cast<DataRow>().OrderBy(r => Int(r["CHATNO"])).Skip(Math.Max(0, chat.Rows.Count - 20)))
        {
            AddRow(result, row["USERID"], row["CHATCONTENTS"], row["INSERT_DT"]);
        }
        return Answer(result);
    }

    // Costs CHAT/GOLD gold; refused (the client shows nothing) when the gold is short or the text empty.
    DataSet SP_ucFrmMain_INSERT_Chat(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        int price = Int(Code("CHAT", "GOLD", "10"));
        if (p["PS_CHATCONTENTS"].Trim() == string.Empty) return Fail("내용을 입력해주세요.");
        if (GetInfo(user, "GOODS", "GOLD") < price) return Fail("골드가 부족합니다.");
        AddInfo(user, "GOODS", "GOLD", -price);
        DataTable chat = MainChatTable();
        AddRow(chat, chat.Rows.Cast<DataRow>().Select(r => Int(r["CHATNO"])).DefaultIfEmpty(0).Max() + 1, user, p["PS_CHATCONTENTS"], Now());
        return Ok(string.Empty);
    }

    DataSet SP_ucFrmMail_UserMail(Dictionary<string, string> p)
    {
        DataTable result = NewTable("MAILNO", "INSERT_DT", "MAILTITLE", "MAILCONTENTS", "INFO_TYPE", "INFO_KEY", "INFO_VALUE", "ITEMNAME", "ITEMIMAGEINDEX");
        DataTable mails = MailTable();
        foreach (DataRow row in mails.Rows.Cast<DataRow>().Where(r => Text(r["USERID"]) == p["PS_USERID"]).OrderByDescending(r => Int(r["MAILNO"])))
        {
            string type = Text(row["INFO_TYPE"]), key = Text(row["INFO_KEY"]);
            AddRow(result, row["MAILNO"], row["INSERT_DT"], row["MAILTITLE"], row["MAILCONTENTS"], type, key, row["INFO_VALUE"], MainRewardName(type, key), MainItemImage(key));
        }
        return Answer(result);
    }

    // Refused when no mail of the user has that MAILNO and INSERT_DT (already received).
    DataSet SP_ucFrmMail_UPDATE_Receive02(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        DataRow mail = MailTable().Rows.Cast<DataRow>().FirstOrDefault(r => Text(r["USERID"]) == user && Text(r["MAILNO"]) == p["PS_MAILNO"] && Text(r["INSERT_DT"]) == p["PS_INSERT_DT"]);
        if (mail == null) return Fail("이미 수령했거나 없는 메일입니다.");
        string type = Text(mail["INFO_TYPE"]), key = Text(mail["INFO_KEY"]), value = Text(mail["INFO_VALUE"]);
        AddInfo(user, type, key, Int(value));
        mail.Delete();
        return Ok(MainRewardName(type, key) + " " + value + " 획득");
    }

    /// <summary>The quests (QUEST master) the user has not completed yet.</summary>
    IEnumerable<DataRow> QuestOpen(string user)
    {
        DataTable history = Table("QUEST_HISTORY", "USERID", "QUESTCODE", "INSERT_DT");
        return Table("QUEST", "QUESTCODE", "QUESTDESC", "QUESTKIND", "QUESTGOAL", "REWARDITEMCODE", "REWARDITEMQTY").Rows.Cast<DataRow>()
            .Where(q => !history.Rows.Cast<DataRow>().Any(h => Text(h["USERID"]) == user && Text(h["QUESTCODE"]) == Text(q["QUESTCODE"]))).ToList();
    }

    /// <summary>A quest's progress from the state: creatures owned, chat lines, battles won, attendance days.</summary>
    int QuestDone(string user, DataRow quest)
    {
        switch (Text(quest["QUESTKIND"]))
        {
            case "CREATURE": return Table("USERCREATURE", "USERID").Rows.Cast<DataRow>().Count(r => Text(r["USERID"]) == user);
            case "CHAT": return MainChatTable().Rows.Cast<DataRow>().Count(r => Text(r["USERID"]) == user);
            case "WIN": return MainBattleTable().Rows.Cast<DataRow>().Count(r => Text(r["USERID"]) == user && Text(r["BATTLERESULT"]) == "WIN");
            case "CHECK": return CheckHistoryTable().Rows.Cast<DataRow>().Count(r => Text(r["USERID"]) == user);
            default: return 0;
        }
    }

    static string QuestRewardType(string code)
    {
        return code == "EXPER" ? "STATUS" : code.StartsWith("ITEM", StringComparison.Ordinal) ? "ITEMS" : "GOODS";
    }

    DataSet SP_ucFrmQuest_Search(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        DataTable result = NewTable("QUESTCODE", "QUESTDESC", "REWARDITEMCODE", "REWARDITEMQTY", "ITEMNAME", "ITEMIMAGEINDEX", "COMPLETEFLAG");
        foreach (DataRow quest in QuestOpen(user))
        {
            string code = Text(quest["REWARDITEMCODE"]);
            int done = Math.Min(QuestDone(user, quest), Int(quest["QUESTGOAL"]));
            AddRow(result, quest["QUESTCODE"], Text(quest["QUESTDESC"]) + "\\r\\n(" + done + "/" + Text(quest["QUESTGOAL"]) + ")", code, quest["REWARDITEMQTY"],
                MainRewardName(QuestRewardType(code), code), MainItemImage(code), done >= Int(quest["QUESTGOAL"]) ? "Y" : "N");
        }
        return Answer(result);
    }

    // Refused for an unknown or already completed quest, or while its goal is not reached.
    DataSet SP_ucFrmQuest_INSERT_QuestHistory(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        DataRow quest = Table("QUEST", "QUESTCODE").Rows.Cast<DataRow>().FirstOrDefault(q => Text(q["QUESTCODE"]) == p["PS_QUESTCODE"]);
        if (quest == null) return Fail("없는 퀘스트입니다.");
        if (!QuestOpen(user).Contains(quest)) return Fail("이미 완료한 퀘스트입니다.");
        int done = QuestDone(user, quest);
        if (done < Int(quest["QUESTGOAL"])) return Fail("아직 조건을 달성하지 못했습니다. (" + done + "/" + Text(quest["QUESTGOAL"]) + ")");
        string code = Text(quest["REWARDITEMCODE"]);
        AddInfo(user, QuestRewardType(code), code, Int(quest["REWARDITEMQTY"]));
        AddRow(Table("QUEST_HISTORY"), user, quest["QUESTCODE"], Now());
        return Ok(MainRewardName(QuestRewardType(code), code) + " " + Text(quest["REWARDITEMQTY"]) + " 획득");
    }

    bool CheckedToday(string user)
    {
        return CheckHistoryTable().Rows.Cast<DataRow>().Any(r => Text(r["USERID"]) == user && Text(r["CHECK_DT"]) == Today());
    }

    bool CheckClaimed(string user, DataRow day)
    {
        return CheckHistoryTable().Rows.Cast<DataRow>().Any(r => Text(r["USERID"]) == user && Text(r["CHECKCODE"]) == Text(day["CHECKCODE"]));
    }

    /// <summary>The first attendance day (CHECKDAY master, in seed order) the user has not claimed, or null.</summary>
    DataRow CheckNext(string user)
    {
        return Table("CHECKDAY", "CHECKTYPE", "CHECKCODE", "CHECKNAME", "INFO_TYPE", "INFO_KEY", "INFO_VALUE").Rows.Cast<DataRow>().FirstOrDefault(d => !CheckClaimed(user, d));
    }

    DataSet SP_ucFrmCHECK_UserCheck(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        DataRow next = CheckedToday(user) ? null : CheckNext(user);
        DataTable result = NewTable("CHECKCODE", "CHECKNAME", "INFO_TYPE", "INFO_KEY", "INFO_VALUE", "ITEMNAME", "ITEMIMAGEINDEX", "RECEIVEFLAG", "TODAY_RECEIVEFLAG");
        foreach (DataRow day in Table("CHECKDAY", "CHECKTYPE", "CHECKCODE").Rows.Cast<DataRow>().Where(d => Like(Text(d["CHECKTYPE"]), p["PS_CHECKTYPE"])))
        {
            string type = Text(day["INFO_TYPE"]), key = Text(day["INFO_KEY"]);
            AddRow(result, day["CHECKCODE"], day["CHECKNAME"], type, key, day["INFO_VALUE"], MainRewardName(type, key), MainItemImage(key),
                CheckClaimed(user, day) ? "Y" : "N", day == next ? "Y" : "N");
        }
        return Answer(result);
    }

    // Gives the next unclaimed day's reward; refused when today is already claimed or every day is.
    DataSet SP_ucFrmCheck_INSERT_Check(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        if (CheckedToday(user)) return Fail("오늘은 이미 출석체크를 했습니다. 내일 다시 와주세요.");
        DataRow day = CheckNext(user);
        if (day == null || !Like(Text(day["CHECKCODE"]), p["PS_CHECKCODE"])) return Fail("받을 수 있는 출석 보상이 없습니다.");
        string type = Text(day["INFO_TYPE"]), key = Text(day["INFO_KEY"]);
        AddInfo(user, type, key, Int(day["INFO_VALUE"]));
        AddRow(CheckHistoryTable(), user, day["CHECKTYPE"], day["CHECKCODE"], Today());
        return Ok(MainRewardName(type, key) + " " + Text(day["INFO_VALUE"]) + " 획득");
    }

    // T0 = header, T1/T2 = the caller's row and the battle ranking (wins: own WIN plus the opponents' LOSE), T3/T4 = the caller's best creature and the creature ranking.
    DataSet SP_ucFrmRank_Search(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        List<DataRow> owned = Table("USERCREATURE", "USERID", "CREATURENO", "CREATURECODE", "HP", "ATK", "DEF", "SPD", "INT", "FATIGUE", "BATTLESEQ").Rows.Cast<DataRow>().ToList();
        List<DataRow> battles = MainBattleTable().Rows.Cast<DataRow>().ToList();
        Dictionary<string, string> names = Table("USERS", "USERID", "USERNAME").Rows.Cast<DataRow>().ToDictionary(r => Text(r["USERID"]), r => Text(r["USERNAME"]));
        var battlers = names.Keys
            .Where(u => battles.Any(b => Text(b["USERID"]) == u) || owned.Any(c => Text(c["USERID"]) == u && Text(c["BATTLESEQ"]) == "1"))
            .Select(u => new { User = u, Cnt = battles.Count(b => Text(b["USERID"]) == u && Text(b["BATTLERESULT"]) == "WIN" || Text(b["ENEMYUSERID"]) == u && Text(b["BATTLERESULT"]) == "LOSE") })
            .OrderByDescending(x => x.Cnt).ThenBy(x => names[x.User]).ToList();
        var creatures = owned.Where(c => names.ContainsKey(Text(c["USERID"])) && Species(Text(c["CREATURECODE"])) != null)
            .Select(c => new { User = Text(c["USERID"]), Stat = Int(c["HP"]) + Int(c["ATK"]) + Int(c["DEF"]) + Int(c["SPD"]) + Int(c["INT"]), Img = Species(Text(c["CREATURECODE"]))["CREATUREIMGINDEX"] })
            .OrderByDescending(x => x.Stat).ToList();
        DataTable header = NewTable("RANK_DT", "USERCOUNT");
        AddRow(header, Now(), names.Count);
        DataTable mine = NewTable("RANKING", "USERNAME", "CNT"), battle = mine.Clone();
        DataTable mineCreature = NewTable("RANKING", "USERNAME", "STAT", "CREATUREIMGINDEX"), creature = mineCreature.Clone();
        for (int i = 0; i < battlers.Count; i++)
        {
            int rank = battlers.Count(x => x.Cnt > battlers[i].Cnt) + 1;
            if (i < 20) AddRow(battle, rank, names[battlers[i].User], battlers[i].Cnt);
            if (battlers[i].User == user) AddRow(mine, rank, names[user], battlers[i].Cnt);
        }
        for (int i = 0; i < creatures.Count; i++)
        {
            if (i < 10) AddRow(creature, i + 1, names[creatures[i].User], creatures[i].Stat, creatures[i].Img);
            if (creatures[i].User == user && mineCreature.Rows.Count == 0) AddRow(mineCreature, i + 1, names[user], creatures[i].Stat, creatures[i].Img);
        }
        return Answer(header, mine, battle, mineCreature, creature);
    }
}
