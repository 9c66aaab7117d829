/*
 * Match data that moves between the local User model and the matching and battle packets.
 * MatchingUserData.serializeUserData flattens a User and one chosen deck into a card array with
 * the leader last, and deserializeUserData rebuilds a one-deck User from that shape and then calls
 * setup. GhostData.createMatchingUserData builds the same shape for a recorded opponent, so ghost
 * and live opponents are read the same way. The remaining classes are plain packet fields.
 */
namespace Param {
	namespace Matching {
        // next_enemy用
        [System.Serializable]
        public class BattleStartPacket
        {
            public int[]   enemy_number;     // ランダムセル表裏
            public int    enemy_order;      // 敵AI
        }

        // 技更新情報
        [System.Serializable]
        public class BattleUpdateSkillData
        {
            public int   skill_id;         // 発動したスキルのID
            public int   card_unique_id;   // 誰がトリガーとなったかのカードのユニークID
            public bool  is_combo;         // 通常スキルなのかコンボスキルなのか
            public int   kind;            // 攻防を判定するためのスキル種
        }

        [System.Serializable]
        public class GhostData : JsonParamBase
        {
            const float RANDOM_RANK_RANGE = 0.01f;
            const float RANDOM_POINT_RANGE = 0.01f;

            public int						user_hp_max;
            public int						user_level;
            public int						ghost_leader_skill;
            public int						opponent_user_force_id;
            public string					opponent_user_name;
            public GhostCardData[]			ghost_leader_card;	// リーダーカード
            public GhostCardData[]			ghost_card;			// サブカード
            
            /// <summary>
            /// Fills a fresh MatchingUserData from this ghost. Coliseum stats are zeroed except for
            /// the passed point, rank and rank_id, HP starts full, cards are renumbered, and the
            /// player's complete-card counts are borrowed when a player is given.
            /// </summary>
            public MatchingUserData createMatchingUserData(int user_point, int user_rank, int rank_id, Param.User.User player) {
                MatchingUserData data = new MatchingUserData();
                // A new ColiseumUserData is made on each call, so separate results share none of
                // this state.
                data.coliseum_user = new Param.Coliseum.ColiseumUserData();
                data.coliseum_user.is_run_in = false;
                data.coliseum_user.max_damage = 0;
                data.coliseum_user.max_lose_count = 0;
                data.coliseum_user.max_win_count = 0;
                data.coliseum_user.total_win = 0;
                data.coliseum_user.before_result = 0;
                data.coliseum_user.total_point = user_point;
                data.coliseum_user.ranking = user_rank;
                data.coliseum_user.rank_id = rank_id;
                // The opponent's force id becomes the faction.
                data.user_faction = opponent_user_force_id;
                
                data.max_hp	= user_hp_max;
                data.now_hp	= user_hp_max;
                data.user_level = user_level;
                data.user_name = opponent_user_name;

                // ghost_card must be non-null and ghost_leader_card needs at least one entry. For
                // example, 4 ghost cards give a 5-slot array: the sub cards sit at 0..3 with ids
                // 1..4, and the leader sits at slot 4 with id 10.
                int len = ghost_card.Length;
                data.user_cards = new Param.User.UserCard[len+1];
                for( int i=0; i<len; i++ ) {
                    data.user_cards[i] = new Param.User.UserCard();
                    data.user_cards[i].card_id = ghost_card[i].card_id;
                    data.user_cards[i].card_exp = ghost_card[i].card_exp;
                    // Each id is the 1-based slot number, so the deck built below can point back
                    // at these cards.
                    data.user_cards[i].user_card_id	 = i+1;
                }
                
                data.user_cards[len] = new Param.User.UserCard();
                data.user_cards[len].card_id = ghost_leader_card[0].card_id;
                data.user_cards[len].card_exp = ghost_leader_card[0].card_exp;
                // The leader gets the fixed id 10, which the deck's leader reference below uses. A
                // ghost_leader_skill of -1 is stored as 0, and getLeaderSkillID reads 0 as a
                // fallback to the card master's leader skill.
                data.user_cards[len].user_card_id	 = 10;

                // OneMoreMatchだとnullになるはず
                data.user_cards[len].leader_skill = (ghost_leader_skill == -1) ? 0 : ghost_leader_skill;

                data.user_select_deck = new Param.User.UserDeck();
                // The deck lists only the len sub cards; the leader is referenced separately by
                // its id.
                data.user_select_deck.user_deck_card = new Param.User.UserDeckCard[len];
                for( int i=0; i<len; i++ ) {
                    data.user_select_deck.user_deck_card[i] = new Param.User.UserDeckCard();
                    data.user_select_deck.user_deck_card[i].user_card_id = data.user_cards[i].user_card_id;
                }
                data.user_select_deck.user_deck_id = 0;
                data.user_select_deck.user_deck_leader_card_id = data.user_cards[len].user_card_id;

                // Without a player, the three complete-card counts stay at their default of 0.
                if( player != null )
                {
                    data.complete_card_red = player.complete_card_red;
                    data.complete_card_green = player.complete_card_green;
                    data.complete_card_blue = player.complete_card_blue;
                }
                return data;
            }
        }
        [System.Serializable]
        public class GhostCardData : JsonParamBase
        {
            public int card_id;
            public int card_exp;
        }
        
