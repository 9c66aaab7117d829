/*
 * One owned card: master id, per-user id, EXP, leader skill state and limit-break level.
 */
namespace Param.CardList{

	/// ポケットカード情報
	[System.Serializable]
	public class CardPocketData : JsonParamBase
	{
		public int card_id;                  //カードID
		public int user_card_id;             //ユーザーカードID
		public int card_exp;                 //カード経験値
		public int leader_skill;             //リーダースキル能力発動
        public int limit_level;              //限界突破レベル
	}
}
