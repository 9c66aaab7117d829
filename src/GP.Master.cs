using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The master tables: one file per table, src/Resources/Master/&lt;block&gt;.json, holding the block
/// of the same name. The server stand-in reads the same files.
/// </summary>
public partial class GP
{
	/// <summary>
	/// Prefixed to the block name to form the resource path, e.g. "Master/" + "card_data" gives
	/// "Master/card_data".
	/// </summary>
	public const string MASTER_PATH = "Master/";

	/// <summary> Every master table loadAllBasicResources loads, by block name. </summary>
	public static readonly string[] MASTER_BLOCKS = {
		"common_data",				// Param.Common.CommonData (one row)
		"battle_common_data",		// Param.Common.BattleCommonData (one row)
		"card_common_data",			// Param.Common.CardCommonData (one row)
		"coliseum_common_param",	// Param.Common.ColiseumCommonParam (one row)
		"card_data",				// Param.Card.CardData
		"card_draw_data",			// Param.Card.CardDrawData
		"card_exp_data",			// Param.Card.CardExpData: one row per level, array_exp[card_exp_data_id]
		"card_attack_data",			// Param.Card.CardAttackData: one row per level, [card_attack_data_id]
		"card_hp_data",				// Param.Card.CardHPData: one row per level, [card_hp_data_id]
		"rarity_mst",				// Param.Common.RarityMst
		"action_skill",				// Param.Skill.SkillData
		"leader_skill",				// Param.Skill.SkillData
		"player_skill",				// Param.Skill.SkillData
		"action_skill_efficacy",	// Param.Skill.SkillEfficacyData
		"leader_skill_efficacy",	// Param.Skill.SkillEfficacyData
		"player_skill_efficacy",	// Param.Skill.SkillEfficacyData
		"action_combo",				// Param.Skill.ActionComboMst
		"action_combo_id_list",		// Param.Skill.ActionComboIDList
		"area_data",				// Param.Quest.AreaData
		"quest_data",				// Param.Quest.QuestData
		"quest_npc",				// Param.Quest.QuestNPC
		"quest_event_data",			// Param.Quest.QuestEventData
		"result_evaluation",		// Param.Common.ResultEvaluation
		"result_turn",				// Param.Common.ResultTurn
		"result_hit_and_blow",		// Param.Common.ResultHitAndBlow
		"result_getcard_num",		// Param.Common.ResultGetcardNum
		"battle_hb_damage_facter",	// Param.Common.BattleHBDamageFacter (also sent by the server)
		"raidboss_data",			// Param.RaidBoss.RaidBossData
		"raidboss_bonus_ratio",		// Param.RaidBoss.RaidBossBonusRatio
		"raidboss_combo_table",		// Param.RaidBoss.RaidBossComboTable
		"coliseum_result_point",	// Param.Coliseum.ColiseumResultPointData
		"help_data",				// Param.Help.HelpData
		"bad_language",				// Param.Common.BadLanguageData
	};

	private Param.Common.CommonData common_ = null;
	private Param.Common.BattleCommonData battle_common_ = null;
	private Param.Common.CardCommonData card_common_ = null;
	private Param.Common.ColiseumCommonParam coliseum_common_ = null;

	private Dictionary<int, Param.Card.CardData> card_datas_ = new Dictionary<int, Param.Card.CardData>();
	private Dictionary<int, Param.Card.CardDrawData> card_draw_datas_ = new Dictionary<int, Param.Card.CardDrawData>();
	private List<Param.Card.CardExpData> card_exp_datas_ = new List<Param.Card.CardExpData>();
	private Dictionary<int, Param.Card.CardAttackData> card_attack_datas_ = new Dictionary<int, Param.Card.CardAttackData>();
	private Dictionary<int, Param.Card.CardHPData> card_hp_datas_ = new Dictionary<int, Param.Card.CardHPData>();
	private Dictionary<int, Param.Common.RarityMst> rarity_datas_ = new Dictionary<int, Param.Common.RarityMst>();

