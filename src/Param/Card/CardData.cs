/*
 * Card master records. CardDrawData holds two texture rectangles per card. CardData holds stats,
 * prices and linked ids, plus two small predicates. CardExpData, CardAttackData and CardHPData
 * hold per-level integer arrays.
 */
namespace Param.Card {

    /// <summary>
    /// Each rectangle is given as x, y, width and height: one set prefixed card_ and one prefixed
    /// point_.
    /// </summary>
    public class CardDrawData : JsonParamBase {
        public int card_id;

		public float card_uv_x;
		public float card_uv_y;
		public float card_uv_w;
		public float card_uv_h;

		public float point_uv_x;
		public float point_uv_y;
		public float point_uv_w;
		public float point_uv_h;

	}

    public class CardData : JsonParamBase {

		public int card_id;                   //カードID
		public int visible_id;                //表示用ID
		public int cost;                      //カードのコスト
		public int name_msg_id;               //カードの名前ID
		public int info_msg_id;               //カードのフレーバーテキスト
		public int artist_msg_id;             //カードの絵師さん
		public int hp;                        //体力
        public int rarity;                    //レアリティ
		public int sell_price;                //売却金額
		public int sort_id;                   //入手順番
		public string img_id;                 //画像ID
		public int faction;                   //勢力ID
		public int leader_skill;              //リーダー発動画像ID
		public int action_skill;              //アクティブ発動画像ID
		public int action_combo;              //アクティブ発動コンボID
		public int card_exp_data_id;          //表示用EXPID
		public int card_hp_data_id;           //表示用HPID
		public int card_attack_data_id;       //表示用アタックID
		public int open_action_lv;            //開くのに必要なレベル
		public int open_leader_lv;            //開放開始レベル
		public int combination_price;         //合成の際の価格
		public int re_summon_price;           //合成の際の価格
		public int break_point;               //ブレイク用ポイント数
		public int atk;                       //カードの攻撃力(アクティブスキルの合成プログラムに使います)

        /// <summary>
        /// A card is breakable only when break_point is positive, so zero or a negative value both
        /// read as not breakable.
        /// </summary>
        public bool isBreak(){
			return break_point > 0 ;
		}

		/// <summary>
		/// An action_combo of 0 or below means the card uses no active combo.
		/// </summary>
		public bool isUseActionCombo(){
			return action_combo > 0;
		}
	}

	/// <summary>
	/// A level plus an integer array of values for that level.
	/// </summary>
	public class CardExpData : JsonParamBase	{
		public int level;                     // レベル
		public int[] array_exp;              // レベル対応の値
	}

	/// <summary>
	/// Attack and HP tables share one shape: a level plus an add array and a factor array.
	/// </summary>
	public class CardAttackData  : JsonParamBase	{
		public int level;                     //レベル
		public int[] array_add;              //配列：追加分
		public int[] array_fac;              //配列：係数
	}

	public class CardHPData : JsonParamBase {
		public int level;                     //レベル
		public int[] array_add;              //配列：追加分
		public int[] array_fac;              //配列：係数
	}
}
