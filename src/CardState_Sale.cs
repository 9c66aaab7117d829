/*
 * Runs the card sale screen. routine_Start builds the sale menu with the saved sort and filter,
 * and routine_Main waits for a button, then shows a confirmation dialog with up to two warnings.
 * routine_Sending sends the selected cards to the server. After a successful sale the screen
 * restarts from routine_Start so the list is rebuilt; a failed send or a declined dialog returns
 * to routine_Main. While the one-shot sale tutorial is not done, input stays off until that
 * tutorial starts.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Tutorial;

public class CardState_Sale : CardState_Base
{
	private enum eRoutine : int
	{
		Start		= 0,
		Main,
		Sending,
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

	public CardState_Sale()
	{
	}

	/// <summary>
	/// Sets up the sale UI and subscribes to the main menu once per state, then yields forever
	/// while the eRoutine steps run. endAction removes the subscription.
	/// </summary>
	protected override IEnumerator stateAction()
	{
		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.CardSale);
		Singleton<StaticUI>.Instance.MainMenu.OnClick += onClickStaticUI;

		runRoutine(eRoutine.Start.ToString());
		while (true)
			yield return null;
	}

	protected override void endAction()
	{
		Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClickStaticUI;

		Singleton<CardManager>.Instance.setActivePanel((int)CardManager.ePanelID.CardSaleMenu, false);

		// ソート、フィルタを保存する.
		if(StaticUI.Menu_HaveCards != null)
		{
			GP.Instance.localSaveData.setHaveSortID(LocalSaveData.eHave_SortFilterScene.Sale, (int)StaticUI.Menu_HaveCards.Sort);
			GP.Instance.localSaveData.setHaveFilterID(LocalSaveData.eHave_SortFilterScene.Sale, (int)StaticUI.Menu_HaveCards.Filter);
			GP.Instance.localSave();
		}
		Singleton<StaticUI>.Instance.endHaveCards();
	}

	private IEnumerator	routine_Start()
	{
		// チュートリアル完了していないなら操作を不許可にしておく(売却一回目.
		if (GP.Instance.localSaveData.isAlreadyOneShotTutorial(3) == false)
		{
			// Turned back on just before the tutorial event plays.
			Input.enable = false;
		}

		Singleton<CardManager>.Instance.IsDelayFadeOn = true;
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);

		yield return null;

		// Live sort and filter are written back before being read, so the rebuild after a sale
		// keeps the player's current choice.
		if(StaticUI.Menu_HaveCards != null)
		{
			GP.Instance.localSaveData.setHaveSortID(LocalSaveData.eHave_SortFilterScene.Sale, (int)StaticUI.Menu_HaveCards.Sort);
			GP.Instance.localSaveData.setHaveFilterID(LocalSaveData.eHave_SortFilterScene.Sale, (int)StaticUI.Menu_HaveCards.Filter);
		}

		int sort = GP.Instance.localSaveData.getHaveSortID(LocalSaveData.eHave_SortFilterScene.Sale);
		int filter = GP.Instance.localSaveData.getHaveFilterID(LocalSaveData.eHave_SortFilterScene.Sale);

		//売却メニュー作成
		Singleton<CardManager>.Instance.setActivePanel((int)CardManager.ePanelID.CardSaleMenu, true);
		// Plain assignment, so a restart replaces the handler instead of adding another.
		Singleton<CardManager>.Instance.Menu_CardSale.OnClickButton = onClick;

		// The sale menu builds its own card list from the restored filter and sort. The fade waits
		// for this coroutine to finish.
		yield return StartCoroutine(Singleton<CardManager>.Instance.Menu_CardSale.setup(GP.Instance.PlayerData, (Menu_HaveCards.eFilter)filter, (Menu_HaveCards.eSort)sort));

		yield return null;
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
		Singleton<CardManager>.Instance.IsDelayFadeOn = false;

		// 開始フェード処理
		yield return StartCoroutine(Singleton<CardManager>.Instance.startState());

		// チュートリアル完了していなければフェード完了後に売却メニューのチュートリアルを流す.
		if (GP.Instance.localSaveData.isAlreadyOneShotTutorial(3) == false)
		{
			// Card control stays paused during the wait and the tutorial event.
			StaticUI.Menu_CardCtrl.IsUpdateOK = false;
			yield return new WaitForSeconds(1.0f);

			int play_event_id = Singleton<StaticUI>.Instance.NaviCharaManager.getTutorialFirstEventID(eOneShot.Sale);
			Input.enable = true;
			yield return Singleton<StaticUI>.Instance.StartCoroutine(Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialFirstSceneEvent(play_event_id, eOneShot.Sale));

			StaticUI.Menu_CardCtrl.IsUpdateOK = true;
		}

		runRoutine(eRoutine.Main.ToString());
		yield break;
	}

	private IEnumerator routine_Main()
	{
		act_ = eAction.Idle;
		while (act_ == eAction.Idle)
		{
			yield return null;
		}

		// Only the OK case opens the dialog; UnitPopup and Cancel leave without confirmation.
		switch (act_)
		{
			case eAction.OK:
			{
				StaticUI.Menu_CardCtrl.IsUpdateOK = false;

				// 警告コード.
				int now_ctrl_idx = 0;
				List<int> sale_list = Singleton<CardManager>.Instance.Menu_CardSale.getSaleCardList();
				if (Singleton<CardManager>.Instance.isExistsPowerupUnit(sale_list))
				{
					UserCtrlCodeStore.Instance.setUserCtrlCode(now_ctrl_idx++, GP.getMsg(1600001));
				}
				if (Singleton<CardManager>.Instance.isExistsRareOverUnit(sale_list))
				{
					UserCtrlCodeStore.Instance.setUserCtrlCode(now_ctrl_idx++, GP.getMsg(1600002));
				}

				// その他の警告コードは消しておく.
				for (int ctrl_idx = now_ctrl_idx; ctrl_idx < 2; ++ctrl_idx)
				{
					UserCtrlCodeStore.Instance.setUserCtrlCode(ctrl_idx, string.Empty);
				}

				yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Choice, GP.getMsg(1600008), GP.getMsg(1600000), GP.getMsg(1600007), GP.getMsg(301)));
				yield return null;	// 重要： CardCrtlがOnMouseDownの間にCommonDialogがClose扱いになる問題.

				StaticUI.Menu_CardCtrl.IsUpdateOK = true;

				// An OK result goes to sending, and an NG result waits for input again.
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
			}
			case eAction.UnitPopup:
				runRoutine(eRoutine.UnitPopup.ToString());
				break;

			case eAction.Cancel:
				// お気に入りの状態を送信する
				yield return StartCoroutine(Singleton<CardManager>.Instance.sendFavoriteData());
				Singleton<CardManager>.Instance.backScene();
				break;
		}

		yield break;
	}

	/// <summary>
	/// Reads the sale list again rather than reusing the one checked for warnings. A null list
	/// returns to routine_Main without a server call.
	/// </summary>
	private IEnumerator routine_Sending()
	{
		List<int> sale_list = Singleton<CardManager>.Instance.Menu_CardSale.getSaleCardList();
		if (sale_list == null)
		{
			runRoutine(eRoutine.Main.ToString());
			yield break;
		}

		StaticUI.Menu_CardCtrl.IsUpdateOK = false;

		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
		// Sends the edit-user value from the have-cards list along with the card list.
		yield return StartCoroutine(NetworkUtility.sendSellUserCard(sale_list, StaticUI.Menu_HaveCards.getEditUser()));
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);

		if (Main.IsLastNetworkError || Main.IsLastNetworkErrorStay)
		{
			// 次のループで売却が終了してしまうので、これを回避.
			yield return 0;

			StaticUI.Menu_CardCtrl.IsUpdateOK = true;
			runRoutine(eRoutine.Main.ToString());
			yield break;
		}

		StaticUI.Menu_CardCtrl.IsUpdateOK = true;
		// Restarting rebuilds the menu, so the sold cards drop out of the list.
		runRoutine(eRoutine.Start.ToString());
		yield break;
	}

	/// <summary>
	/// Passes Main as the name of the step that the base unitPopup coroutine returns to.
	/// </summary>
	private IEnumerator routine_UnitPopup()
	{
		yield return StartCoroutine(unitPopup(eRoutine.Main.ToString()));
	}

	// メニュー操作コールバック.
	private void onClick(int idx)
	{
		// Any button index from the sale menu counts as OK.
		act_ = eAction.OK;
	}

	// カードメニュー操作コールバック.
	private void onClickStaticUI(int idx)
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
}
