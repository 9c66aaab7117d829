/*
 * Runs the free-battle entry step by waiting for an OK or NG press on the main menu. stateAction
 * waits one frame and starts routine_Start, which goes straight to routine_Idle. routine_Idle
 * hooks onClick, polls action_ each frame until onClick changes it, then unhooks. OK switches
 * FreeBattleManager to the Matching state, and NG returns to the BattleSelect scene.
 */
using UnityEngine;
using System.Collections; 

/// <summary>
/// Freebattle ステート.
/// </summary>
public class FreeBattleState_Main : StateBase
{
	enum eRoutine
	{
		Start,
		Idle
	}

	enum eAction
	{
		Idle,
		OK,
		Cancel
	}

	private eAction action_;

	public FreeBattleState_Main()
	{
	}

	protected override IEnumerator stateAction()
	{
		yield return null;

		runRoutine( eRoutine.Start.ToString() );

		yield break;
	}

	protected override void endAction()
	{
		// Unhooks here too, so the handler is dropped if the state ends while routine_Idle is
		// still waiting; removing a handler that is not attached has no effect.
		Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClick;
	}

	/// <summary>
	/// 開始.
	/// </summary>
	IEnumerator routine_Start()
	{
		runRoutine( eRoutine.Idle.ToString() );

		yield break;
	}

	/// <summary>
	/// 待機.
	/// </summary>
	IEnumerator routine_Idle()
	{
		Singleton<StaticUI>.Instance.MainMenu.OnClick += onClick;

		action_ = eAction.Idle;

		// Only onClick moves action_ off Idle. Any button other than OK or NG leaves it Idle, so
		// the loop keeps waiting.
		while ( action_ == eAction.Idle )
		{
			yield return null;
		}

		Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClick;

		switch ( action_ )
		{
		case eAction.OK:
			Singleton<FreeBattleManager>.Instance.changeState( (int)FreeBattleManager.eState.Matching );
			break;

		case eAction.Cancel:
			SceneBase.startNextScene( SceneBase.eScene.BattleSelect, SceneBase.eFadeType.All );
			break;
		}

		yield break;
	}

	//
	public override void onRecvMessage( StateMessage msg )
	{
	}

	// クリック
	void onClick( int select_id )
	{
		switch ( (Menu_Main.eBtn)select_id )
		{
		case Menu_Main.eBtn.OK:
			action_ = eAction.OK;
			break;

		case Menu_Main.eBtn.NG:
			action_ = eAction.Cancel;
			break;
		}
	}
}
