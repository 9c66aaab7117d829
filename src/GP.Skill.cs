using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Skills: the action, leader and player skill masters, their efficacies, the action combos, and
/// when a card's skills are open (level reached).
/// </summary>
public partial class GP
{
	public bool getActionSkill(int skill_id, out Param.Skill.SkillData data)	{	return action_skills_.TryGetValue(skill_id, out data);	}
	public bool getLeaderSkill(int skill_id, out Param.Skill.SkillData data)	{	return leader_skills_.TryGetValue(skill_id, out data);	}
	public bool getPlayerSkill(int skill_id, out Param.Skill.SkillData data)	{	return player_skills_.TryGetValue(skill_id, out data);	}

	public bool getActionSkillEfficacy(int efficacy_id, out Param.Skill.SkillEfficacyData data)	{	return action_efficacies_.TryGetValue(efficacy_id, out data);	}
	public bool getLeaderSkillEfficacy(int efficacy_id, out Param.Skill.SkillEfficacyData data)	{	return leader_efficacies_.TryGetValue(efficacy_id, out data);	}
	public bool getPlayerSkillEfficacy(int efficacy_id, out Param.Skill.SkillEfficacyData data)	{	return player_efficacies_.TryGetValue(efficacy_id, out data);	}

	public bool getActionCombo(int combo_id, out Param.Skill.ActionComboMst data)	{	return action_combos_.TryGetValue(combo_id, out data);	}
	public bool getActionComboIDList(int combo_id, out ActionSkillComboTable data)	{	return action_combo_tables_.TryGetValue(combo_id, out data);	}

	/// <summary>
	/// The next (or previous) skill id the table of the kind (debug menu: 0 action, 1 combo,
	/// 2 leader) holds, round the table; the id itself when the table is empty.
	/// </summary>
	public int getNextSkillID(int skill_id, bool is_next, int kind)
	{
		List<int> ids = null;
		switch (kind)
		{
		case 0:	ids = new List<int>(action_skills_.Keys);	break;
		case 1:	ids = new List<int>(action_combos_.Keys);	break;
		case 2:	ids = new List<int>(leader_skills_.Keys);	break;
		default:	ids = new List<int>(player_skills_.Keys);	break;
		}
		if (ids.Count == 0)
		{	return skill_id;	}
		ids.Sort();
		if (is_next)
		{
			foreach (int id in ids) { if (id > skill_id) return id; }
			return ids[0];
		}
		for (int i = ids.Count - 1; i >= 0; i--) { if (ids[i] < skill_id) return ids[i]; }
		return ids[ids.Count - 1];
	}

	//--------------------------------------------------------------------------------
	// Open state of a card's skills: 0 the card has no such skill, 1 it has one not open yet (level
	// below open_*_lv), 2 open.
	//--------------------------------------------------------------------------------
	public const int SKILL_NONE = 0;
	public const int SKILL_CLOSE = 1;
	public const int SKILL_OPEN = 2;

	public int getActionSkillOpenID(Param.User.UserCard card)
	{
		Param.Card.CardData data = null;
		if (card == null || getCardData(card.card_id, out data) == false)
		{	return SKILL_NONE;	}
		if (data.action_skill <= 0 && data.action_combo <= 0)
		{	return SKILL_NONE;	}
		if (isDebugFlag(eDebugFlag.IsSkillFullOpen) || card.lv >= data.open_action_lv)
		{	return SKILL_OPEN;	}
		return SKILL_CLOSE;
	}

	public int getLeaderSkillOpenID(Param.User.UserCard card)
	{
		Param.Card.CardData data = null;
		if (card == null || getCardData(card.card_id, out data) == false)
		{	return SKILL_NONE;	}
		if (card.getLeaderSkillID() <= 0)
		{	return SKILL_NONE;	}
		if (isDebugFlag(eDebugFlag.IsSkillFullOpen) || card.lv >= data.open_leader_lv)
		{	return SKILL_OPEN;	}
		return SKILL_CLOSE;
	}