	private Dictionary<int, Param.Skill.SkillData> action_skills_ = new Dictionary<int, Param.Skill.SkillData>();
	private Dictionary<int, Param.Skill.SkillData> leader_skills_ = new Dictionary<int, Param.Skill.SkillData>();
	private Dictionary<int, Param.Skill.SkillData> player_skills_ = new Dictionary<int, Param.Skill.SkillData>();
	private Dictionary<int, Param.Skill.SkillEfficacyData> action_efficacies_ = new Dictionary<int, Param.Skill.SkillEfficacyData>();
	private Dictionary<int, Param.Skill.SkillEfficacyData> leader_efficacies_ = new Dictionary<int, Param.Skill.SkillEfficacyData>();
	private Dictionary<int, Param.Skill.SkillEfficacyData> player_efficacies_ = new Dictionary<int, Param.Skill.SkillEfficacyData>();
	private Dictionary<int, Param.Skill.ActionComboMst> action_combos_ = new Dictionary<int, Param.Skill.ActionComboMst>();
	private Dictionary<int, ActionSkillComboTable> action_combo_tables_ = new Dictionary<int, ActionSkillComboTable>();

	private Dictionary<int, Param.Quest.AreaData> area_datas_ = new Dictionary<int, Param.Quest.AreaData>();
	private Dictionary<int, Param.Quest.QuestData> quest_datas_ = new Dictionary<int, Param.Quest.QuestData>();
	private Dictionary<int, Param.Quest.QuestNPC> quest_npcs_ = new Dictionary<int, Param.Quest.QuestNPC>();
	private List<Param.Quest.QuestEventData> quest_events_ = new List<Param.Quest.QuestEventData>();

	private List<Param.Common.ResultEvaluation> result_evaluations_ = new List<Param.Common.ResultEvaluation>();
	private List<Param.Common.ResultTurn> result_turns_ = new List<Param.Common.ResultTurn>();
	private List<Param.Common.ResultHitAndBlow> result_hit_and_blows_ = new List<Param.Common.ResultHitAndBlow>();
	private List<Param.Common.ResultGetcardNum> result_getcard_nums_ = new List<Param.Common.ResultGetcardNum>();
	private Param.Common.BattleHBDamageTable hb_table_ = new Param.Common.BattleHBDamageTable();

	private Dictionary<int, Param.RaidBoss.RaidBossData> raidboss_datas_ = new Dictionary<int, Param.RaidBoss.RaidBossData>();
	private Param.RaidBoss.RaidBossBonusRatio[] raidboss_bonus_ratios_ = null;
	private List<Param.RaidBoss.RaidBossComboTable> raidboss_combo_tables_ = new List<Param.RaidBoss.RaidBossComboTable>();

	private Dictionary<int, Param.Coliseum.ColiseumResultPointData> coliseum_result_points_ = new Dictionary<int, Param.Coliseum.ColiseumResultPointData>();
	private List<Param.Help.HelpData> help_datas_ = new List<Param.Help.HelpData>();
	private List<string> bad_languages_ = new List<string>();

	/// <summary>
	/// The action skill ids of one action combo (rows of action_combo_id_list with its combo_id).
	/// </summary>
	public class ActionSkillComboTable
	{
		public int combo_id;
		public List<int> action_skill_ids = new List<int>();
	}

	public Param.Common.CommonData Common { get { return common_; } }
	public Param.Common.BattleCommonData BattleCommon { get { return battle_common_; } }
	public Param.Common.ColiseumCommonParam ColiseumCommon { get { return coliseum_common_; } }

	/// <summary>
	/// Never returns null. Missing text, a failed parse or a null result each log a warning and
	/// give an empty array, so every case below still runs and leaves its store empty instead of
	/// throwing.
	/// </summary>
	private static T[] parceMaster<T>(string text, string block) where T : JsonParamBase
	{
		T[] ret = null;
		if (text == null || JsonParamBase.parce_basic(out ret, text, block, false) == false || ret == null)
		{
			Debug.LogWarning("[GP] master table missing : " + block);
			return new T[0];
		}
		return ret;
	}

	/// <summary>
	/// Keeps only the first row. An empty table gives null, so Common, BattleCommon and
	/// ColiseumCommon return null until a row is loaded.
	/// </summary>
	private static T firstOf<T>(T[] rows) where T : JsonParamBase
	{
		return rows.Length > 0 ? rows[0] : null;
	}

