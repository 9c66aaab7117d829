// Stand-in for the game server: the answer of each endpoint, computed from the request and the player's state.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server
{
	/// <summary>
	/// Block names of the answers. The ones the src code reads by name are fixed by it; the ones only
	/// GP's parsers read are the Param class's name in snake case (as GP reads them), and the User
	/// arrays go as blocks of their own field names (as user_save_data does).
	/// </summary>
	public static class Blk
	{
		public const string User = "user_data";                   // Param.User.User (one row)
		public const string CardList = "card_list_data";          // Param.CardList.CardListData
		public const string Pocket = "pocket_card";               // Param.CardList.CardPocketData
		public const string CrystalShop = "crystal_shop_item";    // Param.Shop.CrystalShopItem
		public const string JewelShop = "jewel_shop_item";        // Param.Shop.JewelShopItem
		public const string Mission = "mission_data";             // Param.Mission.MissionData
		public const string UserMission = "user_mission_data";    // Param.Mission.UserMissionData
		public const string UserRecord = "user_record";           // Param.Mission.UserRecord
		public const string MissionList = "mission_list";         // Param.Mission.MissionList (bonus received)
		public const string GachaList = "gacha_mst";              // Param.Gacha.GachaMst
		public const string GachaResult = "gacha_result";         // Param.Gacha.GachaResult
		public const string BoxGacha = "gacha_box_card";          // Param.Gacha.GachaBoxCard
		public const string Extend = "extend_data";               // Param.Common.ExtendData
		public const string Banner = "banner_data";               // Param.Common.BannerData
		public const string DayEffect = "get_day_effect";         // Param.Day.DayEffect
		public const string HBTable = "battle_hb_damage_facter";  // Param.Common.BattleHBDamageFacter
		public const string RaidUser = "raid_boss_user_info";     // Param.RaidBoss.RaidBossUserInfo
		public const string RaidRescueIds = "raid_boss_rescue_id_list"; // Param.RaidBoss.RaidBossRescueIDList
		public const string RaidInfo = "raid_boss_info";          // Param.RaidBoss.RaidBossInfo
		public const string RaidRescueList = "raid_boss_rescue_list";   // Param.RaidBoss.RaidBossRescueList
		public const string RaidRescueDetail = "raid_boss_rescue_detail"; // Param.RaidBoss.RaidBossRescueDetail
		public const string RaidResult = "raidboss_result_out_data";    // Param.RaidBoss.RaidbossResultOutData
		public const string RaidBonus = "raid_boss_bonus_data";   // Param.RaidBoss.RaidBossBonusData
		public const string APIResult = "api_result";             // Param.Common.APIResult
		public const string LoginBonus = "check_login_bonus";     // Param.Login.BonusMst
		public const string LoginBonusGift = "login_bonus_gift";  // Param.Login.BonusItem
		public const string Information = "information_data";     // BonusWebData / ColiseumWebData
		public const string QuestBonus = "quest_bonus_list";      // Param.Battle.QuestBonusList (quest start)
		public const string QuestResult = "out_quest_result_data"; // Param.Battle.OutQuestResultData
		public const string QuestDrop = "quest_drop_card";        // Param.Quest.QuestDropCard
		public const string FreeResult = "out_free_battle_result_data"; // Param.Battle.OutFreeBattleResultData
		public const string Friend = "user_friend";               // Param.User.UserFriend
		public const string FriendInfo = "user_friend_list_info"; // Param.User.UserFriendListInfo
		public const string SignedUrl = "signed_url";             // ResourceManager.URLData
	}

	// Param.Common.ePresentPrizeType (present_type).
	public static class Prize
	{
		public const int Card = 1;
		public const int Crystal = 2;
		public const int Ether = 3;     // growth_point
		public const int MP = 4;
		public const int Jewel = 5;
		public const int Medal = 6;     // coliseum ticket
	}

	public partial class Api
	{
		const int MAINTENANCE_ERROR_ID = 7;
		const int BAD_REQUEST_ERROR_ID = 100;     // a request the state can't satisfy
		const int NOT_ENOUGH_ERROR_ID = 101;      // not enough MP, jewels, crystals, growth points or tickets
		const int TRANSFER_ERROR_ID = 102;        // move_device_user: no user with that name and pass
		const int SESSION_ERROR_ID = 103;         // an access token the server doesn't know: sign in again
		const int RECEIPT_UNKNOWN_ERROR_ID = 717005;  // send_receipt: nothing to credit; the client drops it
		const string GUIDE_URL = "http://127.0.0.1/guide";

		readonly Settings settings;
		readonly Master master;
		readonly Dictionary<string, Player> by_device = new Dictionary<string, Player>();
		readonly Dictionary<string, Player> by_token = new Dictionary<string, Player>();
		readonly List<Player> players = new List<Player>();
		readonly HashSet<string> credited_receipts = new HashSet<string>();
		readonly Random random = new Random(1);
		Player last_player;
		int next_user_id = 1001;

		static readonly JsonSerializerOptions json_options = new JsonSerializerOptions { IncludeFields = true };

		delegate void Handler(Player p, Dictionary<string, string> post, JsonObject resp);
		readonly Dictionary<string, Handler> handlers;

		public Api(Settings settings, Master master)
		{
			this.settings = settings;
			this.master = master;
			handlers = makeHandlers();
			Player.LimitLevelOf = master.limitLevelOf;
		}

		public string answer(string api_name, Dictionary<string, string> post)
		{
			JsonObject resp = new JsonObject();
			resp["error_id"] = 0;
			string who = post.TryGetValue("device_id", out string d) ? d : (post.TryGetValue("uuid", out string u) ? u : null);

			if (settings.Maintenance)
			{
				resp["error_id"] = MAINTENANCE_ERROR_ID;
				resp["dialog_title"] = "Maintenance";
				resp["dialog_message"] = "The server is under maintenance.";
				log(api_name, who, null, resp, "");
				return resp.ToJsonString();
			}

			Player p = null;
			string note = "";
			if (api_name == "access_token")
			{
				p = accessToken(who ?? "unknown", post, resp);
			}
			else
			{
				p = findPlayer(post);
				if (!handlers.TryGetValue(api_name, out Handler h))
				{
					error(resp, BAD_REQUEST_ERROR_ID, "The request can't be handled.");
					note = " unhandled";
				}
				else if (p == null && api_name != "download_list" && api_name != "get_signed_url")
				{
					error(resp, SESSION_ERROR_ID, "The session has ended; log in again.");
				}
				else
				{
					try
					{
						if (p != null) p.settleMp(master.RecoveryTiming);
						h(p, post, resp);
					}
					catch (Exception e)
					{
						resp = new JsonObject { ["error_id"] = 0 };
						error(resp, BAD_REQUEST_ERROR_ID, "The request can't be handled.");
						note = " failed: " + e.GetType().Name + ": " + e.Message;
					}
				}
			}
			if (p != null && note.Length == 0 && (int)resp["error_id"] == 0)
			{
				updateFlags(p, resp);
			}
			log(api_name, who, p, resp, note);
			return resp.ToJsonString();
		}

		void log(string api_name, string device, Player p, JsonObject resp, string note)
		{
			string id = p != null ? ("device=" + p.device_id + " user=" + p.user_id) : ("device=" + (device ?? "-"));
			Console.WriteLine(api_name + " " + id + " -> error_id " + resp["error_id"] + note);
		}

		// The device's player by the token the client posts back (an unknown token finds none: the
		// client must ask for a new one); without a token, by device id, else the last device that
		// asked for a token (one client at a time).
		Player findPlayer(Dictionary<string, string> post)
		{
			if (post.TryGetValue("access_token", out string token) && token.Length > 0)
			{
				return by_token.GetValueOrDefault(token);
			}
			if (post.TryGetValue("device_id", out string device) && by_device.TryGetValue(device, out Player p)) return p;
			return last_player;
		}

		Player accessToken(string device, Dictionary<string, string> post, JsonObject resp)
		{
			if (!by_device.TryGetValue(device, out Player p))
			{
				p = newPlayer(device);
			}
			if (post.TryGetValue("device_model", out string model)) p.device_model = model;
			by_token.Remove(p.token ?? "");
			p.token = Guid.NewGuid().ToString("N");
			by_token[p.token] = p;
			last_player = p;

			resp["access_token"] = p.token;
			resp["user_id"] = p.user_id;
			// The client compares its own version with these and answers error 70 itself when it is not among them.
			resp["appli_versions"] = new JsonArray(settings.Version);
			resp["guide_url"] = GUIDE_URL;
			return p;
		}

		// Top-level is_update_present / is_update_mission: 1 when presents came in or missions were
		// achieved since the player's data or missions last went out (the client then asks for them).
		void updateFlags(Player p, JsonObject resp)
		{
			resp["is_update_present"] = p.presents_unsent ? 1 : 0;
			bool mission = Catalog.Missions.Any(m => missionState(p, m) == 1 && !p.missions_reported.Contains(m.mission_id));
			resp["is_update_mission"] = mission ? 1 : 0;
		}

		static void error(JsonObject resp, int error_id, string message)
		{
			resp["error_id"] = error_id;
			resp["dialog_title"] = "Error";
			resp["dialog_message"] = message;
		}

		// ---- new players ----

		Player newPlayer(string device)
		{
			Player p = new Player();
			p.device_id = device;
			p.user_id = next_user_id++;
			p.move_pass = makeCode(8);
			p.friend_code = makeCode(8);   // ExCodeState_InviteTop takes 8 letters or digits
			p.entry_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
			p.now_hp = p.user_hp_max;
			p.tickets[1] = 5;
			p.tickets[2] = 5;
			giveStartingDeck(p);
			by_device[device] = p;
			players.Add(p);
			return p;
		}

		string makeCode(int len)
		{
			const string chars = "abcdefghijkmnpqrstuvwxyz23456789";
			char[] c = new char[len];
			for (int i = 0; i < len; i++) c[i] = chars[random.Next(chars.Length)];
			return new string(c);
		}

		// The first shipped cards: a leader and DECK_CARD_NUM members, the same deck under each deck
		// type (Quest, Coliseum, FreeBattle, ColiseumSP).
		void giveStartingDeck(Player p)
		{
			List<JsonObject> cards = master.Cards;
			int n = master.DeckCardNum + 1;
			List<UserCard> mine = new List<UserCard>();
			for (int i = 0; i < n && cards.Count > 0; i++)
			{
				mine.Add(p.addCard(Master.getInt(cards[i % cards.Count], "card_id")));
			}
			if (mine.Count == 0) return;
			for (int deck_id = 1; deck_id <= 4; deck_id++)
			{
				p.decks[deck_id] = new UserDeck
				{
					user_deck_id = deck_id,
					user_deck_leader_card_id = mine[0].user_card_id,
					user_deck_card = mine.Skip(1).Select(c => new UserDeckCard { user_card_id = c.user_card_id }).ToArray(),
				};
			}
		}

		// ---- answer blocks ----

		static JsonNode node(object o)
		{
			return JsonSerializer.SerializeToNode(o, o.GetType(), json_options);
		}

		static void block(JsonObject resp, string name, IEnumerable<object> rows)
		{
			JsonArray entry = new JsonArray();
			foreach (object r in rows) entry.Add(r is JsonNode n ? n.DeepClone() : node(r));
			resp[name] = new JsonObject { ["num_results"] = entry.Count, ["entry"] = entry };
		}

		static void block(JsonObject resp, string name, object row)
		{
			block(resp, name, new[] { row });
		}

		// updateMasterUserData: the User row, and its arrays as blocks of their own names.
		void userBlocks(Player p, JsonObject resp)
		{
			foreach (UserCard c in p.cards)
			{
				c.lv = cardLevel(c);
			}
			List<UserDeck> decks = p.decks.Values.ToList();
			List<UserColiseumTicket> tickets = p.tickets.Select(t => new UserColiseumTicket { ticket_type = t.Key, ticket_num = t.Value }).ToList();
			List<UserSaveData> saves = p.save_blocks.Select(s => new UserSaveData { user_id = p.user_id, save_index = s.Key, binary_data = s.Value }).ToList();
			p.now_hp = p.user_hp_max;

			JsonObject user = new JsonObject
			{
				["user_id"] = p.user_id,
				["card_num_max"] = p.card_num_max,
				["now_hp"] = p.now_hp,
				["user_hp_max"] = p.user_hp_max,
				["jewel"] = p.jewel,
				["growth_point"] = p.growth_point,
				["user_faction"] = p.user_faction,
				["user_name"] = p.user_name,
				["user_level"] = p.user_level,
				["user_mp"] = p.user_mp,
				["max_mp"] = p.max_mp,
				["crystal"] = p.crystal,
				["progress_quest_id"] = p.progress_quest_id,
				["move_pass"] = p.move_pass,
				["quest_continue_count"] = p.quest_continue_count,
				["complete_card_red"] = p.complete_card_red,
				["complete_card_green"] = p.complete_card_green,
				["complete_card_blue"] = p.complete_card_blue,
				["user_exp"] = p.user_exp,
				["next_exp"] = p.next_exp,
				["prev_exp"] = p.prev_exp,
				["friend_num"] = p.friends.Count,
				["user_cards"] = node(p.cards),
				["user_deck"] = node(decks),
				["user_present"] = node(p.presents),
				["tickets"] = node(tickets),
				["user_tutorial"] = node(new[] { p.tutorial }),
				["user_save_data"] = node(saves),
			};
			block(resp, Blk.User, user);
			block(resp, "user_cards", p.cards);
			block(resp, "user_deck", decks);
			block(resp, "user_present", p.presents);
			block(resp, "tickets", tickets);
			block(resp, "user_tutorial", new[] { p.tutorial });
			block(resp, "user_save_data", saves);
			p.presents_unsent = false;
		}

		// Card level from its exp through the card exp table; 1 when the table says nothing.
		int cardLevel(UserCard c)
		{
			JsonObject card = master.getCard(c.card_id);
			int exp_id = Master.getInt(card, "card_exp_data_id");
			int lv = 1;
			for (int next = 2; next <= c.limit_level; next++)
			{
				int need = master.expForLevel(exp_id, next);
				if (need <= 0 || c.card_exp < need) break;
				lv = next;
			}
			return lv;
		}

		// "is_tutorial_clear" and "tutorial_step", when sent.
		static void takeTutorial(Player p, Dictionary<string, string> post)
		{
			if (post.TryGetValue("tutorial_step", out string step) && int.TryParse(step, out int s))
			{
				p.tutorial.tutorial_step = s;
				p.tutorial.is_tutorial_clear = post.TryGetValue("is_tutorial_clear", out string c) && c == "1" ? 1 : (s >= 9 ? 1 : 0);
				p.record["is_tutorial_clear"] = p.tutorial.is_tutorial_clear;
				Console.WriteLine("  tutorial_step " + s + ", is_tutorial_clear " + p.tutorial.is_tutorial_clear);
			}
		}

		// "set_user_card_favorite" = "ucid,flag|ucid,flag".
		static void takeFavorites(Player p, Dictionary<string, string> post)
		{
			if (!post.TryGetValue("set_user_card_favorite", out string fav)) return;
			foreach (string item in fav.Split('|', StringSplitOptions.RemoveEmptyEntries))
			{
				int[] v = ints(item, ',');
				if (v.Length < 2) continue;
				UserCard c = p.getCard(v[0]);
				if (c != null) c.is_favorite = v[1];
			}
		}

		// "update_save_data" = "key,payload|key,payload"; an empty payload clears the block.
		static void takeSaveData(Player p, Dictionary<string, string> post)
		{
			if (!post.TryGetValue("update_save_data", out string data)) return;
			foreach (string item in data.Split('|', StringSplitOptions.RemoveEmptyEntries))
			{
				int comma = item.IndexOf(',');
				if (comma < 0 || !int.TryParse(item.Substring(0, comma), out int key)) continue;
				string payload = item.Substring(comma + 1);
				if (payload.Length == 0) p.save_blocks.Remove(key);
				else p.save_blocks[key] = payload;
			}
		}

		static int[] ints(string text, char sep)
		{
			if (string.IsNullOrEmpty(text)) return new int[0];
			return text.Split(sep, StringSplitOptions.RemoveEmptyEntries).Select(s => int.TryParse(s, out int v) ? v : 0).ToArray();
		}

		static int postInt(Dictionary<string, string> post, string key, int def = 0)
		{
			return post.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : def;
		}

		// Pays one prize out to the player.
		UserCard givePrize(Player p, int present_type, int value)
		{
			switch (present_type)
			{
				case Prize.MP: p.user_mp = Math.Min(p.max_mp, p.user_mp + value); break;
				case Prize.Card: return p.addCard(value);
				case Prize.Ether: p.growth_point += value; break;
				case Prize.Jewel: p.jewel += value; break;
				case Prize.Medal:
					p.tickets.TryGetValue(1, out int t);
					p.tickets[1] = t + value;
					break;
				case Prize.Crystal: p.crystal += value; break;
			}
			return null;
		}
	}
}
