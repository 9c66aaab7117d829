using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Battles: result rules from the result tables, the hit-and-blow damage table, the state of a
/// match against another player or a ghost, free battle and friend answers, and the coliseum.
///
/// Response blocks: battle_hb_damage_facter (BattleHBDamageFacter), out_free_battle_result_data
/// (OutFreeBattleResultData), user_friend (UserFriend); matching_data, battle_data, ghost_data and
/// the coliseum blocks are parsed by NetworkUtility and ColiseumInfo and handed in.
/// </summary>
public partial class GP
{
	//--------------------------------------------------------------------------------
	// Battle results
	//--------------------------------------------------------------------------------
	public BattleResultManager.ResultData BattleResult { get; private set; }

	public void setBattleResult(BattleResultManager.ResultData result)
	{
		BattleResult = result;
	}

	/// <summary> The evaluation of a won battle: the first result_evaluation row the turn count reaches. </summary>
	public Param.Common.eBattleResultEvaluation calcBattleResultEvaluation(int turn)
	{
		foreach (Param.Common.ResultEvaluation itr in result_evaluations_)
		{
			if (turn <= itr.turn)
			{	return (Param.Common.eBattleResultEvaluation)itr.result_id;	}
		}
		if (result_evaluations_.Count > 0)
		{	return (Param.Common.eBattleResultEvaluation)result_evaluations_[result_evaluations_.Count - 1].result_id;	}
		return (Param.Common.eBattleResultEvaluation)0;
	}

	/// <summary> The result_turn row of the turn count (the last row beyond the table). </summary>
	public Param.Common.ResultTurn getBattleResultTurn(int turn)
	{
		foreach (Param.Common.ResultTurn itr in result_turns_)
		{
			if (turn <= itr.turn)
			{	return itr;	}
		}
		if (result_turns_.Count > 0)
		{	return result_turns_[result_turns_.Count - 1];	}
		return new Param.Common.ResultTurn();
	}

	/// <summary>
	/// The drop chance factor of a won battle: the turn's factor times the last hit-and-blow's
	/// times that of the drops already made.
	/// </summary>
	public float getBattleDropCardFacter(int turn, int hit, int blow, int drop_num)
	{
		float facter = getBattleResultTurn(turn).drop_facter;
		Param.Common.ResultHitAndBlow hb = result_hit_and_blows_.Find(itr => itr.hit == hit && itr.blow == blow);
		if (hb != null)
		{	facter *= hb.drop_facter;	}
		Param.Common.ResultGetcardNum num = null;
		foreach (Param.Common.ResultGetcardNum itr in result_getcard_nums_)
		{
			if (drop_num <= itr.card_num)
			{
				num = itr;
				break;
			}
		}
		if (num == null && result_getcard_nums_.Count > 0)
		{	num = result_getcard_nums_[result_getcard_nums_.Count - 1];	}
		if (num != null)
		{	facter *= num.drop_facter;	}
		return facter;
	}

	/// <summary> Rows of battle_hb_damage_facter the server sends replace those of the same id, hit and blow. </summary>
	public void updateHBTable(string response)
	{
		Param.Common.BattleHBDamageFacter[] dats = null;
		if (JsonParamBase.parce_basic(out dats, response, "battle_hb_damage_facter", false))
		{	hb_table_.add(dats);	}
	}

	public void getHBDamageTable(int hb_table_id, int hit, int blow, out float hit_facter, out float blow_facter)
	{
		hb_table_.getFacter(hb_table_id, hit, blow, out hit_facter, out blow_facter);
	}

	//--------------------------------------------------------------------------------
	// Matches against another player
	//--------------------------------------------------------------------------------
	public Param.Matching.MatchingUpdateData MatchingData { get; private set; }
	public Param.Matching.MatchingUserData MatchingVSUserData { get; private set; }
	/// <summary> The rival's last battle data ([0]); null until the first arrives after a reset. </summary>
	public Param.Matching.BattleData[] BattleUpdateData { get; private set; }
	/// <summary> Set when new rival data arrives, per eBattleUpdateType; the reader clears it. </summary>
	public bool[] IsBattleUpdate { get; private set; } = new bool[2];
	public Param.Matching.BattleUpdateData ThisBattleUpdateData { get; private set; }
	public Param.Matching.GhostData LastGhostData { get; private set; }