	/// <summary>
	/// Reads one master table into its store (replacing what it held).
	/// </summary>
	public void loadMasterTable(string block)
	{
		// Every keyed case clears its store and then fills it through the indexer. A reload
		// therefore replaces the old rows, and when a key repeats the later row wins.
		string text = ResourceManager.loadText(MASTER_PATH + block);
		switch (block)
		{
		case "common_data":				common_ = firstOf(parceMaster<Param.Common.CommonData>(text, block));					break;
		case "battle_common_data":		battle_common_ = firstOf(parceMaster<Param.Common.BattleCommonData>(text, block));		break;
		case "card_common_data":		card_common_ = firstOf(parceMaster<Param.Common.CardCommonData>(text, block));			break;
		case "coliseum_common_param":	coliseum_common_ = firstOf(parceMaster<Param.Common.ColiseumCommonParam>(text, block));	break;
		case "card_data":
			card_datas_.Clear();
			foreach (var itr in parceMaster<Param.Card.CardData>(text, block)) { card_datas_[itr.card_id] = itr; }
			break;
		case "card_draw_data":
			card_draw_datas_.Clear();
			foreach (var itr in parceMaster<Param.Card.CardDrawData>(text, block)) { card_draw_datas_[itr.card_id] = itr; }
			break;
		case "card_exp_data":
			card_exp_datas_.Clear();
			card_exp_datas_.AddRange(parceMaster<Param.Card.CardExpData>(text, block));
			// Sorted by ascending level whatever the file order. List.Sort is unstable, so rows
			// with equal levels keep no set order.
			card_exp_datas_.Sort((a, b) => a.level - b.level);
			break;
		case "card_attack_data":
			card_attack_datas_.Clear();
			// Keyed by level rather than by an id column; card_hp_data below works the same way.
			foreach (var itr in parceMaster<Param.Card.CardAttackData>(text, block)) { card_attack_datas_[itr.level] = itr; }
			break;
		case "card_hp_data":
			card_hp_datas_.Clear();
			foreach (var itr in parceMaster<Param.Card.CardHPData>(text, block)) { card_hp_datas_[itr.level] = itr; }
			break;
		case "rarity_mst":
			rarity_datas_.Clear();
			foreach (var itr in parceMaster<Param.Common.RarityMst>(text, block)) { rarity_datas_[itr.rarity] = itr; }
			break;
		case "action_skill":			loadSkills(action_skills_, text, block);		break;
		case "leader_skill":			loadSkills(leader_skills_, text, block);		break;
		case "player_skill":			loadSkills(player_skills_, text, block);		break;
		case "action_skill_efficacy":	loadEfficacies(action_efficacies_, text, block);	break;
		case "leader_skill_efficacy":	loadEfficacies(leader_efficacies_, text, block);	break;
		case "player_skill_efficacy":	loadEfficacies(player_efficacies_, text, block);	break;
		case "action_combo":
			action_combos_.Clear();
			foreach (var itr in parceMaster<Param.Skill.ActionComboMst>(text, block)) { action_combos_[itr.combo_id] = itr; }
			break;
		case "action_combo_id_list":
			action_combo_tables_.Clear();
			// Rows are grouped by combo_id. Skill ids stay in file order, and a skill id that
			// repeats is kept twice, e.g. rows (7,1),(7,3),(7,1) give combo 7 the ids [1,3,1].
			foreach (var itr in parceMaster<Param.Skill.ActionComboIDList>(text, block))
			{
				ActionSkillComboTable table = null;
				if (action_combo_tables_.TryGetValue(itr.combo_id, out table) == false)
				{
					table = new ActionSkillComboTable();
					table.combo_id = itr.combo_id;
					action_combo_tables_.Add(itr.combo_id, table);
				}
				table.action_skill_ids.Add(itr.action_skill_id);
			}
			break;
		case "area_data":
			area_datas_.Clear();
			foreach (var itr in parceMaster<Param.Quest.AreaData>(text, block)) { area_datas_[itr.area_id] = itr; }
			break;
		case "quest_data":
			quest_datas_.Clear();
			foreach (var itr in parceMaster<Param.Quest.QuestData>(text, block)) { quest_datas_[itr.quest_id] = itr; }
			break;
		case "quest_npc":
			quest_npcs_.Clear();
			// Keyed by quest_id, so each quest keeps one NPC row, the last in the file.
			foreach (var itr in parceMaster<Param.Quest.QuestNPC>(text, block)) { quest_npcs_[itr.quest_id] = itr; }
			break;
		case "quest_event_data":
			quest_events_.Clear();
			quest_events_.AddRange(parceMaster<Param.Quest.QuestEventData>(text, block));
			break;
		case "result_evaluation":
			result_evaluations_.Clear();
			result_evaluations_.AddRange(parceMaster<Param.Common.ResultEvaluation>(text, block));
			// Ascending turn order; result_turn below is sorted the same way.
			result_evaluations_.Sort((a, b) => a.turn - b.turn);
			break;
		case "result_turn":
			result_turns_.Clear();
			result_turns_.AddRange(parceMaster<Param.Common.ResultTurn>(text, block));
			result_turns_.Sort((a, b) => a.turn - b.turn);
			break;
		case "result_hit_and_blow":
			result_hit_and_blows_.Clear();
			result_hit_and_blows_.AddRange(parceMaster<Param.Common.ResultHitAndBlow>(text, block));
			break;
		case "result_getcard_num":
			result_getcard_nums_.Clear();
			result_getcard_nums_.AddRange(parceMaster<Param.Common.ResultGetcardNum>(text, block));
			result_getcard_nums_.Sort((a, b) => a.card_num - b.card_num);
			break;
		case "battle_hb_damage_facter":
			hb_table_.add(parceMaster<Param.Common.BattleHBDamageFacter>(text, block));
			break;
		case "raidboss_data":
			raidboss_datas_.Clear();
			foreach (var itr in parceMaster<Param.RaidBoss.RaidBossData>(text, block)) { raidboss_datas_[itr.raidboss_id] = itr; }
			break;
		case "raidboss_bonus_ratio":
			// The whole array is replaced. A missing table leaves an empty array, while before any
			// load the field is null.
			raidboss_bonus_ratios_ = parceMaster<Param.RaidBoss.RaidBossBonusRatio>(text, block);
			break;
		case "raidboss_combo_table":
			raidboss_combo_tables_.Clear();
			raidboss_combo_tables_.AddRange(parceMaster<Param.RaidBoss.RaidBossComboTable>(text, block));
			// Ascending combo_num order.
			raidboss_combo_tables_.Sort((a, b) => a.combo_num - b.combo_num);
			break;
		case "coliseum_result_point":
			coliseum_result_points_.Clear();
			foreach (var itr in parceMaster<Param.Coliseum.ColiseumResultPointData>(text, block)) { coliseum_result_points_[itr.coliseum_result_point_id] = itr; }
			break;
		case "help_data":
			help_datas_.Clear();
			help_datas_.AddRange(parceMaster<Param.Help.HelpData>(text, block));
			help_datas_.Sort((a, b) => a.help_id - b.help_id);
			break;
		case "bad_language":
			bad_languages_.Clear();
			foreach (var itr in parceMaster<Param.Common.BadLanguageData>(text, block))
			{
				// Null and empty words are dropped. IndexOf with an empty word matches at the
				// start index, so the masking loop in stringToBadLanguage would never advance.
				if (string.IsNullOrEmpty(itr.bad_launguage) == false)
				{	bad_languages_.Add(itr.bad_launguage);	}
			}
			break;
		default:
			Debug.LogWarning("[GP] unknown master table : " + block);
			break;
		}
	}

