using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Picks and starts the navigator character's scripted lines (played by StaticUI.NaviChara).
/// Each faction has its own navigator, so every event id is the faction's base id
/// (baseFactionEventID: faction * 10000) plus an id within the faction:
///   1000            WorldMapIn
///   2000 + area id  OpenNewArea
///   3000 + area id  FirstAreaMapIn (played once per area)
///   4000 + area id  AreaClearEvent
///   5000 - 5999     raid-boss lines (chosen by the callers, e.g. 5004, 5006)
///   6000 - 6009     WorldMapTapEvent     6100 - 6109  AreaMapTapEvent
///   6200 - 6209     BattleSelectTapEvent 6300 - 6309  SummonTapEvent
///   6400 LoginBonusGet, 6410 LoginBonusSheetChange, 6420 LoginBonusComplete
///   6500 - 6509     UpdateConnect
///   7000 - 7999     tutorial lines (playTutorialEvent's ids)
///   8000 + one-shot tutorial * 10   first visit of a screen (getTutorialFirstEventID)
/// The tap and connect events pick one of their ids at random among those the event data has.
/// </summary>
public class NaviCharaEventManager
{
	public enum eEventType
	{
		Default,
		WorldMapIn,
		FirstAreaMapIn,
		OpenNewArea,
		AreaClearEvent,
		WorldMapTapEvent,
		AreaMapTapEvent,
		BattleSelectTapEvent,
		SummonTapEvent,
		LoginBonusGet,
		LoginBonusSheetChange,
		LoginBonusComplete,
		UpdateConnect,

		MAX,
	}

	private const int FACTION_BASE = 10000;
	private const int WORLD_MAP_IN = 1000;
	private const int OPEN_NEW_AREA = 2000;
	private const int FIRST_AREA_MAP_IN = 3000;
	private const int AREA_CLEAR = 4000;
	private const int AREA_RANGE = 1000;
	private const int WORLD_MAP_TAP = 6000;
	private const int AREA_MAP_TAP = 6100;
	private const int BATTLE_SELECT_TAP = 6200;
	private const int SUMMON_TAP = 6300;
	private const int LOGIN_BONUS_GET = 6400;
	private const int LOGIN_BONUS_SHEET_CHANGE = 6410;
	private const int LOGIN_BONUS_COMPLETE = 6420;
	private const int UPDATE_CONNECT = 6500;
	private const int RANDOM_RANGE = 10;
	private const int TUTORIAL_FIRST = 8000;
	private const int TUTORIAL_FIRST_STEP = 10;

	private int quest_area_id_;

	/// <summary>
	/// True while a navigator line is on screen.
	/// </summary>
	public bool IsPlyaing
	{
		get
		{
			Menu_NaviChara navi = Singleton<StaticUI>.Instance.NaviChara;
			return navi != null && navi.IsPlyaing;
		}
	}

	public int baseFactionEventID(Param.Common.eFaction faction)
	{
		return (int)faction * FACTION_BASE;
	}

	/// <summary>
	/// The area the area events (new area, first visit, clear) are about.
	/// </summary>
	public void setQuestAreaID(int area_id)
	{
		quest_area_id_ = area_id;
	}

	/// <summary>
	/// A tutorial line of the player's navigator.
	/// </summary>
	public void playTutorialEvent(int event_id)
	{
		playTutorialEvent(event_id, getPlayerFaction());
	}

	/// <summary>
	/// A tutorial line of the navigator of faction (the faction being chosen at entry).
	/// </summary>
	public void playTutorialEvent(int event_id, Param.Common.eFaction faction)
	{
		play(baseFactionEventID(faction) + event_id);
	}

	/// <summary>
	/// The line shown on the first visit of a screen with a one-shot tutorial.
	/// </summary>
	public int getTutorialFirstEventID(Tutorial.eOneShot one_shot)
	{
		return baseFactionEventID(getPlayerFaction()) + TUTORIAL_FIRST + (int)one_shot * TUTORIAL_FIRST_STEP;
	}

	/// <summary>
	/// Plays the first-visit line and waits for it; the screen's one-shot tutorial is then done
	/// and saved.
	/// </summary>
	public IEnumerator playTutorialFirstSceneEvent(int event_id, Tutorial.eOneShot one_shot)
	{
		play(event_id);
		while(IsPlyaing)
		{
			yield return null;
		}
		if(!GP.Instance.localSaveData.isAlreadyOneShotTutorial((int)one_shot))
		{
			GP.Instance.localSaveData.addOneShotTutorial((int)one_shot);
			GP.Instance.localSave();
		}
	}

	/// <summary>
	/// Plays the player's line for type; nothing when there is none (e.g. a first area visit
	/// already played).
	/// </summary>
	public void playNaviCharaEvent(eEventType type)
	{
		int event_id = getNaviCharaEvent(type);
		if(event_id <= 0)
		{
			return;
		}
		if(type == eEventType.FirstAreaMapIn && isPlayed(event_id))
		{
			return;
		}
		play(event_id);
	}

	public int getNaviCharaEvent(eEventType type)
	{
		return getNaviCharaEvent((int)getPlayerFaction(), type);
	}

