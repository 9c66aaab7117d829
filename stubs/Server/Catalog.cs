// Stand-in for the game server: the server's own tables (shops, gachas, missions, coliseum, login bonus, extend data).
using System.Text.Json.Nodes;

namespace Server
{
	public class GachaMst
	{
		public int gacha_id;
		public string start_time = "2000-01-01 00:00:00";
		public string end_time = "2099-12-31 23:59:59";
		public int consume;
		public int gacha_type;
		public int assetbundle_id;
		public int sub_assetbundle_id;
		public int bulk_num;
		public int bulk_consume;
		public GachaBoxCard[] box_gacha_data = new GachaBoxCard[0];
	}

	public class GachaBoxCard
	{
		public int card_id;
		public int is_acquisition;
	}

	public class CrystalShopItem
	{
		public int shop_list_id;
		public int price;
		public int present_type;
		public int value;
	}

	public class JewelShopItem
	{
		public string product_id;
		public int item_value;
		public int price;
	}

	public class MissionBonusData
	{
		public int present_type;
		public int present_value;
	}

	public class MissionData
	{
		public int mission_id;
		public int mission_draw_id;
		public int mission_type;
		public int mission_value;
		public MissionBonusData[] mission_bonus;
		public bool mission_open_r = true;
		public bool mission_open_g = true;
		public bool mission_open_b = true;
	}

	public static class Catalog
	{
		// Param.Common.eGachaType: FreeSimple (pays MP), PaySimple and PayBox (pay jewels).
		public const int FreeSimple = 1;
		public const int PaySimple = 2;
		public const int PayBox = 3;

		// The box gacha first, with banner 1: tutorial Phase 5 highlights that banner and draws from it.
		public static readonly GachaMst[] Gachas =
		{
			new GachaMst { gacha_id = 3, gacha_type = PayBox, consume = 5, assetbundle_id = 1, sub_assetbundle_id = 1, bulk_num = 5, bulk_consume = 25 },
			new GachaMst { gacha_id = 2, gacha_type = PaySimple, consume = 5, assetbundle_id = 2, sub_assetbundle_id = 2, bulk_num = 10, bulk_consume = 50 },
			new GachaMst { gacha_id = 1, gacha_type = FreeSimple, consume = 10, assetbundle_id = 3, sub_assetbundle_id = 3, bulk_num = 10, bulk_consume = 100 },
		};

		public static readonly CrystalShopItem[] CrystalShop =
		{
			new CrystalShopItem { shop_list_id = 1, price = 10, present_type = Prize.MP, value = 50 },
			new CrystalShopItem { shop_list_id = 2, price = 20, present_type = Prize.Ether, value = 500 },
			new CrystalShopItem { shop_list_id = 3, price = 50, present_type = Prize.Jewel, value = 1 },
		};

		public static readonly JewelShopItem[] JewelShop =
		{
			new JewelShopItem { product_id = "jewel1", item_value = 1, price = 100 },
			new JewelShopItem { product_id = "jewel6", item_value = 6, price = 500 },
			new JewelShopItem { product_id = "jewel13", item_value = 13, price = 1000 },
		};

		// Param.Common.eMissionType from 1 in this order, with the UserRecord counter each one reads.
		public static readonly string[] MissionRecord =
		{
			"is_tutorial_clear",            // TutorialEnd
			"area_point_release",           // AreaPointRelease
			"area_point_clear",             // AreaPointClear
			"quest_count",                  // QuestBattlePlay
			"coliseum_count",               // ColiseumBattlePlay
			"coliseum_special_count",       // SpecialAndEventColiseumPlay
			"free_battle_count",            // FreeBattlePlay
			"friend_battle_count",          // FriendAIBattlePlay
			"friend_battle_count2",         // FriendBattlePlay
			"gacha_count",                  // SumonCount
			"grow_user_card_max_count",     // PowerUpCardCount
			"grow_user_card_max_limit_level_count", // PowerUpMaxCardCount
			"level_over_limit_user_card_max_count", // LimitMaxCardCount
			"sell_count",                   // ReturnCardCount
			"skill_succession_count",       // SkillInitiationCount
			"collect_card_cnt",             // CardListCompleteCount
		};

