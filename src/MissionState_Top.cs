/*
 * Top state of the mission screen. stateAction sets up the shared UI and the mission list, plays
 * the one-shot mission tutorial when needed, then starts the Wait routine. Button and list
 * callbacks only record an action. routine_Wait polls that action every frame and either returns
 * to the Quest scene or runs routine_UpdateMissionState. That routine sends the selected index,
 * shows a dialog, refreshes the list and goes back to Wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//----------------------------------------
// ミッション / 上部メニュー
//----------------------------------------
public class MissionState_Top : StateBase
{
	//------------------------------------------------
	private enum eRoutine
	{
		/// <summary>
		/// Each name, through ToString, matches a routine_ method below and is passed to
		/// runRoutine.
		/// </summary>
		Wait,
		UpdateMissionState,
	};

	private enum eAction
	{
		Idle,
		Wait,
		OK,
		MissionUpdate,
		PopUp,
	};

	/// <summary>
	/// Written by the click callbacks and read by routine_Wait, which resets it to Idle each time
	/// it starts.
	/// </summary>
	private eAction action_ = eAction.Idle;

	/// <summary>
	/// Index reported by the mission list; it is sent to the server as the only element of the
	/// update array.
	/// </summary>
	private int selectItemIndex;

	//------------------------------------------------
	protected override IEnumerator stateAction()
	{
        // チュートリアルフラグチェック
        bool is_tutorial = !GP.Instance.localSaveData.isAlreadyOneShotTutorial((int)Tutorial.eOneShot.Mission) && !Main.IsLastNetworkError;
        // The tutorial runs only the first time and not after a network error; input stays off
        // during setup and the one-second pause.
        if (is_tutorial) {
            Input.enable = false; // 入力不可にしておく
        }

		StaticUI.Instance.Setup(StaticUI.Type.MissionTop);
		// Subscribed here and removed in endAction, so the handler runs only while this state is
		// active.
		StaticUI.Instance.MainMenu.OnClick += onClick;
		// 各メニューのActive設定
		Singleton<MissionManager>.Instance.setActivePanel((int)MissionManager.ePanel.Top, true);

		//MissionItem_UI初期化
		Singleton<MissionManager>.Instance.Menu_Top.Setup(GP.Instance.getMissionData(), GP.Instance.getUserMissionData(), GP.Instance.getUserRecord());

		Singleton<MissionManager>.Instance.Menu_Top.OnClickItemCB = onClickMissionListItem;

        if (is_tutorial)
        {
            yield return new WaitForSeconds(1.0f); // ちょっと間を開ける
            int play_event_id = StaticUI.Instance.NaviCharaManager.getTutorialFirstEventID(Tutorial.eOneShot.Mission);
            // Input is turned back on before the tutorial event plays.
            Input.enable = true; // 入力可能に戻しておく
            yield return StaticUI.Instance.StartCoroutine(StaticUI.Instance.NaviCharaManager.playTutorialFirstSceneEvent(play_event_id, Tutorial.eOneShot.Mission));
        }

		runRoutine(eRoutine.Wait.ToString());
		yield break;
	}

	protected override void endAction()
	{
		StaticUI.Instance.MainMenu.OnClick -= onClick;
	}

	//------------------------------------------------
	public override void onRecvMessage(StateMessage msg)
	{
	}
	/// <summary>
	/// Only Next is handled. It sets OK, which routine_Wait turns into a return to the Quest scene.
	/// </summary>
	private void onClick(int select)
	{
		switch ((Menu_Main.eBtn)select)
		{
			case Menu_Main.eBtn.Next:							// 戻る
				action_ = eAction.OK;
				break;
		}
	}

	private void onClickMissionListItem(int select)
	{
		selectItemIndex = select;
		action_ = eAction.PopUp;
		return;
	}

	//------------------------------------------------
	// ルーチン
	//------------------------------------------------
	//--------------------------------
	// ミッションアップデート
	//--------------------------------
	private IEnumerator routine_UpdateMissionState()
	{
		// Input is off during the request and is restored on both the error and success paths.
		Input.enable = false;

		int[] changeStateArray = new int[1];
		changeStateArray[0] = selectItemIndex;

		//ここに受け取りに行く処理
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
		yield return CoroutinePlayer.Instance.StartCoroutine(NetworkUtility.updateMissionState(changeStateArray));
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);

		// On error the list is not refreshed and no dialog is shown; the state goes straight back
		// to waiting.
		if (Main.IsLastNetworkError)
		{
			Input.enable = true;
			runRoutine(eRoutine.Wait.ToString());
			yield break;
		}
		Input.enable = true;

		//ポップアップをだす
		yield return StartCoroutine(StaticUI.Instance.openCommonDialog(
			StaticUI.eCommonDialogType.Check,
			GP.getMsg(2501000),
			GP.getMsg(2501001),
			GP.getMsg(300),
			GP.getMsg(301)
			));

		//USERDATA_MISSIONをアップデートする
		Singleton<MissionManager>.Instance.Menu_Top.ParamUpdate(GP.Instance.getMissionData(), GP.Instance.getUserMissionData());

		yield return null;
		runRoutine(eRoutine.Wait.ToString());
		yield break;
	}

	//--------------------------------
	// 待ち
	//--------------------------------
	private IEnumerator routine_Wait()
	{
		// Resets action_ first, so a click that arrived before this routine started is dropped. OK
		// leaves for the Quest scene and PopUp chains into the update routine. Any other value
		// ends this routine without starting another one.
		action_ = eAction.Idle;
		while (action_ == eAction.Idle)
		{
			yield return null;
		}
		switch (action_)
		{
			case eAction.OK:
				SceneBase.startNextScene(SceneBase.eScene.Quest, SceneBase.eFadeType.All);
				break;
			case eAction.PopUp:
				runRoutine(eRoutine.UpdateMissionState.ToString());
				break;

		}
		yield break;
	}
}
