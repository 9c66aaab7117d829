/*
 * Runs the prologue step of registration. It loads up to TEXT_MAX consecutive message lines for
 * the current prologue, gives them to the prologue menu and starts playback once any scene
 * transition has ended. It waits until the skip button or the end-of-playback callback sets Skip.
 * Then it fades into name entry after the first prologue, or into faction selection after the
 * second.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ユーザー登録:プロローグ:ステート.
/// </summary>
public class UserEntryState_Prologue : StateBase
{
	/// <summary>
	/// The most lines read per prologue.
	/// </summary>
	private const int TEXT_MAX = 20;

	//--------------------------------.
	// ユーザーアクション種.
	//--------------------------------.
	private enum eAction
	{
		Idle,
		Skip,
	};
	eAction action_ = eAction.Idle;

	enum eRoutine
	{
		Start,
		Wait,
	};

	//--------------------------------.
	// テキスト.
	//--------------------------------.
	private List<string> textList_ = new List<string>();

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
		Singleton<UserEntryManager>.Instance.setActivePanel((int)UserEntryManager.ePanel.Prologue, false);
	}

	public override void onRecvMessage(StateMessage msg)
	{
	}

	//---------------------------------------------------
	// 状態開始.
	//---------------------------------------------------
	IEnumerator routine_Start()
	{
		// パネルを開く.
		Singleton<UserEntryManager>.Instance.setActivePanel((int)UserEntryManager.ePanel.Prologue, true);

		int msgID = UserEntryManager.Prologue == UserEntryManager.ePrologue.Prologue1 ? 3310000 : 3320000;
		for (int i = 0; i < TEXT_MAX; ++i)
		{
			string text = GP.getMsg(msgID + i);
			// Reading stops at the first empty text, so a prologue with 7 lines uses ids base to
			// base + 6.
			if (text.Length <= 0)
			{
				break;
			}
			textList_.Add(text);
		}

		Singleton<UserEntryManager>.Instance.Menu_Prologue.setup(textList_.ToArray());
		Singleton<UserEntryManager>.Instance.Menu_Prologue.OnClickCB = new Libs.SelectCB(onClick);
		// The end of playback is treated the same as pressing skip.
		Singleton<UserEntryManager>.Instance.Menu_Prologue.OnActionEndCB = new Libs.CB(onActionEnd);

		yield return StartCoroutine(Singleton<UserEntryManager>.Instance.startState());
		runRoutine(eRoutine.Wait.ToString());
		yield break;
	}

	//---------------------------------------------------
	// ユーザーアクションを待つ.
	//---------------------------------------------------
	IEnumerator routine_Wait()
	{
		// Playback waits until any scene transition has finished.
		while (SceneBase.IsTransitScene)
		{
			yield return 0;
		}

		// play is started without waiting on it, so this loop can react to the skip button while
		// the text is still playing.
		StartCoroutine(Singleton<UserEntryManager>.Instance.Menu_Prologue.play());

		action_ = eAction.Idle;
		while (action_ == eAction.Idle)
		{
			yield return null;
		}

		switch (action_)
		{
		case eAction.Skip:
			// After the first prologue comes name entry; after the second, faction selection.
			if (UserEntryManager.Prologue == UserEntryManager.ePrologue.Prologue1)
			{
				yield return StartCoroutine(Singleton<UserEntryManager>.Instance.changeStateFade((int)UserEntryManager.eState.EntryName));
			}
			else
			{
				yield return StartCoroutine(Singleton<UserEntryManager>.Instance.changeStateFade((int)UserEntryManager.eState.EntryFaction));
			}
			break;
		}

		yield break;
	}

	//---------------------------------------------------
	// 演出終了時コールバック.
	//---------------------------------------------------
	private void onActionEnd()
	{
		action_ = eAction.Skip;
	}

	//---------------------------------------------------
	// ボタンクリック時コールバック.
	//---------------------------------------------------
	private void onClick(int select)
	{
		Menu_UserEntryPrologue.eBtn btn = (Menu_UserEntryPrologue.eBtn)select;
		switch (btn)
		{
		case Menu_UserEntryPrologue.eBtn.Skip:
			action_ = eAction.Skip;
			break;
		}
	}
}
