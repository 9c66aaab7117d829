namespace Param.Battle
{
	/// <summary>
	/// クエスト報酬カードリスト
	/// </summary>
	[System.Serializable]
	public class QuestBonusList : JsonParamBase 
	{
        public int card_id;                  //カードID
	}

	/// <summary>
	/// クエストスタート：API
	/// </summary>
	[System.Serializable]
	public class QuestStartData : JsonParamBase
	{
        /// <summary>
        /// There is one entry per reward card, and each entry carries only card_id.
        /// </summary>
        public QuestBonusList[] quest_bonus_list;  //報酬カードリスト
	}
}