	private float[] rival_update_time_ = new float[2];

	private void initMatchingData()
	{
		if (IsBattleUpdate == null)
		{	IsBattleUpdate = new bool[2];	}
	}

	public void resetMatchingData()
	{
		MatchingData = null;
		MatchingVSUserData = null;
		BattleUpdateData = null;
		IsBattleUpdate = new bool[2];
		ThisBattleUpdateData = null;
		LastGhostData = null;
		for (int i = 0; i < rival_update_time_.Length; i++)
		{	rival_update_time_[i] = Time.time;	}
	}

	public void clearBattleUpdateData()
	{
		if (BattleUpdateData != null)
		{
			for (int i = 0; i < BattleUpdateData.Length; i++)
			{	BattleUpdateData[i] = null;	}
		}
		IsBattleUpdate = new bool[2];
		ThisBattleUpdateData = null;
	}

	public void updateMatchingData(Param.Matching.MatchingUpdateData[] dats)
	{
		if (dats != null && dats.Length > 0)
		{	MatchingData = dats[0];	}
	}

	/// <summary>
	/// Rival data of the kind: new data (another save count or payload) is kept and flagged, and
	/// restarts the rival's clock; null (a wait starting) only restarts the clock.
	/// </summary>
	public void updateMatchingBattleData(Param.Matching.BattleData data, Param.Matching.eBattleUpdateType type)
	{
		initMatchingData();
		int idx = Mathf.Clamp((int)type, 0, IsBattleUpdate.Length - 1);
		if (data == null)
		{
			rival_update_time_[idx] = Time.time;
			return;
		}
		if (BattleUpdateData == null)
		{	BattleUpdateData = new Param.Matching.BattleData[2];	}
		Param.Matching.BattleData last = BattleUpdateData[idx];
		if (last != null && last.opponent_save_count == data.opponent_save_count && last.opponent_binary_data == data.opponent_binary_data)
		{	return;	}
		BattleUpdateData[idx] = data;
		IsBattleUpdate[idx] = true;
		rival_update_time_[idx] = Time.time;
	}

	/// <summary> Seconds since the rival last sent data of the kind. </summary>
	public float getElapsedTimeOfUpdateRival(Param.Matching.eBattleUpdateType type)
	{
		int idx = Mathf.Clamp((int)type, 0, rival_update_time_.Length - 1);
		return Time.time - rival_update_time_[idx];
	}

	public void updateMatchingUserData(Param.Matching.MatchingUserData data)
	{
		MatchingVSUserData = data;
	}

	public void setThisBattleUpdateData(Param.Matching.BattleUpdateData data)
	{
		ThisBattleUpdateData = data;
	}

	public void updateGhostData(Param.Matching.GhostData data)
	{
		LastGhostData = data;
	}

	//--------------------------------------------------------------------------------
	// Free battles and friends
	//--------------------------------------------------------------------------------
	public Param.Battle.OutFreeBattleResultData FreeBattleResultData { get; private set; }
	public Param.User.UserFriend[] LastFriendList { get; private set; }

	public void setFreeBattleResultResponce(string response)
	{
		Param.Battle.OutFreeBattleResultData[] dats = null;
		if (JsonParamBase.parce_basic(out dats, response, "out_free_battle_result_data", false) && dats.Length > 0)
		{	FreeBattleResultData = dats[0];	}
		else
		{	FreeBattleResultData = new Param.Battle.OutFreeBattleResultData();	}
	}

	public void updateFriendList(string response)
	{
		Param.User.UserFriend[] dats = null;
		if (JsonParamBase.parce_basic(out dats, response, "user_friend", false))
		{	LastFriendList = dats;	}
		else
		{	LastFriendList = new Param.User.UserFriend[0];	}
		// The list's bound, which the friend screens show beside the count.
		Param.User.UserFriendListInfo[] info = null;
		if (JsonParamBase.parce_basic(out info, response, "user_friend_list_info", true) && info.Length > 0)
		{	AppliConstants.FRIEND_NUM_MAX = info[0].max_friend_num;	}
	}

