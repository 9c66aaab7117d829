/*
 * Drives the screen shown after a gacha draw as a set of routines that hand control to each other
 * by name through runRoutine. UI callbacks only write action_ (plus the selected card or button
 * id), and the waiting routine polls it each frame and picks the next routine. Selling is
 * two-step: routine_Sell only marks an entry in is_sell_ and credits growth_point locally. sell()
 * later sends all marked entries in one request and moves them to is_sold_ once the request
 * succeeds. Every route off this screen (retry, edit team, back) calls sell() first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Param;
using Param.Common;

public class SummonsState_Result : StateBase {

	private enum eAction {
		Idle,
		Retry,
		Back,
		SelectGacha,
		Button,
		CardBig,
		EditTeam,
	}

	private enum eNextScene {
		NONE,
		PowerUp,
		Combine,
		WorldMap,
		SummonTop,

		MAX,
	}

	private enum eRoutine {
		Start,
		List,
		PreDetail,
		Detail,
		Sell,
		Retry,
		End,
		MoveSelectMenu,
		CardBig,
		EditTeam,
	}

	/// <summary>
	/// Written by the click callbacks and polled by routine_List and routine_Detail. Each of those
	/// routines resets it to Idle before waiting.
	/// </summary>
	private eAction action_;
	private Param.Gacha.GachaResult last_select_card_;
	private int last_select_button_id_;
	/// <summary>
	/// is_sell_ marks results chosen for sale but not yet sent. is_sold_ marks results whose sale
	/// request succeeded. Both are indexed like GP.Instance.LastGachaResult, and an entry set in
	/// either is left out of the result list.
	/// </summary>
	private bool[] is_sell_;
	private bool[] is_sold_;
	private bool is_multi_;
	private bool is_exists_send_present_;

	public SummonsState_Result()
	{
	}

	protected override IEnumerator stateAction()
	{
		if (GP.Instance.LastGachaResult != null)
		{
			Singleton<StaticUI>.Instance.Setup(StaticUI.Type.SummonsResult);
			Singleton<StaticUI>.Instance.MainMenu.OnClick += new Libs.SelectCB(onClickMain);

			int len = GP.Instance.LastGachaResult.Length;
			is_sell_ = new bool[len];
			is_sold_ = new bool[len];
			for (int i = 0; i < len; i++)
			{
				is_sell_[i] = false;
			}

			is_exists_send_present_ = false;
			Param.Gacha.GachaResult[] results = GP.Instance.LastGachaResult;
			foreach (Param.Gacha.GachaResult itr in results)
			{
				// A result with a user_card_id of zero or less sets the flag that makes
				// routine_Start show a one-time dialog.
				if (itr.user_card_id <= 0)
				{
					is_exists_send_present_ = true;
					break;
				}
			}

			runRoutine(eRoutine.Start.ToString());

			// Keeps the state alive indefinitely. Flow from here on is carried by the routines
			// started through runRoutine.
			while (true)
			{
				yield return null;
			}
		}
		else
		{
			// A null LastGachaResult sends the manager back to its Top state instead of showing
			// results.
			Debug.LogWarning("[gacha server error!] unknown gacha id : " + Singleton<SummonsManager>.Instance.LastGachaID);
			Singleton<SummonsManager>.Instance.changeState(SummonsManager.eState.Top);
			yield break;
		}
	}

	protected override void endAction()
	{
		// Removing a new delegate with the same target and method detaches the handler added in
		// stateAction.
		Singleton<StaticUI>.Instance.MainMenu.OnClick -= new Libs.SelectCB(this.onClickMain);
		Singleton<SummonsManager>.Instance.setActivePanel(2, false);
		Singleton<SummonsManager>.Instance.setActivePanel(3, false);
	}

	private IEnumerator routine_Start()
	{
		// The list is rebuilt on every pass through Start, so a result marked for sale disappears.
		// For example, with three results and index 1 marked, only results 0 and 2 are shown.
		List<Param.Gacha.GachaResult> list = new List<Param.Gacha.GachaResult>();
		int len = GP.Instance.LastGachaResult.Length;
		for (int i = 0; i < len; i++)
		{
			if (this.is_sell_[i] || this.is_sold_[i])
			{
				continue;
			}
			list.Add(GP.Instance.LastGachaResult[i]);
		}

		Singleton<SummonsManager>.Instance.setActivePanel(3, true);
		Singleton<SummonsManager>.Instance.Menu_ResultList.setup(list.ToArray(), Singleton<SummonsManager>.Instance.LastGachaID);
		Singleton<SummonsManager>.Instance.Menu_ResultList.OnClickItemCB = new Libs.GetCB(this.onClickGacha);
		Singleton<SummonsManager>.Instance.setActivePanel(4, true);
		Singleton<SummonsManager>.Instance.Menu_SummonButtons.setup(GP.Instance.PlayerData, Singleton<SummonsManager>.Instance.LastGachaID);
		Singleton<SummonsManager>.Instance.Menu_SummonButtons.OnClickCB = new Libs.SelectCB(this.onClickSummonButtons);

		if (Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase6)
		{
			yield return StartCoroutine(this.TutorialPhase5Start());
		}

		// The dialog shows once per state, because the flag is cleared after the first display.
		if (is_exists_send_present_)
		{
			yield return null;
			yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Check, GP.getMsg(308), GP.getMsg(1310025), GP.getMsg(300), string.Empty));
			is_exists_send_present_ = false;
		}
		runRoutine(eRoutine.List.ToString());

		yield break;
	}

	private IEnumerator TutorialPhase5Start()
	{
		Input.enable = false;
		yield return new WaitForSeconds(1.0f);
		Input.enable = true;

		Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7660);
		while (Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing)
		{
			yield return null;
		}

		yield return StartCoroutine(Tutorial.TutorialManager.setTutorialStep(Tutorial.eMainPhase.Phase6));

		SceneBase.startNextScene(SceneBase.eScene.Quest, SceneBase.eFadeType.All);
	}

	private IEnumerator routine_List()
	{
		// Clears the previous selection so a stale card or button id is not reused.
		this.last_select_card_ = null;
		this.last_select_button_id_ = 0;
		this.action_ = eAction.Idle;
		while (this.action_ == eAction.Idle)
		{
			yield return null;
		}

		// Only SelectGacha, Back, EditTeam and Retry lead to another routine from the list.
		switch (this.action_)
		{
			case eAction.SelectGacha:
				runRoutine(eRoutine.Detail.ToString());
				break;
			case eAction.Back: 
				runRoutine(eRoutine.End.ToString());
				break;
			case eAction.EditTeam:
				runRoutine(eRoutine.EditTeam.ToString());
				break;
			case eAction.Retry:
				runRoutine(eRoutine.Retry.ToString());
				break;
		}
		yield break;
	}

	private void setupDetail()
	{
		Singleton<SummonsManager>.Instance.Menu_ResultDetail.setup(last_select_card_);
		Singleton<SummonsManager>.Instance.Menu_ResultDetail.OnClickCB = new Libs.SelectCB(this.onClickButton);
	}

	private IEnumerator routine_Detail()
	{
		Singleton<SummonsManager>.Instance.setActivePanel(2, true);
		Singleton<SummonsManager>.Instance.Menu_ResultDetail.setup(last_select_card_);
		Singleton<SummonsManager>.Instance.Menu_ResultDetail.OnClickCB = new Libs.SelectCB(this.onClickButton);
		this.last_select_button_id_ = 0;
		this.action_ = eAction.Idle;
		while (this.action_ == eAction.Idle)
		{
			yield return null;
		}
		// The detail panel is hidden before branching, so each next routine starts without it.
		Singleton<SummonsManager>.Instance.setActivePanel(2, false);

		switch (this.action_)
		{
			case eAction.Button:
				// The button id from onClickButton is read as a Menu_Summons_ResultDetail.eBtn
				// value. end returns to the list, sell to the sale confirmation, and detail to the
				// enlarged card view.
				switch ((Menu_Summons_ResultDetail.eBtn)last_select_button_id_)
				{
					case Menu_Summons_ResultDetail.eBtn.end:
						runRoutine(eRoutine.List.ToString());
						break;
					case Menu_Summons_ResultDetail.eBtn.sell:
						runRoutine(eRoutine.Sell.ToString());
						break;
					case Menu_Summons_ResultDetail.eBtn.detail:
						runRoutine(eRoutine.CardBig.ToString());
						break;
				}
				break;
			case eAction.Back:
				runRoutine(eRoutine.End.ToString());
				break;
			case eAction.EditTeam:
				runRoutine(eRoutine.EditTeam.ToString());
				break;
		}

		yield break;
	}

	private IEnumerator routine_Sell()
	{
		yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Choice, GP.getMsg(2000011), GP.getMsg(2000012), GP.getMsg(300), GP.getMsg(301)));
		switch (Singleton<StaticUI>.Instance.DialogResult)
		{
			case StaticUI.eDialogResultType.OK:
				break;

			// Declining returns to the same card's detail view without marking anything.
			case StaticUI.eDialogResultType.NG:
				runRoutine(eRoutine.Detail.ToString());
				yield break;
		}

		for (int i = 0; i < GP.Instance.LastGachaResult.Length; i++)
		{
			// Entries are matched by card_id rather than by position, so with duplicates the first
			// entry not yet marked or sold is taken. For example, with card_ids [5, 7, 5] and none
			// marked, selecting either 5 marks index 0.
			if (this.is_sell_[i] || this.is_sold_[i] || GP.Instance.LastGachaResult[i].card_id != this.last_select_card_.card_id)
			{
				continue;
			}

			this.is_sell_[i] = true;
			List<Param.User.UserCard> sell_card_list = new List<Param.User.UserCard>();
			Param.User.UserCard user_card = GP.Instance.PlayerData.getCard(this.last_select_card_.user_card_id);
			if (user_card != null)
			{
				sell_card_list.Add(user_card);
				// Only the local growth_point is raised here. The server sale happens later in
				// sell().
				GP.Instance.PlayerData.growth_point += GP.Instance.calcCardSalePrice(sell_card_list);
			}
			break;
		}

		// Returning through Start rebuilds the list without the marked entry.
		runRoutine(eRoutine.Start.ToString());
		yield break;
	}

	private IEnumerator routine_Retry()
	{
		// Marked cards are sold before the new draw, so they are not carried into the next result.
		yield return StartCoroutine(this.sell());

		yield return StartCoroutine(Singleton<SummonsManager>.Instance.buyGacha());
		// A successful purchase moves the manager to its Request state. A failure returns to the
		// list with the current results.
		if (Singleton<SummonsManager>.Instance.IsLastBuyGachaOK)
		{
			Singleton<SummonsManager>.Instance.changeState(SummonsManager.eState.Request);
		}
		else
		{
			runRoutine(eRoutine.List.ToString());
		}
		yield break;
	}

	private IEnumerator routine_EditTeam()
	{
		yield return StartCoroutine(this.sell());

		// Opens deck editing with Summons as the scene to return to.
		Singleton<StaticUI>.Instance.transitionCardMenu(Param.Common.eCardMenu.EditDeck, Param.Common.eDeckType.Quest, SceneBase.eScene.Summons);
	}

	private IEnumerator routine_End()
	{
		yield return StartCoroutine(this.sell());
		runRoutine("MoveSummonsTop");
		yield break;
	}

	private IEnumerator routine_CardBig()
	{
		Param.Card.CardData data = null;
		GP.Instance.getCardData(last_select_card_.card_id, out data);
		Singleton<StaticUI>.Instance.openCardBigMenu();
		Param.User.UserCard card = new Param.User.UserCard();
		card.lv = 1;
		card.card_id = last_select_card_.card_id;
		yield return StartCoroutine(Singleton<StaticUI>.Instance.CardBig.play_pattern1(card));
		Singleton<StaticUI>.Instance.closeCardBigMenu();
		runRoutine(eRoutine.Detail.ToString());
		yield break;
	}

	private IEnumerator routine_MoveSummonsTop()
	{
		// A server round trip is made only when a new card was obtained or mission or present data
		// changed.
		bool is_connect = Singleton<SummonsManager>.Instance.IsGetNewCard || GP.Instance.IsUpdateMission || GP.Instance.IsUpdatePresent;
		if (is_connect)
		{
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);

			if (Singleton<SummonsManager>.Instance.IsGetNewCard)
			{
				yield return StartCoroutine(NetworkUtility.sendCardCompleteRate(GP.Instance.PlayerData));
				// The flag is cleared after the send, so the completion rate is sent once per new
				// card.
				Singleton<SummonsManager>.Instance.IsGetNewCard = false;
			}

			// On a network error the routine stops here without changing state.
			if (Main.IsLastNetworkError)
			{
				yield break;
			}

			yield return StartCoroutine(NetworkUtility.checkSendPresentMission());
			if (Main.IsLastNetworkError)
			{
				yield break;
			}

			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
		}

		// The panels are switched off around the fade-out before the manager returns to its Top
		// state.
		Singleton<SummonsManager>.Instance.setActivePanel(5, false);
		yield return StartCoroutine(Singleton<SummonsManager>.Instance.fadeOut());
		Singleton<SummonsManager>.Instance.setActivePanel(4, false);
		Singleton<SummonsManager>.Instance.setActivePanel(10, false);
		Singleton<SummonsManager>.Instance.changeState(SummonsManager.eState.Top);

		yield break;
	}

	private IEnumerator sell()
	{
		List<int> sell_cards = new List<int>();
		for (int i = 0; i < is_sell_.Length; i++)
		{
			// Collects the user card ids of entries marked but not yet sold. When none are marked,
			// no request is made.
			if (!is_sell_[i])
			{
				continue;
			}
			sell_cards.Add(GP.Instance.LastGachaResult[i].user_card_id);
		}

		if (sell_cards.Count > 0)
		{
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
			yield return StartCoroutine(NetworkUtility.sendSellUserCard(sell_cards, GP.Instance.PlayerData));
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);

			// Marks move to is_sold_ only after a request with no error. On failure they stay in
			// is_sell_ and are sent again the next time sell() runs.
			if (!Main.IsLastNetworkError && !Main.IsLastNetworkErrorStay)
			{
				for (int i = 0; i < is_sell_.Length; i++)
				{
					if (is_sell_[i])
					{
						is_sell_[i] = false;
						is_sold_[i] = true;
					}
				}
			}
		}
	}

	private void onClickMain(int id)
	{
		switch ((Menu_Main.eBtn)id)
		{
			// OK leaves the result screen and NG goes to team editing. Other main-menu buttons are
			// ignored.
			case Menu_Main.eBtn.OK:
				action_ = eAction.Back;
				break;
			case Menu_Main.eBtn.NG:
				action_ = eAction.EditTeam;
				break;
		}
	}

	private void onClickButton(int id)
	{
		last_select_button_id_ = id;

		action_ = eAction.Button;
	}

	private void onClickGacha(object card)
	{
		// A click object that is not a GachaResult leaves last_select_card_ null.
		this.last_select_card_ = card as Param.Gacha.GachaResult;

		action_ = eAction.SelectGacha;
	}

	private void onClickSummonButtons(int btn)
	{
		switch ((Menu_Summons_Buttons.eBtn)btn)
		{
			case Menu_Summons_Buttons.eBtn.one:
				// Both buttons trigger a retry and differ only in whether the next draw is
				// recorded as multi.
				Singleton<SummonsManager>.Instance.IsLastMultiGacha = false;
				action_ = eAction.Retry;
				break;

			case Menu_Summons_Buttons.eBtn.max:
				Singleton<SummonsManager>.Instance.IsLastMultiGacha = true;
				action_ = eAction.Retry;
				break;
		}
	}

	private void onClickCardBig(object card_id)
	{
		action_ = eAction.CardBig;
	}
}