	/// <summary>
	/// The event id of type for the navigator of faction; 0 when the type has none.
	/// </summary>
	public int getNaviCharaEvent(int faction, eEventType type)
	{
		int base_id = baseFactionEventID((Param.Common.eFaction)faction);
		switch(type)
		{
		case eEventType.WorldMapIn:				return base_id + WORLD_MAP_IN;
		case eEventType.OpenNewArea:			return base_id + OPEN_NEW_AREA + quest_area_id_;
		case eEventType.FirstAreaMapIn:			return base_id + FIRST_AREA_MAP_IN + quest_area_id_;
		case eEventType.AreaClearEvent:			return base_id + AREA_CLEAR + quest_area_id_;
		case eEventType.WorldMapTapEvent:		return pickRandom(base_id + WORLD_MAP_TAP);
		case eEventType.AreaMapTapEvent:		return pickRandom(base_id + AREA_MAP_TAP);
		case eEventType.BattleSelectTapEvent:	return pickRandom(base_id + BATTLE_SELECT_TAP);
		case eEventType.SummonTapEvent:			return pickRandom(base_id + SUMMON_TAP);
		case eEventType.LoginBonusGet:			return base_id + LOGIN_BONUS_GET;
		case eEventType.LoginBonusSheetChange:	return base_id + LOGIN_BONUS_SHEET_CHANGE;
		case eEventType.LoginBonusComplete:		return base_id + LOGIN_BONUS_COMPLETE;
		case eEventType.UpdateConnect:			return pickRandom(base_id + UPDATE_CONNECT);
		}
		return 0;
	}

	/// <summary>
	/// The type of an event id, Default for the ones without a type (tutorial, raid boss...).
	/// </summary>
	public eEventType getEventType(int event_id)
	{
		int id = event_id % FACTION_BASE;
		if(id == WORLD_MAP_IN)														return eEventType.WorldMapIn;
		if(OPEN_NEW_AREA <= id && id < OPEN_NEW_AREA + AREA_RANGE)					return eEventType.OpenNewArea;
		if(FIRST_AREA_MAP_IN <= id && id < FIRST_AREA_MAP_IN + AREA_RANGE)			return eEventType.FirstAreaMapIn;
		if(AREA_CLEAR <= id && id < AREA_CLEAR + AREA_RANGE)						return eEventType.AreaClearEvent;
		if(WORLD_MAP_TAP <= id && id < WORLD_MAP_TAP + RANDOM_RANGE)				return eEventType.WorldMapTapEvent;
		if(AREA_MAP_TAP <= id && id < AREA_MAP_TAP + RANDOM_RANGE)					return eEventType.AreaMapTapEvent;
		if(BATTLE_SELECT_TAP <= id && id < BATTLE_SELECT_TAP + RANDOM_RANGE)		return eEventType.BattleSelectTapEvent;
		if(SUMMON_TAP <= id && id < SUMMON_TAP + RANDOM_RANGE)						return eEventType.SummonTapEvent;
		if(id == LOGIN_BONUS_GET)													return eEventType.LoginBonusGet;
		if(id == LOGIN_BONUS_SHEET_CHANGE)											return eEventType.LoginBonusSheetChange;
		if(id == LOGIN_BONUS_COMPLETE)												return eEventType.LoginBonusComplete;
		if(UPDATE_CONNECT <= id && id < UPDATE_CONNECT + RANDOM_RANGE)				return eEventType.UpdateConnect;
		return eEventType.Default;
	}

	/// <summary>
	/// Records a played line in the local save, so once-only lines are not played again.
	/// </summary>
	public void updatePlayedNavicharaEventID(int event_id)
	{
		LocalSaveData save = GP.Instance.localSaveData;
		if(save.played_navichara_event_id == null)
		{
			save.played_navichara_event_id = new List<int>();
		}
		if(!save.played_navichara_event_id.Contains(event_id))
		{
			save.played_navichara_event_id.Add(event_id);
			GP.Instance.localSave();
		}
	}

	private bool isPlayed(int event_id)
	{
		List<int> played = GP.Instance.localSaveData.played_navichara_event_id;
		return played != null && played.Contains(event_id);
	}

	private void play(int event_id)
	{
		StaticUI ui = Singleton<StaticUI>.Instance;
		ui.StartCoroutine(ui.NaviChara.playNaviCharaEvent(event_id));
	}

	/// <summary>
	/// One of the ids from first on that the event data holds, at random; first when none does.
	/// </summary>
	private static int pickRandom(int first)
	{
		List<int> ids = new List<int>();
		for(int i = 0;i < RANDOM_RANGE;i++)
		{
			if(GP.Instance.getNavicharaEvent(first + i) != null)
			{
				ids.Add(first + i);
			}
		}
		if(ids.Count == 0)
		{
			return first;
		}
		return ids[Random.Range(0, ids.Count)];
	}

	private static Param.Common.eFaction getPlayerFaction()
	{
		Param.User.User user = GP.Instance.PlayerData;
		return user != null ? (Param.Common.eFaction)user.user_faction : Param.Common.eFaction.Red;
	}
}
