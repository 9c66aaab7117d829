/*
 * Records one card id and whether the user has obtained it.
 */
namespace Param.CardList{

	/// 所持カードリスト
	[System.Serializable]
	public class CardListData : JsonParamBase
	{
        public int card_id;                   // カードID
		public int is_get_card;               // 入手済みフラグ	0:未入手、1:入手済み
	}
}
