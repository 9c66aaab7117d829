/*
 * Player state records and the User model that ties them together. A User is filled from data, and
 * then setup() must run. setup builds two sorted finders, one for cards by user_card_id and one
 * for items by item_type, groups MP presents into UserItem counts, resets HP, and compacts the
 * decks and sorts them by id. Deck lookups go by id (getDeck) or by array index (getDeckOfIndex),
 * and both treat a deck with no cards as absent. UserFriend.convertUser and
 * MatchingUserData.deserializeUserData build User objects from other shapes.
 */
using System;
using System.Collections.Generic;

namespace Param
{
    namespace User
    {
        [System.Serializable]
        public class UserDeck : JsonParamBase {
            public int user_deck_id;
            public int user_deck_leader_card_id;
            /// <summary>
            /// Cards are referenced by user_card_id. The leader is referenced separately through
            /// user_deck_leader_card_id.
            /// </summary>
            public UserDeckCard[] user_deck_card;
        }

        [System.Serializable]
        public class UserDeckCard : JsonParamBase {
            public int user_card_id;
        }

        [System.Serializable]
        public class UserCard : JsonParamBase {
            public int user_card_id;
            public int card_id;
            public int card_state;
            public int is_favorite;
            public int lv;
            public int limit_level;
            public int card_exp;
            public int leader_skill;    // ギルド帰属時の固有スキル

            /// <summary>
            /// Every new card starts at lv 1 with a limit_level of 100; later assignments overwrite
            /// these values.
            /// </summary>
            public UserCard()
            {
                lv = 1;
                limit_level = 100;
            }

            /// <summary>
            /// lv is replaced by the level that GP.Instance.calcCardLV computes for this card.
            /// </summary>
            public void calcLV() {
                this.lv = GP.Instance.calcCardLV(this);
            }

            /// <summary>
            /// Precedence runs from a debug override flag, to this card's own non-zero
            /// leader_skill, to the master card's leader_skill. The master lookup runs before the
            /// own-skill check, and the last step reads card_data, so card_id must resolve whenever
            /// leader_skill is 0.
            /// </summary>
            public int getLeaderSkillID()
            {
                if( GP.isDebugFlag(GP.eDebugFlag.IsOverwriteLeaderSkill) )
                {
                    return GP.Debug_ForceLeaderSkillID;
                }

                Card.CardData card_data = null;
                GP.Instance.getCardData(this.card_id, out card_data);

				// スキルIDが有効ならそっちを優先で返さなきゃおかしい
				if( this.leader_skill != 0 )
				{
					return this.leader_skill;
				}

                return card_data.leader_skill;
            }
        }

        [System.Serializable]
        public class UserPresent : JsonParamBase {
            public int present_id;	        // UniqueId 
            public int present_text_type;	// mst_txt_type
            public int present_text_value;	// mst_txt_value;
            public int present_type;	    // 16:ガチャチケット
            public int present_value;	    // 無料回数
            public string present_send_time;	    // UnixTimeStamp
            public double total_second;       // UnixTimeStamp
        }


        [Serializable]
        public class GetUserEntry : JsonParamBase
        {
            public string user_name;
            public int faction;
            public string mac_address;

            public string friend_code;  // 空なら無視する
            public string move_pass;    // 空なら無視する
        }

        [Serializable]
        public class UserEntry : JsonParamBase {
            public int api_result;
            public string friend_code;
            public string move_pass;	// 引き継ぎパス
        }

        [Serializable]
        public class UserItem : JsonParamBase {
            public int item_type; // Param.Common.eItemType の値に準ずる
            public int item_num;

            /// <summary>
            /// Holds the ids of the presents counted in item_num, one per present. As built by
            /// updateFinder, item_num equals the length of this list.
            /// </summary>
            public List<int> user_present_ids; // present_idを保持する
            
            /// <summary>
            /// ユーザーのプレゼントをアイテムに分類する
            /// </summary>
            /// <param name="present_type"></param>
            /// <param name="present_value"></param>
            public static Param.Common.eItemType calcPresentToItemType(int present_type, int present_value)
            {
                // Only MP presents map to an item: up to 25 gives MP1, 26-50 gives MP2, 51-75
                // gives MP3, and anything above 75 gives MP4. So a value of 30 gives MP2, and 0 or
                // a negative value gives MP1. Every other type returns MAX, which updateFinder
                // reads as not an item.
                Param.Common.ePresentPrizeType type = (Param.Common.ePresentPrizeType)present_type;
                switch (type)
                {
                    // MPの場合は細分化する
                    case Param.Common.ePresentPrizeType.MP:

                        if (present_value <= 25) return Param.Common.eItemType.MP1;
                        else if (present_value <= 50) return Param.Common.eItemType.MP2;
                        else if (present_value <= 75) return Param.Common.eItemType.MP3;
                        else return Param.Common.eItemType.MP4;
                }

                return Param.Common.eItemType.MAX;
            }
        }

