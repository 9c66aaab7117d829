using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Quests: areas, quests and their points, quest NPCs and events, the quest start and result
/// answers, and the raid boss (its master, the player's raid state and rescue requests).
///
/// Response blocks: quest_bonus_list (QuestBonusList, quest start), out_quest_result_data
/// (OutQuestResultData), raid_boss_user_info (RaidBossUserInfo), raid_boss_rescue_id_list
/// (RaidBossRescueIDList), raid_boss_info (RaidBossInfo), raid_boss_rescue_list
/// (RaidBossRescueList), raid_boss_rescue_detail (RaidBossRescueDetail), raid_boss_bonus_data
/// (RaidBossBonusData), raidboss_result_out_data (RaidbossResultOutData).
/// </summary>
public partial class GP
{
	//--------------------------------------------------------------------------------
	// Areas and quests
	//--------------------------------------------------------------------------------
	public bool getAreaData(int area_id, out Param.Quest.AreaData data)		{	return area_datas_.TryGetValue(area_id, out data);	}
	public Dictionary<int, Param.Quest.AreaData> getAreaDataAll()			{	return area_datas_;	}
	public bool getQuestData(int quest_id, out Param.Quest.QuestData data)	{	return quest_datas_.TryGetValue(quest_id, out data);	}
	public bool getQuestNPC(int quest_id, out Param.Quest.QuestNPC data)	{	return quest_npcs_.TryGetValue(quest_id, out data);	}

	public bool getQuestEventData(int event_id, out Param.Quest.QuestEventData data)
	{
		data = quest_events_.Find(itr => itr.event_id == event_id);
		return data != null;
	}

	public Param.Quest.QuestEventData[] getQuestEventAll()
	{
		return quest_events_.ToArray();
	}

	/// <summary> The point ids of an area's quests, ascending. </summary>
	public List<int> getAreaPointAll(int area_id)
	{
		List<int> ret = new List<int>();
		foreach (Param.Quest.QuestData itr in quest_datas_.Values)
		{
			if (itr.area_id == area_id && ret.Contains(itr.point_id) == false)
			{	ret.Add(itr.point_id);	}
		}
		ret.Sort();
		return ret;
	}

	/// <summary> How many quest points the areas of the type have. </summary>
	public int getQuestNum(Param.Common.eAreaType type)
	{
		int num = 0;
		foreach (Param.Quest.AreaData itr in area_datas_.Values)
		{
			if (itr.area_type == (int)type)
			{	num += getAreaPointAll(itr.area_id).Count;	}
		}
		return num;
	}

	private bool isOpenForFaction(bool r, bool g, bool b)
	{
		Param.User.User user = PlayerData;
		if (user == null)
		{	return true;	}
		if (user.user_faction == (int)Param.Common.eFaction.Red) return r;
		if (user.user_faction == (int)Param.Common.eFaction.Green) return g;
		if (user.user_faction == (int)Param.Common.eFaction.Blue) return b;
		return true;
	}

	/// <summary>
	/// The quest a point offers: before the point is cleared its first quest (is_first), after
	/// that one of its other quests picked by appearance rate; only quests open to the player's
	/// faction.
	/// </summary>
	public bool getQuestDataOfPoint(int point_id, bool is_cleared, out Param.Quest.QuestData data)
	{
		data = null;
		List<Param.Quest.QuestData> firsts = new List<Param.Quest.QuestData>();
		List<Param.Quest.QuestData> others = new List<Param.Quest.QuestData>();
		foreach (Param.Quest.QuestData itr in quest_datas_.Values)
		{
			if (itr.point_id != point_id || isOpenForFaction(itr.is_open_r, itr.is_open_g, itr.is_open_b) == false)
			{	continue;	}
			if (itr.is_first) firsts.Add(itr);
			else others.Add(itr);
		}
		firsts.Sort((a, b) => a.quest_id - b.quest_id);
		others.Sort((a, b) => a.quest_id - b.quest_id);

		if (is_cleared == false && firsts.Count > 0)
		{
			data = firsts[0];
			return true;
		}
		List<Param.Quest.QuestData> pool = (others.Count > 0) ? others : firsts;
		if (pool.Count == 0)
		{	return false;	}

		float total = 0.0f;
		foreach (Param.Quest.QuestData itr in pool) { total += Mathf.Max(itr.apper_rate, 0.0f); }
		if (total <= 0.0f)
		{
			data = pool[UnityEngine.Random.Range(0, pool.Count)];
			return true;
		}
		float pick = UnityEngine.Random.Range(0.0f, total);
		foreach (Param.Quest.QuestData itr in pool)
		{
			pick -= Mathf.Max(itr.apper_rate, 0.0f);
			if (pick <= 0.0f)
			{
				data = itr;
				return true;
			}
		}
		data = pool[pool.Count - 1];
		return true;
	}