	//--------------------------------------------------------------------------------
	// Coliseum
	//--------------------------------------------------------------------------------
	public Param.Coliseum.ColiseumInfo NowColiseumInfo { get; private set; }

	public void setColiseumInfo(Param.Coliseum.ColiseumInfo info)
	{
		NowColiseumInfo = info;
	}

	public void setColiseumUserData(Param.Coliseum.ColiseumUserData[] dats)
	{
		if (NowColiseumInfo == null)
		{	NowColiseumInfo = new Param.Coliseum.ColiseumInfo();	}
		NowColiseumInfo.user_coliseum_record = dats;
	}

	/// <summary> The open coliseum of the type, or null. </summary>
	public Param.Coliseum.ColiseumData getColiseumData(Param.Common.eColiseumType type)
	{
		if (NowColiseumInfo == null || NowColiseumInfo.coliseum_list == null)
		{	return null;	}
		return Array.Find(NowColiseumInfo.coliseum_list, itr => itr != null && itr.coliseum_type == (int)type);
	}

	public int getColiseumTicketNum(Param.Common.eTicketType type)
	{
		if (PlayerData == null || PlayerData.tickets == null)
		{	return 0;	}
		int num = 0;
		foreach (Param.User.UserColiseumTicket itr in PlayerData.tickets)
		{
			if (itr != null && itr.ticket_type == (int)type)
			{	num += itr.ticket_num;	}
		}
		return num;
	}

	/// <summary> Whether the player holds the tickets the coliseum takes. </summary>
	public bool isColiseumCostOK(Param.Common.eColiseumType type)
	{
		Param.Coliseum.ColiseumData data = getColiseumData(type);
		if (data == null)
		{	return false;	}
		return getColiseumTicketNum((Param.Common.eTicketType)data.ticket_type) >= data.ticket_consumption;
	}

	private static Param.Common.eDeckType coliseumDeckType(Param.Common.eColiseumType type)
	{
		return (type == Param.Common.eColiseumType.Leag_SP1) ? Param.Common.eDeckType.ColiseumSP : Param.Common.eDeckType.Coliseum;
	}

	private bool judgeColiseumEnter(Param.Common.eColiseumType type, out ColiseumEnterJudge.Judge[] judges)
	{
		judges = null;
		Param.Coliseum.ColiseumData data = getColiseumData(type);
		if (data == null)
		{	return false;	}
		return ColiseumEnterJudge.isEnterJudge(data.coliseum_deck_rule, out judges, PlayerData, (int)coliseumDeckType(type));
	}

	/// <summary> Whether the coliseum deck keeps the coliseum's deck rules. </summary>
	public bool isColiseumEnterOK(Param.Common.eColiseumType type, int coliseum_id)
	{
		ColiseumEnterJudge.Judge[] judges = null;
		return judgeColiseumEnter(type, out judges);
	}

	/// <summary> The deck rules the coliseum deck breaks, as text. </summary>
	public string getColiseumEnterOKMsg(Param.Common.eColiseumType type, int coliseum_id)
	{
		ColiseumEnterJudge.Judge[] judges = null;
		judgeColiseumEnter(type, out judges);
		if (judges == null)
		{	return string.Empty;	}
		return ColiseumEnterJudge.getEnterJudgeMsg(judges);
	}

	public Dictionary<int, Param.Coliseum.ColiseumResultPointData> getColiseumResultPointData()
	{
		return coliseum_result_points_;
	}

	public IEnumerator checkColiseumInfo()
	{
		if (isCheckConnect(LocalSaveData.eConnect.Coliseum))
		{
			yield return StartCoroutine(NetworkUtility.sendGetColiseumInfo());
			if (Main.IsLastNetworkError == false)
			{	saveCheckConnect(LocalSaveData.eConnect.Coliseum);	}
		}
	}
}
