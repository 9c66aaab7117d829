/*
 * Quest result payloads. InQuestResultData holds the area, quest, evaluation id, bonus roulette
 * stop positions, next tutorial step and state values. OutQuestResultData holds the growth points,
 * EXP and leader-card flag that come back.
 */
namespace Param.Battle
{
	/// <summary>
	/// インゲーム：クエストリザルト
	/// </summary>
	[System.Serializable]
	public class InQuestResultData : JsonParamBase
	{
		public int   area_id;             //エリアID
		public int   quest_id;            //クエストID
		public int   drop_leader_card_rate; //リーダーカードドロップ確率
		public int   result_id;             //取得した勝利時の評価ID
		public int[] bounus_idxs;            //ボーナスルーレットで止まったルーレットの中で止まった場所
		public int   next_tutorial_step;    //次のチュートリアルステップ
		public int   drop_leadercard_rate;
		public int   area_state;
		public int   point_state;
	}

	/// <summary>
	/// OUT：クエストリザルト
	/// </summary>
	[System.Serializable]
	public class OutQuestResultData : JsonParamBase
	{
		public int   growth_point;           //取得したGrowthPoint
		public int   user_exp;               //ユーザーの取得EXP
		public int   is_get_leader_card;     //リーダー取得フラグ
	}
}
