/*
 * Checks and fires story events from quest event data. isStartEvent needs the event data to exist,
 * each open condition with an id above zero to hold, and the date check from EventDateSystem to
 * pass. startEvent runs the event's effect. Conditions and effects are passed to
 * Libs.invokeSimpleMethod with the check_ or eff_ prefix and their id, and the matching methods
 * are in Invoker.
 */
using UnityEngine;



/**
 * ストーリーイベント
 */
public class QuestEventSystem : EventDateSystem {




	/**
	 * イベント発生条件を満たしているかを調べる
	 */
	public static bool isStartEvent(int event_id) {

		Param.Quest.QuestEventData ev = null;
		if(GP.Instance.getQuestEventData(event_id, out ev) == false) { return false; }

		if( isStartEventOfOpenCondition(ev) == false ) { return false; }

		if( isStartEventOfDate(ev) == false ) { return false; }

		return true;
	}

	private static bool isStartEventOfOpenCondition(Param.Quest.QuestEventData ev) {
		// An open id of zero or less skips that slot, and only the first two slots are checked.
		if(ev.array_open[0] > 0 && Invoker.checkCondition( ev.array_open[0], ev.array_open_param1 ) == false) { return false; }
		if(ev.array_open[1] > 0 && Invoker.checkCondition( ev.array_open[1], ev.array_open_param2 ) == false) { return false; }

		return true;
	}

	public static bool startEvent(int event_id) {

		Param.Quest.QuestEventData ev = null;
		if(GP.Instance.getQuestEventData(event_id, out ev) == false) { return false; }

		return Invoker.startEvent(ev.event_eff, ev.array_event_eff_p);
	}


	private class Invoker {
		public static bool startEvent(int eff_id, int[] args) {
			// The result is cast to bool, so every eff_ method returns true boxed as an object.
			return (bool)Libs.invokeSimpleMethod( typeof(Invoker), "eff_", eff_id, new object[]{args}, 4 );
		}
//		エリア開放
		public static object eff_0001(int[] args) {
			QuestManager.QuestMap.openArea(args[0]);
			return true;
		}

//		エリアアンロック演出
		public static object eff_0002(int[] args) {
			return true;
		}

//		レイドボス出現
		public static object eff_0003(int[] args) {
			Debug.Log( "!!!! : " + args[0] );
			QuestManager.QuestMap.openRaidBossArea(args[0]);
			return true;
		}

		//条件チェック
		public static bool checkCondition(int open_id, int[] args) {
			return (bool)Libs.invokeSimpleMethod( typeof(Invoker), "check_", open_id, new object[]{args} , 4);
		}
		//シナリオイベントクリア
		public static object check_0001(int[] args) {
			return ACSaveDataUtil.isClearArea(args[0]);
		}
	}
}
