using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// What the server sends about time-bound offers: day effects, event banners, login bonuses,
/// missions, gachas and shops; the server times they use; and the regular re-fetch of each.
///
/// Response blocks: get_day_effect (DayMst.create), banner_data (BannerData), check_login_bonus
/// (BonusMst.parce), mission_data (MissionData), user_mission_data (UserMissionData), user_record
/// (UserRecord), gacha_mst (GachaMst), gacha_result (GachaResult), gacha_box_card (GachaBoxCard),
/// jewel_shop_item (JewelShopItem), crystal_shop_item (CrystalShopItem).
/// </summary>
public partial class GP
{
	//--------------------------------------------------------------------------------
	// Regular re-fetch: each kind is fetched again once the server's regular connect time
	// (ExtendData flg03, minutes) has passed since the last fetch.
	//--------------------------------------------------------------------------------
	private bool isCheckConnect(LocalSaveData.eConnect type)
	{
		int minutes = (ExtendData != null) ? ExtendData.getRegularConnectTime() : 0;
		return localSaveData.isCheckConnect(type, minutes);
	}

	private void saveCheckConnect(LocalSaveData.eConnect type)
	{
		localSaveData.saveCheckConnectDate(type);
		localSave();
	}

	//--------------------------------------------------------------------------------
	// Server times ("YYYY-MM-DD HH:MM:SS" strings, unix seconds)
	//--------------------------------------------------------------------------------
	/// <summary> Now, or the debug menu's date and time when it overrides. </summary>
	private static DateTime getNowTime()
	{
		if (isDebugFlag(eDebugFlag.IsOverrideDateTime))
		{	return new DateTime(Debug_Year, Debug_Month, Debug_Day, Debug_Hour, Debug_Minute, 0);	}
		return DateTime.Now;
	}

	public DateTime parceSQLTimeStamp(string time)
	{
		DateTime ret;
		if (string.IsNullOrEmpty(time) == false
			&& DateTime.TryParseExact(time, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out ret))
		{	return ret;	}
		if (string.IsNullOrEmpty(time) == false && DateTime.TryParse(time, CultureInfo.InvariantCulture, DateTimeStyles.None, out ret))
		{	return ret;	}
		return getNowTime();
	}

