// Stand-in for the game server: the master tables, read from the same src/Resources/Master files the game ships.
using System.Text.Json.Nodes;

namespace Server
{
	public class Master
	{
		// block name -> rows, gathered from every Master/*.json ({"<block>":{"num_results":N,"entry":[...]}})
		readonly Dictionary<string, List<JsonObject>> blocks = new Dictionary<string, List<JsonObject>>();

		public int TableCount { get { return blocks.Count; } }

		public static Master load(string data_root)
		{
			Master m = new Master();
			string dir = Path.Combine(data_root, "Master");
			if (!Directory.Exists(dir))
			{
				Console.WriteLine("no master data in " + dir);
				return m;
			}
			foreach (string file in Directory.GetFiles(dir, "*.json").OrderBy(f => f, StringComparer.Ordinal))
			{
				JsonObject root;
				try
				{
					root = JsonNode.Parse(File.ReadAllText(file)) as JsonObject;
				}
				catch (Exception e)
				{
					Console.WriteLine("master file " + Path.GetFileName(file) + " unreadable: " + e.Message);
					continue;
				}
				if (root == null) continue;
				foreach (var kv in root)
				{
					JsonArray entry = (kv.Value as JsonObject)?["entry"] as JsonArray;
					if (entry == null) continue;
					if (!m.blocks.TryGetValue(kv.Key, out List<JsonObject> rows))
					{
						rows = new List<JsonObject>();
						m.blocks[kv.Key] = rows;
					}
					foreach (JsonNode row in entry)
					{
						if (row is JsonObject o) rows.Add(o);
					}
				}
			}
			return m;
		}

		/// <summary>
		/// The rows of the first block whose rows carry all the given fields (the Param class's field
		/// names), so a table is found by what it holds, whatever its block is called.
		/// </summary>
		public List<JsonObject> table(params string[] fields)
		{
			foreach (var kv in blocks)
			{
				if (kv.Value.Count > 0 && fields.All(f => kv.Value[0].ContainsKey(f)))
				{
					return kv.Value;
				}
			}
			return new List<JsonObject>();
		}

		public static int getInt(JsonObject row, string field, int def = 0)
		{
			JsonNode n = row?[field];
			if (n == null) return def;
			if (n is JsonValue v)
			{
				if (v.TryGetValue(out int i)) return i;
				if (v.TryGetValue(out long l)) return (int)l;
				if (v.TryGetValue(out double d)) return (int)d;
				if (v.TryGetValue(out string s) && int.TryParse(s, out int p)) return p;
				if (v.TryGetValue(out bool b)) return b ? 1 : 0;
			}
			return def;
		}

		List<JsonObject> cards_;
		Dictionary<int, JsonObject> card_by_id_;

		// Card master (Param.Card.CardData), ordered by card_id.
		public List<JsonObject> Cards
		{
			get
			{
				if (cards_ == null)
				{
					cards_ = table("card_id", "rarity", "card_exp_data_id").OrderBy(r => getInt(r, "card_id")).ToList();
					card_by_id_ = new Dictionary<int, JsonObject>();
					foreach (JsonObject r in cards_) card_by_id_[getInt(r, "card_id")] = r;
				}
				return cards_;
			}
		}

		public JsonObject getCard(int card_id)
		{
			return Cards.Count > 0 ? card_by_id_.GetValueOrDefault(card_id) : null;
		}

		public JsonObject getQuest(int quest_id)
		{
			return table("quest_id", "point_id", "area_id", "use_cost").FirstOrDefault(r => getInt(r, "quest_id") == quest_id);
		}

		// Common.deck_card_num (Param.Common.CommonData), 5 when the table is absent.
		public int DeckCardNum
		{
			get
			{
				JsonObject row = table("deck_card_num").FirstOrDefault();
				int n = getInt(row, "deck_card_num", 5);
				return n > 0 ? n : 5;
			}
		}

		// Seconds for one MP to come back: Common.recovery_timing (AppliConstants.RECOVERY_TIME), 300
		// when the table is absent.
		public int RecoveryTiming
		{
			get
			{
				int n = getInt(table("recovery_timing").FirstOrDefault(), "recovery_timing", 300);
				return n > 0 ? n : 300;
			}
		}

		// A new card's limit level: rarity_mst.limit_level of the card's rarity, 100 when absent.
		public int limitLevelOf(int card_id)
		{
			int rarity = getInt(getCard(card_id), "rarity");
			return getInt(table("rarity", "limit_level").FirstOrDefault(r => getInt(r, "rarity") == rarity), "limit_level", 100);
		}

		// card_common_data.sell_price_coefficient (Param.Common.CardCommonData), 0 when absent.
		public double SellPriceCoefficient
		{
			get
			{
				JsonNode n = table("sell_price_coefficient").FirstOrDefault()?["sell_price_coefficient"];
				return n == null ? 0 : n.GetValue<double>();
			}
		}

		// Card exp needed for a level (Param.Card.CardExpData: level, array_exp[exp_data_id]).
		public int expForLevel(int card_exp_data_id, int level)
		{
			foreach (JsonObject row in table("level", "array_exp"))
			{
				if (getInt(row, "level") != level) continue;
				JsonArray arr = row["array_exp"] as JsonArray;
				if (arr == null || arr.Count == 0) return 0;
				int idx = Math.Clamp(card_exp_data_id, 0, arr.Count - 1);
				return arr[idx] == null ? 0 : (int)arr[idx].GetValue<double>();
			}
			return 0;
		}
	}
}