	public bool isOpenActionSkill(Param.User.UserCard card)	{	return getActionSkillOpenID(card) == SKILL_OPEN;	}
	public bool isOpenLeaderSkill(Param.User.UserCard card)	{	return getLeaderSkillOpenID(card) == SKILL_OPEN;	}

	// Texts for a card without the skill, and for a skill not open yet (open level in user code 0).
	public const int MSG_SKILL_NONE = 1500015;
	public const int MSG_SKILL_CLOSE = 1500017;

	private Param.Skill.SkillData actionSkillOf(Param.User.UserCard card)
	{
		Param.Card.CardData data = null;
		Param.Skill.SkillData skill = null;
		if (card != null && getCardData(card.card_id, out data))
		{	getActionSkill(data.action_skill, out skill);	}
		return skill;
	}

	private Param.Skill.SkillData leaderSkillOf(Param.User.UserCard card)
	{
		Param.Skill.SkillData skill = null;
		if (card != null)
		{	getLeaderSkill(card.getLeaderSkillID(), out skill);	}
		return skill;
	}

	private string closedSkillText(Param.User.UserCard card, bool is_action)
	{
		Param.Card.CardData data = null;
		getCardData(card.card_id, out data);
		UserCtrlCodeStore.Instance.setUserCtrlCode(0, is_action ? data.open_action_lv : data.open_leader_lv);
		return getMsg(MSG_SKILL_CLOSE);
	}

	private string skillText(Param.User.UserCard card, bool is_action, bool is_info, bool is_ignore_open)
	{
		int open = is_action ? getActionSkillOpenID(card) : getLeaderSkillOpenID(card);
		Param.Skill.SkillData skill = is_action ? actionSkillOf(card) : leaderSkillOf(card);
		if (open == SKILL_NONE || skill == null)
		{	return is_info ? string.Empty : getMsg(MSG_SKILL_NONE);	}
		if (open == SKILL_CLOSE && is_ignore_open == false)
		{	return is_info ? closedSkillText(card, is_action) : getMsg(skill.name_msg_id);	}
		return getMsg(is_info ? skill.info_msg_id : skill.name_msg_id);
	}

	/// <summary> The action skill's name (a card without one: the no-skill text). </summary>
	public string getActionSkillName(Param.User.UserCard card)			{	return skillText(card, true, false, false);	}
	/// <summary> The action skill's name whatever the card's level (card list and card art). </summary>
	public string getActionSkillNameOfDrawLv(Param.User.UserCard card)	{	return skillText(card, true, false, true);	}
	/// <summary> The action skill's explanation, or the level it opens at. </summary>
	public string getActionSkillInfo(Param.User.UserCard card)			{	return skillText(card, true, true, false);	}

	public string getLeaderSkillName(Param.User.UserCard card)			{	return skillText(card, false, false, false);	}
	public string getLeaderSkillNameOfDrawLv(Param.User.UserCard card)	{	return skillText(card, false, false, true);	}
	public string getLeaderSkillInfo(Param.User.UserCard card)			{	return skillText(card, false, true, false);	}

	/// <summary> The leader skill's name in battle: only an open skill has one. </summary>
	public string getLeaderSkillNameOfBattle(Param.User.UserCard card)
	{
		Param.Skill.SkillData skill = leaderSkillOf(card);
		if (isOpenLeaderSkill(card) == false || skill == null)
		{	return getMsg(MSG_SKILL_NONE);	}
		return getMsg(skill.name_msg_id);
	}

	public string getLeaderSkillInfoOfBattle(Param.User.UserCard card)
	{
		Param.Skill.SkillData skill = leaderSkillOf(card);
		if (isOpenLeaderSkill(card) == false || skill == null)
		{	return string.Empty;	}
		return getMsg(skill.info_msg_id);
	}
}
