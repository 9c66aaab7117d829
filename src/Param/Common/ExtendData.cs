/*
 * Generic extension parameters: nine integer flags and five strings. Named accessors map a few of
 * them to meanings. Any flag value other than 1 reads as false through the boolean properties.
 */
namespace Param.Common{
    ///<summary>
    ///拡張パラメータのデータ構造
    ///</summary>
    public class ExtendData : JsonParamBase{
        public int flg01;
        public int flg02;
        public int flg03;
        public int flg04;
        public int flg05;
        public int flg06;
        public int flg07;
        public int flg08;
        public int flg09;
        /// <summary>
        /// The regular connect time is stored in flg03.
        /// </summary>
        public int getRegularConnectTime() {
            return flg03;
        }

        public string text01;
        public string text02;
        public string text03;
        public string text04;
        public string text05;

        /// <summary>
        /// Only an exact 1 counts as true, so 0, 2 or a negative value all give false.
        /// </summary>
        public bool IsJudgeIOS { get { return flg01 == 1; } }
        public bool IsInterceptLobi { get { return flg02 == 1; } }
        /// <summary>
        /// text01, text03 and text04 are exposed as URLs; text02 and text05 have no accessor here.
        /// </summary>
        public string OfficialURL { get { return text01; } }
        public string PolicyURL { get { return text03; } }
        public string InformationURL { get { return text04; } }
    }
}
