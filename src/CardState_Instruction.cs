/*
 * Runs the card screen where one owned card's leader skill is passed to another, as a chain of
 * coroutine steps named by eRoutine. The click callbacks only set act_, and routine_Main polls
 * that field each frame to choose the next step. A confirmed choice goes to routine_Sending, which
 * stores the selected pair in instructer_ and student_ and sends it to the server. On success,
 * routine_Instruction plays two presentation scenes with that pair and then restarts from
 * routine_Start; a failed send returns to routine_Main. endAction hides both panels, saves the
 * sort and filter, and removes the main-menu handler that stateAction added.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Tutorial;

public class CardState_Instruction : CardState_Base
{
	/// <summary>
	/// Each step is started by passing a value's ToString() name to runRoutine, so renaming a value
	/// changes the string that is sent.
	/// </summary>
	private enum eRoutine : int
	{
		Start		= 0,
		Main,
		Sending,
		Instruction,
		UnitPopup
	}
	/// <summary>
	/// Pending user request. The click handlers write it and routine_Main reads it; Idle means
	/// nothing has been requested yet.
	/// </summary>
	private enum eAction : int
	{
		Idle		= 0,
		OK,
		Cancel,
		UnitPopup
	}

	/// <summary>
	/// Reset to Idle each time routine_Main starts, so a click that arrives before that reset is
	/// lost.
	/// </summary>
	private eAction		act_;
	/// <summary>
	/// Both cards are captured in routine_Sending before the server call. They are read again in
	/// routine_Instruction after the selection panel has closed.
	/// </summary>
	private	Param.User.UserCard instructer_;	// 先生.
	private Param.User.UserCard student_;		// 生徒.

	public CardState_Instruction()
	{
	}

	/// <summary>
	/// Subscribes to the main menu, starts the first step and then yields forever. The yield loop
	/// keeps this coroutine alive while the eRoutine steps do the work.
	/// </summary>
	protected override IEnumerator stateAction()
	{
		// Paired with the removal at the end of endAction.
		Singleton<StaticUI>.Instance.MainMenu.OnClick += onClickMainMenu;
		runRoutine(eRoutine.Start.ToString());
		while (true)
			yield return null;
	}

	/// <summary>
	/// Saves the list's sort and filter only when the have-cards list exists. endHaveCards then
	/// runs either way.
	/// </summary>
	protected override void endAction()
	{
		Singleton<CardManager>.Instance.setActivePanel((int)CardManager.ePanelID.CardInstruction, false);
		Singleton<CardManager>.Instance.setActivePanel((int)CardManager.ePanelID.CardInstructionProd, false);

		// ソート、フィルタを保存する.
		if(StaticUI.Menu_HaveCards != null)
		{
			GP.Instance.localSaveData.setHaveSortID(LocalSaveData.eHave_SortFilterScene.Instructor, (int)StaticUI.Menu_HaveCards.Sort);
			GP.Instance.localSaveData.setHaveFilterID(LocalSaveData.eHave_SortFilterScene.Instructor, (int)StaticUI.Menu_HaveCards.Filter);
			GP.Instance.localSave();
		}

		Singleton<StaticUI>.Instance.endHaveCards();

		Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClickMainMenu;
	}

	/// <summary>
	/// Runs on entry and again after each finished inheritance, so the card list and panel are
	/// rebuilt with the updated cards.
	/// </summary>
	private IEnumerator	routine_Start()
	{

		// チュートリアル完了していないなら操作を不許可にしておく(スキル先生一回目.
		if (GP.Instance.localSaveData.isAlreadyOneShotTutorial(2) == false)
		{
			// Input stays off until the tutorial below starts, or stays as it is if the tutorial
			// has been seen.
			Input.enable = false;
		}

		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.CardInstruction);
		// The delay flag and the Connecting overlay cover the list build. Both are cleared once
		// the panel is set up.
		Singleton<CardManager>.Instance.IsDelayFadeOn = true;
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);

		yield return null;

		// ソート、フィルタを復元する
		int sort = GP.Instance.localSaveData.getHaveSortID(LocalSaveData.eHave_SortFilterScene.Instructor);
		// The stored integers are cast to Menu_HaveCards enums, so they must hold values those
		// enums define.
		int filter = GP.Instance.localSaveData.getHaveFilterID(LocalSaveData.eHave_SortFilterScene.Instructor);

		// ユーザーカードリスト生成
		yield return StartCoroutine(Singleton<StaticUI>.Instance.setupHaveCards((Menu_HaveCards.eFilter)filter, (Menu_HaveCards.eSort)sort));

		// 先生/スキル継承画面表示
		Singleton<CardManager>.Instance.setActivePanel((int)CardManager.ePanelID.CardInstruction, true);
		// Plain assignment replaces the previous handler, so running routine_Start again does not
		// add a second callback.
		Singleton<CardManager>.Instance.Menu_CardInstruction.OnClickButton = onClick;
		Singleton<CardManager>.Instance.Menu_CardInstruction.setup(GP.Instance.PlayerData);

		yield return null;
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
		Singleton<CardManager>.Instance.IsDelayFadeOn = false;
		// 開始フェード処理
		yield return StartCoroutine(Singleton<CardManager>.Instance.startState());

		// チュートリアル完了していなければフェード完了後にスキル先生のチュートリアルを流す.
		if (GP.Instance.localSaveData.isAlreadyOneShotTutorial(2) == false)
		{
			// Card control stays paused during the one-second wait and the tutorial event, and
			// resumes afterwards.
			StaticUI.Menu_CardCtrl.IsUpdateOK = false;
			yield return new WaitForSeconds(1.0f);

			int play_event_id = Singleton<StaticUI>.Instance.NaviCharaManager.getTutorialFirstEventID(eOneShot.SkillInstruction);
			// Input is turned back on just before the tutorial event so the player can step
			// through it.
			Input.enable = true;
			yield return Singleton<StaticUI>.Instance.StartCoroutine(Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialFirstSceneEvent(play_event_id, eOneShot.SkillInstruction));

			StaticUI.Menu_CardCtrl.IsUpdateOK = true;
		}

		// メイン処理へ
		runRoutine(eRoutine.Main.ToString());
		yield break;
	}

	/// <summary>
	/// Waits one frame at a time until a callback sets act_, then handles that single request and
	/// hands control to the next step.
	/// </summary>
	private IEnumerator routine_Main()
	{
		act_ = eAction.Idle;
		while (act_ == eAction.Idle)
		{
			yield return null;
		}

		switch (act_)
		{
			case eAction.OK:
				// 自動でうごかないように.
				StaticUI.Menu_CardCtrl.IsUpdateOK = false;

				// The second message is the body text of the Choice dialog. The flow continues
				// only after the dialog coroutine finishes.
				yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Choice, GP.getMsg(308), GP.getMsg(2600003), GP.getMsg(2600004), GP.getMsg(301)));
				yield return 0;	// 重要： CardCrtlがOnMouseDownの間にCommonDialogがClose扱いになる問題.

				// 自動で動くように.
				StaticUI.Menu_CardCtrl.IsUpdateOK = true;

				// An OK result sends the request, and an NG result waits for input again.
				switch (Singleton<StaticUI>.Instance.DialogResult)
				{
					case StaticUI.eDialogResultType.OK:
						runRoutine(eRoutine.Sending.ToString());
						break;
					case StaticUI.eDialogResultType.NG:
						runRoutine(eRoutine.Main.ToString());
						break;
				}
				break;

			case eAction.UnitPopup:
				runRoutine(eRoutine.UnitPopup.ToString());
				break;

			// Favorite flags are sent to the server before leaving, so changes made on this screen
			// are kept.
			case eAction.Cancel:
				// お気に入りの状態を送信.
				yield return StartCoroutine(Singleton<CardManager>.Instance.sendFavoriteData());
				// シーン遷移.
				Singleton<CardManager>.Instance.backScene();
				break;
		}

		yield break;
	}

	/// <summary>
	/// Pauses card control, records the selected pair and asks the server to perform the
	/// inheritance. Any error flag sends it back to routine_Main; otherwise it closes the list and
	/// starts the presentation.
	/// </summary>
	private IEnumerator routine_Sending()
	{
		// 自動でうごかないように.
		StaticUI.Menu_CardCtrl.IsUpdateOK = false;

		// 実行前に先生/生徒箇所を保持する.
		Singleton<CardManager>.Instance.Menu_CardInstruction.getNowSelectCards(out instructer_, out student_);

		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
		// Selects one of the overlay's preset texts by index.
		FadeSystem.Instance.setFadeConnectingText(2);
		// スキル継承実行をサーバーに伝える.
		yield return StartCoroutine(NetworkUtility.sendLeaderSkillInheritance(instructer_.user_card_id, student_.user_card_id));

		// 失敗したらメインメニューに戻る.
		if (Main.IsLastNetworkError || Main.IsLastNetworkErrorStay)
		{
			// 次のフレームで強化終了処理が走ってしまうので、これを回避.
			yield return 0;

			// 自動で動くように.
			StaticUI.Menu_CardCtrl.IsUpdateOK = true;

			// The Connecting overlay shown above is not hidden on this path before returning to
			// routine_Main.
			runRoutine(eRoutine.Main.ToString());
			yield break;
		}

		// Reached only when neither network error flag is set.
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);

		// ソート、フィルタを保存する.
		if(StaticUI.Menu_HaveCards != null)
		{
			// Saved here because the list is closed below, before routine_Start rebuilds it.
			GP.Instance.localSaveData.setHaveSortID(LocalSaveData.eHave_SortFilterScene.Instructor, (int)StaticUI.Menu_HaveCards.Sort);
			GP.Instance.localSaveData.setHaveFilterID(LocalSaveData.eHave_SortFilterScene.Instructor, (int)StaticUI.Menu_HaveCards.Filter);
			GP.Instance.localSave();
		}

		// 画面を閉じる.
		Singleton<CardManager>.Instance.setActivePanel((int)CardManager.ePanelID.CardInstruction, false);
		Singleton<StaticUI>.Instance.endHaveCards();

		// 演出画面に移行する.
		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.CardInstructionProd);
		// The card list has already been closed at this point, so the presentation reads only
		// instructer_ and student_.
		runRoutine(eRoutine.Instruction.ToString());
		yield break;
	}

	/// <summary>
	/// Plays the inheritance scene with a skip control shown, then the result scene on the card-big
	/// menu, and then restarts the whole screen.
	/// </summary>
	private IEnumerator routine_Instruction()
	{
		Singleton<StaticUI>.Instance.openSkip();

		// スキル継承シーン開始
		Singleton<CardManager>.Instance.setActivePanel((int)CardManager.ePanelID.CardInstructionProd, true);
		yield return StartCoroutine(Singleton<CardManager>.Instance.Menu_CardInstructionProd.play(instructer_, student_));
		Singleton<CardManager>.Instance.setActivePanel((int)CardManager.ePanelID.CardInstructionProd, false);
		Singleton<StaticUI>.Instance.closeSkip();

		// スキル継承完了演出シーン開始
		Singleton<StaticUI>.Instance.openCardBigMenu();
		// Shows student_ together with the leader skill ID read from instructer_.
		yield return StartCoroutine(Singleton<StaticUI>.Instance.CardBig.play_pattern3(student_, instructer_.getLeaderSkillID()));
		Singleton<StaticUI>.Instance.closeCardBigMenu();

		// スキル継承シーンを再読み込みする
		runRoutine(eRoutine.Start.ToString());

		yield break;
	}

	/// <summary>
	/// Hands the popup to the base unitPopup coroutine and passes Main as the name of the step to
	/// return to.
	/// </summary>
	private IEnumerator routine_UnitPopup()
	{
		yield return StartCoroutine(unitPopup(eRoutine.Main.ToString()));
	}

	// メニュー操作コールバック.
	private void onClick(int idx)
	{
		// Only eBtn.Button records a request; any other index is ignored.
		Menu_CardInstruction.eBtn btn = (Menu_CardInstruction.eBtn)idx;

		switch (btn)
		{
			case Menu_CardInstruction.eBtn.Button:
				act_ = eAction.OK;
				break;
		}
	}

	// 戻るボタンクリック処理
	private void onClickMainMenu(int idx)
	{
		// The main menu's OK button means leave the screen, and its NG button opens the unit
		// popup.
		switch((Menu_Main.eBtn)idx)
		{
			case Menu_Main.eBtn.OK:
				act_ = eAction.Cancel;
				break;

			case Menu_Main.eBtn.NG:
				act_ = eAction.UnitPopup;
				break;
		}
	}
}
