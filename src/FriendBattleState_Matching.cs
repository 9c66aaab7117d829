/*
 * Runs the friend-battle matching screen as a coroutine state: it shows the matching panels,
 * starts matching against the chosen friend, then polls MatchingSystem each frame. It updates the
 * countdown and message on each poll, and checks for a cancel press, a network error or a timeout.
 * Click, matching-result and network-error callbacks only record into action_ and last_responce_,
 * which the polling loop reads. After the loop it cancels matching if needed, shows a dialog on
 * timeout or error, and waits for IsDoneNetwork. It then plays the end animation and moves to the
 * Friend scene on any failure, or to the Battle scene otherwise.
 */
using System.Collections;
using UnityEngine;

public class FriendBattleState_Matching : StateBase {
	private enum eAction {
		Idle,
		OK,
		Cancel,
		Error,
	}

	/// <summary>
	/// Written by onClick and onNetworkErrorDone and read by the polling loop; it is reset to Idle
	/// only after the start animation, so presses made before then are overwritten.
	/// </summary>
	private eAction action_;

	/// <summary>
	/// Holds the most recent matching response from onNetworkCB; its return value and description
	/// go to the error dialog's code slots when matching fails.
	/// </summary>
	private MatchingSystem.ResponseResult last_responce_;


	public FriendBattleState_Matching()
	{
	}


	protected override IEnumerator stateAction() {
		yield return null;

		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.FriendBattleMatching);
		Singleton<FriendBattleManager>.Instance.setActivePanel((int)FriendBattleManager.ePanel.Matching, true);
		Singleton<FriendBattleManager>.Instance.setActivePanel((int)FriendBattleManager.ePanel.Back, true);
		// Subscribed here and removed in endAction, so the Next button maps to cancel only while
		// this state is active.
		Singleton<StaticUI>.Instance.MainMenu.OnClick += onClick;
		Singleton<FriendBattleManager>.Instance.setActivePanel((int)FriendBattleManager.ePanel.Matching, true);

		// Matching is not started until the panel's start animation has finished.
		yield return StartCoroutine(Singleton<FriendBattleManager>.Instance.Menu_Matching.playStart());

		action_ = eAction.Idle;

		// Both callbacks are hooked before matching starts, so results and errors raised from then
		// on land in last_responce_ and action_.
		Singleton<MatchingSystem>.Instance.OnCallBack += onNetworkCB;

		// ネットワーク通信エラーCBのセット
		Singleton<Main>.Instance.OnNetworkErrorCB = onNetworkErrorDone;

		// Started without yield so this coroutine can poll IsNowMathing and update the UI in
		// parallel.
		StartCoroutine(Singleton<MatchingSystem>.Instance.FriendBattleMatchingStart(
			GP.Instance.PlayerData,
			(int)Param.Matching.eType.Friend_Battle,
			FriendBattleManager.NowSetupParam.friend.user_id));


		// レスポンス確認
		yield return null;

		bool is_timeout = false;

		bool is_error = false;

		// Wall-clock start of the search, used only by the search-stage countdown.
		System.DateTime start = System.DateTime.Now;

		Param.Matching.eMatchingStatus now_state = Singleton<MatchingSystem>.Instance.NowMatchingState;

		// Runs once per frame while matching is in progress; it exits early on cancel, error or
		// timeout, checked in that order after the UI update.
		while (Singleton<MatchingSystem>.Instance.IsNowMathing) {

			is_error = Main.IsLastNetworkError;

			is_timeout = false;

			now_state = Singleton<MatchingSystem>.Instance.NowMatchingState;

			double last_state_time = (System.DateTime.Now - Singleton<MatchingSystem>.Instance.LastStateTime).TotalSeconds;

			switch (now_state) {
			case Param.Matching.eMatchingStatus.Idle:
			case Param.Matching.eMatchingStatus.Entry:
			case Param.Matching.eMatchingStatus.SearchEnemy:
				// Overall search timeout: with a limit of 30 and 12.4 s elapsed, rest_time is
				// 17.6, shown as 17; once it reaches 0 or below, is_timeout ends the loop.
				float now_elapsed = (float)(System.DateTime.Now - start).TotalSeconds;
				float rest_time = AppliConstants.FRIEND_MATCHING_TIMEOUT_TIME - now_elapsed;
				is_timeout = rest_time <= 0f;
				Singleton<StaticUI>.Instance.MainMenu.setEnableButton(Menu_Main.eBtn.Next, true);
				UserCtrlCodeStore.Instance.setUserCtrlCode((int)Menu_Matching.eUserCtrlCode.Time, Mathf.Max((int)rest_time, 0));
				Singleton<FriendBattleManager>.Instance.Menu_Matching.setMsg(2900015);			// 対戦相手を検索中です
				break;
			case Param.Matching.eMatchingStatus.SendUserData:
			case Param.Matching.eMatchingStatus.WaitUserData:
				// Later stages time out on time since the last state change instead, and only once
				// NowUpdateCount is above zero.
				if (Singleton<MatchingSystem>.Instance.NowUpdateCount > 0) {
					is_timeout = last_state_time >= AppliConstants.MATCHING_TIMEOUT_COUNT;
				}
				Singleton<StaticUI>.Instance.MainMenu.setEnableButton(Menu_Main.eBtn.Next, false);
				Singleton<FriendBattleManager>.Instance.Menu_Matching.setMsg(1002001);
				break;
			case Param.Matching.eMatchingStatus.EndUserData:
			case Param.Matching.eMatchingStatus.WaitBattle:
			case Param.Matching.eMatchingStatus.Battling:
				if (Singleton<MatchingSystem>.Instance.NowUpdateCount > 0) {
					is_timeout = last_state_time >= AppliConstants.MATCHING_TIMEOUT_COUNT;
				}
				Singleton<StaticUI>.Instance.MainMenu.setEnableButton(Menu_Main.eBtn.Next, false);
				Singleton<FriendBattleManager>.Instance.Menu_Matching.setMsg(1002001);
				break;
			}

			if (action_ == eAction.Cancel) {
				break;
			}
			if (is_error) {
				break;
			}

			if (is_timeout) {
				break;
			}
			yield return null;
		}
		