        // バトル更新用情報
        [System.Serializable]   
        public class BattleUpdateData
        {
            public int[]       numbers;            // プレイヤーの引いたきのこ
            public int[]       cards;              // 「ゲンキーノ」のカードID
            public int[]       card_lvs;           // 「ゲンキーノ」のカードレベル
            public float       now_rest_time;      // 累計時間
            public int[]       enemy_select_numbers;	// AIの引いたきのこ
            public BattleUpdateSkillData[] use_skill_recode;	// 技の記録
            public int       use_draw_num;       // 何回に1回位技を発動させる確率分岐をやめるか？ (0 の場合 常に回す)
            public int       debug_end_code;	// デバッグ用強制終了コード
        }

        // マッチングした時送られてくるユーザー情報を保持する構造体
        [System.Serializable]   
        public class MatchingUserData : JsonParamBase
        {
            public int							user_id;	                  // ユーザーのID
		    public int                			user_level;                   // ユーザーのレベル
		    public string                         user_name;                  // ユーザーの名前
		    public int                			user_faction;                 // ユーザーの勢力
		    public Param.User.UserDeck			user_select_deck;           // 選んでいたデッキ
		    public Param.User.UserCard[]          user_cards;                 // カードステータス
		    public Param.Coliseum.ColiseumUserData coliseum_user;              // コロシアムユーザーデータ
		    public int                			now_hp;	                  // バトル前のHP
		    public int                			max_hp;	                  // バトルするときの最大HP
            public int                            complete_card_red;          // プレイヤーのコンプカード枚数(赤)
            public int                            complete_card_blue;         // プレイヤーのコンプカード枚数(青)
            public int                            complete_card_green;        // プレイヤーのコンプカード枚数(緑)

            // コロシアム側で使用するユーザーデータをマッチング側で使用できる形に変換させる
            public static MatchingUserData serializeUserData(Param.User.User user, int select_deck_id, Coliseum.ColiseumUserData coliseum_user)
            {
                // Flattens one chosen deck of the user into the matching shape, and passes
                // coliseum_user through unchanged.
                MatchingUserData ret_param = new MatchingUserData();
                ret_param.user_level = user.user_level;
                ret_param.user_name = user.user_name;
                ret_param.user_faction = user.user_faction;
                ret_param.user_select_deck = user.getDeck(select_deck_id);
                ret_param.coliseum_user = coliseum_user;
                ret_param.now_hp = user.now_hp;
                ret_param.max_hp = user.user_hp_max;
                ret_param.user_id = user.user_id;
                ret_param.complete_card_red = user.complete_card_red;
                ret_param.complete_card_green = user.complete_card_green;
                ret_param.complete_card_blue = user.complete_card_blue;

                // パーティ内容をシリアライズ化
                int idx = 0;
                // select_deck_id must name an existing deck that has cards, because getDeck
                // returns null otherwise and this dereference would throw. The extra slot holds
                // the leader after the deck cards, so a 3-card deck gives 4 entries.
                ret_param.user_cards = new Param.User.UserCard[ret_param.user_select_deck.user_deck_card.Length+1];
                foreach( var p in ret_param.user_select_deck.user_deck_card)
                {
                    // getCard returns null for an id that is not among the user's cards, so a slot
                    // can end up null.
                    ret_param.user_cards[idx++] = user.getCard(p.user_card_id);
                }

                // The leader goes last, the same layout that createMatchingUserData produces.
                ret_param.user_cards[idx++] = user.getCard(ret_param.user_select_deck.user_deck_leader_card_id);

                return ret_param;
            }

            /// <summary>
            /// Builds a User that holds only the sent deck and cards. The deck and card arrays are
            /// shared with data, not copied, so setting user_deck_id to 0 also changes
            /// data.user_select_deck.
            /// </summary>
            public static User.User deserializeUserData(MatchingUserData data)
            {
                Param.User.User ret_param = new Param.User.User();
                ret_param.user_deck = new Param.User.UserDeck[1];
                ret_param.user_deck[0] = data.user_select_deck;
                ret_param.user_deck[0].user_deck_id = 0;
                ret_param.user_cards = data.user_cards;
                ret_param.user_level = data.user_level;
                ret_param.user_faction = data.user_faction;
                ret_param.user_name = data.user_name;
                ret_param.now_hp = data.now_hp;
                ret_param.user_hp_max = data.max_hp;
                ret_param.user_id = data.user_id;
                ret_param.complete_card_red = data.complete_card_red;
                ret_param.complete_card_blue = data.complete_card_blue;
                ret_param.complete_card_green = data.complete_card_green;

                // setup builds the card finder from user_cards, which must be non-null. It then
                // overwrites now_hp with user_hp_max, so the now_hp copied above does not survive,
                // and it sets max_mp to 100.
                ret_param.setup();
                return ret_param;
            }
        }

        // マッチング更新用情報
        public class MatchingUpdateData : JsonParamBase
		{
            public int		matching_status;			//マッチング状態
			public int		opponent_user_id;			//対戦相手ユーザーのId
			public int 		turn_flag;					//先攻後攻 判別フラグ
			public bool 	is_giant_kiling;			//ジャイアントキリングのマッチング成否
		    public string	timestump;					//入室したときのサーバー側の日時を保持する
		    public int		random_seed;				//ランダムアルゴリズム用のランダム型シード
		}

		public class BattleData : JsonParamBase
		{
			public string opponent_binary_data;
			public int opponent_save_count;		// クエストクリア情報を受け取るときのユーザー側
			public int random_seed;
			public string timestump;
		}

        public class BattleDataEx
        {
            public int type;
            public string binary;
            public string comment;
        }

        // パケット
        public class MatchingEnterPacket
        {
            public int                   coliseum_id;
            public int                   coliseum_type;
            /// <summary>
            /// Enter request: the coliseum id and type, plus the sender's data in the
            /// MatchingUserData shape.
            /// </summary>
            public Param.Matching.MatchingUserData user_data;
        }
    }
}