	/// <summary> A newly opened area starts with its points unplayed. </summary>
	public void resetAreaSaveData(int area_id, List<int> point_ids)
	{
		ACSaveData.Area area = ACSaveDataUtil.getArea(area_id);
		area.points.Clear();
		area.quests.Clear();
		foreach (int id in point_ids)
		{	area.addPoint(id);	}
	}

	//--------------------------------------------------------------------------------
	// Quest start check, start and result answers
	//--------------------------------------------------------------------------------
	public bool IsLastCheckPassStartQuest { get; private set; }

	/// <summary>
	/// Whether the player has the MP for a quest; when short, offers to recover MP (the dialog's
	/// text and title message ids given) and checks again.
	/// </summary>
	public IEnumerator checkStartQuest(int text_msg_id, int title_msg_id, int use_mp)
	{
		IsLastCheckPassStartQuest = false;
		if (PlayerData != null && PlayerData.user_mp >= use_mp)
		{
			IsLastCheckPassStartQuest = true;
			yield break;
		}

		yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Choice,
			getMsg(title_msg_id), getMsg(text_msg_id), getMsg(300), getMsg(301)));
		if (Singleton<StaticUI>.Instance.DialogResult != StaticUI.eDialogResultType.OK)
		{	yield break;	}

		yield return StartCoroutine(Singleton<Main>.Instance.playMPRecovery());
		IsLastCheckPassStartQuest = Singleton<Main>.Instance.LastAction == Main.eAction.OK
			&& PlayerData != null && PlayerData.user_mp >= use_mp;
	}

	public Param.Battle.QuestStartData QuestStartData { get; private set; }
	public Param.Battle.OutQuestResultData QuestResultData { get; private set; }

	/// <summary> Block quest_bonus_list: the cards the quest may drop. </summary>
	public void setBattleQuestStartResponce(string response)
	{
		Param.Battle.QuestBonusList[] dats = null;
		if (JsonParamBase.parce_basic(out dats, response, "quest_bonus_list", false))
		{
			QuestStartData = new Param.Battle.QuestStartData();
			QuestStartData.quest_bonus_list = dats;
		}
		else
		{	QuestStartData = null;	}
	}

	/// <summary> Block out_quest_result_data: the player's exp and growth points after the quest. </summary>
	public void setBattleQuestResultResponce(string response)
	{
		Param.Battle.OutQuestResultData[] dats = null;
		if (JsonParamBase.parce_basic(out dats, response, "out_quest_result_data", false) && dats.Length > 0)
		{	QuestResultData = dats[0];	}
		else
		{	QuestResultData = null;	}
	}

	//--------------------------------------------------------------------------------
	// NPC opponents
	//--------------------------------------------------------------------------------
	/// <summary>
	/// The NPC as a player: its leader and cards (at their levels) in deck 0, its HP, level,
	/// faction and name.
	/// </summary>
	public Param.User.User convertNPCToUser(Param.Quest.QuestNPC npc)
	{
		Param.User.User user = new Param.User.User();
		if (npc == null)
		{	return user;	}
		user.user_id = 0;
		user.user_name = getMsg(npc.chara_name_id);
		user.user_level = npc.lv;
		user.user_hp_max = npc.hp;
		user.now_hp = npc.hp;
		user.user_faction = npc.faction;
		user.card_num_max = 999;

		List<Param.User.UserCard> cards = new List<Param.User.UserCard>();
		Param.User.UserCard leader = createNPCCard(npc.leader_card, npc.lv, 1);
		cards.Add(leader);

		int card_num = (npc.array_card_id != null) ? npc.array_card_id.Length : 0;
		List<Param.User.UserDeckCard> members = new List<Param.User.UserDeckCard>();
		for (int i = 0; i < card_num; i++)
		{
			if (npc.array_card_id[i] <= 0)
			{	continue;	}
			int lv = (npc.array_card_lv != null && i < npc.array_card_lv.Length) ? npc.array_card_lv[i] : npc.lv;
			Param.User.UserCard card = createNPCCard(npc.array_card_id[i], lv, cards.Count + 1);
			cards.Add(card);
			Param.User.UserDeckCard member = new Param.User.UserDeckCard();
			member.user_card_id = card.user_card_id;
			members.Add(member);
		}

		Param.User.UserDeck deck = new Param.User.UserDeck();
		deck.user_deck_id = 0;
		deck.user_deck_leader_card_id = leader.user_card_id;
		deck.user_deck_card = members.ToArray();

		user.user_cards = cards.ToArray();
		user.user_deck = new Param.User.UserDeck[] { deck };
		user.user_present = new Param.User.UserPresent[0];
		user.tickets = new Param.User.UserColiseumTicket[0];
		user.user_tutorial = new Param.User.UserTutorial[] { new Param.User.UserTutorial() };
		user.updateFinder();
		return user;
	}

	private Param.User.UserCard createNPCCard(int card_id, int lv, int user_card_id)
	{
		Param.User.UserCard card = createDefaultUserCard(card_id);
		card.user_card_id = user_card_id;
		card.limit_level = Mathf.Max(card.limit_level, lv);
		card.card_exp = calcLvToEXP(lv, cardExpDataID(card_id));
		card.lv = Mathf.Max(lv, 1);
		return card;
	}

	private int cardExpDataID(int card_id)
	{
		Param.Card.CardData data = null;
		return getCardData(card_id, out data) ? data.card_exp_data_id : 0;
	}

	/// <summary> The NPC of the quest as a player. </summary>
	public Param.User.User convertQuestToUser(int quest_id)
	{
		Param.Quest.QuestNPC npc = null;
		getQuestNPC(quest_id, out npc);
		return convertNPCToUser(npc);
	}

	//--------------------------------------------------------------------------------
	// Raid boss
	//--------------------------------------------------------------------------------
	public Param.RaidBoss.RaidBossUserInfo RaidBossUserInfo { get; private set; }
	public bool IsExistsRaidBossArea { get { return RaidBossUserInfo != null && RaidBossUserInfo.area_id > 0; } }
	public Param.RaidBoss.RaidBossInfo NowRaidBossInfo { get; private set; }
	public Param.RaidBoss.RaidBossInfo[] NowRaidBossInfos { get; private set; }
	public Param.RaidBoss.RaidBossRescueIDList[] NowRaidResceIDList { get; private set; }
	public Param.RaidBoss.RaidBossRescueList[] NowRaidResceList { get; private set; }
	public Param.RaidBoss.RaidBossRescueDetail[] NowRaidResceDetail { get; private set; }
	public Param.RaidBoss.RaidBossBonusData[] LastRaidBossBonus { get; private set; }

	public bool getRaidBossData(int raidboss_id, out Param.RaidBoss.RaidBossData data)
	{
		return raidboss_datas_.TryGetValue(raidboss_id, out data);
	}

	public Param.RaidBoss.RaidBossBonusRatio[] getRaidbossBonusRatioAll()
	{
		return raidboss_bonus_ratios_;
	}

	/// <summary> How many rescue requests wait for the player. </summary>
	public int getRaidbossRescueCount()
	{
		return (NowRaidResceIDList != null) ? NowRaidResceIDList.Length : 0;
	}

	/// <summary> MP a raid boss battle costs: the boss's own cost for its finder, else the helper cost. </summary>
	public int getUseCostRaidboss(Param.RaidBoss.RaidBossInfo info)
	{
		Param.RaidBoss.RaidBossData data = null;
		if (info == null || getRaidBossData(info.raid_boss_type, out data) == false)
		{	return 0;	}
		if (PlayerData != null && info.user_id == PlayerData.user_id)
		{	return data.this_use_cost;	}
		return data.other_use_cost;
	}

	/// <summary> The raid boss as a quest at its point of the raid area (helper cost when is_other). </summary>
	public Param.Quest.QuestData convertRaidbossToQuest(int raidboss_id, bool is_other)
	{
		Param.RaidBoss.RaidBossData data = null;
		if (getRaidBossData(raidboss_id, out data) == false)
		{	return null;	}
		Param.Quest.QuestData quest = new Param.Quest.QuestData();
		quest.quest_id = data.raidboss_id;
		quest.point_id = data.point_id;
		quest.quest_name_id = data.quest_name_id;
		quest.caption_id = data.caption_id;
		quest.use_cost = is_other ? data.other_use_cost : data.this_use_cost;
		quest.is_open_r = true;
		quest.is_open_g = true;
		quest.is_open_b = true;
		quest.array_open = new int[0];
		quest.array_open_p = new int[0];
		return quest;
	}

	/// <summary> The combo count of the raid boss battle. </summary>
	public int getNowSuccessComboNum(int raid_boss_unique_id)
	{
		if (NowRaidBossInfo != null && NowRaidBossInfo.raid_boss_unique_id == raid_boss_unique_id)
		{	return NowRaidBossInfo.combo_cnt;	}
		if (NowRaidBossInfos != null)
		{
			foreach (Param.RaidBoss.RaidBossInfo itr in NowRaidBossInfos)
			{
				if (itr != null && itr.raid_boss_unique_id == raid_boss_unique_id)
				{	return itr.combo_cnt;	}
			}
		}
		return 0;
	}

	/// <summary> The attack factor of the combo table row the combo count falls within (0 without a table). </summary>
	public float calcRaidBossComboAtkFacter(int combo_num)
	{
		if (raidboss_combo_tables_.Count == 0)
		{	return 0.0f;	}
		foreach (Param.RaidBoss.RaidBossComboTable itr in raidboss_combo_tables_)
		{
			if (combo_num <= itr.combo_num)
			{	return itr.combo_facter;	}
		}
		return raidboss_combo_tables_[raidboss_combo_tables_.Count - 1].combo_facter;
	}

	/// <summary> The raid area's attack factor for the card (1 when the area doesn't raise it). </summary>
	public float getRaidbossSPAttackCardFacter(int card_id)
	{
		Param.Quest.AreaData area = null;
		if (RaidBossUserInfo == null || getAreaData(RaidBossUserInfo.area_id, out area) == false
			|| area.array_high_atk_card_id == null || area.array_high_atk_card_val == null)
		{	return 1.0f;	}
		for (int i = 0; i < area.array_high_atk_card_id.Length && i < area.array_high_atk_card_val.Length; i++)
		{
			if (area.array_high_atk_card_id[i] == card_id)
			{	return area.array_high_atk_card_val[i];	}
		}
		return 1.0f;
	}

	/// <summary> Blocks raid_boss_user_info and raid_boss_rescue_id_list. </summary>
	public void setRaidbossUserInfo(string response)
	{
		Param.RaidBoss.RaidBossUserInfo[] infos = null;
		if (JsonParamBase.parce_basic(out infos, response, "raid_boss_user_info", false))
		{	RaidBossUserInfo = (infos.Length > 0) ? infos[0] : null;	}
		Param.RaidBoss.RaidBossRescueIDList[] ids = null;
		if (JsonParamBase.parce_basic(out ids, response, "raid_boss_rescue_id_list", false))
		{	NowRaidResceIDList = ids;	}
		updateOwnRaidBoss(response);
	}

	/// <summary> Block raid_boss_info of a raid state answer: the player's raid boss on the map (none when empty). </summary>
	private void updateOwnRaidBoss(string response)
	{
		Param.RaidBoss.RaidBossInfo[] own = null;
		if (JsonParamBase.parce_basic(out own, response, "raid_boss_info", false))
		{	NowRaidBossInfo = (own.Length > 0) ? own[0] : null;	}
	}

	/// <summary> Block raid_boss_info: the raid bosses the answer is about. </summary>
	public void setRaidbossInfos(string response)
	{
		Param.RaidBoss.RaidBossInfo[] infos = null;
		if (JsonParamBase.parce_basic(out infos, response, "raid_boss_info", false))
		{	NowRaidBossInfos = infos;	}
	}

	public void setRaidbossRescueList(string response)
	{
		Param.RaidBoss.RaidBossRescueList[] dats = null;
		if (JsonParamBase.parce_basic(out dats, response, "raid_boss_rescue_list", false))
		{	NowRaidResceList = dats;	}
		else
		{	NowRaidResceList = new Param.RaidBoss.RaidBossRescueList[0];	}
	}

	public void setRaidbossRescueDetail(string response)
	{
		Param.RaidBoss.RaidBossRescueDetail[] dats = null;
		if (JsonParamBase.parce_basic(out dats, response, "raid_boss_rescue_detail", false))
		{	NowRaidResceDetail = dats;	}
	}

	/// <summary> Block raid_boss_bonus_data: the bonuses the last raid battle gave. </summary>
	public void setRaidbossReward(string response)
	{
		Param.RaidBoss.RaidBossBonusData[] dats = null;
		if (JsonParamBase.parce_basic(out dats, response, "raid_boss_bonus_data", false))
		{	LastRaidBossBonus = dats;	}
		else
		{	LastRaidBossBonus = null;	}
	}

	/// <summary> The raid boss battle being started (block raid_boss_info). </summary>
	public void updateRaidbossQuestStart(string response)
	{
		Param.RaidBoss.RaidBossInfo[] infos = null;
		if (JsonParamBase.parce_basic(out infos, response, "raid_boss_info", false) && infos.Length > 0)
		{	NowRaidBossInfo = infos[0];	}
	}

	public void updateRaidbossQuestResult(string response)
	{
		updateRaidbossPoint(response);
	}

	public void updateRaidbossNormalResult(string response)
	{
		updateRaidbossPoint(response);
	}

	/// <summary>
	/// The raid points of a battle: a sent raid_boss_user_info replaces the player's raid state,
	/// else raidboss_result_out_data's raid_point is added to it.
	/// </summary>
	private void updateRaidbossPoint(string response)
	{
		updateOwnRaidBoss(response);
		Param.RaidBoss.RaidBossUserInfo[] infos = null;
		if (JsonParamBase.parce_basic(out infos, response, "raid_boss_user_info", false) && infos.Length > 0)
		{
			RaidBossUserInfo = infos[0];
			return;
		}
		Param.RaidBoss.RaidbossResultOutData[] outs = null;
		if (RaidBossUserInfo != null && JsonParamBase.parce_basic(out outs, response, "raidboss_result_out_data", false) && outs.Length > 0)
		{	RaidBossUserInfo.now_point += outs[0].raid_point;	}
	}

	/// <summary>
	/// Plays the navi character event, then shows the raid bonuses (of the boss, when its unique
	/// id is given) one by one: a detail panel made by on_create (0 item, 1 card), left on a tap,
	/// removed by on_delete.
	/// </summary>
	public IEnumerator playRaidbossBonusProduct(int navi_event_id, Param.RaidBoss.RaidBossBonusData[] bonuses,
		Func<int, Menu_Shop_CrystalItemDetail> on_create, Action on_delete)
	{
		yield return StartCoroutine(playRaidbossBonusProduct(navi_event_id, bonuses, on_create, on_delete, 0));
	}

	public IEnumerator playRaidbossBonusProduct(int navi_event_id, Param.RaidBoss.RaidBossBonusData[] bonuses,
		Func<int, Menu_Shop_CrystalItemDetail> on_create, Action on_delete, int raid_boss_unique_id)
	{
		if (navi_event_id > 0)
		{
			yield return StartCoroutine(Singleton<StaticUI>.Instance.playNaviCharaEvent(navi_event_id));
			yield return null;
			while (Singleton<StaticUI>.Instance.NaviChara.IsPlyaing)
			{	yield return null;	}
		}
		if (bonuses != null)
		{
			foreach (Param.RaidBoss.RaidBossBonusData itr in bonuses)
			{
				if (itr == null || (raid_boss_unique_id != 0 && itr.raid_boss_unique_id != raid_boss_unique_id))
				{	continue;	}
				int code = (itr.present_type == (int)Param.Common.ePresentPrizeType.Card) ? 1 : 0;
				Menu_Shop_CrystalItemDetail detail = (on_create != null) ? on_create(code) : null;
				yield return null;
				if (detail != null)
				{
					// The panel shows the bonus as shop goods of its kind and amount.
					Param.Shop.CrystalShopItem goods = new Param.Shop.CrystalShopItem();
					goods.present_type = itr.present_type;
					goods.value = itr.present_value;
					detail.setup(goods, 0);
					yield return StartCoroutine(Libs.clickCoroutine());
				}
				if (on_delete != null)
				{	on_delete();	}
				yield return null;
			}
		}
		LastRaidBossBonus = null;
	}

	/// <summary> The raid state, fetched again when the regular connect time has passed. </summary>
	public IEnumerator checkRaidEvent()
	{
		if (isCheckConnect(LocalSaveData.eConnect.RaidEvent))
		{
			yield return StartCoroutine(NetworkUtility.sendGetRaidbossEventData());
			if (Main.IsLastNetworkError == false)
			{	saveCheckConnect(LocalSaveData.eConnect.RaidEvent);	}
		}
	}
}
