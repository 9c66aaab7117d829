/*
 * Drives the coliseum detail screen as a chain of coroutine routines. Start loads the coliseum's
 * stream assets if needed, opens detail panel 3 and may show a one-time middle bonus dialog.
 * Detail waits for a menu or deck-edit click, and Check confirms entry and syncs with the server
 * before handing off to manager state 2. The field action_ carries the click from the onClick and
 * onClickTeamEdit callbacks to the Detail polling loop. ColiseumManager.NowSetupParam is created
 * on demand and supplies the coliseum type that every step reads.
 */
using static Libs;
using System.Collections;
using UnityEngine;

public class ColiseumState_ColiseumDetail : StateBase
{
	/// <summary>
	/// Names passed to runRoutine as strings; each one used here matches a routine_ method below.
	/// </summary>
	private enum eRoutine
	{
		Start,
		Detail,
		Check,
		ChangeDeck,
		ChangeDeckWait
	}

	private enum eAction
	{
		Idle,
		OK,
		Cancel,
		ChangeDeck
	}

	/// <summary>
	/// Written by the click callbacks and polled by routine_Detail; Idle means no choice has been
	/// made yet.
	/// </summary>
	private eAction action_;

	protected override IEnumerator stateAction()
	{
		yield return null;
		runRoutine(eRoutine.Start.ToString());
	}

	protected override void endAction()
	{
		// Unsubscribes here as well as in routine_Detail, so leaving the state mid-wait does not
		// leave the handler attached to the shared main menu.
		Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClick;
		Singleton<ColiseumManager>.Instance.setActivePanel(3, false);
	}

	private IEnumerator createDetailMenu()
	{
		// Creates a default setup parameter when none exists, so the ColiseumType reads below have
		// an object to read from.
		if (ColiseumManager.NowSetupParam == null)
		{
			ColiseumManager.NowSetupParam = new ColiseumManager.SetupParam();
		}
		Param.Coliseum.ColiseumData col = GP.Instance.getColiseumData(ColiseumManager.NowSetupParam.ColiseumType);
		// Without coliseum data the routine ends before the panel is shown or the OK button state
		// is set.
		if (col == null)
		{
			yield break;
		}
		StreamAsset asset = GP.Instance.getStreamAsset(col.assetbundle_id);
		// Loads the bundle when it is missing or lacks this coliseum's mini banner, and waits for
		// the load before the menu is built.
		if (asset == null || asset.get(ResourcesPath.ASB.ColiseumMiniBanner(col.sub_assetbundle_id)) == null)
		{
			yield return StartCoroutine(GP.Instance.loadingStreamAssets(col.assetbundle_id, typeof(GameObject)));
		}
		Singleton<ColiseumManager>.Instance.setActivePanel(3, true);
		Singleton<ColiseumManager>.Instance.Menu_ColiseumDetail.setup(GP.Instance.NowColiseumInfo, ColiseumManager.NowSetupParam.ColiseumType, GP.Instance.PlayerData, onClickTeamEdit);
		// OK is enabled only when the cost check for this coliseum type passes.
		Singleton<StaticUI>.Instance.MainMenu.setEnableButton(Menu_Main.eBtn.OK, GP.Instance.isColiseumCostOK(ColiseumManager.NowSetupParam.ColiseumType));
	}

