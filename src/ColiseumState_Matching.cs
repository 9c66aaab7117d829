/*
 * Runs coliseum matchmaking: it opens panel 4, starts the matching coroutine without waiting on
 * it, then polls the matching status each frame to update the cancel button and message and to
 * detect cancel, network error or timeout. Errors raised once user data exchange has begun are
 * treated as timeouts, and a timeout falls back to a ghost opponent fetched from the server.
 * Cancel or error sends the manager to state 1; otherwise a battle is saved with a random turn
 * order and state 4 follows. action_ and last_responce_ are set by callbacks and read by the
 * polling loop.
 */
using static Libs;
using System;
using System.Collections;
using UnityEngine;

public class ColiseumState_Matching : StateBase
{
	private enum eAction
	{
		Idle,
		OK,
		Cancel,
		Error
	}

	private eAction action_;

	/// <summary>
	/// Latest matching response, used to fill the error dialog's slots.
	/// </summary>
	private MatchingSystem.ResponseResult last_responce_;

	protected override IEnumerator stateAction()
	{
		yield return null;
		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.ColiseumMatching);
		Singleton<StaticUI>.Instance.MainMenu.OnClick += onClick;
		Singleton<ColiseumManager>.Instance.setActivePanel(4, true);
		yield return StartCoroutine(Singleton<ColiseumManager>.Instance.Menu_MatchingConnecting.playStart());
		action_ = eAction.Idle;
		// Both callbacks are registered before matching starts, so failures in its first frames
		// still set action_.
		Singleton<Main>.Instance.OnNetworkErrorCB = onNetworkErrorDone;
		Singleton<MatchingSystem>.Instance.OnCallBack += onNetworkCB;
		StartCoroutine(Singleton<MatchingSystem>.Instance.ColiseumMatchingStart(GP.Instance.PlayerData, Singleton<ColiseumManager>.Instance.LastSelectDeckID, GP.Instance.NowColiseumInfo.coliseum_id, (int)ColiseumManager.NowSetupParam.ColiseumType));
		yield return null;
		bool is_timeout = false;
		bool is_error = false;
		Param.Common.eColiseumType col_type = ColiseumManager.NowSetupParam.ColiseumType;
		yield return null;
		Param.Matching.eMatchingStatus now_state = Param.Matching.eMatchingStatus.Idle;
		while (Singleton<MatchingSystem>.Instance.IsNowMathing)
		{
			is_timeout = false;
			now_state = Singleton<MatchingSystem>.Instance.NowMatchingState;
			double last_state_time = (DateTime.Now - Singleton<MatchingSystem>.Instance.LastStateTime).TotalSeconds;
			switch (now_state)
			{
			case Param.Matching.eMatchingStatus.Idle:
			case Param.Matching.eMatchingStatus.Entry:
			case Param.Matching.eMatchingStatus.SearchEnemy:
				// The timeout check starts only after the matching system has updated at least
				// once; it compares seconds since the last state change with
				// MATCHING_TIMEOUT_COUNT, so a state unchanged for 31 seconds times out if that
				// constant is 30.
				if (Singleton<MatchingSystem>.Instance.NowUpdateCount > 0)
				{
					is_timeout = (last_state_time >= (double)AppliConstants.MATCHING_TIMEOUT_COUNT);
				}
				// Cancelling through Next is allowed only before user data exchange starts.
				Singleton<StaticUI>.Instance.MainMenu.setEnableButton(Menu_Main.eBtn.Next, true);
				Singleton<ColiseumManager>.Instance.Menu_MatchingConnecting.setMsg(1002000);
				break;
			case Param.Matching.eMatchingStatus.SendUserData:
			case Param.Matching.eMatchingStatus.WaitUserData:
				if (Singleton<MatchingSystem>.Instance.NowUpdateCount > 0)
				{
					is_timeout = (last_state_time >= (double)AppliConstants.MATCHING_TIMEOUT_COUNT);
				}
				Singleton<StaticUI>.Instance.MainMenu.setEnableButton(Menu_Main.eBtn.Next, false);
				Singleton<ColiseumManager>.Instance.Menu_MatchingConnecting.setMsg(1002001);
				break;
			case Param.Matching.eMatchingStatus.EndUserData:
			case Param.Matching.eMatchingStatus.WaitBattle:
			case Param.Matching.eMatchingStatus.Battling:
				if (Singleton<MatchingSystem>.Instance.NowUpdateCount > 0)
				{
					is_timeout = (last_state_time >= (double)AppliConstants.MATCHING_TIMEOUT_COUNT);
				}
				Singleton<StaticUI>.Instance.MainMenu.setEnableButton(Menu_Main.eBtn.Next, false);
				Singleton<ColiseumManager>.Instance.Menu_MatchingConnecting.setMsg(1002001);
				break;
			}
			is_error = (Main.IsLastNetworkError || action_ == eAction.Error);
			// Leaves the loop on the first cancel, error or timeout; is_timeout is recomputed on
			// each pass, so it reflects only the last state seen.
			if (action_ == eAction.Cancel || is_error || is_timeout)
			{
				break;
			}
			yield return null;
		}
		if (!Singleton<MatchingSystem>.Instance.IsNowMathing && (action_ == eAction.Idle || !is_error || !is_timeout))
		{
			while (!Main.IsDoneNetwork && !Main.IsLastNetworkError)
			{
				yield return null;
			}
		}
		is_error = (Main.IsLastNetworkError || action_ == eAction.Error);
		BattleManager.BattleSetupParam.is_last_battle_ghost_npc = false;
		now_state = Singleton<MatchingSystem>.Instance.NowMatchingState;
		Singleton<MatchingSystem>.Instance.OnCallBack -= onNetworkCB;
		bool is_cancel = action_ == eAction.Cancel;
		// An error once user data is being sent, or later, is turned into a timeout, so the player
		// gets a ghost battle instead of an error dialog.
		if (is_error)
		{
			switch (now_state)
			{
			case Param.Matching.eMatchingStatus.SendUserData:
			case Param.Matching.eMatchingStatus.WaitUserData:
			case Param.Matching.eMatchingStatus.EndUserData:
			case Param.Matching.eMatchingStatus.WaitBattle:
			case Param.Matching.eMatchingStatus.Battling:
				is_error = false;
				is_timeout = true;
				break;
			}
		}
		// Cancel takes precedence over timeout and clears any error.
		if (is_cancel)
		{
			Singleton<MatchingSystem>.Instance.MatchingCancel();
			is_error = false;
			yield return null;
		}
		else if (is_timeout)
		{
			Singleton<MatchingSystem>.Instance.MatchingCancel();
			Singleton<StaticUI>.Instance.MainMenu.setEnableButton(Menu_Main.eBtn.Next, false);
			yield return null;
			// Waits for pending network work before requesting a ghost.
			while (!Main.IsDoneNetwork)
			{
				yield return null;
			}
			yield return StartCoroutine(NetworkUtility.sendGetColiseumGhost(NetworkUtility.eMatchingType.Coliseum));
			BattleManager.BattleSetupParam.mode = BattleManager.eMode.ColiseumGhost;
			// A missing ghost is handled as an error; otherwise the ghost becomes the opponent,
			// using the player's current point, rank and rank id for this coliseum type.
			if (GP.Instance.LastGhostData == null)
			{
				is_error = true;
			}
			else
			{
				GP.Instance.updateMatchingUserData(GP.Instance.LastGhostData.createMatchingUserData(GP.Instance.NowColiseumInfo.getNowPoint(col_type), GP.Instance.NowColiseumInfo.getNowRank(col_type), GP.Instance.NowColiseumInfo.getRankID(col_type), GP.Instance.PlayerData));
				BattleManager.BattleSetupParam.enemy_user = Param.Matching.MatchingUserData.deserializeUserData(GP.Instance.MatchingVSUserData);
			}
			BattleManager.BattleSetupParam.is_last_battle_ghost_npc = true;
		}
		if (is_error)
		{
			Singleton<MatchingSystem>.Instance.MatchingCancel();
			// Shows the error dialog only if none is already open, putting the last response's
			// return value and description into slots 0 and 1.
			if (Singleton<StaticUI>.Instance.getCommonDialog() == null)
			{
				if (last_responce_ != null)
				{
					UserCtrlCodeStore.Instance.setUserCtrlCode(0, last_responce_.returnValue);
					UserCtrlCodeStore.Instance.setUserCtrlCode(1, last_responce_.description);
				}
				yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Check, GP.getMsg(309), GP.getMsg(1900018), GP.getMsg(300), GP.getMsg(301)));
			}
			while (!Main.IsDoneNetwork)
			{
				yield return null;
			}
			yield return null;
		}
		yield return StartCoroutine(Singleton<ColiseumManager>.Instance.Menu_MatchingConnecting.playEnd());
		Singleton<ColiseumManager>.Instance.setActivePanel(4, false);
		if (is_cancel || is_error)
		{
			Singleton<ColiseumManager>.Instance.changeState(1);
		}
		else
		{
			// Range(0, 1000) returns 0 to 999, so 500 to 999 choose order 0 and 0 to 499 choose
			// order 1, an even split.
			BattleManager.saveBattleFast(GP.Instance.PlayerData, BattleManager.BattleSetupParam.enemy_user, (BattleManager.eOrder)((UnityEngine.Random.Range(0, 1000) >= 500) ? 0 : 1), Param.Common.eDeckType.Coliseum, BattleManager.SetupParam.selectRandomBGName());
			Singleton<ColiseumManager>.Instance.changeState(4);
		}
	}

	private void onNetworkErrorDone(int error_type, int error_code)
	{
		action_ = eAction.Error;
	}

	private void onNetworkCB(MatchingSystem.ResponseResult result)
	{
		last_responce_ = result;
		// Marks an error only when the network layer reports one after this response.
		if (Main.IsLastNetworkError)
		{
			action_ = eAction.Error;
		}
	}

	protected override void endAction()
	{
		Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClick;
		Singleton<ColiseumManager>.Instance.setActivePanel(4, false);
	}

	private void onClick(int id)
	{
		Menu_Main.eBtn eBtn = (Menu_Main.eBtn)id;
		// Next acts as the cancel button during matching.
		if (eBtn == Menu_Main.eBtn.Next)
		{
			action_ = eAction.Cancel;
		}
	}
}