		// When matching ended by itself, waits for the network to finish, stopping early if a
		// network error is flagged.
		if (!Singleton<MatchingSystem>.Instance.IsNowMathing) {
			if (action_ == eAction.Idle || !is_error || !is_timeout) {
				// NetworkUtility.getUserData3()が終わるまで待機
				while (!Main.IsDoneNetwork) {
					if( Main.IsLastNetworkError) {
						break;
					}
					yield return null;
				}
			}
		}

		// IsDoneNetwork をしてからエラー取得しておかないと
		// IsDoneNetworkしても IsLastNetworkError == false なときがある
		is_error = Main.IsLastNetworkError || action_ == eAction.Error;

		// 相手が ghostnpc かどうかフラグを false で初期化
		BattleManager.BattleSetupParam.is_last_battle_ghost_npc = false;

		// Unhooked before the cancel, timeout and error handling, so responses from MatchingCancel
		// no longer update last_responce_.
		Singleton<MatchingSystem>.Instance.OnCallBack -= onNetworkCB;
		
		bool is_cancel = action_ == eAction.Cancel;
		// Cancel wins over timeout, and timeout wins over error; a cancel also clears is_error so
		// no error dialog is shown.
		if (is_cancel) {
			Singleton<MatchingSystem>.Instance.MatchingCancel();
			is_error = false;
			yield return null;
			// NetworkUtility.getUserData3()が終わるまで待機
			while (!Main.IsDoneNetwork) {
				yield return null;
			}
			yield return null;
		}
		else if (is_timeout) {
			Singleton<MatchingSystem>.Instance.MatchingCancel();
			yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
				StaticUI.eCommonDialogType.Check,
				GP.getMsg(309),
				GP.getMsg(2900007),
				GP.getMsg(300),	// 確認
				string.Empty
				));

			// NetworkUtility.getUserData3()が終わるまで待機
			while (!Main.IsDoneNetwork) {
				yield return null;
			}
			yield return null;
		}
		else
		if (is_error) {
			Singleton<MatchingSystem>.Instance.MatchingCancel();
			
			// Opens its own dialog only when no common dialog is already open, and fills the error
			// code slots from last_responce_ first when a response was received.
			if (Singleton<StaticUI>.Instance.getCommonDialog() == null) {
				if (last_responce_ != null) {
					UserCtrlCodeStore.Instance.setUserCtrlCode((int)Menu_CommonDialog.eUserCtrlCode.NET_ERR_LAST_CODE, last_responce_.returnValue);
					UserCtrlCodeStore.Instance.setUserCtrlCode((int)Menu_CommonDialog.eUserCtrlCode.NET_ERR_LAST_TYPE, last_responce_.description);
				}

				yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
					StaticUI.eCommonDialogType.Check,
					GP.getMsg(309),
					GP.getMsg(2900007),
					GP.getMsg(300),							// 確認
					string.Empty
					));
			}

			yield return null;
			// NetworkUtility.getUserData3()が終わるまで待機
			while (!Main.IsDoneNetwork) {
				yield return null;
			}
			yield return null;
		}

		yield return StartCoroutine(Singleton<FriendBattleManager>.Instance.Menu_Matching.playEnd());
		Singleton<FriendBattleManager>.Instance.setActivePanel((int)FriendBattleManager.ePanel.Matching, false);
		// Any cancel, error or timeout returns to the Friend scene; only a clean finish proceeds
		// to Battle.
		if (is_cancel || is_error || is_timeout) {
			SceneBase.startNextScene(SceneBase.eScene.Friend, SceneBase.eFadeType.All);
		}
		else {
			SceneBase.startNextScene(SceneBase.eScene.Battle, SceneBase.eFadeType.All);
		}
		yield break;
	}

	/// <summary>
	/// Ignores the error type and code and just flags the error for the coroutine to pick up after
	/// the loop.
	/// </summary>
	private void onNetworkErrorDone(int error_type, int error_code) {
		action_ = eAction.Error;
	}

	private void onNetworkCB(MatchingSystem.ResponseResult result)
	{
		last_responce_ = result;
	}

	/// <summary>
	/// Undoes the click subscription and hides both panels shown at the start.
	/// </summary>
	protected override void endAction() {
		Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClick;
		Singleton<FriendBattleManager>.Instance.setActivePanel((int)FriendBattleManager.ePanel.Matching, false);
		Singleton<FriendBattleManager>.Instance.setActivePanel((int)FriendBattleManager.ePanel.Back, false);
	}

	private void onClick(int id)
	{
		// Only the Next button is handled; it requests a cancel, and other ids are ignored.
		switch( (Menu_Main.eBtn)id ) {
		case Menu_Main.eBtn.Next:
			action_ = eAction.Cancel;
			break;
		}
	}
}