		public static readonly MissionData[] Missions =
		{
			new MissionData { mission_id = 1, mission_draw_id = 1, mission_type = 1, mission_value = 1, mission_bonus = new[] { new MissionBonusData { present_type = Prize.Jewel, present_value = 5 } } },
			new MissionData { mission_id = 2, mission_draw_id = 2, mission_type = 4, mission_value = 1, mission_bonus = new[] { new MissionBonusData { present_type = Prize.Ether, present_value = 300 } } },
			new MissionData { mission_id = 3, mission_draw_id = 3, mission_type = 4, mission_value = 10, mission_bonus = new[] { new MissionBonusData { present_type = Prize.Jewel, present_value = 1 } } },
			new MissionData { mission_id = 4, mission_draw_id = 4, mission_type = 10, mission_value = 1, mission_bonus = new[] { new MissionBonusData { present_type = Prize.Crystal, present_value = 50 } } },
			new MissionData { mission_id = 5, mission_draw_id = 5, mission_type = 14, mission_value = 1, mission_bonus = new[] { new MissionBonusData { present_type = Prize.MP, present_value = 25 } } },
		};

		// The login bonus of each day of the week, cycling.
		public static readonly (int present_type, int value)[] LoginBonus =
		{
			(Prize.Ether, 200), (Prize.MP, 25), (Prize.Crystal, 20), (Prize.Ether, 500), (Prize.MP, 50), (Prize.Crystal, 50), (Prize.Jewel, 1),
		};

		// The day effects (Param.Common.eDayEffect).
		public enum Day { Combine = 1, Powerup, FreeBattleEther, FreeBattleExp, DropCard, DropLeaderCard, QuestEther, QuestExp }

		// The day effects of each day of the week from Sunday, rate in percent: a power-up's or a combine's cost
		// goes down by it, growth points (ether), exp and drop chances go up by it.
		public static readonly (int effect, int rate)[][] DayEffects =
		{
			new[] { (2, 20), (1, 20) }, new[] { (2, 20) }, new[] { (1, 20) }, new[] { (7, 50) },
			new[] { (8, 50) }, new[] { (3, 50), (4, 50) }, new[] { (5, 30), (6, 30) },
		};

		// Param.Common.eColiseumType: 0 is "not held", then Leag_1 and Leag_SP1; tickets of the same numbers.
		public static readonly int[] ColiseumTypes = { 1, 2 };

		// The item code campaign: a 16-letter code (ExCodeState_ItemInput checks the form), once a player.
		public const int ItemCodeId = 1;
		public const string ItemCode = "TESTCODE00000001";
		public const int ItemCodeLimit = 1;
		public static readonly (int present_type, int value)[] ItemCodeItems = { (Prize.Crystal, 50), (Prize.Ether, 300) };

		public static JsonObject ItemCodeRow()
		{
			return new JsonObject
			{
				["item_code_id"] = ItemCodeId, ["start_time"] = "2000-01-01 00:00:00", ["end_time"] = "2099-12-31 23:59:59",
				["msg_title"] = 3410002, ["msg_content"] = 3410003, ["limit_num"] = ItemCodeLimit,   // messages the client ships
				["item_list"] = new JsonArray(ItemCodeItems.Select(i => (JsonNode)new JsonObject { ["present_type"] = i.present_type, ["value"] = i.value }).ToArray()),
			};
		}

		public static JsonObject ExtendData()
		{
			return new JsonObject
			{
				["flg01"] = 0, ["flg02"] = 0, ["flg03"] = 0, ["flg04"] = 0, ["flg05"] = 0,
				["flg06"] = 0, ["flg07"] = 0, ["flg08"] = 0, ["flg09"] = 0,
				["text01"] = "http://127.0.0.1/official",
				["text02"] = "",
				["text03"] = "http://127.0.0.1/policy",
				["text04"] = "http://127.0.0.1/information",
				["text05"] = "",
			};
		}
	}
}
