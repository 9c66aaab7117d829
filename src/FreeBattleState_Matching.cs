/*
 * Runs free-battle matchmaking and picks what follows it. It shows the matching panel, starts
 * MatchingSystem.FreeBattleMatchingStart, then polls each frame for matching state, cancel,
 * network error and timeout. Errors that happen after an opponent is chosen count as a timeout. A
 * timeout leads to a ghost opponent fetched from the server. Cancel or an unrecoverable error
 * returns to BattleSelect; otherwise the battle is saved and the Battle scene starts. onClick,
 * onNetworkCB and onNetworkErrorDone only record results in action_ and last_responce_, and
 * stateAction reads them.
 */
using UnityEngine;
using System.Collections; 

/// <summary>
/// Freebattle ステート.
/// </summary>
public class FreeBattleState_Matching : StateBase
{
	enum eAction
	{
		Idle,
		OK,
		Cancel,
		Error
	}

	private eAction action_;
	private MatchingSystem.ResponseResult last_responce_;

	public FreeBattleState_Matching()
	{
	}

	protected override IEnumerator stateAction()
	{
		yield return null;

		// StaticUI設定
		Singleton<StaticUI>.Instance.Setup( StaticUI.Type.FreeBattleMatching );
		// The deck ID is fixed at 4 here and passed to FreeBattleMatchingStart below.
		Singleton<FreeBattleManager>.Instance.LastSelectDeckID = 4;

		// 画面など表示
		Singleton<FreeBattleManager>.Instance.setActivePanel( (int)FreeBattleManager.ePanel.Matching, true );
		Singleton<FreeBattleManager>.Instance.setActivePanel( (int)FreeBattleManager.ePanel.Back, true );

		Singleton<StaticUI>.Instance.MainMenu.OnClick += onClick;

		Singleton<FreeBattleManager>.Instance.setActivePanel( (int)FreeBattleManager.ePanel.Matching, true );
		yield return StartCoroutine( Singleton<FreeBattleManager>.Instance.Menu_Matching.playStart() );

		action_ = eAction.Idle;

		Singleton<MatchingSystem>.Instance.OnCallBack += onNetworkCB;
		// This is an assignment, not +=, so it replaces any error callback already set on Main.
		Singleton<Main>.Instance.OnNetworkErrorCB = onNetworkErrorDone;

		StartCoroutine( Singleton<MatchingSystem>.Instance.FreeBattleMatchingStart( GP.Instance.PlayerData, Singleton<FreeBattleManager>.Instance.LastSelectDeckID ) );

		yield return null;

		bool is_timeout = false;
		bool is_error = false;
		Param.Matching.eMatchingStatus now_state = Singleton<MatchingSystem>.Instance.NowMatchingState;

		while ( Singleton<MatchingSystem>.Instance.IsNowMathing )
		{
			is_error = Main.IsLastNetworkError;
			is_timeout = false;
			now_state = Singleton<MatchingSystem>.Instance.NowMatchingState;
			// Seconds since MatchingSystem last changed state. This value is compared with
			// MATCHING_TIMEOUT_COUNT.
			double last_state_time = ( System.DateTime.Now - Singleton<MatchingSystem>.Instance.LastStateTime ).TotalSeconds;
			switch ( now_state )
			{
			case Param.Matching.eMatchingStatus.Idle:
			case Param.Matching.eMatchingStatus.Entry:
			case Param.Matching.eMatchingStatus.SearchEnemy:
				// A timeout is only counted once NowUpdateCount is above zero, so the first update
				// is never treated as a timeout.
				if ( Singleton<MatchingSystem>.Instance.NowUpdateCount > 0 )
				{
					is_timeout = last_state_time >= AppliConstants.MATCHING_TIMEOUT_COUNT;
				}
				// Next acts as the cancel button (see onClick). It is enabled only while no
				// opponent has been found yet.
				Singleton<StaticUI>.Instance.MainMenu.setEnableButton( Menu_Main.eBtn.Next, true );
				Singleton<FreeBattleManager>.Instance.Menu_Matching.setMsg( 1002000 );
				break;

			case Param.Matching.eMatchingStatus.SendUserData:
			case Param.Matching.eMatchingStatus.WaitUserData:
				if ( Singleton<MatchingSystem>.Instance.NowUpdateCount > 0 )
				{
					is_timeout = last_state_time >= AppliConstants.MATCHING_TIMEOUT_COUNT;
				}
				Singleton<StaticUI>.Instance.MainMenu.setEnableButton( Menu_Main.eBtn.Next, false );
				Singleton<FreeBattleManager>.Instance.Menu_Matching.setMsg( 1002001 );
				break;

			case Param.Matching.eMatchingStatus.EndUserData:
			case Param.Matching.eMatchingStatus.WaitBattle:
			case Param.Matching.eMatchingStatus.Battling:
				if ( Singleton<MatchingSystem>.Instance.NowUpdateCount > 0 )
				{
					is_timeout = last_state_time >= AppliConstants.MATCHING_TIMEOUT_COUNT;
				}
				Singleton<StaticUI>.Instance.MainMenu.setEnableButton( Menu_Main.eBtn.Next, false );
				Singleton<FreeBattleManager>.Instance.Menu_Matching.setMsg( 1002001 );
				break;
			}

			if ( action_ == eAction.Cancel )
			{
				break;
			}

			if ( is_error )
			{
				break;
			}
			if ( is_timeout )	// どれかがタイムアウトしたら終了
			{
				break;
			}

			yield return null;
		}

		if ( !Singleton<MatchingSystem>.Instance.IsNowMathing )
		{
			// Waits for the network layer to finish. The wait is skipped only when action_ is not
			// Idle and both is_error and is_timeout are set. A network error also ends the wait
			// early.
			if ( action_ == eAction.Idle || !is_error || !is_timeout )
			{
				// 通信終了待ち
				while ( !Main.IsDoneNetwork )
				{
					if ( Main.IsLastNetworkError )
					{
						break;
					}
					yield return null;
				}
			}
		}

		// action_ becomes Error only through onNetworkErrorDone, so either path marks an error.
		is_error = Main.IsLastNetworkError || action_ == eAction.Error;

		// 相手が決まった後のエラーはタイムアウト扱い
		if ( is_error )
		{
			// Turning these cases into a timeout sends them down the ghost-battle path below
			// instead of back to BattleSelect.
			switch ( now_state )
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

		// Cleared first, so the flag is only true when the ghost branch succeeds.
		BattleManager.BattleSetupParam.is_last_battle_ghost_npc = false;

		Singleton<MatchingSystem>.Instance.OnCallBack -= onNetworkCB;

		// Cancel wins over timeout. is_error is cleared so that no error dialog is shown for a
		// user cancel.
		bool is_cancel = ( action_ == eAction.Cancel );
		if ( is_cancel )
		{
			// Cancel発行し、終了する
			Singleton<MatchingSystem>.Instance.MatchingCancel();

			is_error = false;
			yield return null;
		}
		else if ( is_timeout )
		{
			// Stops matching and waits for the network before requesting a ghost opponent, so the
			// two requests do not overlap.
			Singleton<MatchingSystem>.Instance.MatchingCancel();

			// 通信終了待ち
			while ( !Main.IsDoneNetwork )
			{
				yield return null;
			}

			// ゴーストと対戦する
			yield return StartCoroutine( NetworkUtility.sendGetColiseumGhost( NetworkUtility.eMatchingType.FreeBattle ) );
			BattleManager.BattleSetupParam.mode = BattleManager.eMode.FreeBattleGhost;
			if ( GP.Instance.LastGhostData == null )
			{
				is_error = true;
			}
			else
			{
				// Builds the opponent from the ghost data, then reads it back as enemy_user from
				// GP.MatchingVSUserData.
				GP.Instance.updateMatchingUserData( GP.Instance.LastGhostData.createMatchingUserData( 0, 0, 0, GP.Instance.PlayerData ) );
				BattleManager.BattleSetupParam.enemy_user = Param.Matching.MatchingUserData.deserializeUserData( GP.Instance.MatchingVSUserData );
				BattleManager.BattleSetupParam.is_last_battle_ghost_npc = true;	// NPCに変えたフラグを立てる
			}
		}

		if ( is_error )
		{
			Singleton<MatchingSystem>.Instance.MatchingCancel();

			// Opens the dialog only if no common dialog is already open. The last server response
			// fills slots 0 and 1 of UserCtrlCodeStore before the dialog is shown.
			if ( Singleton<StaticUI>.Instance.getCommonDialog() == null )
			{
				if ( last_responce_ != null )
				{
					UserCtrlCodeStore.Instance.setUserCtrlCode( 0, last_responce_.returnValue );
					UserCtrlCodeStore.Instance.setUserCtrlCode( 1, last_responce_.description );
				}
				yield return StartCoroutine( Singleton<StaticUI>.Instance.openCommonDialog( StaticUI.eCommonDialogType.Check, GP.getMsg( 309 ), GP.getMsg( 1900018 ), GP.getMsg( 300 ), GP.getMsg( 301 ) ) );
			}
			yield return null;
			while ( !Main.IsDoneNetwork )
			{
				yield return null;
			}
			yield return null;
		}

		// アウトロの終了待ち
		yield return StartCoroutine( Singleton<FreeBattleManager>.Instance.Menu_Matching.playEnd() );

		Singleton<FreeBattleManager>.Instance.setActivePanel( (int)FreeBattleManager.ePanel.Matching, false );

		// エラーが起きるか、キャンセルしたとき
		if ( is_cancel || is_error )
		{
			SceneBase.startNextScene( SceneBase.eScene.BattleSelect, SceneBase.eFadeType.All );
		}
		else
		{
			// Random.Range(0, 1000) returns 0 to 999, so values 500 to 999 give First: a 500 in
			// 1000 chance, 50%.
			BattleManager.saveBattleFast( GP.Instance.PlayerData, BattleManager.BattleSetupParam.enemy_user,
				UnityEngine.Random.Range( 0, 1000 ) >= 500 ? BattleManager.eOrder.First : BattleManager.eOrder.Second,
				Param.Common.eDeckType.FreeBattle, BattleManager.SetupParam.selectRandomBGName() );
			SceneBase.startNextScene( SceneBase.eScene.Battle, SceneBase.eFadeType.All );
		}

		yield break;
	}

	/// <summary>
	/// ネットワークのエラーが来た.
	/// </summary>
	/// <param name="error_type">Error type.</param>
	/// <param name="error_code">Error code.</param>
	void onNetworkErrorDone( int error_type, int error_code )
	{
		// Read only after the polling loop ends, when it is folded into is_error.
		action_ = eAction.Error;
	}

	void onNetworkCB( MatchingSystem.ResponseResult result )
	{
		// Kept so that its returnValue and description can be shown in the error dialog.
		last_responce_ = result;
	}

	//
	protected override void endAction()
	{
		// Also hides the panels, so they do not stay visible when the state ends early.
		Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClick;

		Singleton<FreeBattleManager>.Instance.setActivePanel( (int)FreeBattleManager.ePanel.Matching, false );
		Singleton<FreeBattleManager>.Instance.setActivePanel( (int)FreeBattleManager.ePanel.Back, false );
	}

	void onClick( int id )
	{
		switch ( (Menu_Main.eBtn)id )
		{
		case Menu_Main.eBtn.Next:
			action_ = eAction.Cancel;
			break;
		}
	}
}