	private static void loadSkills(Dictionary<int, Param.Skill.SkillData> dic, string text, string block)
	{
		dic.Clear();
		// Keyed by skill_id; when an id repeats, the last row wins.
		foreach (var itr in parceMaster<Param.Skill.SkillData>(text, block)) { dic[itr.skill_id] = itr; }
	}

	private static void loadEfficacies(Dictionary<int, Param.Skill.SkillEfficacyData> dic, string text, string block)
	{
		dic.Clear();
		// Keyed by the skill_efficacy column; when a value repeats, the last row wins.
		foreach (var itr in parceMaster<Param.Skill.SkillEfficacyData>(text, block)) { dic[itr.skill_efficacy] = itr; }
	}

	//--------------------------------------------------------------------------------
	// Help and bad words
	//--------------------------------------------------------------------------------
	public List<Param.Help.HelpData> getHelpDatas()
	{
		// Returns the stored list itself, sorted by help_id, so a caller's changes alter the
		// table.
		return help_datas_;
	}

	/// <summary>
	/// The text with every word of the bad-language table masked by '*'.
	/// </summary>
	public string stringToBadLanguage(string text)
	{
		// Null and empty text come back unchanged.
		if (string.IsNullOrEmpty(text))
		{	return text;	}
		foreach (string bad in bad_languages_)
		{
			// Ordinal match that ignores case. Each word is applied in table order to the text as
			// already masked.
			int idx = text.IndexOf(bad, StringComparison.OrdinalIgnoreCase);
			while (idx >= 0)
			{
				// The mask has the word's length, so the text keeps its length and idx stays
				// valid. Example: "bad" in "a BAD bad" gives "a *** ***".
				text = text.Substring(0, idx) + new string('*', bad.Length) + text.Substring(idx + bad.Length);
				// The search resumes after the mask, so overlapping hits are not masked twice:
				// "aa" in "aaa" gives "**a".
				idx = text.IndexOf(bad, idx + bad.Length, StringComparison.OrdinalIgnoreCase);
			}
		}
		return text;
	}
}