	/// <summary> Unix seconds as local time. </summary>
	public DateTime getSeverEventTime(int unix_time)
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unix_time).ToLocalTime();
	}

	/// <summary> The time left until the server time. </summary>
	public TimeSpan getServerEventRestTime(string time)
	{
		return parceSQLTimeStamp(time) - getNowTime();
	}

	/// <summary> "start - end" in month/day hour:minute. </summary>
	public string createOpenTimeString(string start_time, string end_time)
	{
		DateTime s = parceSQLTimeStamp(start_time);
		DateTime e = parceSQLTimeStamp(end_time);
		return s.ToString("M/d HH:mm", CultureInfo.InvariantCulture) + " - " + e.ToString("M/d HH:mm", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Whether a repeating event is open now. It opens at open_interval_hour_s:minute_s (on the
	/// day of the month and month given, when given; on the weekday given (0 Sunday), when given)
	/// and stays open for the close intervals (days, hours, minutes; a day when none is given).
	/// The refs get the time left: days, hours, minutes, seconds, and the open hour and minute.
	/// </summary>
	public bool getEventDateRestTime(Param.Common.EventDate date, ref int day, ref int hour, ref int minute, ref int second, ref int open_hour, ref int open_minute)
	{
		DateTime now = getNowTime();
		TimeSpan length = new TimeSpan(Mathf.Max(date.close_interval_day_s, 0) + Mathf.Max(date.close_interval_month_s, 0) * 30,
			Mathf.Max(date.close_interval_hour_s, 0), Mathf.Max(date.close_interval_minute_s, 0), 0);
		if (length.TotalMinutes <= 0)
		{	length = TimeSpan.FromDays(1);	}

		// The latest opening at or before now, searched back over the length of the window.
		for (int back = 0; back <= (int)length.TotalDays + 1; back++)
		{
			DateTime d = now.Date.AddDays(-back);
			if (date.open_interval_month_s > 0 && d.Month != date.open_interval_month_s) continue;
			if (date.open_interval_day_s > 0 && d.Day != date.open_interval_day_s) continue;
			if (date.open_interval_week_s > 0 && (int)d.DayOfWeek != date.open_interval_week_s % 7) continue;
			DateTime open = d.AddHours(Mathf.Max(date.open_interval_hour_s, 0)).AddMinutes(Mathf.Max(date.open_interval_minute_s, 0));
			if (open > now) continue;
			DateTime close = open + length;
			if (now >= close) break;
			TimeSpan rest = close - now;
			day = rest.Days;
			hour = rest.Hours;
			minute = rest.Minutes;
			second = rest.Seconds;
			open_hour = open.Hour;
			open_minute = open.Minute;
			return true;
		}
		return false;
	}

	//--------------------------------------------------------------------------------
	// Day effects
	//--------------------------------------------------------------------------------
	public Param.Day.DayMst DayData { get; private set; }

	public void updateDayEffect(string response)
	{
		Param.Day.DayMst day = Param.Day.DayMst.create(response);
		if (day != null)
		{	DayData = day;	}
	}

	public bool isDayEffect(Param.Common.eDayEffect type)
	{
		return DayData != null && DayData.isEffect(type);
	}

	public Param.Day.DayEffect getDayEffect(Param.Common.eDayEffect type)
	{
		return (DayData != null) ? DayData.getEffect(type) : null;
	}

	public const int MSG_DAY_EFFECT_BASE = 2950000;	// day effect e: MSG_DAY_EFFECT_BASE + e, rate (percent) in user code 0

	public string getDayEffectMsg(Param.Common.eDayEffect type)
	{
		Param.Day.DayEffect effect = getDayEffect(type);
		UserCtrlCodeStore.Instance.setUserCtrlCode(0, (effect != null) ? Mathf.RoundToInt(effect.rate) : 0);
		return getMsg(MSG_DAY_EFFECT_BASE + (int)type);
	}

	/// <summary> The day effects as the card requests send them ("bits|rate,rate"). </summary>
	public string getDayArgs()
	{
		return (DayData != null) ? DayData.getArgs() : string.Empty;
	}

	public IEnumerator checkDayEffect()
	{
		if (isCheckConnect(LocalSaveData.eConnect.DayEffect))
		{
			yield return StartCoroutine(NetworkUtility.sendGetDayEffect());
			if (Main.IsLastNetworkError == false)
			{	saveCheckConnect(LocalSaveData.eConnect.DayEffect);	}
		}
	}

	//--------------------------------------------------------------------------------
	// Event banners
	//--------------------------------------------------------------------------------
	public Param.Common.BannerData[] LastBannerData { get; private set; }

	public void updateBannerData(string response)
	{
		Param.Common.BannerData[] dats = null;
		if (JsonParamBase.parce_basic(out dats, response, "banner_data", false))
		{	LastBannerData = dats;	}
	}

	public bool getEventBannerData(int banner_id, out Param.Common.BannerData data)
	{
		data = null;
		if (LastBannerData == null)
		{	return false;	}
		data = Array.Find(LastBannerData, itr => itr != null && itr.banner_id == banner_id);
		return data != null;
	}

	public IEnumerator checkEventBanner()
	{
		if (isCheckConnect(LocalSaveData.eConnect.EventBanner))
		{
			yield return StartCoroutine(NetworkUtility.sendGetBannerList());
			if (Main.IsLastNetworkError == false)
			{	saveCheckConnect(LocalSaveData.eConnect.EventBanner);	}
		}
	}

	//--------------------------------------------------------------------------------
	// Login bonus
	//--------------------------------------------------------------------------------
	public Param.Login.BonusMst LastLoginBonusList { get; private set; }

	public void updateLoginBonusList(string response)
	{
		LastLoginBonusList = Param.Login.BonusMst.parce(response);
	}

	public IEnumerator checkLoginBonus()
	{
		if (isCheckConnect(LocalSaveData.eConnect.LoginBonus))
		{
			yield return StartCoroutine(NetworkUtility.sendGetLoginBonusList());
			if (Main.IsLastNetworkError == false)
			{	saveCheckConnect(LocalSaveData.eConnect.LoginBonus);	}
		}
	}

	//--------------------------------------------------------------------------------
	// Missions (mission_clear_state: 0 in progress, 1 achieved, 2 reward received)
	//--------------------------------------------------------------------------------
	private Param.Mission.MissionData[] mission_datas_ = new Param.Mission.MissionData[0];
	private Param.Mission.UserMissionData[] user_mission_datas_ = new Param.Mission.UserMissionData[0];
	private Param.Mission.UserRecord user_record_ = new Param.Mission.UserRecord();

	public Param.Mission.MissionData[] getMissionData()			{	return mission_datas_;	}
	public Param.Mission.UserMissionData[] getUserMissionData()	{	return user_mission_datas_;	}
	public Param.Mission.UserRecord getUserRecord()				{	return user_record_;	}

	public void setMissionDataResponce(string response)
	{
		Param.Mission.MissionData[] missions = null;
		if (JsonParamBase.parce_basic(out missions, response, "mission_data", false))
		{	mission_datas_ = missions;	}
		setMisisonStateResponce(response);
		Param.Mission.UserRecord[] records = null;
		if (JsonParamBase.parce_basic(out records, response, "user_record", false) && records.Length > 0)
		{	user_record_ = records[0];	}
	}

	/// <summary> Block user_mission_data: the player's state of each mission, paired with mission_datas_ by mission_id (Menu_Mission_Top sorts both in place). </summary>
	public void setMisisonStateResponce(string response)
	{
		Param.Mission.UserMissionData[] states = null;
		if (JsonParamBase.parce_basic(out states, response, "user_mission_data", false))
		{	user_mission_datas_ = System.Array.ConvertAll(mission_datas_, m => System.Array.Find(states, s => s.mission_id == m.mission_id));	}
	}

	/// <summary> How many missions are achieved with the reward not received yet. </summary>
	public int getMissionAchieveCount()
	{
		int num = 0;
		foreach (Param.Mission.UserMissionData itr in user_mission_datas_)
		{
			if (itr != null && itr.mission_clear_state == 1)
			{	num++;	}
		}
		return num;
	}

	public IEnumerator loadingMissionData()
	{
		yield return StartCoroutine(NetworkUtility.getMissionData());
	}

	//--------------------------------------------------------------------------------
	// Gacha
	//--------------------------------------------------------------------------------
	public Param.Gacha.GachaMst[] LastGachaList { get; private set; }
	public Param.Gacha.GachaResult[] LastGachaResult { get; private set; }

	public void setGachaListResponce(string response)
	{
		Param.Gacha.GachaMst[] dats = null;
		if (JsonParamBase.parce_basic(out dats, response, "gacha_mst", false))
		{	LastGachaList = dats;	}
		else if (LastGachaList == null)
		{	LastGachaList = new Param.Gacha.GachaMst[0];	}
	}

	public void setGachaResponce(string response)
	{
		Param.Gacha.GachaResult[] dats = null;
		if (JsonParamBase.parce_basic(out dats, response, "gacha_result", false))
		{	LastGachaResult = dats;	}
		else
		{	LastGachaResult = new Param.Gacha.GachaResult[0];	}
	}

	public bool getGachaData(int gacha_id, out Param.Gacha.GachaMst data)
	{
		data = null;
		if (LastGachaList == null)
		{	return false;	}
		data = Array.Find(LastGachaList, itr => itr != null && itr.gacha_id == gacha_id);
		return data != null;
	}

	private static bool isBoxGacha(Param.Gacha.GachaMst data)
	{
		return data.box_gacha_data != null && data.box_gacha_data.Length > 0;
	}

	private static int getBoxRestNum(Param.Gacha.GachaMst data)
	{
		int num = 0;
		foreach (Param.Gacha.GachaBoxCard itr in data.box_gacha_data)
		{
			if (itr != null && itr.is_acquisition == 0)
			{	num++;	}
		}
		return num;
	}

	/// <summary> What the gacha is paid with that the player holds: MP for free gachas, else jewels. </summary>
	public int getGachaHaveCost(int gacha_id)
	{
		Param.Gacha.GachaMst data = null;
		if (PlayerData == null || getGachaData(gacha_id, out data) == false)
		{	return 0;	}
		if (data.gacha_type == (int)Param.Common.eGachaType.FreeSimple)
		{	return PlayerData.user_mp;	}
		return PlayerData.jewel;
	}

	/// <summary> How many draws the player can pay for now (at most the cards left in a box). </summary>
	public int getGachaOKCount(int gacha_id)
	{
		Param.Gacha.GachaMst data = null;
		if (getGachaData(gacha_id, out data) == false)
		{	return 0;	}
		int num = (data.consume > 0) ? getGachaHaveCost(gacha_id) / data.consume : 999;
		if (isBoxGacha(data))
		{	num = Mathf.Min(num, getBoxRestNum(data));	}
		return num;
	}

	/// <summary>
	/// The draws and cost of the next pull: one draw at consume, or a bulk pull (bulk_num draws)
	/// at bulk_consume; in a box at most the cards left, at consume each.
	/// </summary>
	public void calcGachaCost(int gacha_id, bool is_multi, ref int count, ref int cost)
	{
		Param.Gacha.GachaMst data = null;
		count = 0;
		cost = 0;
		if (getGachaData(gacha_id, out data) == false)
		{	return;	}
		if (is_multi == false || data.bulk_num <= 1)
		{
			count = 1;
			cost = data.consume;
		}
		else
		{
			count = data.bulk_num;
			cost = (data.bulk_consume > 0) ? data.bulk_consume : data.consume * data.bulk_num;
		}
		if (isBoxGacha(data))
		{
			int rest = getBoxRestNum(data);
			if (rest < count)
			{
				count = rest;
				cost = data.consume * count;
			}
		}
	}

	/// <summary> Block gacha_box_card: the box's cards and which are drawn. </summary>
	public void updateUserBoxGachaData(int gacha_id, string response)
	{
		Param.Gacha.GachaMst data = null;
		Param.Gacha.GachaBoxCard[] cards = null;
		if (getGachaData(gacha_id, out data) && JsonParamBase.parce_basic(out cards, response, "gacha_box_card", false))
		{	data.box_gacha_data = cards;	}
	}

	/// <summary> After a box reset every card is back in the box. </summary>
	public void resetUserBoxGachaDataLocal(int gacha_id)
	{
		Param.Gacha.GachaMst data = null;
		if (getGachaData(gacha_id, out data) == false || data.box_gacha_data == null)
		{	return;	}
		foreach (Param.Gacha.GachaBoxCard itr in data.box_gacha_data)
		{
			if (itr != null)
			{	itr.is_acquisition = 0;	}
		}
	}

	public IEnumerator checkSummon()
	{
		if (isCheckConnect(LocalSaveData.eConnect.Summon))
		{
			yield return StartCoroutine(NetworkUtility.sendGetGachaList());
			if (Main.IsLastNetworkError == false)
			{	saveCheckConnect(LocalSaveData.eConnect.Summon);	}
		}
	}

	//--------------------------------------------------------------------------------
	// Shops
	//--------------------------------------------------------------------------------
	public Param.Shop.JewelShopItem[] JewelShopItem { get; private set; }
	public Param.Shop.CrystalShopItem[] CrystalShopItem { get; private set; }

	public void setJewelShopData(string response)
	{
		Param.Shop.JewelShopItem[] dats = null;
		if (JsonParamBase.parce_basic(out dats, response, "jewel_shop_item", false))
		{	JewelShopItem = dats;	}
	}

	public void setCrystalShopData(string response)
	{
		Param.Shop.CrystalShopItem[] dats = null;
		if (JsonParamBase.parce_basic(out dats, response, "crystal_shop_item", false))
		{	CrystalShopItem = dats;	}
	}
}
