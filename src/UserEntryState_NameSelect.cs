/*
 * Runs the name entry step of registration. It opens the background and name panels and waits for
 * OK or Transfer from the menu. Transfer switches straight to the transfer state. OK checks the
 * typed name, confirms it in a dialog and sends it to the server. On success it picks the second
 * prologue and fades into the prologue state; on failure it returns to waiting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// ユーザー登録:登録名選択:ステート.
/// </summary>
public class UserEntryState_NameSelect : StateBase
{
	//--------------------------------.
	// ユーザーアクション種.
	//--------------------------------.
	private enum eAction
	{
		Idle,
		OK,
		Transfer,
	};
	/// <summary>
	/// Set by onClick and polled by routine_Wait; it is reset to Idle each time Wait starts.
	/// </summary>
	eAction action_ = eAction.Idle;

	//--------------------------------.
	// ネットワーク結果種.
	//--------------------------------.
	private enum eNetworkResult
	{
		None,
		Success,
		NameInvalid,
		Failed,
	};

	enum eRoutine
	{
		Start,
		Wait,
		Entry,
	};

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
		Singleton<UserEntryManager>.Instance.setActivePanel((int)UserEntryManager.ePanel.EntryName, false);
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
		Singleton<UserEntryManager>.Instance.setActivePanel((int)UserEntryManager.ePanel.EntryName, true);
		Singleton<UserEntryManager>.Instance.Menu_NameSelect.OnClickCB = new Libs.SelectCB(onClick);

		yield return StartCoroutine(Singleton<UserEntryManager>.Instance.startState());

		runRoutine(eRoutine.Wait.ToString());
		yield break;
	}

	//---------------------------------------------------
	// ユーザーアクションを待つ.
	//---------------------------------------------------
	IEnumerator routine_Wait()
	{
		action_ = eAction.Idle;
		while (action_ == eAction.Idle)
		{
			yield return null;
		}

		switch (action_)
		{
		case eAction.OK:
			runRoutine(eRoutine.Entry.ToString());
			break;
		case eAction.Transfer:
			// This change does not fade out, so the transfer state fades in only if an earlier
			// change set the manager's fade flag.
			Singleton<UserEntryManager>.Instance.changeState((int)UserEntryManager.eState.Transfer);
			break;
		}
		yield break;
	}

	//---------------------------------------------------
	// 登録.
	//---------------------------------------------------
	IEnumerator routine_Entry()
	{
		string name = Singleton<UserEntryManager>.Instance.Menu_NameSelect.getName();

		// 有効でないので待ち.
		if (Libs.isStringNone(name))
		{
			yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Check,
																					  GP.getMsg(3300003),
																					  GP.getMsg(3300001),
																					  GP.getMsg(300), string.Empty));
			runRoutine(eRoutine.Wait.ToString());
			yield break;
		}

		// The whole name must be one or more characters, none of them a double quote, single quote
		// or equals sign. For example, "Hero" passes and "a=b" fails.
		if (!Regex.IsMatch(name, "^[^\"'=]+$"))
		{
			yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Check,
																					  GP.getMsg(3300003),
																					  GP.getMsg(3300007),
																					  GP.getMsg(300), string.Empty));
			runRoutine(eRoutine.Wait.ToString());
			yield break;
		}

		// 確認ダイアログ.
		string message = string.Empty;
		// The name is put in slot 0 of the control code store so the confirmation message can
		// include it.
		UserCtrlCodeStore.Instance.setUserCtrlCode(0, name);
		message = GP.getMsg(3300005);
		yield return(StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Choice,
																				  GP.getMsg(3300004), message, GP.getMsg(300), GP.getMsg(301))));
		switch (Singleton<StaticUI>.Instance.DialogResult)
		{
		case StaticUI.eDialogResultType.OK:
			break;
		case StaticUI.eDialogResultType.NG:
			runRoutine(eRoutine.Wait.ToString());
			yield break;
		}

		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
		yield return StartCoroutine(NetworkUtility.sendUserEntry(name, null));
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
		// A hard network error stops the routine where it is, while a stay error returns the
		// player to editing the name.
		if (Main.IsLastNetworkError)
		{
			yield break;
		}
		if (Main.IsLastNetworkErrorStay)
		{
			runRoutine(eRoutine.Wait.ToString());
			yield break;
		}

		// 後半のプロローグへ.
		UserEntryManager.Prologue = UserEntryManager.ePrologue.Prologue2;
		yield return StartCoroutine(Singleton<UserEntryManager>.Instance.changeStateFade((int)UserEntryManager.eState.Prologue));
	}

	//---------------------------------------------------
	// ボタンクリック時コールバック.
	//---------------------------------------------------
	private void onClick(int select)
	{
		Menu_UserEntryNameSelect.eBtn btn = (Menu_UserEntryNameSelect.eBtn)select;
		switch (btn)
		{
		case Menu_UserEntryNameSelect.eBtn.OK:
			action_ = eAction.OK;
			break;
		case Menu_UserEntryNameSelect.eBtn.Transfer:
			action_ = eAction.Transfer;
			break;
		}
	}
}
