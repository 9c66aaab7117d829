/*
 * Main state of the battle result screen. stateAction prepares the total panel, adds raid-boss
 * bonus cards to the drop list, waits for the result presentation and any tutorial or raid-boss
 * navigation, then enables the main menu buttons and hands control to routine_Wait. The routines
 * talk to the UI through action_: callbacks such as onClick, onClickDetailCB and onSelectCard set
 * it, while each routine resets it to Idle and polls every frame until it changes. Routines chain
 * by passing an eRoutine name to runRoutine, and each eRoutine name has a routine_ method with the
 * same suffix.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Param;
using RaidBoss = Param.RaidBoss;

public class BattleResultState_Main : StateBase
{
    /// <summary>
    /// Idle is the polling value: every wait loop runs until a callback replaces it.
    /// </summary>
    enum eAction
    {
        Idle,

        OK,
        Cancel,
        Sale,
        Retry,
        Detail,
    }

    enum eRoutine
    {
        Wait,
        Detail,
        CardBig,
        Sale,
    }

    eAction			action_;
    
    /// <summary>
    /// Set by onSelectCard, read by the Detail, CardBig and Sale routines, and cleared by Sale.
    /// </summary>
    Param.Quest.QuestDropCard					last_select_card_;
	/// <summary>
	/// MAX marks "no choice yet" in retryQuest; a value of 0 is treated as declining and returns to
	/// Wait.
	/// </summary>
	Param.Common.eItemType						last_click_mp_item_type_;

	/// <summary>
	/// Assigned the same list object as BattleResult.drop_cards, so removals in routine_Sale also
	/// change the stored result.
	/// </summary>
	List<Param.Quest.QuestDropCard> card_list_ = new List<Param.Quest.QuestDropCard>();
	

    protected override IEnumerator stateAction() {
		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.BattleResult);
        Singleton<BattleResultManager>.Instance.setActivePanel((int)BattleResultManager.ePanel.Total, true);
        // Menu_Total stays null unless the Total panel's component was attached by the activation
        // above.
        if (Singleton<BattleResultManager>.Instance.Menu_Total != null)
        {
            if (BattleManager.BattleSetupParam.quest_data != null)
            {
                Param.Quest.QuestData que = null;
                GP.Instance.getQuestData(BattleManager.BattleSetupParam.quest_data.quest_id, out que);
                // Passes the quest's MP cost to the total menu.
                Singleton<BattleResultManager>.Instance.Menu_Total.setUseRetryMP(que.use_cost);
            }
            Singleton<BattleResultManager>.Instance.Menu_Total.OnSelectCard = onSelectCard;
        }
		Param.User.User player = GP.Instance.PlayerData;
		Param.User.User prev_user = GP.Instance.PrevUserMasterData;
		// Without a pre-battle snapshot, the same user object is passed as both the previous and
		// the current user.
		if(prev_user == null) prev_user = GP.Instance.PlayerData;
		BattleResultManager.ResultData result = GP.Instance.BattleResult;
        yield return null;


		// The buttons stay disabled through the presentation and tutorial, and are enabled again
		// only after onClick is subscribed.
		Singleton<StaticUI>.Instance.MainMenu.setEnableButton(Menu_Main.eBtn.OK, false);
		Singleton<StaticUI>.Instance.MainMenu.setEnableButton(Menu_Main.eBtn.NG, false);
		Singleton<StaticUI>.Instance.MainMenu.setEnableButton(Menu_Main.eBtn.Next, false);



        // Activated first so Menu_LevelUP is attached before it is passed to the total menu's
        // setup.
        Singleton<BattleResultManager>.Instance.setActivePanel((int)BattleResultManager.ePanel.LevelUP, true);
        Menu_BattleResultLevelup levelup = Singleton<BattleResultManager>.Instance.Menu_LevelUP;


        //要請バトル報酬に、味方ドロップ報酬カードを加える
        if (GP.Instance.LastRaidBossBonus != null)
        {
            foreach (var itr in GP.Instance.LastRaidBossBonus)
            {
                // Only entries with present_type 1 become drop cards, and they carry only card_id;
                // because this appends to the stored result, running stateAction again would add
                // them again.
                if (itr.present_type == 1)
                {
					Param.Quest.QuestDropCard drop_card = new Param.Quest.QuestDropCard();
					drop_card.card_id = itr.present_value;
                    GP.Instance.BattleResult.drop_cards.Add( drop_card );
				}
			}
		}
		card_list_ 			= GP.Instance.BattleResult.drop_cards;
        // The state does not continue until the total menu's setup coroutine has finished.
        yield return StartCoroutine(Singleton<BattleResultManager>.Instance.Menu_Total.setup(GP.Instance.BattleResult, prev_user, player, levelup));


		// Tutorial phases 3 and 5 each play one navigation event and wait until it stops playing.
		switch (Tutorial.TutorialManager.getNowMainPhase()) {
		case Tutorial.eMainPhase.Phase3:
			Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7362);
			while (Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing)
			{
				yield return null;
			}
			break;
		case Tutorial.eMainPhase.Phase5:
			Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7561);
			while (Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing)
			{
				yield return null;
			}
			break;
		}


		// Removed again in endAction, so each entry into the state adds one handler.
		Singleton<StaticUI>.Instance.MainMenu.OnClick += onClick;

		Singleton<StaticUI>.Instance.MainMenu.setEnableButton(Menu_Main.eBtn.OK,   true);
		Singleton<StaticUI>.Instance.MainMenu.setEnableButton(Menu_Main.eBtn.NG,   true);
		Singleton<StaticUI>.Instance.MainMenu.setEnableButton(Menu_Main.eBtn.Next, true);

		// Waits one frame, then shows a check dialog and waits for it to close.
		if (GP.Instance.BattleResult.is_exists_send_present) {
			yield return null;
			yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Check, GP.getMsg(308), GP.getMsg(1310025), GP.getMsg(300), string.Empty));
		}

        if (BattleManager.IsLastBattleRaidboss && BattleManager.BattleSetupParam.raidboss_info != null)
        {
            //要請クリア/失敗のナビ
            int base_id = Singleton<StaticUI>.Instance.NaviCharaManager.baseFactionEventID((Param.Common.eFaction)GP.Instance.PlayerData.user_faction);
            int navi_event_id = 0;
            RaidBoss.RaidBossBonusData[] bonuss = null;
            bool is_your_discovery = BattleManager.BattleSetupParam.raidboss_info.user_id == GP.Instance.PlayerData.user_id;
            // A win gives 5005 when the player discovered the boss and 5006 otherwise, and passes
            // the bonus list; a loss gives 5003, or 5011 when the last API result is positive, and
            // leaves bonuss null.
            if (GP.Instance.BattleResult.is_win)
            {
                navi_event_id = is_your_discovery ? 5005 : 5006;
                bonuss = GP.Instance.LastRaidBossBonus;
            } else {
                navi_event_id = 5003;
                if (GP.Instance.APIResult != null && GP.Instance.APIResult.api_result > 0)
                {
                    navi_event_id = 5011;
                }
            }

            yield return StartCoroutine(GP.Instance.playRaidbossBonusProduct(
                navi_event_id,
                bonuss,
                onCreateRaidbossDetail, 
                onDeleteRaidbossDetail,
                BattleManager.BattleSetupParam.raidboss_info.raid_boss_unique_id
                ));
        }

        // stateAction ends here; user input is handled from routine_Wait on.
        runRoutine(eRoutine.Wait.ToString());
    }

    /// <summary>
    /// Code 0 opens the raid-boss item detail and code 1 opens the card detail; any other code
    /// returns null. Both menus are returned as Menu_Shop_CrystalItemDetail, so both must derive
    /// from it.
    /// </summary>
    Menu_Shop_CrystalItemDetail onCreateRaidbossDetail(int code)
    {
        Menu_Shop_CrystalItemDetail detail = null;
        switch(code)
        {
            case 0:
                Singleton<BattleResultManager>.Instance.setActivePanel((int)BattleResultManager.ePanel.Raidboss_ItemDetail, true);
                detail = Singleton<BattleResultManager>.Instance.Menu_RaidBoss_ItemDetail;
                break;
            case 1:
                Singleton<BattleResultManager>.Instance.setActivePanel((int)BattleResultManager.ePanel.Raidboss_CardDetail, true);
                detail = Singleton<BattleResultManager>.Instance.Menu_RaidBoss_CardDetail;
                break;
        }
        return detail;
    }

    void onDeleteRaidbossDetail()
    {
        // Both detail panels are closed whichever one was opened.
        Singleton<BattleResultManager>.Instance.setActivePanel((int)BattleResultManager.ePanel.Raidboss_ItemDetail, false);
        Singleton<BattleResultManager>.Instance.setActivePanel((int)BattleResultManager.ePanel.Raidboss_CardDetail, false);
    }

    protected override void endAction()
    {
		Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClick;
    }

    public override void onRecvMessage(StateMessage msg)
    {
    }

    /// <summary>
    /// OK leads to transQuest, Retry to retryQuest and Detail to routine_Detail; any other action
    /// ends this routine without chaining to another.
    /// </summary>
    IEnumerator routine_Wait()
    {
        action_ = eAction.Idle;
        while (action_ == eAction.Idle) {
            yield return null;
        }

        switch (action_) {
        case eAction.OK:		yield return StartCoroutine(transQuest());	break;
        case eAction.Retry:		yield return StartCoroutine(retryQuest());	break;
        case eAction.Detail:	runRoutine(eRoutine.Detail.ToString());		break;
        }
    }

    IEnumerator routine_Detail()
    {
        Singleton<BattleResultManager>.Instance.setActivePanel((int)BattleResultManager.ePanel.CardDetail, true);

        Singleton<BattleResultManager>.Instance.Menu_CardDetail.OnClickCB = onClickDetailCB;

        // The detail menu takes a gacha result, so the selected drop card's ids are copied into a
        // temporary one.
        var temp_result = new Param.Gacha.GachaResult();
        temp_result.card_id = last_select_card_.card_id;
        temp_result.user_card_id = last_select_card_.user_card_id;
        Singleton<BattleResultManager>.Instance.Menu_CardDetail.setup(temp_result);

        // action_ is still Detail when this routine starts from Wait, so without this reset the
        // loop below would exit at once.
        action_ = eAction.Idle;
        while (action_ == eAction.Idle)
        {
            yield return null;
        }

        Singleton<BattleResultManager>.Instance.setActivePanel((int)BattleResultManager.ePanel.CardDetail, false);

        switch (action_)
        {
            case eAction.OK:            runRoutine(eRoutine.Wait.ToString()); break;
            case eAction.Cancel:        runRoutine(eRoutine.Wait.ToString()); break;
            // Sale goes to routine_Sale and Detail goes to routine_CardBig; OK, Cancel and Retry
            // return to Wait.
            case eAction.Sale:          runRoutine(eRoutine.Sale.ToString()); break;
            case eAction.Retry:         runRoutine(eRoutine.Wait.ToString()); break;
            case eAction.Detail:        runRoutine(eRoutine.CardBig.ToString()); break;
        }
    }

    IEnumerator routine_CardBig()
    {
        Singleton<StaticUI>.Instance.openCardBigMenu();
        // The enlarged view uses a default user card built only from the card id.
        Param.User.UserCard card = GP.Instance.createDefaultUserCard(last_select_card_.card_id);
        yield return StartCoroutine(
            Singleton<StaticUI>.Instance.CardBig.play_pattern1(card)
            );
        Singleton<StaticUI>.Instance.closeCardBigMenu();
        // Returning to Detail rebuilds the detail panel for the same selected card.
        runRoutine(eRoutine.Detail.ToString() ); 
    }

	/// <summary>
	/// Shows the connecting indicator for half a second, then refreshes the total menu with the
	/// shortened list; no request is sent from this routine.
	/// </summary>
	IEnumerator routine_Sale()
    {
		if(card_list_ != null){
			Param.Quest.QuestDropCard drop_card = last_select_card_;
			// List.Remove drops only the first matching entry and does nothing if the card is
			// absent.
			card_list_.Remove( last_select_card_ );
			FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, true );
			yield return new WaitForSeconds(0.5f);
			FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, false );
            Singleton<BattleResultManager>.Instance.Menu_Total.updateCards( card_list_ );
		}
		// Cleared so that opening another detail needs a new selection.
		last_select_card_ = null;
        runRoutine(eRoutine.Wait.ToString() );
    }

    /// <summary>
    /// Coliseum modes return to the coliseum in Normal mode; every other mode clears the saved
    /// quest, then goes to the world map in tutorial phases 3 and 5, or to moveQuestScene
    /// otherwise.
    /// </summary>
    IEnumerator transQuest()
    {
		switch( BattleManager.BattleSetupParam.mode )
        {
		case BattleManager.eMode.ColiseumPvP:
		case BattleManager.eMode.ColiseumGhost:
			ColiseumManager.NowSetupParam.Mode = ColiseumManager.eMode.Normal;
			SceneBase.startNextScene(SceneBase.eScene.Coliseum, SceneBase.eFadeType.All);
			break;
		default:
			// The phase is read before saveQuest is called.
			Tutorial.eMainPhase prev_phase = Tutorial.TutorialManager.getNowMainPhase();
			ACSaveDataUtil.saveQuest(null);
			if(prev_phase == Tutorial.eMainPhase.Phase3 || prev_phase == Tutorial.eMainPhase.Phase5) {
				switch (prev_phase) {
				case Tutorial.eMainPhase.Phase3:
					QuestManager.NowSetupParam = new QuestManager.SetupParam();
					QuestManager.NowSetupParam.mode = QuestManager.eMode.World;
					SceneBase.startNextScene(SceneBase.eScene.Quest, SceneBase.eFadeType.All);
					break;
				case Tutorial.eMainPhase.Phase5:
					QuestManager.NowSetupParam = new QuestManager.SetupParam();
					QuestManager.NowSetupParam.mode = QuestManager.eMode.World;
					SceneBase.startNextScene(SceneBase.eScene.Quest, SceneBase.eFadeType.All);
					break;
				}
			} else {
				moveQuestScene();
			}
			break;
		}
        yield break;
    }

	/// <summary>
	/// クエスト選択シーンへ戻る動作を行う.
	/// @note 要請バトルの場合は要請一覧に戻る
	/// </summary>
	void moveQuestScene()
	{
		if(RaidBossManager.Mode == RaidBossManager.eMode.RaidList)
		{
			SceneBase.startNextScene(SceneBase.eScene.RaidBoss, SceneBase.eFadeType.All);
		}
		else
		{
			QuestManager.NowSetupParam = new QuestManager.SetupParam();
			QuestManager.NowSetupParam.mode    = QuestManager.eMode.Area;
			QuestManager.NowSetupParam.area_id = BattleManager.BattleSetupParam.area_id;
			SceneBase.startNextScene(SceneBase.eScene.Quest, SceneBase.eFadeType.All);
		}
	}

    /// <summary>
    /// With no quest data, control returns to Wait. If the quest is not found, the MP loop and
    /// quest start are skipped and the Battle scene starts directly.
    /// </summary>
    IEnumerator retryQuest()
    {
		if (BattleManager.BattleSetupParam.quest_data == null) {
			runRoutine(eRoutine.Wait.ToString());
			yield break;
		}
		int quest_id = BattleManager.BattleSetupParam.quest_data.quest_id;
		Param.Quest.QuestData que=null;
		GP.Instance.getQuestData(quest_id, out que);
		if (que != null)
        {
			bool is_return=false;
			// The loop checks MP again after each recovery; for example, with a cost of 10 and 4
			// MP it repeats until MP reaches 10 or the user declines, or a network error ends it.
			while(que.use_cost>GP.Instance.PlayerData.user_mp)
            {
				if( GP.Instance.isExistsMPBottle() ) {
					yield return StartCoroutine(Singleton<StaticUI>.Instance.openMPDialog(onClickMPBottle, Menu_MPDialog.eType.System));

					// onClickMPBottle replaces MAX with the dialog's last clicked item, which ends
					// the wait below.
					last_click_mp_item_type_ = Param.Common.eItemType.MAX;
					while(last_click_mp_item_type_ == Param.Common.eItemType.MAX ) {
						yield return null;
					}

					Singleton<StaticUI>.Instance.closeMPDialog();
					yield return null;
					if(last_click_mp_item_type_ == 0) {
						is_return=true;
					}
					else {
                        // アイテムを使う
                        FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
                        yield return StartCoroutine(NetworkUtility.sendUseItem(last_click_mp_item_type_));
                        FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
						// A failed item request leaves the loop and returns to Wait.
						if( Main.IsLastNetworkError ) {
							is_return=true;
						}
					}
				}
                else
                {
                    UserCtrlCodeStore.Instance.setUserCtrlCode(0, 1);
                    UserCtrlCodeStore.Instance.setUserCtrlCode(1, que.use_cost);
					// Confirming runs MP recovery and checks MP again; any other answer returns to
					// Wait.
					yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Choice, GP.getMsg(1800023), GP.getMsg(1800022), GP.getMsg(300), GP.getMsg(301)));
					if (Singleton<StaticUI>.Instance.DialogResult == StaticUI.eDialogResultType.OK) {
						yield return StartCoroutine(Singleton<Main>.Instance.playMPRecovery());
						if( Main.IsLastNetworkError ) {
							is_return=true;
						}
					}
					else {
						is_return=true;
					}
				}
				if(is_return) {
					break;
				}
			}
			if(is_return) {
                runRoutine(eRoutine.Wait.ToString() );
				yield break;
			}

            // クエストスタート
            yield return StartCoroutine(NetworkUtility.sendQuestStart(quest_id, (int)Tutorial.TutorialManager.getNowMainPhase()));
			// The scene changes to battle only if the start request succeeded.
			if( Main.IsLastNetworkError ) {
                runRoutine(eRoutine.Wait.ToString());
				yield break;
			}
		}
        SceneBase.startNextScene(SceneBase.eScene.Battle, SceneBase.eFadeType.All);
    }
    
    /// <summary>
    /// OK and Next both mean leaving the result screen; NG means retrying.
    /// </summary>
    void onClick(int select_id)
    {
        switch((Menu_Main.eBtn)select_id)
        {
        case Menu_Main.eBtn.OK:		action_ = eAction.OK;		break;
        case Menu_Main.eBtn.NG:		action_ = eAction.Retry;	break;
        case Menu_Main.eBtn.Next:	action_ = eAction.OK;		break;
        }
    }

    void onClickDetailCB(int select_id)
    {
        switch ((Menu_Summons_ResultDetail.eBtn)select_id)
        {
        case Menu_Summons_ResultDetail.eBtn.detail:		action_ = eAction.Detail;	break;
		case Menu_Summons_ResultDetail.eBtn.sell:		action_ = eAction.Sale;		break;
        case Menu_Summons_ResultDetail.eBtn.end:        action_ = eAction.OK;		break;
        }
    }

    /// <summary>
    /// An object that is not a QuestDropCard sets last_select_card_ to null and leaves action_
    /// unchanged.
    /// </summary>
    void onSelectCard(object o)
    {
        last_select_card_ = o as Param.Quest.QuestDropCard;
        if (last_select_card_ != null) {
            action_ = eAction.Detail;
        }
    }

    void onClickMPBottle(int btn_id)
    {
        // btn_id is ignored; the choice is read from the MP dialog itself.
        last_click_mp_item_type_ = Singleton<StaticUI>.Instance.MPDialog.LastClickItem;
    }
}