	private IEnumerator createMiddleBonusMenu()
	{
		if (ColiseumManager.NowSetupParam == null)
		{
			ColiseumManager.NowSetupParam = new ColiseumManager.SetupParam();
		}
		Param.Coliseum.ColiseumData col = GP.Instance.getColiseumData(ColiseumManager.NowSetupParam.ColiseumType);
		if (col == null)
		{
			yield break;
		}
		Param.Coliseum.ColiseumUserData userData = GP.Instance.NowColiseumInfo.getUserData((Param.Common.eColiseumType)col.coliseum_type);
		// Each guard ends the routine without a dialog: no user data, an is_middle_bonus of 0, or
		// a missing or empty bonus list means there is nothing to announce.
		if (userData == null)
		{
			yield break;
		}
		if (userData.is_middle_bonus == 0)
		{
			yield break;
		}
		if (col.middle_bonus_list == null)
		{
			yield break;
		}
		if (col.middle_bonus_list.Length <= 0)
		{
			yield break;
		}
		int coliseum_id = GP.Instance.NowColiseumInfo.coliseum_id;
		int coliseum_type = col.coliseum_type;
		// The dialog appears once per coliseum id and type; the flag is saved and written to local
		// storage right after the dialog closes, so later visits skip it.
		if (!GP.Instance.localSaveData.isShowMiddlePrize(coliseum_id, coliseum_type))
		{
			string msg = string.Empty;
			// While a scene transition is in progress, waits one frame before building the text.
			if (SceneBase.IsTransitScene)
			{
				yield return 0;
			}
			msg = getMiddlePrizeText((Param.Common.eMiddlePrizeStateType)userData.is_middle_bonus, col.middle_bonus_list);
			yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Check, GP.getMsg(1930000), msg, GP.getMsg(300), string.Empty));
			GP.Instance.localSaveData.saveShowMiddlePrize(coliseum_id, coliseum_type);
			GP.Instance.localSave();
		}
	}

	private IEnumerator routine_Start()
	{
		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.ColiseumDetail);
		// The detail menu is built before the manager's startState runs, and the middle bonus
		// dialog opens only after both, and only when the previous scene was BattleSelect.
		yield return StartCoroutine(createDetailMenu());
		yield return StartCoroutine(Singleton<ColiseumManager>.Instance.startState());
		if (SceneBase.Prev == SceneBase.eScene.BattleSelect)
		{
			yield return StartCoroutine(createMiddleBonusMenu());
		}
		runRoutine(eRoutine.Detail.ToString());
	}

	private IEnumerator routine_Detail()
	{
		// Subscribes on each visit and unsubscribes once a choice arrives, so returning here from
		// Check does not stack handlers.
		Singleton<StaticUI>.Instance.MainMenu.OnClick += onClick;
		action_ = eAction.Idle;
		while (action_ == eAction.Idle)
		{
			yield return null;
		}
		Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClick;
		// ChangeDeck opens the Coliseum deck editor with Coliseum as the return scene; Cancel goes
		// back to BattleSelect.
		switch (action_)
		{
		case eAction.OK:
			runRoutine(eRoutine.Check.ToString());
			break;
		case eAction.Cancel:
			SceneBase.startNextScene(SceneBase.eScene.BattleSelect, SceneBase.eFadeType.All);
			break;
		case eAction.ChangeDeck:
			Singleton<StaticUI>.Instance.transitionCardMenu(Param.Common.eCardMenu.EditDeck, Param.Common.eDeckType.Coliseum, SceneBase.eScene.Coliseum);
			break;
		}
	}

	private IEnumerator routine_Check()
	{
		if (GP.Instance.isColiseumEnterOK(ColiseumManager.NowSetupParam.ColiseumType, GP.Instance.NowColiseumInfo.coliseum_id))
		{
			// Entry is allowed, so confirmation is asked; NG returns to the Detail routine.
			yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Choice, GP.getMsg(308), GP.getMsg(1900016), GP.getMsg(300), GP.getMsg(301)));
			yield return new WaitForSeconds(0.1f);
			switch (Singleton<StaticUI>.Instance.DialogResult)
			{
			case StaticUI.eDialogResultType.OK:
				FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
				// On OK the card completion rate is recomputed and sent under the connecting
				// overlay, then the routine waits for the network to finish.
				GP.Instance.updateCardComplateRate();
				yield return StartCoroutine(NetworkUtility.sendCardCompleteRate(GP.Instance.PlayerData));
				FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
				while (!Main.IsDoneNetwork)
				{
					yield return 0;
				}
				// With no network error, the ErrorStay flag sends the player back to Detail;
				// otherwise the deck type is stored, panel 3 is hidden and the manager moves to
				// state 2.
				if (!Main.IsLastNetworkError)
				{
					if (Main.IsLastNetworkErrorStay)
					{
						runRoutine(eRoutine.Detail.ToString());
						break;
					}
					Singleton<ColiseumManager>.Instance.LastSelectDeckID = (int)getDeckType();
					Singleton<ColiseumManager>.Instance.setActivePanel(3, false);
					Singleton<ColiseumManager>.Instance.changeState(2, true);
				}
				break;
			case StaticUI.eDialogResultType.NG:
				runRoutine(eRoutine.Detail.ToString());
				break;
			}
		}
		else
		{
			// Entry is refused: the reason text is appended to the message, and whichever button
			// is pressed the Detail routine resumes.
			string enter_check_msg = GP.Instance.getColiseumEnterOKMsg(ColiseumManager.NowSetupParam.ColiseumType, GP.Instance.NowColiseumInfo.coliseum_id);
			yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Choice, GP.getMsg(308), GP.getMsg(1900015) + "\n" + enter_check_msg, GP.getMsg(300), GP.getMsg(301)));
			runRoutine(eRoutine.Detail.ToString());
		}
	}

	private Param.Common.eDeckType getDeckType()
	{
		// Leag_SP1 uses the ColiseumSP deck; every other type uses the regular Coliseum deck.
		if (ColiseumManager.NowSetupParam.ColiseumType == Param.Common.eColiseumType.Leag_SP1)
		{
			return Param.Common.eDeckType.ColiseumSP;
		}
		return Param.Common.eDeckType.Coliseum;
	}

	/// <summary>
	/// Builds the text from the first prize only. Slots 0 and 1 first take the judge bounds, then
	/// the condition text picked by judge type and the success or failure text, and message 1930001
	/// is fetched last. Example: Winning with lower and upper both 3 sets only slot 0 to 3 and
	/// picks 1930020; with 3 and 5 it also sets slot 1 to 5 and picks 1930021.
	/// </summary>
	private string getMiddlePrizeText(Param.Common.eMiddlePrizeStateType state, Param.Coliseum.ColiseumMiddlePrize[] prize_list)
	{
		if (prize_list == null || prize_list.Length <= 0)
		{
			return string.Empty;
		}
		string text = string.Empty;
		Param.Coliseum.ColiseumMiddlePrize prize = prize_list[0];
		bool flag = prize.judge_lower_val == prize.judge_upper_val;
		UserCtrlCodeStore.Instance.setUserCtrlCode(0, prize.judge_lower_val);
		if (!flag)
		{
			UserCtrlCodeStore.Instance.setUserCtrlCode(1, prize.judge_upper_val);
		}
		string text2 = string.Empty;
		int format_msg_id = 0;
		// A judge type outside these cases leaves format_msg_id at 0.
		switch ((Param.Common.eMiddlePrizeJudgeType)prize.coliseum_bonus_judge_type)
		{
		case Param.Common.eMiddlePrizeJudgeType.Winning:
			format_msg_id = ((!flag) ? 1930021 : 1930020);
			break;
		case Param.Common.eMiddlePrizeJudgeType.Losing:
			format_msg_id = ((!flag) ? 1930023 : 1930022);
			break;
		case Param.Common.eMiddlePrizeJudgeType.Damage:
			format_msg_id = ((!flag) ? 1930025 : 1930024);
			break;
		case Param.Common.eMiddlePrizeJudgeType.TotalDamage:
			format_msg_id = ((!flag) ? 1930027 : 1930026);
			break;
		case Param.Common.eMiddlePrizeJudgeType.Rank:
			format_msg_id = ((!flag) ? 1930029 : 1930028);
			break;
		case Param.Common.eMiddlePrizeJudgeType.WinCount:
			format_msg_id = ((!flag) ? 1930031 : 1930030);
			break;
		case Param.Common.eMiddlePrizeJudgeType.LoseCount:
			format_msg_id = ((!flag) ? 1930033 : 1930032);
			break;
		}
		text2 = GP.getMsg(format_msg_id);
		string value = string.Empty;
		// Success picks 1930002; any other state picks 1930003.
		value = ((state != Param.Common.eMiddlePrizeStateType.Success) ? GP.getMsg(1930003) : GP.getMsg(1930002));
		UserCtrlCodeStore.Instance.setUserCtrlCode(0, text2);
		UserCtrlCodeStore.Instance.setUserCtrlCode(1, value);
		text += GP.getMsg(1930001);
		return text;
	}

	private void onClick(int select_id)
	{
		// Only OK and NG are mapped; other button ids leave action_ unchanged.
		switch ((Menu_Main.eBtn)select_id)
		{
		case Menu_Main.eBtn.OK:
			action_ = eAction.OK;
			break;
		case Menu_Main.eBtn.NG:
			action_ = eAction.Cancel;
			break;
		}
	}

	private void onClickTeamEdit(int select_id)
	{
		// Passed to the detail menu's setup; only the Card button of the mini deck requests a deck
		// change.
		Menu_CardMiniDeck.eBtn eBtn = (Menu_CardMiniDeck.eBtn)select_id;
		if (eBtn == Menu_CardMiniDeck.eBtn.Card)
		{
			action_ = eAction.ChangeDeck;
		}
	}
}
