// Stand-in for the game's stored procedures: version check codes, accounts (join, login) and the user's goods.
using System;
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

    DataRow LoginUser(string user)
    {
        foreach (DataRow row in Table("USERS", "USERID", "USERNAME", "USERPW", "FIRSTLOGIN", "LASTLOGIN_DT").Rows)
        {
            if (Text(row["USERID"]) == user) return row;
        }
        return null;
    }

    /// <summary>Why a new account cannot take this id or nickname (ids and nicknames compared without case), or null.</summary>
    string LoginJoinRefusal(string user, string name)
    {
        if (user == string.Empty || name == string.Empty) return "아이디와 닉네임을 입력해주세요.";
        foreach (DataRow row in Table("USERS").Rows)
        {
            if (string.Equals(Text(row["USERID"]), user, StringComparison.OrdinalIgnoreCase)) return "이미 사용 중인 아이디입니다.";
            if (string.Equals(Text(row["USERNAME"]), name, StringComparison.OrdinalIgnoreCase)) return "이미 사용 중인 닉네임입니다.";
        }
        return null;
    }

    DataSet SP_ucLOGIN_UserInfo(Dictionary<string, string> p)
    {
        DataTable result = NewTable("INFO_TYPE", "INFO_KEY", "INFO_VALUE");
        foreach (DataRow row in Table("USERINFO", "USERID", "INFO_TYPE", "INFO_KEY", "INFO_VALUE").Rows)
        {
            if (Text(row["USERID"]) == p["PS_USERID"] && Like(Text(row["INFO_TYPE"]), p["PS_INFO_TYPE"]) && Like(Text(row["INFO_KEY"]), p["PS_INFO_KEY"]))
            {
                AddRow(result, row["INFO_TYPE"], row["INFO_KEY"], row["INFO_VALUE"]);
            }
        }
        if (result.Rows.Count == 0 && p["PS_INFO_TYPE"] != "%" && p["PS_INFO_KEY"] != "%") AddRow(result, p["PS_INFO_TYPE"], p["PS_INFO_KEY"], 0);
        return Answer(result);
    }

    // Refused for an unknown id or a wrong password; RTN_MSG is "Y" only on the account's first successful login.
    DataSet SP_ucLOGIN_check(Dictionary<string, string> p)
    {
        DataRow user = LoginUser(p["PS_USERID"]);
        if (user == null) return Fail("존재하지 않는 아이디입니다.");
        if (Text(user["USERPW"]) != p["PS_USERPW"]) return Fail("비밀번호가 맞지 않습니다.");
        string first = Text(user["FIRSTLOGIN"]) == "Y" ? "Y" : "N";
        user["FIRSTLOGIN"] = "N";
        DataTable counter = NewTable("CRETYPE", "ATKCRETYPE", "RATEVALUE");
        foreach (DataRow row in Table("TYPECOUNTER", "CRETYPE", "ATKCRETYPE", "RATEVALUE").Rows)
        {
            AddRow(counter, row["CRETYPE"], row["ATKCRETYPE"], row["RATEVALUE"]);
        }
        DataTable name = NewTable("USERID", "USERNAME");
        AddRow(name, user["USERID"], user["USERNAME"]);
        return Answer(Result("@OK", first), counter, name);
    }

    DataSet SP_ucFrmLogin_UPDATE_LoginTime(Dictionary<string, string> p)
    {
        DataRow user = LoginUser(p["PS_USERID"]);
        if (user == null) return Fail("존재하지 않는 아이디입니다.");
        user["LASTLOGIN_DT"] = Now();
        return Ok(string.Empty);
    }

    DataSet SP_frmJoin_Check(Dictionary<string, string> p)
    {
        string refusal = LoginJoinRefusal(p["PS_USERID"], p["PS_USERNAME"]);
        return refusal == null ? Ok("사용할 수 있습니다.") : Fail(refusal);
    }

    // A new account gets START_INFO goods, START_CREATURE creatures (the first one as its representative) and START_MAIL mails.
    DataSet SP_frmJoin_INSERT_User(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        string refusal = LoginJoinRefusal(user, p["PS_USERNAME"]);
        if (refusal == null && p["PS_USERPW"] == string.Empty) refusal = "비밀번호를 입력해주세요.";
        if (refusal != null) return Fail(refusal);
        AddRow(Table("USERS", "USERID", "USERNAME", "USERPW", "FIRSTLOGIN", "LASTLOGIN_DT"), user, p["PS_USERNAME"], p["PS_USERPW"], "Y", "");
        foreach (DataRow row in Table("START_INFO", "INFO_TYPE", "INFO_KEY", "INFO_VALUE").Rows)
        {
            AddInfo(user, Text(row["INFO_TYPE"]), Text(row["INFO_KEY"]), Int(row["INFO_VALUE"]));
        }
        string representative = "1";
        foreach (DataRow row in Table("START_CREATURE", "CREATURECODE").Rows)
        {
            AddCreature(user, Text(row["CREATURECODE"]))["BATTLESEQ"] = representative;
            representative = string.Empty;
        }
        foreach (DataRow row in Table("START_MAIL", "MAILTITLE", "MAILCONTENTS", "INFO_TYPE", "INFO_KEY", "INFO_VALUE").Rows)
        {
            MailSend(user, Text(row["MAILTITLE"]), Text(row["MAILCONTENTS"]), Text(row["INFO_TYPE"]), Text(row["INFO_KEY"]), Int(row["INFO_VALUE"]));
        }
        return Ok("계정이 생성되었습니다.");
    }
}
