/*
 * Runs the deck top screen. routine_Start opens the card menu for the deck type in
 * CardManager.NowSetupParam, falling back to Quest, and routine_DeckTop waits for the menu's close
 * callback. Leaving goes through closeCardMenu, which applies card parameters and waits out any
 * dialog. It fades and closes the menu only when no network error flag is set, and otherwise
 * restarts routine_DeckTop. The unit popup runs in routine_UnitPopup with a temporary main-menu
 * handler, and tutorial phase 6 disables most deck controls and guides the player to the member
 * change button.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Tutorial;

public class CardState_Top : StateBase
{
	private enum eRoutine : int
	{
		Start		= 0,
		DeckTop,
		UnitPopup,
		MAX
	}
	private enum eAction : int
	{
		Idle		= 0,
		OK,
		Cancel,
		LeaderChange,
		MemberChange,
		UnitPopup,
	}

	private eAction		act_;

	public CardState_Top()
	{
	}

	/// <summary>
	/// Returns as soon as the first step has started; endAction is empty.
	/// </summary>
	protected override IEnumerator stateAction()
	{
		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.CardTop);
		runRoutine(eRoutine.Start.ToString());
		yield break;
	}

	protected override void endAction()
	{
	}

	private IEnumerator	routine_Start()
	{
		// In phase 6, input stays off until the deck controls have been locked.
		if(Tutorial.TutorialManager.getNowMainPhase() == eMainPhase.Phase6)
		{
			Input.enable = false;
		}

		yield return null;

		// Quest is used when no setup parameter was given.
		Param.Common.eDeckType deck_type = Param.Common.eDeckType.Quest;
		if (CardManager.NowSetupParam != null)
		{
			deck_type = CardManager.NowSetupParam.deck;
		}
		yield return StartCoroutine(Singleton<StaticUI>.Instance.openCardMenu(GP.Instance.PlayerData, deck_type, false));
		yield return StartCoroutine(Singleton<CardManager>.Instance.startState());

		if(Tutorial.TutorialManager.getNowMainPhase() == eMainPhase.Phase6)
		{
			// ボタンを止める
			Singleton<StaticUI>.Instance.MainMenu.setEnableButtonAll(false);
			Singleton<StaticUI>.Instance.CardDeckMenu.isEnableCheckBox(Menu_CardDeckTop.eCheckBox.Coliseum, false);
			Singleton<StaticUI>.Instance.CardDeckMenu.isEnableCheckBox(Menu_CardDeckTop.eCheckBox.ColiseumSP, false);
			Singleton<StaticUI>.Instance.CardDeckMenu.isEnableCheckBox(Menu_CardDeckTop.eCheckBox.FreeBattle, false);
			Singleton<StaticUI>.Instance.CardDeckMenu.isEnableCheckBox(Menu_CardDeckTop.eCheckBox.FriendBattle, false);
			Singleton<StaticUI>.Instance.CardDeckMenu.isEnableCheckBox(Menu_CardDeckTop.eCheckBox.Quest, false);
			Singleton<StaticUI>.Instance.CardDeckMenu.isEnableBtn(Menu_CardDeckTop.eBtn.Copy, false);
			Singleton<StaticUI>.Instance.CardDeckMenu.isEnableBtn(Menu_CardDeckTop.eBtn.LeaderChange, false);
			Singleton<StaticUI>.Instance.CardDeckMenu.isEnableBtn(Menu_CardDeckTop.eBtn.MemberChange, false);
			yield return new WaitForSeconds(1.0f);

			Input.enable = true;

			yield return StartCoroutine(TutorialPhase6Setup());
		}

		runRoutine(eRoutine.DeckTop.ToString());
		yield break;
	}

	/// <summary>
	/// Plays tutorial event 7700 and waits while NaviCharaManager reports playback. It then enables
	/// member change and places a touch animation on an anchor bound to the deck menu.
	/// </summary>
	private IEnumerator TutorialPhase6Setup()
	{
		Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7700);
		while(Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing == true)
		{
			yield return null;
		}

		Singleton<StaticUI>.Instance.CardDeckMenu.isEnableBtn(Menu_CardDeckTop.eBtn.MemberChange, true);

		GameObject panel = new GameObject();
		panel.transform.localPosition = new Vector3(120.0f, -310.0f, 0.0f);
		Libs.bindTransform(Singleton<StaticUI>.Instance.CardDeckMenu.transform, panel.transform);
		Tutorial.TutorialManager.clearTutorialMenu();
		Tutorial.TutorialManager.addTutorialMenu(eAnim.AnimTouch, panel.transform);
		yield break;
	}

	private IEnumerator	routine_DeckTop()
	{
		// The handler is attached only while waiting and removed once act_ changes, so clicks
		// outside this wait are not recorded.
		Singleton<StaticUI>.Instance.CloseCardMenuCB += onCloseCardMenu;

		act_ = eAction.Idle;
		while (act_ == eAction.Idle)
		{
			yield return null;
		}

		Singleton<StaticUI>.Instance.CloseCardMenuCB -= onCloseCardMenu;

		switch (act_)
		{
			case eAction.UnitPopup:
				runRoutine(eRoutine.UnitPopup.ToString());
				break;
			// onCloseCardMenu sets only Cancel, but OK is handled the same way.
			case eAction.OK: case eAction.Cancel:
				yield return StartCoroutine(closeCardMenu());
				Singleton<CardManager>.Instance.backScene();
				break;
		}

		yield break;
	}

	private IEnumerator	routine_UnitPopup()
	{
		// act_ is cleared so onMainMenu_Popup can report which button closed the popup.
		act_ = eAction.Idle;
		Singleton<StaticUI>.Instance.MainMenu.OnClick += onMainMenu_Popup;
		yield return Singleton<CardManager>.Instance.StartCoroutine(Singleton<CardManager>.Instance.openUnitPopup());
		Singleton<StaticUI>.Instance.MainMenu.OnClick -= onMainMenu_Popup;

		// A cancelled popup returns to the deck wait unless the OK button closed it. In that case
		// the menu is closed and the scene goes back.
		if(Singleton<StaticUI>.Instance.LastPopupAction == StaticUI.ePopupAction.Cancel)
		{
			switch (act_)
			{
				case eAction.Idle: case eAction.UnitPopup:
					runRoutine(eRoutine.DeckTop.ToString());
					break;
				case eAction.Cancel:
					yield return StartCoroutine(closeCardMenu());
					Singleton<CardManager>.Instance.backScene();
					break;
			}
		}
		else
		{
			// ユニットポップアップを閉じて直接カードメニューは閉じられないので、ここで実行
			yield return StartCoroutine(closeCardMenu());
			// Runs only after closeCardMenu has finished.
			Singleton<CardManager>.Instance.transitonUnitPopup();
		}
	}


	/// <summary>
	/// Applies card parameters, waits one frame and then until no common dialog remains. It closes
	/// the menu only when neither network error flag is set, and otherwise restarts routine_DeckTop
	/// itself.
	/// </summary>
	private IEnumerator closeCardMenu()
	{
		yield return StartCoroutine(Singleton<StaticUI>.Instance.applyCardParameters(true));

		// デッキに入っていない持っていないカードをスターターでデッキを整形する際と入らないカードがある場合とない場合のシーンを入力待ち状態で切り替えないように
		yield return null;
		while (Singleton<StaticUI>.Instance.getCommonDialog() != null)
			yield return null;

		// カード登録で登録する対象がなかった(サーバー処理失敗)ならば、そのまま終了.
		if(Main.IsLastNetworkErrorStay == true)
		{
			runRoutine(eRoutine.DeckTop.ToString());
			yield break;
		}
		// 保存に失敗しているならばカードメニューは閉じない.
		else if(Main.IsLastNetworkError == true)
		{
			runRoutine(eRoutine.DeckTop.ToString());
			yield break;
		}
		else	// 正常終了.
		{
			// The global fade-out runs on CoroutinePlayer's host and completes before the menu is
			// closed.
			yield return CoroutinePlayer.Instance.StartCoroutine(FadeSystem.Instance.fadeOut(FadeSystem.eType.Global));
			yield return StartCoroutine(Singleton<StaticUI>.Instance.closeCardMenu(false));
		}
	}

	// カードメニュー操作コールバック.
	private void onCloseCardMenu(int idx)
	{
		// OK means leave the screen, and NG opens the unit popup.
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
	// カードメニュー操作コールバック.
	private void onMainMenu_Popup(int idx)
	{
		// Each button also calls cancelPopupMenu so the popup coroutine returns. routine_UnitPopup
		// then uses act_ to tell the buttons apart.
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