        // ユーザーの状態
        [Serializable]
        public class UserInfo : JsonParamBase
        {
            public int user_id;
            public string entry_time;
            public int login_bonus_days_total;			// ログインボーナス継続日数
            public string user_name;					// ユーザー名
            public int faction;							// 勢力
            public int user_level;						// ユーザーの現在レベル
            public int user_hp_max;						// ユーザーの現在HP
            public int user_invite_id;
            public int user_exp;						// 経験値
			public int total_growth_point;				// 累計強化ポイント

			public string user_comment;                 // ユーザーコメント
			public int quest_count;						// プレイ回数

			public string friend_code;					// フレンドコード
			public int coliseum_ranking;				// ユーザーのコロシアム(通常)のランキング
			public int coliseum_highest_ever_ranking;	// ユーザーのコロシアム(通常)に天下を取ったときのランキング
			public int coliseum_count;					// ユーザーのコロシアム(通常)にプレイした回数
			public int coliseum_win_count;				// ユーザーのコロシアム(通常)に勝利した回数

			public int coliseum_special_ranking;		// ユーザーのコロシアム(高難易度)のランキング
			public int coliseum_special_highest_ever_ranking;	// ユーザーのコロシアム(高難易度)のランキング
			public int coliseum_special_count;			// ユーザーのコロシアム(高難易度)にプレイした回数
			public int coliseum_special_win_count; 		// ユーザーのコロシアム(高難易度)に勝利した回数

			public int clear_point_count;				// クリアポイント数

            public UserGetCard[] card_id_list;          // 保持しているカードIDのリスト
        }

        [Serializable]
        public class UserGetCard : JsonParamBase
        {
            public int card_id;
        }

        // セーブデータの構造体
        [Serializable]
        public class UserSaveData : JsonParamBase
        {
            public   int   user_id;          // ユーザーID
            public   string   binary_data;     // セーブデータをバイナリ化して文字列に変化させたもの
            public   int   save_index;       // セーブidx
        }

		[Serializable]
		public class UserColiseumTicket : JsonParamBase
		{
			public int ticket_type;
			public int ticket_num;
		}

		public class UserFriendListInfo : JsonParamBase
		{
			public int max_friend_num;
			public int total_friend_num;
		}

		// ユーザーのフレンド状態
		public class UserFriend : JsonParamBase
		{
			public int   user_id;
            public string		user_name;
			public int   user_hp_max;
            public int   user_level;        //ユーザー情報
			public int   is_already_battle;
            public int status;				// フレンド状態
            public int user_faction;
            public UserCard[]	user_card;
            public UserDeck[]	user_deck;
            public int complete_card_red;
            public int complete_card_green;
            public int complete_card_blue;

            public bool isFriend()
            {
                // Statuses 1 and 3 count as friends; any other value does not.
                return status == 1 || status == 3;
            }

            //リーダー情報取得
            public UserCard getLeaderCard()
            {
                if( user_deck == null )
                {
                    return GP.Instance.createDefaultUserCard(1);
                }

                // Only the first deck's leader is looked up, by a linear scan of user_card.
                // user_card must be non-null whenever user_deck is, and a leader id that is not
                // found also yields the default card.
                int leader_card_id = user_deck[0].user_deck_leader_card_id;

                foreach(UserCard card in user_card)
                {
                    if( card.user_card_id == leader_card_id )
                    {
                        return card;
                    }
                }

                return GP.Instance.createDefaultUserCard(1);
            }

            //Userに対して
            public User convertUser()
            {
                // The new User shares the friend's card and deck arrays instead of copying them,
                // and lv is recalculated on the friend's own cards. setup is not called, so the
                // finders stay null: getCard falls back to a linear scan, but getItem needs
                // updateFinder to run first.
                User user = new User();
                // Converted users get a fixed card cap of 999.
                user.card_num_max = 999;
                
                //カードの設定
                user.user_cards = user_card;
                
                //カードの強化値の算出
                foreach( UserCard card in user_card )
                {
                    card.calcLV();
                }

                //デッキの設定
                user.user_deck = user_deck;
                
                //ユーザー情報の設定
                user.user_name = user_name;
			    user.user_hp_max = user_hp_max;
			    user.user_id = user_id;
			    user.user_level = user_level;
			    user.user_faction = user_faction;

                user.complete_card_blue = complete_card_blue;
                user.complete_card_red = complete_card_red;
                user.complete_card_green = complete_card_green;

                return user;
            }
		}

