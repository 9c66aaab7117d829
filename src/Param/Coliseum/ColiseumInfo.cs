/*
 * Models coliseum state from one server response. ColiseumInfo.parce reads four named arrays out
 * of the response string, flattens the first master entry into id, count and time fields, keeps
 * the coliseum and user-record arrays, and keeps the first web entry. Every per-type query goes
 * through getUserData, which scans user_coliseum_record for a matching coliseum_type, and returns
 * false, 0 or Invalid when no record matches. eResultType names the 0 and 1 that the
 * winning-streak checks compare before_result against.
 */
namespace Param.Coliseum {
	/// コロシアム情報
	[System.Serializable]
    public class ColiseumInfo {

		//コロシアムマスターデータ（現在開催中のコロシアムのみ）
		public int coliseum_id;		//コロシアム定義ID
		public int coliseum_holding_count;	//開催回数
		public string coliseum_open_time;	//開始時間
		public string coliseum_close_time;	//終了時間
		//コロシアムごとの詳細データ
        public ColiseumData[] coliseum_list;	//現在開催中のコロシアムごとのマスターデータ
        public ColiseumUserData[] user_coliseum_record;	//ユーザーのコロシアム参加状況（type順にソートされて返ってくる）
		public ColiseumWebData coliseum_web;	// コロシアムのWeb情報

        /// <summary>
        /// Used by parce; every field stays at its default (0 or null) until parce fills it.
        /// </summary>
        public ColiseumInfo() {}
		
		///エントリーしているか確認
		public bool isEntry(Param.Common.eColiseumType type) {
			// Entry means only that a record of this type exists; its contents are not checked.
			ColiseumUserData data = getUserData(type);
			if(data == null) {
				return false;
			} else {
				return true;
			}
		}

		///バトルに行けるかどうか
		public bool isRunIN(Param.Common.eColiseumType type) {
			// With no record the answer is false; otherwise the is_run_in value sent by the server
			// decides.
			ColiseumUserData data = getUserData(type);
			if(data==null){
				return false;
			}
			return data.is_run_in;
		}

		///中間報酬状態取得
		public Param.Common.eMiddlePrizeStateType getMiddlePrizeState(Param.Common.eColiseumType type) {
			ColiseumUserData data = getUserData(type);
			if(data == null) {
				// Invalid stands for a missing record, separate from whatever state
				// is_middle_bonus casts to.
				return Param.Common.eMiddlePrizeStateType.Invalid;
			}

            return data.getMiddlePrizeState();
        }

        ///ユーザーのコロシアム情報取得
        public ColiseumUserData getUserData(Param.Common.eColiseumType type) {
            // A response without user records leaves this null, so every per-type getter falls
            // back to its default.
            if (user_coliseum_record == null) {
                return null;
            }
            // A linear scan returns the first record whose coliseum_type equals the enum's integer
            // value, so a later record of the same type is never reached.
            for (int i = 0; i < user_coliseum_record.Length; i++) {
                if (user_coliseum_record[i].coliseum_type == (int)type) {
                    return user_coliseum_record[i];
                }
            }
            return null;
        }

        //現在の所持ポイント
        public int getNowPoint(Param.Common.eColiseumType type) {
            ColiseumUserData data = getUserData(type);
            // With no record this returns 0, the same value a real zero balance gives.
            if (data == null) {
                return 0;
            }
            return data.total_point;
        }

        //現在の所持順位
        public int getNowRank(Param.Common.eColiseumType type) {
            ColiseumUserData data = getUserData(type);
            // With no record this returns 0, which cannot be told apart from a ranking of 0.
            if (data == null) {
                return 0;
            }
            return data.ranking;
        }

        //連勝回数
        public int getNowWinningStreak(Param.Common.eColiseumType type) {
            ColiseumUserData data = getUserData(type);
            if (data == null) {
                return 0;
            }
            // A before_result of 0 (eResultType.Lose) gives 0 whatever the count. For example,
            // before_result 1 with now_result_count 3 returns 3, while before_result 0 with
            // now_result_count 3 returns 0.
            if (data.before_result == 0) {
                return 0;
            }
            return data.now_result_count;
        }

        //現在の所持ランクのID
        public int getRankID(Param.Common.eColiseumType type) {
            ColiseumUserData data = getUserData(type);
            // With no record this returns 0 rather than a rank id.
            if (data == null) {
                return 0;
            }
            return data.rank_id;
        }

        //現在の開催数
        public int getNowColiseumNum() {
            // parce stores coliseum_list only when it is non-empty, so 0 here covers both a
            // missing list and an empty one.
            if (coliseum_list == null) {
                return 0;
            }
            return coliseum_list.Length;
        }

