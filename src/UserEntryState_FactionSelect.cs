/*
 * Runs the faction selection step of registration. On start it opens the background and faction
 * panels, hooks the menu callbacks, fades in if needed and plays a navi character event for the
 * current faction. It then loops through Wait, where the OK button and faction changes from the
 * menu set action_. A change replays the event with input locked. OK asks for confirmation, sends
 * the faction and the card completion rate to the server, closes the navi character and moves on
 * to the Quest scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ユーザー登録:勢力選択:ステート.
/// </summary>
public class UserEntryState_FactionSelect : StateBase
{
	//--------------------------------.
	// ルーチンシーケンス.
	//--------------------------------.
	enum eRoutine
	{
		Start,
		Wait,
		Change,
		Entry,
	}

	//--------------------------------.
	// ユーザーアクション種.
	//--------------------------------.
	private enum eAction
	{
		Idle,
		OK,
		Change,
	};
	/// <summary>
	/// Written by the menu callbacks and polled each frame by routine_Wait. It is reset to Idle
	/// each time Wait starts.
	/// </summary>
	eAction action_ = eAction.Idle;

	//.
	// 自動遷移タイプ.
	//.
	protected override IEnumerator stateAction()
	{
		runRoutine(eRoutine.Start.ToString());
		yield break;
	}

	//---------------------------------------------------
	// 修了アクション.
	//---------------------------------------------------
	protected override void endAction()
	{
		// ナビキャラ終了.
		Singleton<StaticUI>.Instance.NaviChara.IsNotInputWait = false;
		// The navi flags set in routine_Start are cleared here so they do not carry into later
		// scenes. The shared background panel is not hidden by this state.
		Singleton<StaticUI>.Instance.NaviChara.IsNotCloseChara = false;
		Singleton<UserEntryManager>.Instance.setActivePanel((int)UserEntryManager.ePanel.EntryFaction, false);
	}

	public override void onRecvMessage(StateMessage msg)
	{
	}

	//---------------------------------------------------
	// 状態開始.
	//---------------------------------------------------
	IEnumerator routine_Start()
	{
		// パネル開く.
		Singleton<UserEntryManager>.Instance.setActivePanel((int)UserEntryManager.ePanel.EntryBack, true);
		Singleton<UserEntryManager>.Instance.setActivePanel((int)UserEntryManager.ePanel.EntryFaction, true);
		Singleton<UserEntryManager>.Instance.Menu_FactionSelect.setup();
		Singleton<UserEntryManager>.Instance.Menu_FactionSelect.OnClickCB = new Libs.SelectCB(onClick);
		Singleton<UserEntryManager>.Instance.Menu_FactionSelect.OnChangeFactionCB = new Libs.GetCB(onChangeFaction);
		// Fades in only if the state was entered through changeStateFade.
		yield return StartCoroutine(Singleton<UserEntryManager>.Instance.startState());

		// ナビキャラ起動.
		Singleton<StaticUI>.Instance.NaviChara.IsNotCloseChara = true;
		Singleton<StaticUI>.Instance.NaviChara.IsNotInputWait = true;
		Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7040, Singleton<UserEntryManager>.Instance.SelectFaction);

		// ナビキャラ演出が終了するまで待つ.
		while (Singleton<StaticUI>.Instance.NaviChara.isNaviCharaPlayTween())
		{
			yield return null;
		}

		runRoutine(eRoutine.Wait.ToString());
		yield break;
	}

	//---------------------------------------------------
	// ユーザーアクションを待つ.
	//---------------------------------------------------
	IEnumerator routine_Wait()
	{
		action_ = eAction.Idle;
		// Polled once per frame until onClick or onChangeFaction sets a non-Idle action.
		while (action_ == eAction.Idle)
		{
			yield return null;
		}

		switch (action_)
		{
		case eAction.OK:
			runRoutine(eRoutine.Entry.ToString());
			break;
		case eAction.Change:
			runRoutine(eRoutine.Change.ToString());
			break;
		}
		yield break;
	}

	//---------------------------------------------------
	// 勢力変更.
	//---------------------------------------------------
	IEnumerator routine_Change()
	{
		// Input, flicking and both cursor buttons are disabled while the event for the new faction
		// plays, so the player cannot change the faction again mid-event. All of them are turned
		// back on afterward.
		Input.enable = false;
		// The menu's current faction becomes the one that will be sent on OK.
		Singleton<UserEntryManager>.Instance.SelectFaction = Singleton<UserEntryManager>.Instance.Menu_FactionSelect.Faction;

		// 一時的に無効.
		Singleton<UserEntryManager>.Instance.Menu_FactionSelect.setFlickEnable(false);
		Singleton<UserEntryManager>.Instance.Menu_FactionSelect.setButtonEnable(Menu_UserEntryFactionSelect.eBtn.CursorL, false);
		Singleton<UserEntryManager>.Instance.Menu_FactionSelect.setButtonEnable(Menu_UserEntryFactionSelect.eBtn.CursorR, false);

		// ナビキャラ演出開始.
		Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7040, Singleton<UserEntryManager>.Instance.SelectFaction);

		// ナビキャラの演出が終了するまで待つ.
		yield return null;
		while (Singleton<StaticUI>.Instance.NaviChara.isNaviCharaPlayTween())
		{
			yield return null;
		}

		// 有効に戻す.
		Singleton<UserEntryManager>.Instance.Menu_FactionSelect.setFlickEnable(true);
		Singleton<UserEntryManager>.Instance.Menu_FactionSelect.setButtonEnable(Menu_UserEntryFactionSelect.eBtn.CursorL, true);
		Singleton<UserEntryManager>.Instance.Menu_FactionSelect.setButtonEnable(Menu_UserEntryFactionSelect.eBtn.CursorR, true);
		Input.enable = true;

		runRoutine(eRoutine.Wait.ToString());
	}

	//---------------------------------------------------
	// 登録.
	//---------------------------------------------------
	IEnumerator routine_Entry()
	{
		Singleton<UserEntryManager>.Instance.Menu_FactionSelect.setFlickEnable(false);

		// 確認ダイアログ.
		string message = string.Empty;
		// The localized faction name is put in slot 0 of the control code store before the
		// confirmation message is fetched.
		UserCtrlCodeStore.Instance.setUserCtrlCode(0, getFactionName());
		message = GP.getMsg(3300002);
		yield return(StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Choice,
																				  GP.getMsg(3300003), message, GP.getMsg(300), string.Empty)));
		switch (Singleton<StaticUI>.Instance.DialogResult)
		{
		case StaticUI.eDialogResultType.OK:
			break;
		// Cancelling turns flicking back on and returns to waiting without sending anything.
		case StaticUI.eDialogResultType.NG:
			Singleton<UserEntryManager>.Instance.Menu_FactionSelect.setFlickEnable(true);
			runRoutine(eRoutine.Wait.ToString());
			yield break;
		}

		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
		yield return StartCoroutine(NetworkUtility.sendSetFaction(Singleton<UserEntryManager>.Instance.SelectFaction, 2));
		// On a hard network error the routine just stops and leaves the state as it is. A stay
		// error returns the player to the faction choice.
		if (Main.IsLastNetworkError)
		{
			yield break;
		}
		if (Main.IsLastNetworkErrorStay)
		{
			Singleton<UserEntryManager>.Instance.Menu_FactionSelect.setFlickEnable(true);
			runRoutine(eRoutine.Wait.ToString());
			yield break;
		}

		// カード完成率を算出して送信する.
		GP.Instance.updateCardComplateRate();
		yield return StartCoroutine(NetworkUtility.sendCardCompleteRate(GP.Instance.PlayerData));
		if (Main.IsLastNetworkError)
		{
			yield break;
		}
		if (Main.IsLastNetworkErrorStay)
		{
			Singleton<UserEntryManager>.Instance.Menu_FactionSelect.setFlickEnable(true);
			runRoutine(eRoutine.Wait.ToString());
			yield break;
		}
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);

		// クエストシーンへ.
		Input.enable = false;
		yield return StartCoroutine(closeNaviChara());
		Input.enable = true;
		SceneBase.startNextScene(SceneBase.eScene.Quest, SceneBase.eFadeType.All);
	}

	private IEnumerator closeNaviChara()
	{
		// IsNotCloseChara is cleared first so the navi character is allowed to close. The routine
		// then waits until it stops playing.
		Singleton<StaticUI>.Instance.NaviChara.IsNotCloseChara = false;
		Singleton<StaticUI>.Instance.NaviChara.stopNaviCharaEvent();
		while (Singleton<StaticUI>.Instance.NaviChara.IsPlyaing)
		{
			yield return 0;
		}
	}

	private string getFactionName()
	{
		int msgID = 0;

		// Each faction maps to its own message; any other value leaves the id at 0.
		switch (Singleton<UserEntryManager>.Instance.SelectFaction)
		{
		case Param.Common.eFaction.Red:
			msgID = 3300010;
			break;
		case Param.Common.eFaction.Blue:
			msgID = 3300011;
			break;
		case Param.Common.eFaction.Green:
			msgID = 3300012;
			break;
		}

		return GP.getMsg(msgID);
	}

	//---------------------------------------------------
	// 勢力変更.
	//---------------------------------------------------
	void onChangeFaction(object faction)
	{
		action_ = eAction.Change;
	}

	//---------------------------------------------------
	// ボタンクリック時コールバック.
	//---------------------------------------------------
	private void onClick(int select)
	{
		Menu_UserEntryFactionSelect.eBtn btn = (Menu_UserEntryFactionSelect.eBtn)select;
		// Only the OK button counts here; any other button index is ignored.
		switch (btn)
		{
		case Menu_UserEntryFactionSelect.eBtn.OK:
			action_ = eAction.OK;
			break;
		}
	}
}