        public class UserTutorial : JsonParamBase
        {
            public int is_tutorial_clear;
            public int tutorial_step;
        }

       
        // ユーザーの状態
        public class User : JsonParamBase
        {
            public int user_id;
            public UserSaveData[] user_save_data;
            public UserCard[] user_cards;				// ユーザーカードステータス
            public UserDeck[] user_deck;				// ユーザーデッキ情報
            public UserPresent[] user_present;			// ユーザーの所持プレゼント
			public UserColiseumTicket[] tickets;		// ユーザーの所持しているチケットリスト

            public UserTutorial[] user_tutorial;
            public UserItem[] user_item;                // ユーザーのアイテムリスト

            /// <summary>
            /// Card capacity; convertUser sets it to 999.
            /// </summary>
            public int card_num_max;
            public int now_hp;							// 現在HP
            public int user_hp_max;						// 現在のHP
            public int jewel;							// ルビー
            public int growth_point;					// ジュエル
            public int user_faction;					// 勢力
            public string user_name;					// ユーザー名
            public int user_level;						// ユーザーの現在レベル
            public int user_mp;							// ユーザーの現在MP(行動力)
            public int max_mp;							// ユーザのMP上限
            public int crystal;							// クリスタル
            public int progress_quest_id;				// 最後にインゲームをした時のクエストID ※-1は未指定 10000のばあいは宝箱のきのこ
            public string move_pass;					// 引き継ぎパス ※サーバー側で生成
            public int quest_continue_count;			// クエスト連完了回数

            public int complete_card_red;				// プレイヤーのコンプカード枚数(赤)
            public int complete_card_green;			// プレイヤーのコンプカード枚数(緑)
            public int complete_card_blue;				// プレイヤーのコンプカード枚数(青)

            // 計算パラメータ
		    public int user_exp;						// 現在の経験値
		    public int next_exp;						// 次のレベルに必要な経験値
		    public int prev_exp;						// 現在のレベルの、レベルになるための必要経験値

            public int friend_num;

            // 内部パラメータ
            private Libs.SortedArray<int, UserCard> user_card_finder_;
            /// <summary>
            /// Both finders stay null until updateFinder runs, and they reflect the arrays as they
            /// were at that moment. Cards or items added later are not found through them until
            /// updateFinder runs again.
            /// </summary>
            private Libs.SortedArray<int, UserItem> user_item_finder_;

            /// <summary>
            /// Call this after filling the fields. user_cards and user_deck must be non-null, since
            /// both are iterated without checks. now_hp is reset to user_hp_max, and max_mp is set
            /// to 100, on each call.
            /// </summary>
            public void setup()
            {
                updateFinder();
                now_hp = user_hp_max;
                max_mp = 100;

                //デッキにnullが入っていることがあるので詰める
                List<UserDeck> decks = new List<UserDeck>();
                foreach( UserDeck deck in user_deck )
                {
                    if( deck != null )
                    {
                        decks.Add(deck);
                    }
                }
                // Null slots are dropped and the decks are ordered by id ascending. For example,
                // ids [3, null, 1, 2] become [1, 2, 3], so index order then follows id order.
                decks.Sort(sortDeckIDAsc);
                user_deck = decks.ToArray();

                // ユーザーのコンプカードの保持率を更新
                if(GP.Instance != null)
                {
                    GP.Instance.updateCardComplateRate();
                }
            }

