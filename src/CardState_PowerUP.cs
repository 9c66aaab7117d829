/*
 * Runs the card power-up screen. routine_Start restores sort and filter, builds the owned-card
 * list and the power-up menu, and hands off to routine_Main, which waits for a main-menu button.
 * The OK path and the unit-popup path both end in CardManager.CardPowerUpSending, called with a
 * code that stays -1 for OK and is chosen from the popup action otherwise. While the popup is
 * open, a temporary handler takes the main-menu clicks. Tutorial phase 3 adds a guided event
 * before the wait, and leaving during phase 4 turns input back on.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Tutorial;

public class CardState_PowerUP : StateBase
{
	private enum eRoutine : int
	{
		Start		= 0,
		Main,
		Sending,
		OverWrite,
		UnitPopup
	}
	private enum eAction : int
	{
		Idle		= 0,
		OK,
		Cancel,
		UnitPopup
	}

	private eAction		act_;

	public CardState_PowerUP()
	{
	}

	protected override IEnumerator stateAction()
	{
		runRoutine(eRoutine.Start.ToString());
		while (true)
			yield return null;
	}

	/// <summary>
	/// Sort and filter are stored only when the list exists, but localSave runs in every case.
	/// </summary>
	protected override void endAction()
	{
		if(StaticUI.Menu_HaveCards != null)
		{
			GP.Instance.localSaveData.setHaveSortID(LocalSaveData.eHave_SortFilterScene.PowerUP, (int)StaticUI.Menu_HaveCards.Sort);
			GP.Instance.localSaveData.setHaveFilterID(LocalSaveData.eHave_SortFilterScene.PowerUP, (int)StaticUI.Menu_HaveCards.Filter);
		}
		GP.Instance.localSave();

		Singleton<StaticUI>.Instance.endHaveCards();
		Singleton<CardManager>.Instance.setActivePanel((int)CardManager.ePanelID.CardPowerupMenu, false);

		if(Tutorial.TutorialManager.getNowMainPhase() == eMainPhase.Phase4)
		{
			Input.enable = true;
		}
	}

	/// <summary>
	/// Any live sort and filter are written back before being read. A rebuild therefore keeps the
	/// player's current choice, and the saved values are used only when no list exists yet.
	/// </summary>
	private IEnumerator	routine_Start()
	{
		Singleton<CardManager>.Instance.IsDelayFadeOn = true;
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);

		yield return null;

		if(StaticUI.Menu_HaveCards != null)
		{
			GP.Instance.localSaveData.setHaveSortID(LocalSaveData.eHave_SortFilterScene.PowerUP, (int)StaticUI.Menu_HaveCards.Sort);
			GP.Instance.localSaveData.setHaveFilterID(LocalSaveData.eHave_SortFilterScene.PowerUP, (int)StaticUI.Menu_HaveCards.Filter);
		}
		int sort = GP.Instance.localSaveData.getHaveSortID(LocalSaveData.eHave_SortFilterScene.PowerUP);
		int filter = GP.Instance.localSaveData.getHaveFilterID(LocalSaveData.eHave_SortFilterScene.PowerUP);

		// ユーザーカードリスト生成
		yield return StartCoroutine(Singleton<StaticUI>.Instance.setupHaveCards((Menu_HaveCards.eFilter)filter, (Menu_HaveCards.eSort)sort));

		//メインメニュー作成
		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.CardPowerUP);
		Singleton<CardManager>.Instance.setActivePanel((int)CardManager.ePanelID.CardPowerupMenu, true);

		// Adds onClick each time this step runs; endAction does not remove it.
		Singleton<StaticUI>.Instance.MainMenu.OnClick += onClick;

		// パワーアップ画面表示
		Singleton<CardManager>.Instance.Menu_PowerUP.setup(GP.Instance.PlayerData, GP.Instance.DayData);

		yield return null;
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
		Singleton<CardManager>.Instance.IsDelayFadeOn = false;

		// 開始フェード処理
		yield return StartCoroutine(Singleton<CardManager>.Instance.startState());

		runRoutine(eRoutine.Main.ToString());
		yield break;
	}

	/// <summary>
	/// Waits for a button, pauses card control, and turns the request into a state code for
	/// CardPowerUpSending. Code -1 is used when no popup action chose one.
	/// </summary>
	private IEnumerator routine_Main()
	{
		if(Tutorial.TutorialManager.getNowMainPhase() == eMainPhase.Phase3)
		{
			yield return StartCoroutine(TutorialPhase3Setup());
		}

		act_ = eAction.Idle;
		while (act_ == eAction.Idle)
		{
			yield return null;
		}

		int state = -1;

		// Card control is turned back on only on the paths that loop back to routine_Main.
		StaticUI.Menu_CardCtrl.IsUpdateOK = false;

		if(act_ == eAction.UnitPopup)
		{
			// act_ is cleared so that onMainMenu_Popup can record which main-menu button closed
			// the popup.
			act_ = eAction.Idle;
			Singleton<StaticUI>.Instance.MainMenu.OnClick += onMainMenu_Popup;
			yield return Singleton<CardManager>.Instance.StartCoroutine(Singleton<CardManager>.Instance.openUnitPopup());
			Singleton<StaticUI>.Instance.MainMenu.OnClick -= onMainMenu_Popup;

			// A cancelled popup returns to waiting when act_ is Idle or UnitPopup. When act_ is
			// Cancel it falls through to CardPowerUpSending with code -1.
			if(Singleton<StaticUI>.Instance.LastPopupAction == StaticUI.ePopupAction.Cancel)
			{
				switch(act_)
				{
					case eAction.Idle: case eAction.UnitPopup:
						runRoutine(eRoutine.Main.ToString());
						StaticUI.Menu_CardCtrl.IsUpdateOK = true;
						yield break;

					case eAction.Cancel:
						//何もしないでメニューを終了させるので処理なし.
						break;
				}
			}
			else
			{
				// Each listed popup action maps to a fixed code. Any other action leaves state at
				// -1.
				switch(Singleton<StaticUI>.Instance.LastPopupAction)
				{
					case StaticUI.ePopupAction.Card_EditDeck:
						state = 0;
						break;

					case StaticUI.ePopupAction.Card_Powerup:
						state = 3;
						break;

					case StaticUI.ePopupAction.Card_SellCard:
						state = 4;
						break;

					case StaticUI.ePopupAction.Card_SkillInheritance:
						state = 6;
						break;

					case StaticUI.ePopupAction.Card_Combine:
						state = 5;
						break;
				}	
			}
		}

		// Runs on CoroutinePlayer's host rather than on this state.
		yield return CoroutinePlayer.Instance.StartCoroutine(Singleton<CardManager>.Instance.CardPowerUpSending(state));

		// 失敗したらメインメニューに戻る.
		if (Main.IsLastNetworkErrorStay)
		{
			runRoutine(eRoutine.Main.ToString());
			StaticUI.Menu_CardCtrl.IsUpdateOK = true;
		}
		yield break;
	}

	/// <summary>
	/// Blocks input for a one-second wait, disables the main-menu buttons and the list filter, and
	/// plays tutorial event 7400 until NaviCharaManager reports it has stopped. It then places a
	/// touch animation at the tutorial's HaveCard position.
	/// </summary>
	private IEnumerator TutorialPhase3Setup()
	{
		Input.enable = false;

		yield return new WaitForSeconds(1.0f);

		// 戻る・ユニットポップアップ・決定ボタンを止める
		Singleton<StaticUI>.Instance.MainMenu.setEnableButtonAll(false);
		StaticUI.Menu_HaveCards.setEnableButton(Menu_HaveCards.eBtn.Filter, false);

		Input.enable = true;

		StaticUI.Menu_CardCtrl.IsUpdateOK = false;
		yield return null;

		Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7400);
		while(Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing == true)
		{
			yield return null;
		}

		StaticUI.Menu_CardCtrl.IsUpdateOK = true;

		// An empty object serves as the anchor for the touch animation and is bound under the menu
		// root.
		GameObject panel = new GameObject();
		panel.transform.localPosition = Tutorial.TutorialManager.getTutorialMenuPos(eTutorialMenuPos.HaveCard);
		SceneBase.bindMenuRoot(panel);

		Tutorial.TutorialManager.clearTutorialMenu();
		Tutorial.TutorialManager.addTutorialMenu(eAnim.AnimTouch, panel.transform);
	}

	// メニュー操作コールバック.
	private void onClick(int idx)
	{
		// OK requests CardPowerUpSending, and NG opens the unit popup. onClick never sets Cancel.
		switch((Menu_Main.eBtn)idx)
		{
			case Menu_Main.eBtn.OK:
				act_ = eAction.OK;
				break;
			case Menu_Main.eBtn.NG:
				act_ = eAction.UnitPopup;
				break;
		}
	}
	// カードメニュー操作コールバック.
	private void onMainMenu_Popup(int idx)
	{
		// Each button also calls cancelPopupMenu to end the popup. routine_Main then uses act_ to
		// tell OK (Cancel) from NG (UnitPopup).
		switch((Menu_Main.eBtn)idx)
		{
			case Menu_Main.eBtn.OK:
				act_ = eAction.Cancel;
				Singleton<StaticUI>.Instance.cancelPopupMenu();
				break;
			case Menu_Main.eBtn.NG:
				act_ = eAction.UnitPopup;
				Singleton<StaticUI>.Instance.cancelPopupMenu();
				break;
		}
	}
}
