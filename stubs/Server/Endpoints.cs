// Stand-in for the game server: the endpoints of src/URL.cs, routed by the last path segment.
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Server
{
	public partial class Api
	{
		Dictionary<string, Handler> makeHandlers()
		{
			return new Dictionary<string, Handler>
			{
				["download_list"] = downloadList,
				["get_signed_url"] = getSignedUrl,
				["game_start"] = gameStart,
				["check_login_bonus"] = checkLoginBonus,
				["user_data"] = (p, post, resp) => userBlocks(p, resp),
				["get_user_deck"] = (p, post, resp) => userBlocks(p, resp),
				["get_present"] = (p, post, resp) => userBlocks(p, resp),
				["get_tutorial_info"] = (p, post, resp) => userBlocks(p, resp),
				["init_user_data"] = initUserData,
				["delete_user_data"] = deleteUserData,
				["set_user_save"] = setUserSave,
				["get_user_entry"] = getUserEntry,
				["user_entry"] = userEntry,
				["set_faction"] = setFaction,
				["set_complete_card"] = setCompleteCard,
				["move_device_user"] = moveDeviceUser,
				["get_user_info"] = getUserInfo,
				["set_user_comment"] = (p, post, resp) => { p.user_comment = post.GetValueOrDefault("user_comment", ""); },
				["quest_start"] = questStart,
				["quest_result"] = questResult,
				["quest_continue"] = questContinue,
				["get_day_effect"] = (p, post, resp) => dayEffectBlock(resp),
				["get_event_banner"] = (p, post, resp) => bannerBlock(resp),
				["get_present_mission"] = getPresentMission,
				["mp_recover"] = mpRecover,
				["receive_present"] = receivePresent,
				["set_tutorial_info"] = setTutorialInfo,
				["set_user_deck_card"] = setUserDeckCard,
				["grow_user_card"] = growUserCard,
				["level_over_limit_user_card"] = levelOverLimitUserCard,
				["sell_user_card"] = sellUserCard,
				["leader_skill_inheritance"] = leaderSkillInheritance,
				["get_gacha_data"] = (p, post, resp) => gachaListBlock(p, resp),
				["buy_gacha"] = buyGacha,
				["get_user_box_gacha"] = getUserBoxGacha,
				["reset_user_box_gacha"] = resetUserBoxGacha,
				["crystal_shop"] = (p, post, resp) => block(resp, Blk.CrystalShop, Catalog.CrystalShop),
				["crystal_shop_buy_item"] = crystalShopBuyItem,
				["billing_shop"] = (p, post, resp) => block(resp, Blk.JewelShop, Catalog.JewelShop),
				["billing_purchase"] = billingPurchase,
				["send_receipt"] = sendReceipt,
				["get_user_data_for_mission"] = (p, post, resp) => missionBlocks(p, resp),
				["get_mission_data"] = (p, post, resp) => missionBlocks(p, resp),
				["receive_mission_bonus"] = receiveMissionBonus,
				["get_card_list"] = getCardList,
				["card_list_pocket"] = cardListPocket,
				["get_coliseum_data"] = getColiseumData,
				["coliseum_result"] = coliseumResult,
				["free_result"] = freeResult,
				["friend_result"] = friendResult,
				["friend_one_side_result"] = friendResult,
				["get_friend_list"] = getFriendList,
				["friend_search"] = (p, post, resp) => friendSearch(p, post, resp, false),
				["follower_search"] = (p, post, resp) => friendSearch(p, post, resp, true),
				["add_friend"] = addFriend,
				["remove_friend"] = (p, post, resp) => { p.friends.Remove(postInt(post, "friend_id")); },
				["get_invite_info"] = getInviteInfo,
				["input_invite_code"] = inputInviteCode,
				["check_invite_gift"] = getInviteInfo,
				["get_item_code_list"] = getItemCodeList,
				["input_item_code"] = inputItemCode,
				["coliseum_matching"] = (p, post, resp) => matching(p, post, resp, "coliseum_"),
				["free_matching"] = (p, post, resp) => matching(p, post, resp, "free_"),
				["friend_matching"] = (p, post, resp) => matching(p, post, resp, "friend_"),
				["raid_normal_quest_start"] = raidNormalQuestStart,
				["raid_normal_quest_result"] = raidNormalQuestResult,
				["raid_rescue_num"] = (p, post, resp) => raidUserBlocks(p, resp),
				["raid_get_data"] = (p, post, resp) => raidUserBlocks(p, resp),
				["raid_rescue_list"] = (p, post, resp) => raidRescueList(p, resp),
				["raid_rescue_detail"] = (p, post, resp) => raidBossBlocks(raidBossById(post), resp),
				["raid_boss_quest_start"] = raidBossQuestStart,
				["raid_boss_quest_result"] = raidBossQuest,
				["raid_get_bonus"] = raidGetBonus,
				["debug_update"] = debugUpdate,
			};
		}

		// ---- start ----

		// The files of the download folder (by default the master tables), one pack each; data_version
		// is the newest file's time, so a changed file changes it and is listed under a new update_time.
		void downloadList(Player p, Dictionary<string, string> post, JsonObject resp)
		{
			string[] files = downloadFiles();
			resp["data_version"] = files.Length == 0 ? 0 : (int)files.Max(f => new DateTimeOffset(File.GetLastWriteTimeUtc(f)).ToUnixTimeSeconds());
			block(resp, "download_list", files.Select(f => (object)downloadEntry(f)));
			block(resp, "pack_list", files.Select(f => (object)new JsonObject { ["filename"] = Path.GetFileName(f), ["packname"] = Path.GetFileName(f), ["pack_order"] = 0 }));
		}

		// A listed pack's address on this server (Program serves /download/NAME).
		void getSignedUrl(Player p, Dictionary<string, string> post, JsonObject resp)
		{
			string name = post.GetValueOrDefault("resource_name", "");
			if (!downloadFiles().Any(f => Path.GetFileName(f) == name))
			{
				error(resp, BAD_REQUEST_ERROR_ID, "No such resource.");
				return;
			}
			block(resp, Blk.SignedUrl, new JsonObject { ["resource_name"] = name, ["signed_url"] = "http://127.0.0.1:" + settings.Port + "/download/" + Uri.EscapeDataString(name) });
		}

		string[] downloadFiles()
		{
			return Directory.Exists(settings.DownloadRoot) ? Directory.GetFiles(settings.DownloadRoot).OrderBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];
		}

		// A file's list row: size and MD5 of the file, and its update time and key1 (made from its name
		// and update time), with the size of its served form (ckf_size).
		static JsonObject downloadEntry(string path)
		{
			string update_time = File.GetLastWriteTime(path).ToString("yyyy-MM-dd HH:mm:ss");
			byte[] data = File.ReadAllBytes(path);
			return new JsonObject
			{
				["filename"] = Path.GetFileName(path), ["size"] = data.Length, ["hash"] = Convert.ToHexStringLower(MD5.HashData(data)),
				["ckf_size"] = encode(path).Length, ["key1"] = fileKey(path), ["update_time"] = update_time,
			};
		}

		static string fileKey(string path)
		{
			return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(Path.GetFileName(path) + File.GetLastWriteTime(path).ToString("yyyy-MM-dd HH:mm:ss"))));
		}

		// The served form ResourceManager.saveFile reads: gzip (not for a name holding "unity3d", which
		// it stores as it comes), then AES-CBC under key1 (its UTF-8 bytes as key, the first 16 as IV)
		// with zero padding.
		static byte[] encode(string path)
		{
			MemoryStream zipped = new MemoryStream();
			using (GZipStream gz = new GZipStream(zipped, CompressionLevel.Optimal, true))
			{
				gz.Write(File.ReadAllBytes(path));
			}
			using System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create();
			aes.Key = Encoding.UTF8.GetBytes(fileKey(path));
			return aes.EncryptCbc(Path.GetFileName(path).Contains("unity3d") ? File.ReadAllBytes(path) : zipped.ToArray(), aes.Key.AsSpan(0, 16), PaddingMode.Zeros);
		}

		// The pack's bytes (its one file), null for a name not listed.
		public byte[] downloadData(string name)
		{
			string path = downloadFiles().FirstOrDefault(f => Path.GetFileName(f) == name);
			return path == null ? null : encode(path);
		}

		void gameStart(Player p, Dictionary<string, string> post, JsonObject resp)
		{
			userBlocks(p, resp);
			cardListBlock(p, resp);
			block(resp, Blk.CrystalShop, Catalog.CrystalShop);
			block(resp, Blk.JewelShop, Catalog.JewelShop);
			missionBlocks(p, resp);
			coliseumBlocks(p, resp);
			gachaListBlock(p, resp);
			block(resp, Blk.Extend, Catalog.ExtendData());
			bannerBlock(resp);
			dayEffectBlock(resp);
			hbTableBlock(resp);
			raidUserBlocks(p, resp);
		}

		// Once a day (or every call with ignore=1 and days=N), the day's gift goes to the presents.
		void checkLoginBonus(Player p, Dictionary<string, string> post, JsonObject resp)
		{
			string today = DateTime.Now.ToString("yyyy-MM-dd");
			bool forced = post.GetValueOrDefault("ignore") == "1";
			bool is_new = forced || p.last_login_day != today;
			if (forced)
			{
				p.login_days = Math.Max(1, postInt(post, "days", p.login_days + 1));
			}
			else if (is_new)
			{
				p.login_days++;
			}
			p.last_login_day = today;
			if (is_new)
			{
				p.login_bonus_token = p.token;
				var gift = Catalog.LoginBonus[(p.login_days - 1) % Catalog.LoginBonus.Length];
				p.addPresent(gift.present_type, gift.value);
			}
			// api_result 0: today's bonus was given in this session (game_start asks first, the quest map
			// again) and the calendar is shown; 1 in a later session of the same day.
			block(resp, Blk.LoginBonus, new JsonObject { ["api_result"] = is_new || p.login_bonus_token == p.token ? 0 : 1, ["days"] = p.login_days });
			block(resp, Blk.LoginBonusGift, Catalog.LoginBonus.Select(g => (object)new JsonObject { ["present_type"] = g.present_type, ["value"] = g.value }));
			// No login sheet: an empty url opens no web view (QuestManager.showLoginSheet).
			block(resp, Blk.Information, new JsonObject { ["url"] = "" });
		}

		// One event banner: its picture served by this server (Program: any *.png path), its page the web view opens.
		void bannerBlock(JsonObject resp)
		{
			block(resp, Blk.Banner, new JsonObject { ["banner_id"] = 1, ["file_url"] = "http://127.0.0.1:" + settings.Port + "/banner/event1.png", ["url"] = "http://127.0.0.1/event1" });
		}

		// Today's effects from the server's day table.
		void dayEffectBlock(JsonObject resp)
		{
			block(resp, Blk.DayEffect, todayEffects().Select(e => (object)new JsonObject { ["effect"] = e.effect, ["rate"] = e.rate }));
		}

		(int effect, int rate)[] todayEffects()
		{
			return Catalog.DayEffects[settings.Weekday >= 0 ? settings.Weekday : (int)DateTime.Now.DayOfWeek];
		}

		// Today's rate of an effect in percent; 0 on a day without it.
		int dayRate(Catalog.Day effect)
		{
			return todayEffects().FirstOrDefault(e => e.effect == (int)effect).rate;
		}

		// A card request's cost on its effect's day: the "day" it sends ("bits|rate,rate", as DayMst.getArgs packs
		// today's effects) must be today's row; the cost goes down by the rate, rounded up.
		int dayCost(Dictionary<string, string> post, Catalog.Day effect, int cost)
		{
			(int effect, int rate)[] today = todayEffects();
			string args = today.Aggregate(0, (bits, e) => bits | 1 << (e.effect & 31)) + "|" + string.Join(",", today.Select(e => e.rate));
			return post.GetValueOrDefault("day") == args ? (cost * (100 - dayRate(effect)) + 99) / 100 : cost;
		}

		// The hit-and-blow damage table: the shipped rows.
		void hbTableBlock(JsonObject resp)
		{
			block(resp, Blk.HBTable, master.table("hit", "blow", "hit_facter", "blow_facter"));
		}


		// The defeat bonus of the boss named, when the player hit it and it is defeated (paid to the presents at the defeat).
		void raidGetBonus(Player p, Dictionary<string, string> post, JsonObject resp)
		{
			RaidBoss b = raidBossById(post);
			bool paid = b != null && b.boss_state == 1 && b.damages.ContainsKey(p.user_id);
			block(resp, Blk.RaidBonus, paid ? new object[] { new JsonObject { ["raid_boss_unique_id"] = b.raid_boss_unique_id, ["present_type"] = Prize.Crystal, ["present_value"] = RAID_BOSS_BONUS_CRYSTAL } } : new object[0]);
			userBlocks(p, resp);
		}

		// ---- user ----

		void initUserData(Player p, Dictionary<string, string> post, JsonObject resp)
		{
			Player fresh = new Player();
			fresh.device_id = p.device_id;
			fresh.token = p.token;
			fresh.user_id = p.user_id;
			fresh.move_pass = p.move_pass;
			fresh.friend_code = p.friend_code;
			fresh.entry_time = p.entry_time;
			fresh.user_name = post.GetValueOrDefault("user_name", p.user_name);
			fresh.is_entried = p.is_entried;
			fresh.tickets[1] = 5;
			fresh.tickets[2] = 5;
			giveStartingDeck(fresh);
			replace(p, fresh);
			userBlocks(fresh, resp);
		}

		void replace(Player old, Player now)
		{
			players[players.IndexOf(old)] = now;
			by_device[now.device_id] = now;
			if (now.token != null) by_token[now.token] = now;
			if (last_player == old) last_player = now;
		}

		void deleteUserData(Player p, Dictionary<string, string> post, JsonObject resp)
		{
			int user_id = postInt(post, "user_id", -1);
			Player target = players.FirstOrDefault(x => x.user_id == user_id);
			if (target == null) return;
			players.Remove(target);
			by_device.Remove(target.device_id);
			if (target.token != null) by_token.Remove(target.token);
			if (last_player == target) last_player = null;
		}

		void setUserSave(Player p, Dictionary<string, string> post, JsonObject resp)
		{
			takeSaveData(p, post);
			block(resp, "user_save_data", p.save_blocks.Select(s => new UserSaveData { user_id = p.user_id, save_index = s.Key, binary_data = s.Value }));
		}

		// The entry row only once a name was given; none for a new device.
		void getUserEntry(Player p, Dictionary<string, string> post, JsonObject resp)
		{
			if (!p.is_entried)
			{
				block(resp, "get_user_entry", new object[0]);
				return;
			}
			block(resp, "get_user_entry", new JsonObject
			{
				["user_name"] = p.user_name, ["faction"] = p.user_faction, ["mac_address"] = p.device_id,
				["friend_code"] = p.friend_code, ["move_pass"] = p.move_pass,
			});
		}

		void userEntry(Player p, Dictionary<string, string> post, JsonObject resp)
		{
			string name = post.GetValueOrDefault("user_name", "").Trim();
			if (name.Length == 0)
			{
				block(resp, "user_entry", new JsonObject { ["api_result"] = 1, ["friend_code"] = "", ["move_pass"] = "" });
				error(resp, BAD_REQUEST_ERROR_ID, "A name is needed.");
				return;
			}
			p.user_name = name;
			p.is_entried = true;
			block(resp, "user_entry", new JsonObject { ["api_result"] = 0, ["friend_code"] = p.friend_code, ["move_pass"] = p.move_pass });
			userBlocks(p, resp);
		}

		void setFaction(Player p, Dictionary<string, string> post, JsonObject resp)
		{
			p.user_faction = postInt(post, "faction", p.user_faction);
			takeTutorial(p, post);
			userBlocks(p, resp);
		}

		// "complete_card" = "red|blue|green".
		void setCompleteCard(Player p, Dictionary<string, string> post, JsonObject resp)
		{
			int[] v = ints(post.GetValueOrDefault("complete_card", ""), '|');
			if (v.Length >= 3)
			{
				p.complete_card_red = v[0];
				p.complete_card_blue = v[1];
				p.complete_card_green = v[2];
			}
		}

		// The player of that name and pass moves to this device; the device's own player goes.
		void moveDeviceUser(Player p, Dictionary<string, string> post, JsonObject resp)
		{
			string name = post.GetValueOrDefault("user_name", "");
			string pass = post.GetValueOrDefault("move_pass", "");
			Player from = players.FirstOrDefault(x => x != p && x.is_entried && x.user_name == name && x.move_pass == pass);
			if (from == null)
			{
				error(resp, TRANSFER_ERROR_ID, "No user has that name and transfer code.");
				return;
			}
			players.Remove(p);
			by_device.Remove(from.device_id);
			if (from.token != null) by_token.Remove(from.token);
			from.device_id = p.device_id;
			from.token = p.token;
			from.device_model = p.device_model;
			from.move_pass = makeCode(8);
			by_device[from.device_id] = from;
			if (from.token != null) by_token[from.token] = from;
			if (last_player == p) last_player = from;
			userBlocks(from, resp);
			bannerBlock(resp);
		}

		void getUserInfo(Player p, Dictionary<string, string> post, JsonObject resp)
		{
			int user_id = postInt(post, "user_info", p.user_id);
			Player who = players.FirstOrDefault(x => x.user_id == user_id) ?? p;
			who.record.TryGetValue("quest_count", out int quest_count);
			who.record.TryGetValue("coliseum_count", out int coliseum_count);
			who.record.TryGetValue("coliseum_special_count", out int coliseum_special_count);
			// The coliseum places among the players (0, unranked, before a first coliseum battle).
			ColiseumRecord normal = rankedRecord(who, Catalog.ColiseumTypes[0]), special = rankedRecord(who, Catalog.ColiseumTypes[1]);
			block(resp, "user_info_data", new JsonObject
			{
				["user_id"] = who.user_id, ["entry_time"] = who.entry_time, ["login_bonus_days_total"] = who.login_days,
				["user_name"] = who.user_name, ["faction"] = who.user_faction, ["user_level"] = who.user_level,
				["user_hp_max"] = who.user_hp_max, ["user_invite_id"] = 0, ["user_exp"] = who.user_exp,
				["total_growth_point"] = who.total_growth_point, ["user_comment"] = who.user_comment, ["quest_count"] = quest_count,
				["friend_code"] = who.friend_code, ["coliseum_ranking"] = normal.highest_ranking > 0 ? normal.ranking : 0, ["coliseum_highest_ever_ranking"] = normal.highest_ranking,
				["coliseum_count"] = coliseum_count, ["coliseum_win_count"] = who.coliseum_win[0],
				["coliseum_special_ranking"] = special.highest_ranking > 0 ? special.ranking : 0, ["coliseum_special_highest_ever_ranking"] = special.highest_ranking,
				["coliseum_special_count"] = coliseum_special_count, ["coliseum_special_win_count"] = who.coliseum_win[1],
				["clear_point_count"] = who.cleared_points.Count,
			});
			block(resp, "card_id_list", who.got_cards.OrderBy(x => x).Select(x => (object)new JsonObject { ["card_id"] = x }));
		}

		void mpRecover(Player p, Dictionary<string, string> post, JsonObject resp)
		{
			if (p.jewel <= 0)
			{
				error(resp, NOT_ENOUGH_ERROR_ID, "Not enough jewels.");
				return;
			}
			p.jewel--;
			p.user_mp = p.max_mp;
			userBlocks(p, resp);
		}

		// ---- quests ----

		void questStart(Player p, Dictionary<string, string> post, JsonObject resp)
		{
			int quest_id = postInt(post, "quest_id");
			JsonObject quest = master.getQuest(quest_id);
			int cost = Master.getInt(quest, "use_cost");
			if (p.user_mp < cost)
			{
				error(resp, NOT_ENOUGH_ERROR_ID, "Not enough MP.");
				return;
			}
			p.user_mp -= cost;
			p.progress_quest_id = quest_id;
			p.last_quest_id = quest_id;
			p.quest_continue_count = 0;
			takeTutorial(p, post);

			// The bonus roulette's cards: a few shipped cards, picked from the quest id.
			List<JsonObject> cards = master.Cards;
			p.quest_bonus = new List<int>();
			for (int i = 0; i < 3 && cards.Count > 0; i++)
			{
				p.quest_bonus.Add(Master.getInt(cards[(Math.Abs(quest_id) + i * 2) % cards.Count], "card_id"));
			}
			block(resp, Blk.QuestBonus, p.quest_bonus.Select(c => (object)new JsonObject { ["card_id"] = c }));
			dayEffectBlock(resp);
		}

		// Growth points and exp for the quest: a win pays 50 x cost growth points and 10 x cost exp by
		// the factors of its result_evaluation row (the result_id sent), a loss (an evaluation with no
		// row: NiceTry) a fifth of that; each stopped roulette index gives its bonus card; the point
		// state (for the records) and the save blocks are kept. Today's day effects raise the growth
		// points, the exp and the drops.
		void questResult(Player p, Dictionary<string, string> post, JsonObject resp)
		{
			takeSaveData(p, post);
			takeTutorial(p, post);
			int quest_id = postInt(post, "quest_id", p.last_quest_id);
			JsonObject quest = master.getQuest(quest_id);
			int cost = Math.Max(1, Master.getInt(quest, "use_cost", 1));
			int result_id = postInt(post, "result_id", -1);
			JsonObject eval = master.table("result_id", "exp_facter", "powerup_pt_facter").FirstOrDefault(r => Master.getInt(r, "result_id", -1) == result_id);
			int growth = eval != null ? (int)Math.Round(50 * cost * (double)eval["powerup_pt_facter"]) : 10 * cost;
			int exp = eval != null ? (int)Math.Round(10 * cost * (double)eval["exp_facter"]) : 2 * cost;
			growth = growth * (100 + dayRate(Catalog.Day.QuestEther)) / 100;
			exp = exp * (100 + dayRate(Catalog.Day.QuestExp)) / 100;
			p.growth_point += growth;
			p.total_growth_point += growth;
			p.addExp(exp);
			p.count("quest_count");
			p.progress_quest_id = -1;

			int[] point = ints(post.GetValueOrDefault("point_state", ""), ',');
			if (point.Length >= 2)
			{
				p.point_states[point[0]] = point[1];
				if (point[1] >= 2) p.cleared_points.Add(point[0]);
			}
			p.record["area_point_release"] = p.point_states.Count;
			p.record["area_point_clear"] = p.cleared_points.Count;

			List<object> drops = new List<object>();
			foreach (int idx in ints(post.GetValueOrDefault("bonus_index_list", ""), '|'))
			{
				if (p.quest_bonus == null || idx < 0 || idx >= p.quest_bonus.Count) continue;
				// The card drop effect: each drop comes twice with its rate's chance.
				for (int n = random.Next(100) < dayRate(Catalog.Day.DropCard) ? 2 : 1; n > 0; n--)
				{
					UserCard c = p.addCard(p.quest_bonus[idx]);
					drops.Add(new JsonObject { ["card_id"] = c.card_id, ["user_card_id"] = c.user_card_id });
				}
			}
			int is_get_leader = 0;
			// The chance of the quest NPC's leader card, in 1/10000 (BattleManager).
			int rate = postInt(post, "drop_leader_card_rate") * (100 + dayRate(Catalog.Day.DropLeaderCard)) / 100;
			if (rate > 0 && random.Next(10000) < rate)
			{
				int leader = Master.getInt(master.table("quest_id", "leader_card", "array_card_id").FirstOrDefault(r => Master.getInt(r, "quest_id") == quest_id), "leader_card");
				if (leader > 0 && master.getCard(leader) != null)
				{
					UserCard c = p.addCard(leader);
					drops.Add(new JsonObject { ["card_id"] = c.card_id, ["user_card_id"] = c.user_card_id });
					is_get_leader = 1;
				}
			}
			// The player's growth points and exp after the quest (BattleManager takes the gain as the
			// difference from before).
			block(resp, Blk.QuestResult, new JsonObject { ["growth_point"] = p.growth_point, ["user_exp"] = p.user_exp, ["is_get_leader_card"] = is_get_leader });
			block(resp, Blk.QuestDrop, drops);
			userBlocks(p, resp);
		}

		// A continue costs one jewel.
		void questContinue(Player p, Dictionary<string, string> post, JsonObject resp)
		{
			if (post.GetValueOrDefault("is_continue") == "1")
			{
				if (p.jewel <= 0)
				{
					error(resp, NOT_ENOUGH_ERROR_ID, "Not enough jewels.");
					return;
				}
				p.jewel--;
				p.quest_continue_count++;
			}
			userBlocks(p, resp);
		}

		// ---- presents, missions, tutorial ----

		void getPresentMission(Player p, Dictionary<string, string> post, JsonObject resp)
		{
			if (post.GetValueOrDefault("is_get_present") == "1") userBlocks(p, resp);
			if (post.GetValueOrDefault("is_get_user_mission") == "1") missionBlocks(p, resp);
		}

		void receivePresent(Player p, Dictionary<string, string> post, JsonObject resp)
		{
			List<UserPresent> got = new List<UserPresent>();
			foreach (int id in ints(post.GetValueOrDefault("present_id", ""), '|'))
			{
				UserPresent present = p.presents.FirstOrDefault(x => x.present_id == id);
				// An MP present while MP is full stays in the box (message 2405010).
				if (present == null || (present.present_type == Prize.MP && p.user_mp >= p.max_mp)) continue;
				p.presents.Remove(present);
				givePrize(p, present.present_type, present.present_value);
				got.Add(present);
			}
			block(resp, "receive_present_list", got);
			userBlocks(p, resp);
		}

		void setTutorialInfo(Player p, Dictionary<string, string> post, JsonObject resp)
		{
			takeTutorial(p, post);
			userBlocks(p, resp);
			missionBlocks(p, resp);
		}

		// Missions with their state: 0 under way, 1 achieved, 2 bonus received.
		void missionBlocks(Player p, JsonObject resp)
		{
			p.record["collect_card_cnt"] = p.got_cards.Count;
			block(resp, Blk.Mission, Catalog.Missions);
			block(resp, Blk.UserMission, Catalog.Missions.Select(m => (object)new JsonObject
			{
				["mission_id"] = m.mission_id,
				["mission_clear_state"] = missionState(p, m),
			}));
			JsonObject record = new JsonObject();
			foreach (string name in new[] { "is_tutorial_clear", "quest_count", "coliseum_count", "coliseum_special_count", "free_battle_count",
				"friend_battle_count", "friend_battle_count2", "gacha_count", "grow_user_card_max_count", "grow_user_card_max_limit_level_count",
				"level_over_limit_user_card_max_count", "sell_count", "skill_succession_count", "collect_card_cnt" })
			{
				record[name] = p.record.GetValueOrDefault(name);
			}
			block(resp, Blk.UserRecord, record);
			block(resp, Blk.MissionList, p.cleared_missions.OrderBy(x => x).Select(x => (object)new JsonObject { ["mission_id"] = x }));
			p.missions_reported.UnionWith(Catalog.Missions.Where(m => missionState(p, m) == 1).Select(m => m.mission_id));
		}

		static int missionState(Player p, MissionData m)
		{
			if (p.cleared_missions.Contains(m.mission_id)) return 2;
			string counter = m.mission_type >= 1 && m.mission_type <= Catalog.MissionRecord.Length ? Catalog.MissionRecord[m.mission_type - 1] : null;
			return counter != null && p.record.GetValueOrDefault(counter) >= m.mission_value ? 1 : 0;
		}

		// Achieved missions of the list give their bonus as presents (fetched afterwards: the answer
		// flags is_update_present).
		void receiveMissionBonus(Player p, Dictionary<string, string> post, JsonObject resp)
		{
			foreach (int id in ints(post.GetValueOrDefault("mission_id", ""), '|'))
			{
				MissionData m = Catalog.Missions.FirstOrDefault(x => x.mission_id == id);
				if (m == null || missionState(p, m) != 1) continue;
				p.cleared_missions.Add(id);
				foreach (MissionBonusData b in m.mission_bonus)
				{
					p.addPresent(b.present_type, b.present_value);
				}
			}
			missionBlocks(p, resp);
		}
	}
}
