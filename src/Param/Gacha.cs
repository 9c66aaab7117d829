/*
 * Data records for gacha definitions and results. GachaMst nests its box contents as GachaBoxCard
 * entries, and a GachaResult reports one drawn card.
 */
namespace Param
{
    namespace Gacha
    {
        // ガチャ結果構造体
        public class GachaResult : JsonParamBase {
            public int card_id;
            public int user_card_id;
            public bool is_new;
        }

        [System.Serializable]
        public class GachaBoxCard : JsonParamBase {
            public int card_id;
            public int is_acquisition;
        }

        // ガチャ構造体
        [System.Serializable]
        public class GachaMst : JsonParamBase {
            public int gacha_id;
            public string start_time;
            public string end_time;
            public int consume;
            public int gacha_type;
            public int assetbundle_id;
            public int sub_assetbundle_id;
            /// <summary>
            /// bulk_num and bulk_consume give a separate count and cost, apart from the single
            /// consume value.
            /// </summary>
            public int bulk_num;
            public int bulk_consume;
            public GachaBoxCard[] box_gacha_data;
        }
    }
}
