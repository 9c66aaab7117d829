/*
 * One help entry: an id, a name value and two integer arrays.
 */
namespace Param {
    namespace Help {
        [System.Serializable]
        public class HelpData : JsonParamBase {
            public int help_id;
            public int b_name;
            public int[] array_s_name;
            public int[] array_s_msg;
        }
    }
}
