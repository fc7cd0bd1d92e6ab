// Stand-in for the game's stored procedures: the diamond shop, the money shop and the item list.
using System.Collections.Generic;
using System.Data;
using System.Linq;

public partial class GeneServer
{
    DataSet SP_ucFrmShop_ShopInfoUser(Dictionary<string, string> p)
    {
        DataTable result = NewTable("SHOPNO", "SHOPTITLE", "SHOPCONTENTS", "ITEMPRICE", "INFO_TYPE", "INFO_KEY", "ITEMIMAGEINDEX");
        foreach (DataRow row in Table("SHOP", "SHOPNO", "SHOPTITLE", "SHOPCONTENTS", "ITEMPRICE", "INFO_TYPE", "INFO_KEY", "INFO_VALUE").Rows)
        {
            AddRow(result, row["SHOPNO"], row["SHOPTITLE"], row["SHOPCONTENTS"], row["ITEMPRICE"], row["INFO_TYPE"], row["INFO_KEY"], MainItemImage(Text(row["INFO_KEY"])));
        }
        return Answer(result);
    }

    // Costs ITEMPRICE diamonds (MNY) for INFO_VALUE of the goods; refused when the diamonds are short
    // or an item stack would pass 999 (the egg screen cannot read larger counts).
    DataSet SP_ucFrmShop_INSERT_Purchase(Dictionary<string, string> p)
    {
        string user = p["PS_USERID"];
        DataRow shop = Table("SHOP", "SHOPNO").Rows.Cast<DataRow>().FirstOrDefault(r => Text(r["SHOPNO"]) == p["PS_SHOPNO"]);
        if (shop == null) return Fail("없는 상품입니다.");
        string type = Text(shop["INFO_TYPE"]), key = Text(shop["INFO_KEY"]);
        int price = Int(shop["ITEMPRICE"]), qty = Int(shop["INFO_VALUE"]);
        if (GetInfo(user, "GOODS", "MNY") < price) return Fail("다이아가 부족합니다. (필요 " + price + ")");
        if (type == "ITEMS" && GetInfo(user, type, key) + qty > 999) return Fail("더 이상 보관할 수 없습니다. (최대 999)");
        AddInfo(user, "GOODS", "MNY", -price);
        AddInfo(user, type, key, qty);
        return Ok(MainRewardName(type, key) + " " + qty + " 획득");
    }

    // Credits the product's diamonds; refused for a product id not in MNYSHOP or a transaction id seen before.
    DataSet SP_MnyShop_INSERT_Purchase02(Dictionary<string, string> p)
    {
        DataRow product = Table("MNYSHOP", "PRODUCTID", "MNY").Rows.Cast<DataRow>().FirstOrDefault(r => Text(r["PRODUCTID"]) == p["PS_SHOPNO"]);
        if (product == null) return Fail("알 수 없는 상품입니다.");
        DataTable history = Table("MNYSHOP_HISTORY", "USERID", "PRODUCTID", "TRANSACTIONID", "INSERT_DT");
        if (p["PS_TRANSACTIONID"] == string.Empty) return Fail("결제 정보가 없습니다.");
        if (history.Rows.Cast<DataRow>().Any(r => Text(r["TRANSACTIONID"]) == p["PS_TRANSACTIONID"])) return Fail("이미 처리된 결제입니다.");
        AddInfo(p["PS_USERID"], "GOODS", "MNY", Int(product["MNY"]));
        AddRow(history, p["PS_USERID"], product["PRODUCTID"], p["PS_TRANSACTIONID"], Now());
        return Ok("다이아 " + Text(product["MNY"]) + " 지급");
    }

    DataSet SP_ucFrmITEM_UserItem(Dictionary<string, string> p)
    {
        DataTable result = NewTable("ITEMCODE", "ITEMNAME", "ITEMDESC", "ITEMIMAGEINDEX", "ITEMKIND", "INFO_VALUE");
        foreach (DataRow row in Table("USERINFO", "USERID", "INFO_TYPE", "INFO_KEY", "INFO_VALUE").Rows.Cast<DataRow>().OrderBy(r => Text(r["INFO_KEY"])))
        {
            DataRow item = MainItem(Text(row["INFO_KEY"]));
            if (Text(row["USERID"]) == p["PS_USERID"] && Like(Text(row["INFO_TYPE"]), p["PS_INFO_TYPE"]) && Int(row["INFO_VALUE"]) > 0 && item != null)
            {
                AddRow(result, item["ITEMCODE"], item["ITEMNAME"], item["ITEMDESC"], item["ITEMIMAGEINDEX"], item["ITEMKIND"], row["INFO_VALUE"]);
            }
        }
        return Answer(result);
    }
}
