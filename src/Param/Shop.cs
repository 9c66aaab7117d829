/*
 * Shop catalogue rows. Crystal items carry a present type and value at a price; jewel items carry
 * a string product id with an item amount.
 */
namespace Param
{
    namespace Shop {

        // クリスタルショップ1アイテム分情報
        public class CrystalShopItem : JsonParamBase {
            public int shop_list_id;
			public int price;
            public int present_type;
            public int value;
        }

        // ジュエルショップ1アイテム分情報
        public class JewelShopItem : JsonParamBase {
            public string product_id;
            public int item_value;
            public int price;
        }
    }
}
