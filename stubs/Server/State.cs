// Stand-in for the game server: each device's player, kept in memory, with the field names of src/Param.
namespace Server
{
	public class UserCard
	{
		public int user_card_id;
		public int card_id;
		public int card_state;
		public int is_favorite;
		public int lv = 1;
		public int limit_level = 100;
		public int card_exp;
		public int leader_skill;
	}

	public class UserDeckCard
	{
		public int user_card_id;
	}

	public class UserDeck
	{
		public int user_deck_id;
		public int user_deck_leader_card_id;
		public UserDeckCard[] user_deck_card;
	}

	public class UserPresent
	{
		public int present_id;
		public int present_text_type;
		public int present_text_value;
		public int present_type;
		public int present_value;
		public string present_send_time;
		public double total_second;
	}

	public class UserColiseumTicket
	{
		public int ticket_type;
		public int ticket_num;
	}

	public class UserTutorial
	{
		public int is_tutorial_clear;
		public int tutorial_step;
	}

	public class UserSaveData
	{
		public int user_id;
		public string binary_data;
		public int save_index;
	}

	// Param.Coliseum.ColiseumUserData
	public class ColiseumRecord
	{
		public bool is_run_in = true;
		public int now_result_count;
		public int before_result;
		public int ranking = 100;
		public int total_point;
		public int is_middle_bonus;
		public int rank_id = 1;
		public int coliseum_type;
		public int max_damage;
		public int max_win_count;
		public int max_lose_count;
		public int total_damage;
		public int total_battle;
		public int total_win;
		[System.Text.Json.Serialization.JsonIgnore] public int now_lose_count;
		[System.Text.Json.Serialization.JsonIgnore] public int highest_ranking;   // the best place reached (0: none yet)
	}

	public class Player
	{
		public string device_id;
		public string token;
		public string device_model;
		public bool is_entried;          // user_entry done (a name chosen)
		public string friend_code;
		public string user_comment = "";
		public string entry_time;

		// Param.User.User scalars
		public int user_id;
		public int card_num_max = 100;
		public int now_hp;
		public int user_hp_max = 100;
		public int jewel = 5;
		public int growth_point = 1000;
		public int user_faction;
		public string user_name = "";
		public int user_level = 1;
		public int user_mp = 100;
		public int max_mp = 100;
		public int crystal = 100;
		public int progress_quest_id = -1;
		public string move_pass;
		public int quest_continue_count;
		public int complete_card_red;
		public int complete_card_green;
		public int complete_card_blue;
		public int user_exp;

		public UserTutorial tutorial = new UserTutorial();
		public List<UserCard> cards = new List<UserCard>();
		public SortedDictionary<int, UserDeck> decks = new SortedDictionary<int, UserDeck>();
		public List<UserPresent> presents = new List<UserPresent>();
		public SortedDictionary<int, int> tickets = new SortedDictionary<int, int>();
		public SortedDictionary<int, string> save_blocks = new SortedDictionary<int, string>();
		public HashSet<int> friends = new HashSet<int>();
		public HashSet<int> got_cards = new HashSet<int>();      // card ids ever owned (card list)
		public HashSet<int> cleared_missions = new HashSet<int>();
		public Dictionary<int, int> box_drawn = new Dictionary<int, int>();  // box gacha: card id -> drawn
		public Dictionary<string, int> record = new Dictionary<string, int>();  // Param.Mission.UserRecord counters
		public DateTime mp_time = DateTime.Now;  // when user_mp was last counted
		public int next_user_card_id = 1;
		public int next_present_id = 1;
		public int last_quest_id;
		public List<int> quest_bonus;   // quest_start's bonus roulette cards
		public string last_login_day;
		public int login_days;
		public string login_bonus_token;   // the session (access token) that got today's bonus
		public int total_growth_point;
		public int[] coliseum_win = new int[2];
		public Dictionary<int, int> point_states = new Dictionary<int, int>();
		public HashSet<int> cleared_points = new HashSet<int>();
		public Dictionary<int, ColiseumRecord> coliseum = new Dictionary<int, ColiseumRecord>();  // by coliseum type
		public int last_coliseum_type;  // the coliseum type of the last matching entry
		public HashSet<int> battled_friends = new HashSet<int>();  // friends fought (their first battle's MP paid)
		public int invited_by;          // user id of the friend code entered
		public SortedDictionary<int, int> item_codes_used = new SortedDictionary<int, int>();  // item code id -> times used
		public bool presents_unsent;    // presents added since the user data last went out
		public HashSet<int> missions_reported = new HashSet<int>();  // achieved missions already sent
		public SortedDictionary<int, CardPocketData> pockets = new SortedDictionary<int, CardPocketData>();  // by card id

		// Level from exp: plain 100 exp a level.
		public int next_exp { get { return user_level * 100; } }
		public int prev_exp { get { return (user_level - 1) * 100; } }

		public void addExp(int exp)
		{
			user_exp += exp;
			while (user_exp >= next_exp)
			{
				user_level++;
				user_hp_max += 10;
			}
		}

		// MP comes back by one every recovery_timing seconds, up to max_mp (as Main counts it).
		public void settleMp(int recovery_timing)
		{
			DateTime now = DateTime.Now;
			if (user_mp >= max_mp)
			{
				mp_time = now;
				return;
			}
			int gained = (int)((now - mp_time).TotalSeconds / recovery_timing);
			if (gained <= 0) return;
			user_mp = Math.Min(max_mp, user_mp + gained);
			mp_time = user_mp >= max_mp ? now : mp_time.AddSeconds(gained * recovery_timing);
		}

		// A new card's limit level (Param.Common.RarityMst.limit_level of its rarity); set by the Api.
		public static Func<int, int> LimitLevelOf = card_id => 100;

		public UserCard addCard(int card_id)
		{
			UserCard c = new UserCard { user_card_id = next_user_card_id++, card_id = card_id, limit_level = LimitLevelOf(card_id) };
			cards.Add(c);
			got_cards.Add(card_id);
			return c;
		}

		public UserCard getCard(int user_card_id)
		{
			return cards.FirstOrDefault(c => c.user_card_id == user_card_id);
		}

		public void addPresent(int present_type, int present_value, int text_type = 0, int text_value = 0)
		{
			presents.Add(new UserPresent
			{
				present_id = next_present_id++,
				present_type = present_type,
				present_value = present_value,
				present_text_type = text_type,
				present_text_value = text_value,
				present_send_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
				total_second = 0,
			});
			presents_unsent = true;
		}

		public void count(string record_name, int n = 1)
		{
			record.TryGetValue(record_name, out int v);
			record[record_name] = v + n;
		}

		// Removes cards from the player and from every deck.
		public void removeCards(IEnumerable<int> user_card_ids)
		{
			HashSet<int> ids = new HashSet<int>(user_card_ids);
			cards.RemoveAll(c => ids.Contains(c.user_card_id));
			foreach (UserDeck d in decks.Values)
			{
				foreach (UserDeckCard x in d.user_deck_card) if (ids.Contains(x.user_card_id)) x.user_card_id = 0;
				if (ids.Contains(d.user_deck_leader_card_id)) d.user_deck_leader_card_id = 0;
			}
		}
	}
}
