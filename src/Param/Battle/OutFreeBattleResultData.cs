namespace Param.Battle
{
	/// <summary>
	/// OUT：フリーバトルリザルト
	/// </summary>
	[System.Serializable]
	public class OutFreeBattleResultData : JsonParamBase
	{
		/// <summary>
		/// Values are as the server returns them; level and EXP are totals after the battle, per
		/// the field comments.
		/// </summary>
		public int growth_point;        //取得した GrowthPoint
		public int user_level;          //ユーザーの取得後の Level
		public int user_exp;            //ユーザーの取得後のEXP
        public int next_exp;            //次のレベルに到達するために必要な経験値
        /// <summary>
        /// Both friend fields are ints, not bools, so callers compare them against numbers.
        /// </summary>
        public int is_friend;           //初フレンド済
        public int is_add_friend;       //初フレンド結果
        public int max_friend_num;      //フレンド最大数
        public int total_friend_num;    //フレンド数
	}
}
