using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The player's data as the server last sent it.
///
/// Response blocks read by updateMasterUserData:
///   user_data        the Param.User.User row (its scalar fields; arrays in it are taken too)
///   user_cards, user_deck, user_present, tickets, user_tutorial, user_item
///                    the User arrays, each replacing the one held
///   user_save_data   the server-synced save blocks (ACSaveDataUtil.parce into GP.AC)
/// A response without a block keeps what the player had, but for user_item, which a user_data row
/// without it leaves to User.setup (made from the MP presents held).
/// </summary>
public partial class GP
{
	/// <summary> The player (the same object as UserMasterData). </summary>
	public Param.User.User PlayerData { get { return UserMasterData; } }
	/// <summary> The player as the last server answer gave it. </summary>
	public Param.User.User UserMasterData { get; private set; }
	/// <summary> The player as it was before the last update. </summary>
	public Param.User.User PrevUserMasterData { get; private set; }

	public Param.Common.APIResult APIResult { get; private set; }
	public Param.Common.ExtendData ExtendData { get; private set; }

	private static readonly string[] USER_ARRAY_BLOCKS = {
		"user_cards", "user_deck", "user_present", "tickets", "user_tutorial", "user_save_data",
	};

	/// <summary>
	/// Takes the player's data from a response (see the class comment); the previous player is
	/// kept as PrevUserMasterData.
	/// </summary>
	public void updateMasterUserData(string response)
	{
		if (string.IsNullOrEmpty(response))
		{	return;	}

		Param.User.User prev = UserMasterData;
		Param.User.User user = null;
		bool is_update = false;

		Param.User.User[] rows = null;
		if (JsonParamBase.parce_basic(out rows, response, "user_data", false) && rows != null && rows.Length > 0)
		{
			user = rows[0];
			is_update = true;
			// Arrays the row lacks stay as they were.
			if (prev != null)
			{
				foreach (string name in USER_ARRAY_BLOCKS)
				{
					FieldInfo f = typeof(Param.User.User).GetField(name);
					if (f.GetValue(user) == null)
					{	f.SetValue(user, f.GetValue(prev));	}
				}
			}
		}
		else
		{
			user = (prev != null) ? copyParam(prev) : new Param.User.User();
		}

		is_update |= parceUserArray<Param.User.UserCard>(response, "user_cards", ref user.user_cards);
		is_update |= parceUserArray<Param.User.UserDeck>(response, "user_deck", ref user.user_deck);
		is_update |= parceUserArray<Param.User.UserPresent>(response, "user_present", ref user.user_present);
		is_update |= parceUserArray<Param.User.UserColiseumTicket>(response, "tickets", ref user.tickets);
		is_update |= parceUserArray<Param.User.UserTutorial>(response, "user_tutorial", ref user.user_tutorial);
		is_update |= parceUserArray<Param.User.UserItem>(response, "user_item", ref user.user_item);
		if (parceUserArray<Param.User.UserSaveData>(response, "user_save_data", ref user.user_save_data))
		{
			is_update = true;
			if (user.user_save_data.Length > 0)
			{	ACSaveDataUtil.parce(ref AC, response);	}
		}

		if (is_update == false)
		{	return;	}

		if (user.user_cards == null) user.user_cards = new Param.User.UserCard[0];
		if (user.user_deck == null) user.user_deck = new Param.User.UserDeck[0];
		if (user.user_present == null) user.user_present = new Param.User.UserPresent[0];
		if (user.tickets == null) user.tickets = new Param.User.UserColiseumTicket[0];
		if (user.user_tutorial == null || user.user_tutorial.Length == 0)
		{	user.user_tutorial = new Param.User.UserTutorial[] { new Param.User.UserTutorial() };	}

		PrevUserMasterData = (prev != null) ? prev : user;
		UserMasterData = user;
		user.setup();
		// Main's local MP regeneration starts again from the row the server just sent.
		if (Singleton<Main>.Instance != null)
		{	Singleton<Main>.Instance.updateUserData();	}
	}

	private static bool parceUserArray<T>(string response, string block, ref T[] field) where T : JsonParamBase
	{
		T[] dats = null;
		if (JsonParamBase.parce_basic(out dats, response, block, false) == false || dats == null)
		{	return false;	}
		field = dats;
		return true;
	}

	/// <summary> Block api_result (APIResult). </summary>
	public void updateAPIResult(string response)
	{
		Param.Common.APIResult[] dats = null;
		if (JsonParamBase.parce_basic(out dats, response, "api_result", false) && dats.Length > 0)
		{	APIResult = dats[0];	}
		else
		{	APIResult = null;	}
	}

	/// <summary> Block extend_data (ExtendData): URLs and switches the server sends at game start. </summary>
	public void setExtendData(string response)
	{
		Param.Common.ExtendData[] dats = null;
		if (JsonParamBase.parce_basic(out dats, response, "extend_data", false) && dats.Length > 0)
		{	ExtendData = dats[0];	}
	}

	//--------------------------------------------------------------------------------
	// Presents and items
	//--------------------------------------------------------------------------------
	public bool IsUpdatePresent { get; set; }
	public bool IsUpdateMission { get; set; }

	/// <summary>
	/// The top-level is_update_present and is_update_mission (1 when the server holds new
	/// presents or mission progress to fetch).
	/// </summary>
	public void checkUpdatePresentMission(string response)
	{
		if (string.IsNullOrEmpty(response))
		{	return;	}
		JsonDic json = new JsonDic(response);
		if (json.getInt("is_update_present") > 0)
		{	IsUpdatePresent = true;	}
		if (json.getInt("is_update_mission") > 0)
		{	IsUpdateMission = true;	}
	}

	/// <summary> Takes the received presents out of the player's present box. </summary>
	public void updatePesentList(Param.User.UserPresent[] received)
	{
		Param.User.User user = PlayerData;
		if (received == null || user == null || user.user_present == null)
		{	return;	}
		List<Param.User.UserPresent> rest = new List<Param.User.UserPresent>();
		foreach (Param.User.UserPresent itr in user.user_present)
		{
			if (Array.Exists(received, r => r != null && r.present_id == itr.present_id) == false)
			{	rest.Add(itr);	}
		}
		user.user_present = rest.ToArray();
		user.updateFinder();
	}

	public const int MSG_PRESENT_TEXT_BASE = 2400000;	// present text type t: MSG_PRESENT_TEXT_BASE + t, value in user code 0

	/// <summary> The present's explanation: message of its text type with its value filled in. </summary>
	public string getPresentTextTypeString(int text_type, int text_value)
	{
		UserCtrlCodeStore.Instance.setUserCtrlCode(0, text_value);
		return getMsg(MSG_PRESENT_TEXT_BASE + text_type);
	}

	/// <summary> Whether the player holds any MP recovery item. </summary>
	public bool isExistsMPBottle()
	{
		Param.User.User user = PlayerData;
		if (user == null || user.user_item == null)
		{	return false;	}
		foreach (Param.User.UserItem itr in user.user_item)
		{
			if (itr == null) continue;
			Param.Common.eItemType type = (Param.Common.eItemType)itr.item_type;
			if ((type == Param.Common.eItemType.MP1 || type == Param.Common.eItemType.MP2
				|| type == Param.Common.eItemType.MP3 || type == Param.Common.eItemType.MP4)
				&& itr.item_num > 0)
			{	return true;	}
		}
		return false;
	}

	/// <summary> Whether the player has the jewels to continue a lost battle. </summary>
	public bool isBattleContinueOK()
	{
		return PlayerData != null && PlayerData.jewel >= AppliConstants.BATTLE_CONTINUE_COST;
	}
}