            /// <summary>
            /// Rebuilds both finders from scratch, and recalculates each card's level while
            /// indexing it. When user_present exists, user_item is regenerated from it: presents
            /// are grouped by calcPresentToItemType, and each group counts its presents and keeps
            /// their ids.
            /// </summary>
            public void updateFinder()
            {
                user_card_finder_ = new Libs.SortedArray<int, UserCard>(1000);
                
                foreach(UserCard uc in user_cards) {
                    user_card_finder_.Insert(uc, uc.user_card_id, compCard);
                    uc.lv = GP.Instance.calcCardLV(uc);
                }

                user_item_finder_ = new Libs.SortedArray<int, UserItem>(1000);

                // For example, MP presents of value 10, 20 and 60 give an MP1 item with item_num 2
                // holding both present ids, and an MP3 item with item_num 1. Non-MP presents are
                // skipped.
                if (user_present != null)
                {
                    Dictionary <int, UserItem> items = new Dictionary<int,UserItem>();

                    foreach(UserPresent present in user_present)
                    {
                        Param.Common.eItemType type = UserItem.calcPresentToItemType(present.present_type, present.present_value);
                        // MAX marks a present that is not an item, so it is left out of user_item.
                        if (type == Param.Common.eItemType.MAX) continue;

                        // 確保されていなかったら
                        UserItem item = null;
                        if (!items.TryGetValue((int)type, out item)) {
                            item = new UserItem();
                            item.item_type = (int)type;
                            item.item_num = 0;
                            item.user_present_ids = new List<int>();

                            items.Add((int)type, item);
                        }

                        item.item_num ++;
                        item.user_present_ids.Add( present.present_id );
                    }

                    // If no present maps to an item, the existing user_item array is kept and
                    // indexed as it is.
                    if (items.Count > 0)
                    {
                        int idx = 0;
                        this.user_item = new UserItem[items.Count];

                        // Dictionary enumeration order is not guaranteed, so the order of
                        // user_item is arbitrary. Lookups go through the finder, which is keyed by
                        // item_type.
                        foreach(int key in items.Keys)
                        {
                            this.user_item[idx] = items[key];
                            idx++;
                        }
                    }
                }

                if (user_item != null)
                {
                    foreach(UserItem item in user_item)
                    {
                        user_item_finder_.Insert(item, item.item_type, compItem );
                    }
                }
            }

            //デッキのソート条件
            int sortDeckIDAsc( UserDeck a, UserDeck b )
            {
                // The subtraction gives a negative, zero or positive result for ascending deck id
                // order.
                return a.user_deck_id - b.user_deck_id;
            }

            //staticメソッド
            public static bool isExistsDeck(UserDeck deck)
            {
                // A deck counts as existing only if it is non-null and has at least one card.
                if( deck == null )
                {
                    return false;
                }

                if( deck.user_deck_card == null || deck.user_deck_card.Length <= 0 )
                {
                    return false;
                }
                
                return true;
            }

            /// <summary>
            /// Same existence rule, looked up by deck id.
            /// </summary>
            public bool isExistsDeck( int deck_id )
            {
                return getDeck( deck_id ) != null;
            }
            
            /// <summary>
            /// Same existence rule, looked up by array position.
            /// </summary>
            public bool isExistsDeckOfIndex( int idx )
            {
                return getDeckOfIndex( idx ) != null;
            }

            public UserCard getDeckCard(int deck_id, int idx)
            {
                // There are no null checks, so deck_id must name an existing deck and idx must
                // fall within its card list, or this throws.
                return getCard(getDeck(deck_id).user_deck_card[idx].user_card_id);
            }

            public UserCard getDeckLeaderCard(int deck_id)
            {
                return getCard(getDeck(deck_id).user_deck_leader_card_id);
            }

            public UserItem getItem(int item_type)
            {
                // Throws if updateFinder has not run, since user_item_finder_ is only created
                // there.
                return user_item_finder_.Find(item_type, compItem);
            }

            public int getItemNum(int item_type)
            {
                UserItem item = getItem(item_type);
                // A missing item type reads as a count of 0.
                if (item == null) return 0;

                return item.item_num;
            }

            public UserDeck getDeckOfIndex( int idx )
            {
                if( user_deck == null )
                {
                    return null;
                }

                // An index out of range returns null instead of throwing.
                if( idx < 0 || user_deck.Length <= idx )
                {
                    return null;
                }

                UserDeck deck = user_deck[idx];
                if( !isExistsDeck( deck ) )
                {
                    return null;
                }

                return user_deck[idx];
            }            
            
            public UserDeck getDeck( int deck_id )
            {
                if( user_deck == null )
                {
                    return null;
                }

                // A linear scan that returns the first non-empty deck with this id. An empty deck
                // is never returned, even when its id matches.
                foreach( UserDeck deck in user_deck )
                {
                    if( !isExistsDeck( deck ) )
                    {
                        continue;
                    }

                    if( deck.user_deck_id == deck_id )
                    {
                        return deck;
                    }
                }
                
                return null;
            }

