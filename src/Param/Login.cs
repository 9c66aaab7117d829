/*
 * Login bonus data parsed from one server response. BonusMst.parce reads the main record first,
 * then its gift list and its web display info from the same text.
 */
namespace Param
{
    namespace Login
    {
        // データ構造体
        // ログインボーナス関係
        public class BonusMst : JsonParamBase
        {
            public int				api_result;		// 成否
            public int				days;			// 累計日数
            public BonusWebData		web_data;		// Web表示用
            public BonusItem[]		items;			// プレゼント一覧

            /// <summary>
            /// Returns null when the main record fails to parse. Otherwise only element 0 of each
            /// parsed array is used.
            /// </summary>
            public static BonusMst parce(string response) {
                BonusMst[] res_param = null;
                
                if( parce_basic<BonusMst>(out res_param, response, "check_login_bonus") )
                {
                    // プレゼント一覧取得
                    parce_basic<BonusItem>(out res_param[0].items, response, "login_bonus_gift");

                    // web表示情報取得
                    BonusWebData[] web_data = null;
                    // Only the main record's result decides whether null is returned, and the gift
                    // list's parse result is not checked. web_data stays null unless this section
                    // parses.
                    if( parce_basic<BonusWebData>(out web_data, response, "information_data") ) {
                        res_param[0].web_data = web_data[0];
                    }
                }
                else
                {
                    return null;
                }

                return res_param[0];
            }
        }
        
        [System.Serializable]
        public class BonusItem : JsonParamBase
        {
            public int present_type;
            public int value;
        }

        // ウェブ表示情報
        public class BonusWebData : JsonParamBase
        {
            public string url;
        }
    }
}
