/*
 * Plain records for item codes, user item counts and friend invitations, each a JsonParamBase
 * subclass with public fields and no logic. ItemCode nests its rewards as an array of Item
 * entries, and each Item is a present type and a value.
 */
namespace Param
{
    namespace ExCode
    {
        // 配置構造体定義
        public class UserItem : JsonParamBase
        {
            public int item_code_id;
            public int num;
        }
        public class ItemCode : JsonParamBase
        {
            public int	item_code_id;
            public string start_time;
            public string end_time;
            public int	msg_title;
            public int	msg_content;
            public int	limit_num;
            /// <summary>
            /// The rewards the code grants, one Item per present type and value.
            /// </summary>
            public Item[] item_list;
        };
        public class Invite : JsonParamBase
        {
            public int api_result;
            public string friend_id;
        }
        public class InvitedInfo : JsonParamBase
        {
            public string friend_code;
            public int invited_friend_id;
            public int is_invited_gift;
            public int invite_count;
            public int invite_gift_flag;
        }
        public class Item : JsonParamBase
        {
            public int present_type;
            public int value;
        };
    }
}