            /// <summary>
            /// Three steps run in order: replace the slot that holds the same id, else fill the
            /// first null slot, else grow the array by one. For example, ids [1, null, 3] with
            /// setDeck(5, d) give [1, d, 3]. The id match includes decks with no cards, the array
            /// is not re-sorted, and a null user_deck leaves everything unchanged.
            /// </summary>
            public void setDeck( int deck_id, UserDeck deck )
            {
                if( user_deck == null )
                {
                    return;
                }

                int deck_num = user_deck.Length;
                for(int i = 0; i < deck_num; i++)
                {
                    if( user_deck[i] == null )
                    {
                        continue;
                    }

                    if( user_deck[i].user_deck_id == deck_id )
                    {
                        user_deck[i] = deck;
                        return;
                    }
                }
                
                for(int i = 0; i < deck_num; i++)
                {
                    if( user_deck[i] == null )
                    {
                        user_deck[i] = deck;
                        return;
                    }
                }

                // Growing copies into a new array that is one longer, so earlier references to the
                // old user_deck array no longer see changes.
                UserDeck[] temp = new UserDeck[user_deck.Length + 1];
                user_deck.CopyTo(temp, 0);
                temp[temp.Length - 1] = deck;
                user_deck = temp;
            }

            public UserCard getCard(UserDeckCard card)
            {
                if( card == null )
                {
                    return null;
                }

                return getCard(card.user_card_id);
            }

            /// <summary>
            /// Before updateFinder has run, the card is found by a linear scan of user_cards;
            /// afterwards, only the finder is consulted.
            /// </summary>
            public UserCard getCard(int user_card_id)
            {
                if( user_cards == null )
                {
                    return null;
                }
                
                // バイナリサーチで持ってこれる形に
                if(user_card_finder_ == null)
                {
                    foreach( UserCard user_card in user_cards )
                    {
                        if( user_card.user_card_id == user_card_id )
                        {
                            return user_card;
                        }
                    }
                }else {
                    return user_card_finder_.Find(user_card_id, compCard);
                }
                
                return null;
            }

            /// <summary>
            /// Counts the decks that pass the existence rule, so null and empty decks are excluded.
            /// </summary>
            public int getDeckNum()
            {
                if( user_deck == null )
                {
                    return 0;
                }
                
                int length = user_deck.Length;
                int result = 0;

                for(int i=0; i < length; i++)
                {
                    if(isExistsDeckOfIndex(i))
                    {
                        result++;
                    }
                }

                return result;
            }

            /// <summary>
            /// Returns the index of the next or previous non-empty deck, wrapping at
            /// AppliConstants.USER_DECK_NUM_MAX, or pivot_idx when no other deck exists. Example
            /// with non-empty decks only at 0 and 2 and a limit above 2: going forward from 2 finds
            /// nothing, so the wrap scan from 0 returns 0. Going backward from 0 finds nothing, so
            /// the scan from the top returns 2.
            /// </summary>
            public int getNextDeckIdx( bool is_next, int pivot_idx )
            {
                int select_idx = pivot_idx;
                
                if( is_next )
                {	
                    for(int i = select_idx + 1; i < AppliConstants.USER_DECK_NUM_MAX; i++)
                    {
                        if( isExistsDeckOfIndex( i ) )
                        {
                            select_idx = i;
                            break;
                        }
                    }

                    // A value still equal to pivot means no deck was found after it, so the search
                    // starts again from the beginning. This scan can return pivot_idx itself when
                    // it is the only deck.
                    if( select_idx == pivot_idx )
                    {
                        for(int i = 0; i <= AppliConstants.USER_DECK_NUM_MAX; i++)
                        {
                            if( isExistsDeckOfIndex( i ) )
                            {
                                select_idx = i;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    for(int i = select_idx - 1; i >= 0; i--)
                    {
                        if( isExistsDeckOfIndex( i ) )
                        {
                            select_idx = i;
                            break;
                        }
                    }

                    if( select_idx == pivot_idx )
                    {
                        for(int i = AppliConstants.USER_DECK_NUM_MAX - 1; i >= 0; i--)
                        {
                            if( isExistsDeckOfIndex( i ) )
                            {
                                select_idx = i;
                                break;
                            }
                        }
                    }
                }

                return select_idx;
            }

            /// <summary>
            /// The finder comparators return the key difference. The keys are ints, so the
            /// subtraction runs in int before widening to long.
            /// </summary>
            private long compCard( UserCard card, int user_card_id )
            {
                return card.user_card_id - user_card_id;
            }

            private long compItem( UserItem item, int user_item_type)
            {
                return item.item_type - user_item_type;
            }


            /// <summary>
            /// A linear search that skips null entries. Returns null when there are no presents or
            /// none has this id.
            /// </summary>
            public UserPresent getPresent(int present_id)
            {
                if (this.user_present == null) return null;

                foreach (var p in user_present)
                {
                    if (p == null) continue;
                    if (p.present_id != present_id) continue;

                    return p;
                }
                return null;
            }
        }
    }
}