        ///パルス
        static public ColiseumInfo parce(string responce) {
			// Each section below is independent, so a missing key leaves only its own fields at
			// their defaults.
			ColiseumInfo result = new ColiseumInfo();

			ColiseumMst[] worlds            = null;
			ColiseumData[] coliseum_list    = null;
			ColiseumUserData[] users        = null;
            ColiseumWebData[] wds           = null;

			// Only the first master entry is used, and its fields are copied into flat fields of
			// this object. If the call fails or the array is empty, the id, count and times keep
			// their defaults.
			if (Param.JsonParamBase.parce_basic<ColiseumMst>(out worlds,responce,"coliseum_mst",false)) {
				if(worlds.Length>0){
					result.coliseum_id = worlds[0].coliseum_id;
					result.coliseum_holding_count = worlds[0].count;
					result.coliseum_open_time = worlds[0].start_time;
					result.coliseum_close_time = worlds[0].end_time;
				}
			}

			// The array is stored only when non-empty, so an empty list and a missing key both
			// leave the field null.
			if (Param.JsonParamBase.parce_basic<ColiseumData>(out coliseum_list,responce,"coliseum_data",false)) {
				if( coliseum_list.Length>0){
					result.coliseum_list = coliseum_list;
				}
				
			}

			// The user records are kept in the order the response gives them, and getUserData
			// searches them in that order.
			if (Param.JsonParamBase.parce_basic<ColiseumUserData>(out users,responce,"user_coliseum_record",false)) {
				if( users.Length>0){
					result.user_coliseum_record = users;
				}
			}

            // The web data comes under the information_data key, and only its first entry is kept.
            if (Param.JsonParamBase.parce_basic<ColiseumWebData>(out wds, responce, "information_data", false))
            {
                if (wds.Length > 0)
                {
                    result.coliseum_web = wds[0];
                }
            }
			return result;
		}

		/// <summary>
		/// These match the literals 0 and 1 that getNowWinningStreak and isWinningNow test
		/// before_result against.
		/// </summary>
		public enum eResultType : int{
			Lose 	= 0, 
			Win 	= 1,
        }
    }

   //コロシアムマスターデータ（現在開催中のコロシアムのみ）
   public class ColiseumMst : JsonParamBase {
		public int coliseum_id;
		public string start_time;
		public string end_time;
		public int count;
	}

   ///コロシアム情報
   [System.Serializable]
   public class ColiseumData : JsonParamBase {
		public int coliseum_type;			//種類
		public int coliseum_battle_condition;		//条件
        public int ticket_type;             //招待状の種類
        public int ticket_consumption;      //招待状の消費数
        public int assetbundle_id;          //アセットバンドルID
        public int sub_assetbundle_id;      //アセットバンドルID(タイプ別)
        public int hit_and_blow_facter_id;  //アタック用ID
        /// <summary>
        /// Middle prize tiers for this coliseum; each tier holds a judge type, upper and lower
        /// values and its reward list.
        /// </summary>
        public ColiseumMiddlePrize[] middle_bonus_list;	//報酬情報
		public ColiseumEnterJudgeData[] coliseum_deck_rule;	//チェック方法マスター
	}

   ///中間報酬情報
   [System.Serializable]
   public class ColiseumMiddlePrize : JsonParamBase {
		public int coliseum_bonus_judge_type;	//判定方法
		public int judge_upper_val;	//上限値
		public int judge_lower_val;	//下限値
        public ColiseumPrize[] coliseum_bonus_data;	//報酬リスト
	}

	public class ColiseumEnterJudgeData : JsonParamBase {
		public int deck_rule_type;
		public int deck_rule_value;
	}

	///報酬情報
	[System.Serializable]
    public class ColiseumPrize : JsonParamBase { 
		public int present_type;
		public int value;
	}

	//ユーザーのコロシアム情報
	[System.Serializable]
    public class ColiseumUserData : JsonParamBase
	{
		public bool is_run_in;			//バトルにいけるか
		public int now_result_count;	//何勝目か
		public int before_result;	//前回の試合の勝敗
        public int ranking;	//現在の順位
		public int total_point;	//保有ポイント
		/// <summary>
		/// getMiddlePrizeState casts this directly to eMiddlePrizeStateType, so its integer values
		/// have to match that enum's members.
		/// </summary>
		public int is_middle_bonus;	//中間報酬状態(0:通常,1:受け取り可能,2:受取済)
		public int rank_id;		// 称号ID
		/// <summary>
		/// This is the key getUserData compares with the requested eColiseumType.
		/// </summary>
		public int coliseum_type;		//コロシアム種類（未開催は0）
		public int max_damage;		//ユーザーの最大ダメージ
		public int max_win_count;		//最大連勝数
		public int max_lose_count;		//最大連敗数
		public int total_damage;		//合計ダメージ
		public int total_battle;		//合計バトル回数
		public int total_win;		//合計勝利回数


        /// <summary>
        /// The cast does no range check, so a value outside the enum's members is still returned.
        /// </summary>
        public Param.Common.eMiddlePrizeStateType getMiddlePrizeState() {
            return (Common.eMiddlePrizeStateType)is_middle_bonus;
        }

        ///連勝中かどうか
        public bool isWinningNow(){
			// A streak needs a win last time and a count of at least 2. before_result 1 with
			// now_result_count 1 gives false; with 2 it gives true. getNowWinningStreak, by
			// contrast, returns the count whenever before_result is nonzero.
			return ( before_result == 1 && now_result_count >= 2 );
		}

	}
	
	//エントリー時の報酬情報
	[System.Serializable]
    public class ColiseumResultPointData : JsonParamBase
	{
		public int coliseum_result_point_id;
		public int msgid;
		public int coliseum_result_point_content;
		public int value_1;
		public int point;
		public bool is_special;
		public int category;
    }

    /// <summary>
    /// Holds a single url; parce keeps only the first entry read from information_data.
    /// </summary>
    public class ColiseumWebData : JsonParamBase
    {
        public string url;
    }
}
