/*
 * Shows the free-battle result screen and handles following the opponent. routine_Start sets up
 * the UI, plays the result panel setup and moves to routine_Wait. routine_Wait loops until a click
 * handler sets action_. Follow opens routine_Follow, which confirms with the user, sends a friend
 * request when the opponent is not a ghost NPC, and then returns to routine_Wait. OK resets the
 * free-battle mode to Normal and goes to BattleSelect.
 */
using UnityEngine;
using System.Collections; 

/// <summary>
/// Freebattle ステート.
/// </summary>
public class FreeBattleState_Result : StateBase
{
	enum eRoutine
	{
		Start,
		Wait,
		Follow,
	}

	enum eAction
	{
		Idle,
		OK,
		Cancel,
		Follow
	}

	private eAction action_;

	public FreeBattleState_Result()
	{
	}

	protected override IEnumerator stateAction()
	{
		runRoutine( eRoutine.Start.ToString() );

		yield break;
	}

	/// <summary>
	/// 開始.
	/// </summary>
	IEnumerator routine_Start()
	{
		// StaticUI設定
		Singleton<StaticUI>.Instance.Setup( StaticUI.Type.FreeBattleResult );
		Singleton<StaticUI>.Instance.MainMenu.setEnableButton( Menu_Main.eBtn.Next, false );	// 戻れなくする

		// 画面など表示
		Singleton<FreeBattleManager>.Instance.setActivePanel( (int)FreeBattleManager.ePanel.Result, true );
		Singleton<FreeBattleManager>.Instance.setActivePanel( (int)FreeBattleManager.ePanel.LevelUP, true );
		Singleton<FreeBattleManager>.Instance.setActivePanel( (int)FreeBattleManager.ePanel.Back, true );

		// Assigned with =, so it replaces any Follow handler already set on the result menu.
		Singleton<FreeBattleManager>.Instance.Menu_Result.OnClick = onClickFollow;

		Param.User.User player = GP.Instance.PlayerData;
		Param.User.User prev_user = GP.Instance.PrevUserMasterData;
		// With no earlier user data, the current player is used as both before and after, so the
		// result shows no change.
		if ( prev_user == null )
		{
			prev_user = GP.Instance.PlayerData;
		}

		// リザルト
		yield return StartCoroutine( Singleton<FreeBattleManager>.Instance.Menu_Result.setup( FreeBattleManager.NowResultParam, prev_user, player,
																							GP.Instance.FreeBattleResultData.is_friend == 1, GP.Instance.FreeBattleResultData.is_add_friend == 1,
																							GP.Instance.FreeBattleResultData.total_friend_num, GP.Instance.FreeBattleResultData.max_friend_num,
																							Singleton<FreeBattleManager>.Instance.Menu_LevelUP) );

		// Hooked only after the result setup coroutine ends, so a main-menu press during the
		// result display is not handled.
		Singleton<StaticUI>.Instance.MainMenu.OnClick += onClick;

		action_ = eAction.Idle;

		// 戻れるようにしておく
		Singleton<StaticUI>.Instance.MainMenu.setEnableButton( Menu_Main.eBtn.Next, true );

		// ウェイト
		runRoutine( eRoutine.Wait.ToString() );

		yield break;
	}

	IEnumerator routine_Wait()
	{
		// Reset on every entry, so a click made earlier is not reused when routine_Follow comes
		// back here.
		action_ = eAction.Idle;

		while ( action_ == eAction.Idle )
		{
			yield return null;
		}

		// Only Follow and OK lead anywhere. Any other value ends the routine with no next step.
		switch ( action_ )
		{
		// フォロー
		case eAction.Follow:
			runRoutine( eRoutine.Follow.ToString() );
			break;

		case eAction.OK:
			// フリーバトル登録に戻る
			FreeBattleManager.NowSetupParam.Mode = FreeBattleManager.eMode.Normal;
			BattleManager.eMode btl_mode = BattleManager.BattleSetupParam.mode;
			SceneBase.startNextScene( SceneBase.eScene.BattleSelect, SceneBase.eFadeType.All );
			break;
		}

		yield break;
	}

	/// <summary>
	/// フォロー.
	/// </summary>
	IEnumerator routine_Follow()
	{
		// 確認
		yield return StartCoroutine( Singleton<StaticUI>.Instance.openCommonDialog( StaticUI.eCommonDialogType.Choice, GP.getMsg( 308 ), GP.getMsg( 2100010 ), GP.getMsg( 300 ), string.Empty ) );

		switch ( Singleton<StaticUI>.Instance.DialogResult )
		{
		case StaticUI.eDialogResultType.OK:
			// 通信終了まで、RollingLoadingで待っておく
			FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, true );

			// For a ghost NPC no request is sent. After a 0.5 second pause, the same "could not
			// add" message as a network failure is shown.
			if ( BattleManager.BattleSetupParam.is_last_battle_ghost_npc )	// ゴーストNPCなら
			{
				yield return new WaitForSeconds(0.5f);
				yield return StartCoroutine( Singleton<StaticUI>.Instance.openCommonDialog( StaticUI.eCommonDialogType.Check, GP.getMsg( 308 ), GP.getMsg( 2100008 ), GP.getMsg( 300 ), string.Empty ) );
			}
			else
			{
				yield return StartCoroutine( NetworkUtility.sendAddFriend( BattleManager.BattleSetupParam.enemy_user.user_id ) );

				if ( Main.IsLastNetworkError )
				{
					// ダイアログ表示：追加できないよ
					yield return StartCoroutine( Singleton<StaticUI>.Instance.openCommonDialog( StaticUI.eCommonDialogType.Check, GP.getMsg( 308 ), GP.getMsg( 2100008 ), GP.getMsg( 300 ), string.Empty ) );
				}
				else
				{
					// 今の数を更新してあげる
					Singleton<FreeBattleManager>.Instance.Menu_Result.setNowFriendNum( GP.Instance.FreeBattleResultData.total_friend_num + 1 );

					// ダイアログ表示：追加したよ
					yield return StartCoroutine( Singleton<StaticUI>.Instance.openCommonDialog( StaticUI.eCommonDialogType.Check, GP.getMsg( 308 ), GP.getMsg( 2100009 ), GP.getMsg( 300 ), string.Empty ) );
				}
			}

			// いったん、ロード終了
			FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, false );

			// ボタンをわからないように
			Singleton<FreeBattleManager>.Instance.Menu_Result.setButtonEnable( Menu_FreeBattleResult.eBtn.Follow, false );

			runRoutine( eRoutine.Wait.ToString() );
			break;

		case StaticUI.eDialogResultType.NG:
			runRoutine( eRoutine.Wait.ToString() );
			break;
		}

		yield break;
	}

	//
	protected override void endAction()
	{
		Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClick;

		// 画面など表示
		Singleton<FreeBattleManager>.Instance.setActivePanel( (int)FreeBattleManager.ePanel.Result, false );
		Singleton<FreeBattleManager>.Instance.setActivePanel( (int)FreeBattleManager.ePanel.Back, false );
	}

	//
	public override void onRecvMessage( StateMessage msg )
	{
	}

	// クリック
	void onClickFollow( int idx )
	{
		// idx is ignored. Any press on the result menu counts as Follow.
		action_ = eAction.Follow;
	}

	// クリック
	void onClick( int select_id )
	{
		// select_id is ignored. Any main-menu button counts as OK.
		action_ = eAction.OK;
	}
}
