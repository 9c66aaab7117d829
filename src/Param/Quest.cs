/*
 * Quest, NPC, area and event master records. Only QuestData has behaviour: getOpenArg reads an
 * unlock parameter from the flat array_open_p, treating it as rows of OPEN_ARG_NUM values per id.
 * QuestEventData extends Param.Common.EventDate rather than JsonParamBase, and QuestTreasureData
 * has no fields of its own.
 */
using Param;
using System;
using UnityEngine;

namespace Param
{
	namespace Quest
	{
		// データ構造体
		
		[Serializable]
		public class QuestData : JsonParamBase {
            /// <summary>
            /// Row width of array_open_p: each id owns this many consecutive entries.
            /// </summary>
            public const int OPEN_ARG_NUM = 2;

			public bool		is_first;			// 初回登場か
			public int		quest_id;			// ユニークID
			public int		point_id;			// ポイントID
			public int		area_id;			// エリアID
			public int		quest_name_id;		// クエスト名ID
			public int		caption_id;			// クエストの説明ID
			public float	apper_rate;			// イベント出現率
			public int		rare;				// レアリティ
			public float	treasure_show_rate;	// 宝箱出現確率
			public int		treasure_group_id;	// 宝箱グループID
			public int		use_cost;			// コスト消費

			public bool is_open_r;
			public bool is_open_g;
			public bool is_open_b;	// 勢力
			public int[] array_open;			// 開放条件
			public int[] array_open_p;			// 開放条件の話数　第２引数がID、第３引数が話数　idx = ($1{ID} * 2) + $2{index})

            public int getOpenArg(int id, int idx)
            {
                // This is a flat row-major index; for example, id 3 with idx 1 gives 3*2+1 = 7.
                int arg = id * OPEN_ARG_NUM + idx;
                // Any exception is caught here, such as an index past the end or a null array.
                try {
                    return array_open_p[arg];
                } catch(Exception e) {
                    Debug.LogWarning("[data error!] Unknown Quest Data (OpenArg)  - Quest ID :  " + quest_id + "," + arg + ":" + e );
                    // The warning names the quest and the computed index, and 0 is returned as the
                    // value.
                    return 0;
                }
            }
		}

		[Serializable]
		public class QuestNPC : JsonParamBase {
			public int		quest_id;			// クエストID（カラムは後付け）
			public int		chara_name_id;		// キャラ名ID
			public int		ai_change_turn;		// AI変更ターン
			public int		skill_use_turn_from;	// スキル発動ターン（何ターン目から何ターン目の間に使うのか）
			public int		skill_use_turn_to;	// スキル発動ターン（何ターン目から何ターン目の間に使うのか）
			public int		leader_card;		// リーダーカードID
			public int		faction;			// 勢力
			public int		hp;					// HP
			public int		lv;					// レベル
			public int		base_attack;		// 基礎攻撃力

			public int[] array_card_id;	// カードID
			public int[] array_card_lv;	// カードレベル
			public bool[] array_is_useskill;	// スキル解放
		}

        [Serializable]
        public class AreaData : JsonParamBase{
            public int     area_id;                        // エリアディクショナリのキー

            // エリアアドバンス中に使用するパラメータ
            public int area_name_id;                   // エリア名の参照先のキー
            public int caption_id;                     // エリアの説明書きの参照先キー
            public int area_type;                      // エリアの行先が決まっているかどうか 0: ランダム 1: 固定
            public int area_clear;						// エリアクリアフラグ
            public bool   is_first_open;				// 最初に開放されたエリアかどうか

            // イベント関係のキー
            public int open_event_id;                   // このエリアを開いたときの再生されるイベントのキー
            public int area_in_event_id;                // エリアに到達したときに起動されるイベントのキー
            public int clear_event_id;                  // このエリアをクリアしたときに起動されるイベントのキー

            // 到達クリアする条件
            public int[]   array_area_clear_param;      // 条件に関するパラメータ　パターン数と一致

            // ポイントを開放するための条件
            // 勢力開放機能のフラグ
            public bool is_open_r;
            public bool is_open_g;
            public bool is_open_b;	// 勢力

            // 待ち時間短縮系フラグ
            public bool high_atk_faction_r;
            /// <summary>
            /// Each faction flag has its own float value beside it, and r, g and b follow the same
            /// pattern.
            /// </summary>
            public float high_atk_faction_r_val;
            public bool high_atk_faction_g;
            public float high_atk_faction_g_val;
            public bool high_atk_faction_b;
            public float high_atk_faction_b_val;
            
            // カードによる待ち時間短縮
            public int[] array_high_atk_card_id;
            /// <summary>
            /// Float values for the card ids listed just above; the two arrays sit side by side.
            /// </summary>
            public float[] array_high_atk_card_val;
        }

		[Serializable]
		public class QuestEventData : Param.Common.EventDate  {
			// クエスト用固有パラメータ
			public int		event_id;
			public int		event_eff;			// エフェクト展開情報
			public int[]	array_event_eff_p;		// エフェクト展開パラメータ
			public int[]	array_open;
			public int[]	array_open_param1;
			public int[]	array_open_param2;
		}


		/// <summary>
		/// Holds no fields beyond those JsonParamBase provides.
		/// </summary>
		[Serializable]
		public class QuestTreasureData : JsonParamBase {
		}
    
        // クエストクリア後に獲得できるカードと最大強化値としてあげる可能性のあるカードIDとユーザー最大強化値を持った構造体
        [Serializable]
        public class QuestDropCard : JsonParamBase {
            public int card_id;  // 獲得できるカードID
            public int user_card_id;  // ユーザーカードID
        }
	}
}
