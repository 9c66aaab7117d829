/*
 * Runs the top screen of the card list as a state: it fills the list with every card from GP, then
 * waits on the shared action_ field while button and card callbacks change it. A card click starts
 * a routine that slides out whichever detail window is drawn and opens either the plain detail
 * popup or the pocket detail popup. From there the player can view the big card, send a unit into
 * the pocket, choose among several units on the unit-select panel, or resummon. The close, network
 * and resummon flows hand control back to routine_Wait, and the Next button leaves for the Quest
 * scene.
 */
using UnityEngine;
using System.Collections;

/*==========================================================================================
 * Created:2014/09/10
 * Outline:カードリストメニュー TOP
 *=========================================================================================*/
public class CardListState_Top : StateBase
{
	/// <summary>
	/// Shared progress flag. Polling loops in stateAction and in the routines keep spinning while
	/// it holds their own value, and callbacks such as onClick and onClickCard end a loop by
	/// overwriting it.
	/// </summary>
	enum eAction
	{
		Idle,
		OK,
		Wait,
		DetailPopup,
		DetailPocketPopup,
	};
	
	/// <summary>
	/// Starts at Idle so the main loop in stateAction waits. When onClickCard moves it to a popup
	/// value, that loop ends with no matching case in its switch, so stateAction finishes and the
	/// routines carry on alone.
	/// </summary>
	eAction action_ = eAction.Idle;

	//カード詳細アクション用
	int     select_card_id = 0;
	///////////////////////////////////////////
	
	public CardListState_Top ()
	{
	}
	
	///////////////////////////////////////////

	enum eRoutine
	{
		/// <summary>
		/// Each name is passed as a string to runRoutine and matches a routine_ method in this
		/// class, for example Wait and routine_Wait.
		/// </summary>
		Wait,
		CardDetailPocketPopup,
		CardDetailPopup,
		ReSummon,
		ReSummonPopup,
		UnitWait,
		UnitSelect,
		UnitInPocket,
	};

	protected override IEnumerator stateAction ()
	{
		// Until the UnitList one-shot tutorial has been seen, input stays off through setup and
		// fade-in, and it is turned back on just before the tutorial event plays.
		if (GP.Instance.localSaveData.isAlreadyOneShotTutorial((int)Tutorial.eOneShot.UnitList) == false) {
			Input.enable = false;
		}

		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.CardListTop);
		// Hooked with +=, so endAction must remove it; otherwise each entry into this state would
		// add another onClick handler.
		Singleton<StaticUI>.Instance.MainMenu.OnClick += this.onClick;
		
		//PanelCtrl
		Singleton<CardListManager>.Instance.setActivePanel ((int)CardListManager.ePanel.LastMenu,true);
		
		//カードリストのGET
		int[] card_id_array = GP.Instance.getAllCardID(true);
		// card_data is parallel to card_id_array: entry i holds the data fetched for id i, and
		// both arrays go to Menu_Top.Setup together. An empty id list gives two empty arrays.
		Param.Card.CardData[] card_data = new Param.Card.CardData[card_id_array.Length];
		for (int i=0;i<card_id_array.Length;i++){
			GP.Instance.getCardData(card_id_array[i],out card_data[i]);
		}
		// The completion rate is refreshed here and again after each successful pocket send or
		// resummon.
		GP.Instance.updateCardComplateRate ();

		//Menu
		Singleton<CardListManager>.Instance.Menu_Top.Setup(card_data,card_id_array);
		Singleton<CardListManager>.Instance.Menu_Top.OnClickCardCB = onClickCard;
		
		//アクション
		action_ = eAction.Idle;
		
		// The checkbox callback is registered only after one frame has passed since
		// Menu_Top.Setup; routine_UnitSelect removes it again before leaving this screen.
		yield return null;

		//ここでカードのコールバックを登録
		Singleton<CardListManager>.Instance.Menu_Top.setCheckBoxCollBack(true);
		
		//フェードイン
		if(Singleton<CardListManager>.Instance.isMenuTopFadeInFlg)
			yield return CoroutinePlayer.Instance.StartCoroutine(FadeSystem.Instance.fadeIn(FadeSystem.eType.Global));
		
		// The flag is set by ChangeCardListTop in the unit-select state after its fade-out, so the
		// global fade-in runs only when returning from there. Clearing it stops a later entry from
		// fading in again.
		Singleton<CardListManager>.Instance.isMenuTopFadeInFlg = false;

		if (GP.Instance.localSaveData.isAlreadyOneShotTutorial((int)Tutorial.eOneShot.UnitList) == false) {
			// One second passes after the fade-in before the tutorial's first event ID is fetched
			// and played.
			yield return new WaitForSeconds (1);
			
			int play_event_id = Singleton<StaticUI>.Instance.NaviCharaManager.getTutorialFirstEventID(Tutorial.eOneShot.UnitList);
			Input.enable = true;
			yield return Singleton<StaticUI>.Instance.StartCoroutine (Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialFirstSceneEvent (play_event_id, Tutorial.eOneShot.UnitList));
		}

		//メインループ
		while(action_==eAction.Idle)
		{
			yield return null;
		}
		
		// Only OK, set by the Next button, leaves the screen here. A popup value set by
		// onClickCard falls through, and the state coroutine simply ends.
		switch(action_)
		{
		case eAction.OK:
			SceneBase.startNextScene (SceneBase.eScene.Quest, SceneBase.eFadeType.All);	//味方選択へ
			break;
		}
	}

	protected override void endAction ()
	{
		Singleton<StaticUI>.Instance.MainMenu.OnClick -= this.onClick;
	}
	

	///////////////////////////////////////////
	public override void onRecvMessage (StateMessage msg)
	{
	}
	
	/////////////////////////////

	/* RoutineStart *///////////////////
	
	//CardDetailPopUp表示
	IEnumerator routine_CardDetailPopup(){
		// Claiming action_ here makes onClick treat Next as closing this popup (Wait) rather than
		// leaving the scene.
		action_ =eAction.DetailPopup;
		
		// If the pocket popup is still drawn, that window slides out in the direction opposite to
		// DetailOpenAnim, and the detail window's own exit tween is skipped. Example: MoveInLeft
		// with the pocket popup shown plays MoveOutRight on Menu_DetailPocket only. After
		// openDetailPopup, DetailOpenAnim is Open, so no branch tweens.
		bool is_local_anim_flg = true;
		//表示中であればアニメーションさせる
		if(Singleton<CardListManager>.Instance.isDetailPocketPopupDraw){
			if(Singleton<CardListManager>.Instance.DetailOpenAnim == CardListManager.eTweenAnim.MoveInLeft){
				yield return CoroutinePlayer.Instance.StartCoroutine(Singleton<CardListManager>.Instance.Menu_DetailPocket.detailPlayTween(CardListManager.eTweenAnim.MoveOutRight));
			}else if(Singleton<CardListManager>.Instance.DetailOpenAnim == CardListManager.eTweenAnim.MoveInRight){
				yield return CoroutinePlayer.Instance.StartCoroutine(Singleton<CardListManager>.Instance.Menu_DetailPocket.detailPlayTween(CardListManager.eTweenAnim.MoveOutLeft));
			}
			is_local_anim_flg = false;
		}
		showPopup(CardListManager.ePanel.DetailPocketPopup , false);
		
		if(Singleton<CardListManager>.Instance.DetailOpenAnim == CardListManager.eTweenAnim.MoveInLeft && is_local_anim_flg){
			yield return CoroutinePlayer.Instance.StartCoroutine(Singleton<CardListManager>.Instance.Menu_Detail.detailPlayTween(CardListManager.eTweenAnim.MoveOutRight));
		}else if(Singleton<CardListManager>.Instance.DetailOpenAnim == CardListManager.eTweenAnim.MoveInRight && is_local_anim_flg){
			yield return CoroutinePlayer.Instance.StartCoroutine(Singleton<CardListManager>.Instance.Menu_Detail.detailPlayTween(CardListManager.eTweenAnim.MoveOutLeft));
		}
		
		// The isDetailPopupDraw flag set through showPopup here is what
		// routine_CardDetailPocketPopup reads to choose its slide-out.
		showPopup(CardListManager.ePanel.DetailPopup , true);

		Singleton<CardListManager>.Instance.Menu_Detail.setWindowScale(new Vector3(1.0f,1.0f,1.0f));
		// Setup gets the card stored by onClickCard, onClickUnitWait or onClickReSummon, together
		// with the current DetailOpenAnim.
		Singleton<CardListManager>.Instance.Menu_Detail.Setup(select_card_id,CardListManager.Instance.DetailOpenAnim);
		Singleton<CardListManager>.Instance.Menu_Detail.OnClickCloseCB = onClickDetailClose;
		Singleton<CardListManager>.Instance.Menu_Detail.OnClickExpansionCB = onClickExpansion;
		Singleton<CardListManager>.Instance.Menu_Detail.OnClickUnitWaitCB = onClickUnitWait;

		// Waits until a callback changes action_. Next sets Wait, and another card click sets the
		// value of the popup it opens.
		while(action_ == eAction.DetailPopup){
			yield return null;
		}
		
		switch(action_){
		case eAction.Wait:
			/* ４つ窓の描画をしまう処理 */
			yield return CoroutinePlayer.Instance.StartCoroutine(Singleton<CardListManager>.Instance.Menu_Detail.detailPlayTween(CardListManager.eTweenAnim.Close));
			//ローカルの描画もしまう
			showPopup(CardListManager.ePanel.DetailPopup , false);
			
			runRoutine(eRoutine.Wait.ToString());
			break;
		}

		yield break;
	}
	
	/// <summary>
	/// Hub that the close, network and resummon flows return to. It holds action_ at Wait until
	/// Next sets OK, which moves to the Quest scene, or until a card click starts a popup routine,
	/// which leaves the switch with nothing to do.
	/// </summary>
	IEnumerator routine_Wait ()
	{
		action_ = eAction.Wait;
		
		while(action_ == eAction.Wait)
		{
			yield return null;
		}
		
		switch(action_){
		case eAction.OK:
			SceneBase.startNextScene (SceneBase.eScene.Quest, SceneBase.eFadeType.All);	//味方選択へ
			break;
		}
	}
	
	//CardDetailPocketPopup表示
	IEnumerator routine_CardDetailPocketPopup ()
	{
		// Mirror of routine_CardDetailPopup with the two windows swapped. A drawn plain detail
		// popup slides out instead, and the pocket window gets the resummon callback in place of
		// the unit-wait callback.
		action_ = eAction.DetailPocketPopup;
		
		bool is_local_anim_flg = true;
		//表示中であればアニメーションさせる
		if(CardListManager.Instance.isDetailPopupDraw){
			if(CardListManager.Instance.DetailOpenAnim == CardListManager.eTweenAnim.MoveInLeft){
				yield return CoroutinePlayer.Instance.StartCoroutine(Singleton<CardListManager>.Instance.Menu_Detail.detailPlayTween(CardListManager.eTweenAnim.MoveOutRight));
			}else if(CardListManager.Instance.DetailOpenAnim == CardListManager.eTweenAnim.MoveInRight){
				yield return CoroutinePlayer.Instance.StartCoroutine(Singleton<CardListManager>.Instance.Menu_Detail.detailPlayTween(CardListManager.eTweenAnim.MoveOutLeft));
			}
			is_local_anim_flg = false;
		}
		showPopup(CardListManager.ePanel.DetailPopup , false);
		
		if(Singleton<CardListManager>.Instance.DetailOpenAnim == CardListManager.eTweenAnim.MoveInLeft && is_local_anim_flg){
			yield return CoroutinePlayer.Instance.StartCoroutine(Singleton<CardListManager>.Instance.Menu_DetailPocket.detailPlayTween(CardListManager.eTweenAnim.MoveOutRight));
		}else if(Singleton<CardListManager>.Instance.DetailOpenAnim == CardListManager.eTweenAnim.MoveInRight && is_local_anim_flg){
			yield return CoroutinePlayer.Instance.StartCoroutine(Singleton<CardListManager>.Instance.Menu_DetailPocket.detailPlayTween(CardListManager.eTweenAnim.MoveOutLeft));
		}
		
		showPopup(CardListManager.ePanel.DetailPocketPopup , true);

		Singleton<CardListManager>.Instance.Menu_DetailPocket.setWindowScale(new Vector3(1.0f,1.0f,1.0f));
		Singleton<CardListManager>.Instance.Menu_DetailPocket.Setup(select_card_id,CardListManager.Instance.DetailOpenAnim);
		Singleton<CardListManager>.Instance.Menu_DetailPocket.OnClickCloseCB = onClickDetailClose;
		Singleton<CardListManager>.Instance.Menu_DetailPocket.OnClickExpansionCB = onClickExpansion;
		Singleton<CardListManager>.Instance.Menu_DetailPocket.OnClickReSummonCB = onClickReSummon;
		
		// Waits until a callback moves action_ off DetailPocketPopup.
		while(action_ == eAction.DetailPocketPopup)
		{
			yield return null;
		}
		
		switch(action_){
		case eAction.Wait:
			/* ４つ窓の描画をしまう処理 */
			yield return CoroutinePlayer.Instance.StartCoroutine(Singleton<CardListManager>.Instance.Menu_DetailPocket.detailPlayTween(CardListManager.eTweenAnim.Close));
			//ローカルの描画もしまう
			showPopup(CardListManager.ePanel.DetailPopup , false);
			
			runRoutine(eRoutine.Wait.ToString());
			break;
		}
		
		yield break;
	}

	IEnumerator routine_UnitSelect ()
	{
		// Fades out, unhooks the list's checkbox callback and swaps the list panel for the
		// unit-select panel. It then stores the selected card's user card IDs in
		// LastCardIDToUserCardID, which the unit-select state reads during setup, before switching
		// the manager to state 1.
		yield return CoroutinePlayer.Instance.StartCoroutine(FadeSystem.Instance.fadeOut(FadeSystem.eType.Global));
		
		Singleton<CardListManager>.Instance.Menu_Top.setCheckBoxCollBack(false);

		//ユニット選択画面に遷移
		Singleton<CardListManager>.Instance.setActivePanel((int)CardListManager.ePanel.LastMenu , false);
		showPopup(CardListManager.ePanel.DetailPopup , false);

		Singleton<CardListManager>.Instance.setActivePanel((int)CardListManager.ePanel.UnitSelect , true);
		Singleton<CardListManager>.Instance.LastCardIDToUserCardID = Singleton<CardListManager>.Instance.getCardIDToUserCardID(select_card_id);
		Singleton<CardListManager>.Instance.changeState (1);
		yield break;
	}

	IEnumerator routine_UnitWait ()
	{
		// The detail window stays hidden while the choice dialog is up. OK sends the unit to the
		// pocket; NG, NG2 and Wait reopen the detail popup with the Open animation.
		showPopup(CardListManager.ePanel.DetailPopup , false);
		
		//バトルに入る？(ポケットへ移動)
		yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Choice,GP.getMsg(2700007),GP.getMsg(2700018),GP.getMsg(300),GP.getMsg(301)));
		
		switch( Singleton<StaticUI>.Instance.DialogResult ){
		case StaticUI.eDialogResultType.OK:
			runRoutine(eRoutine.UnitInPocket.ToString());
			break;
		case StaticUI.eDialogResultType.NG:
		case StaticUI.eDialogResultType.NG2:
			openDetailPopup();
			break;
		case StaticUI.eDialogResultType.Wait:
			//他に戦わせに行くユニットがない時
			openDetailPopup();
			yield break;
		}

		yield break;
	}

	IEnumerator routine_UnitInPocket ()
	{
		// Only the first user card ID of the selected card is sent. A null result ends the routine
		// with no popup reopened.
		int[] user_card_id_array = Singleton<CardListManager>.Instance.getCardIDToUserCardID(select_card_id);

		//Userのデッキに登録していないか？植木は弾いております
		if(user_card_id_array == null)yield break;
		
		//通信を入れる
		Input.enable = false;
		// Input is disabled and the connecting overlay is shown for the whole send.
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting,true);
		yield return CoroutinePlayer.Instance.StartCoroutine(NetworkUtility.sendCardPocketData(user_card_id_array[0] , GP.Instance.PlayerData));
		Input.enable = true;
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting,false);
		
		//エラーが出ていたら終了
		if(Main.IsLastNetworkError || Main.IsLastNetworkErrorStay){
			
			// On either network error flag, the list is refreshed from the current card IDs, the
			// detail window is hidden, and control goes to routine_Wait without the info dialog.
			if(Singleton<CardListManager>.Instance.Menu_Top != null){
				Singleton<CardListManager>.Instance.Menu_Top.updateCardListInfo(GP.Instance.getAllCardID(true));
			}
			
			showPopup(CardListManager.ePanel.DetailPopup , false);
			runRoutine(eRoutine.Wait.ToString());
			yield break;
		}

		//バトルに入る説明
		yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Check,GP.getMsg(2700005),GP.getMsg(2700019),GP.getMsg(300),GP.getMsg(301)));
		
		//UIの更新
		GP.Instance.updateCardComplateRate ();
		// After the info dialog, the completion rate is recalculated before the list is refreshed,
		// so the list reflects the result of the send.
		Singleton<CardListManager>.Instance.Menu_Top.updateCardListInfo(GP.Instance.getAllCardID(true));

		showPopup(CardListManager.ePanel.DetailPopup , false);
		runRoutine(eRoutine.Wait.ToString());
	}

	IEnumerator routine_ReSummonPopup ()
	{
		// With exactly 100 entries in user_cards, the pocket window is hidden, a notice is shown,
		// and the pocket popup reopens with the Open animation; no resummon is attempted.
		if(GP.Instance.PlayerData.user_cards.Length == 100){
			showPopup(CardListManager.ePanel.DetailPocketPopup , false);
			yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Check,GP.getMsg(2700006),GP.getMsg(2700009),GP.getMsg(300),GP.getMsg(301)));
			openDetailPocketPopup();
			yield break;
		}
		
		showPopup(CardListManager.ePanel.DetailPocketPopup , false);
		
		Singleton<CardListManager>.Instance.Menu_DetailPocket.setResummonPoint();
		
		yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Choice,GP.getMsg(2700005),GP.getMsg(2700010),GP.getMsg(300),GP.getMsg(301)));
		
		// OK hides the pocket window and runs the resummon. NG, NG2 and Wait go straight back to
		// routine_CardDetailPocketPopup without resetting DetailOpenAnim, unlike
		// openDetailPocketPopup.
		switch(Singleton<StaticUI>.Instance.DialogResult){
		case StaticUI.eDialogResultType.OK:
			showPopup(CardListManager.ePanel.DetailPocketPopup , false);
			runRoutine(eRoutine.ReSummon.ToString());
			break;
		case StaticUI.eDialogResultType.NG:
		case StaticUI.eDialogResultType.NG2:
			runRoutine(eRoutine.CardDetailPocketPopup.ToString());
			break;
		case StaticUI.eDialogResultType.Wait:
			runRoutine(eRoutine.CardDetailPocketPopup.ToString());
			break;
		}
		yield break;
	}
	
	
	IEnumerator routine_ReSummon ()
	{
		
		// The pocket entry for the selected card supplies the user_card_id for the send. Without
		// an entry, a warning is logged and control returns to routine_Wait.
		Param.CardList.CardPocketData pocket_data = Singleton<CardListManager>.Instance.getCardPocketData(select_card_id);
		if(pocket_data == null){
			Debug.LogWarning("Pocket Data NULL!!");
			showPopup(CardListManager.ePanel.DetailPocketPopup , false);
			runRoutine(eRoutine.Wait.ToString());
			yield break;
		}
		
		//通信を入れる
		Input.enable = false;
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting,true);
		// Sends the pocket entry's user_card_id together with the selected card ID.
		yield return CoroutinePlayer.Instance.StartCoroutine(NetworkUtility.sendReSummonData(pocket_data.user_card_id , select_card_id));
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting,false);
		Input.enable = true;
		
		if(Main.IsLastNetworkError || Main.IsLastNetworkErrorStay){
			
			showPopup(CardListManager.ePanel.DetailPocketPopup , false);
			
			if(Singleton<CardListManager>.Instance.Menu_Top != null){
				Singleton<CardListManager>.Instance.Menu_Top.updateCardListInfo(GP.Instance.getAllCardID(true));
			}
			
			runRoutine(eRoutine.Wait.ToString());
			yield break;
		}
		
		yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Check,GP.getMsg(2700005),GP.getMsg(2700008),GP.getMsg(300),GP.getMsg(301)));
		// After the check dialog coroutine returns, polling continues until StaticUI reports no
		// common dialog, so the pocket window is hidden only once the dialog is gone.
		while(Singleton<StaticUI>.Instance.getCommonDialog() != null){
			yield return null;
		}
		
		showPopup(CardListManager.ePanel.DetailPocketPopup , false);
		
		//UIの更新
		GP.Instance.updateCardComplateRate ();
		Singleton<CardListManager>.Instance.Menu_Top.updateCardListInfo(GP.Instance.getAllCardID(true));
		
		runRoutine(eRoutine.Wait.ToString());
	}
	
	/* RoutineEnd *///////////////////	

	/* Callback *///////////////////	
	
	void onClickDetailClose ( int select )
	{
		// Hides both detail windows, whichever one was open, and returns to routine_Wait.
		showPopup(CardListManager.ePanel.DetailPopup , false);
		showPopup(CardListManager.ePanel.DetailPocketPopup , false);
		
		runRoutine(eRoutine.Wait.ToString());
	}
	
	void onClickExpansion ( int card_id )
	{
		showPopup(CardListManager.ePanel.DetailPopup , false);
		showPopup(CardListManager.ePanel.DetailPocketPopup , false);
		
		// Runs on CoroutinePlayer and leaves action_ unchanged, so showBigCard can tell which
		// popup to restore.
		CoroutinePlayer.Instance.StartCoroutine(showBigCard(card_id));
	}
	
	void onClick(int select)
	{
		// Only Next is handled. While the plain detail popup waits, Next becomes Wait and closes
		// the popup; otherwise it becomes OK, which stateAction or routine_Wait turn into the move
		// to the Quest scene.
		switch ((Menu_Main.eBtn)select) {
		case Menu_Main.eBtn.Next:
			if(action_ == eAction.DetailPopup){
				action_ = eAction.Wait;
			}else{
				action_ = eAction.OK;
			}
			break;
		}
	}

	void onClickCard ( int card_id )
	{
		// Cards with an entry in card_pocket_data_ open the pocket popup and all others open the
		// plain detail popup. The routine starts without resetting DetailOpenAnim.
		select_card_id = card_id;
		if(Singleton<CardListManager>.Instance.card_pocket_data_.ContainsKey(card_id)){
			action_ = eAction.DetailPocketPopup;
			runRoutine(eRoutine.CardDetailPocketPopup.ToString());
		}else{
			action_ = eAction.DetailPopup;
			runRoutine(eRoutine.CardDetailPopup.ToString());	
		}
	}

	void onClickUnitWait( int card_id ){
		select_card_id = card_id;
		// clickUnitWait chooses between the single-unit dialog and the unit-select screen.
		StartCoroutine(clickUnitWait(card_id));
	}

	void closeCardBig (int select)
	{
		// Hides the big card panel and reopens the popup that matches action_.
		Singleton<CardListManager>.Instance.setActivePanel((int)CardListManager.ePanel.CardBig , false);
		
		if(action_ == eAction.DetailPopup){
			openDetailPopup();
		}else if(action_ == eAction.DetailPocketPopup){
			openDetailPocketPopup();
		}
	}

	void onClickReSummon ( int card_id )
	{
		select_card_id = card_id;
		runRoutine(eRoutine.ReSummonPopup.ToString());
	}
	/* Callback *///////////////////	
	

	/* func *///////////////////	
	IEnumerator clickUnitWait( int card_id ){
		int num = 0;
		int deckNum = 0;
		// Returns the count used for branching and fills num and deckNum by reference. Example:
		// when num is 0, a notice is shown whatever the result. Otherwise a result of 1 runs
		// routine_UnitWait and a result of 2 runs routine_UnitSelect.
		int have_card_cnt = Singleton<CardListManager>.Instance.getHaveCardCnt(card_id,ref num,ref deckNum);
		
		//１つも持っていない
		if (num == 0) {
			showPopup(CardListManager.ePanel.DetailPopup , false);
			yield return StartCoroutine (Singleton<StaticUI>.Instance.openCommonDialog (StaticUI.eCommonDialogType.Check, GP.getMsg (2700006), GP.getMsg (2700023), GP.getMsg (300), GP.getMsg (301)));
			openDetailPopup();
			yield break;
		}
		
		//デッキがからっぽ(ずっとここ)
		if(have_card_cnt == 0){
			showPopup(CardListManager.ePanel.DetailPopup , false);
			yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Check,GP.getMsg(2700006),GP.getMsg(2700024),GP.getMsg(300),GP.getMsg(301)));
			openDetailPopup();
			yield break;
		}
		//戦わせに行くユニットは１つ
		else if(have_card_cnt == 1){
			runRoutine(eRoutine.UnitWait.ToString());
			
		}
		//戦わせに行くユニットは２つ以上ある
		else if( have_card_cnt >= 2 ){
			runRoutine(eRoutine.UnitSelect.ToString());
		}
	}
	
	/* 大窓　デフォルト */
	public IEnumerator showBigCard(int card_id){
		
		// Only card_id is filled in on this UserCard before it is handed to play_pattern1.
		Param.User.UserCard usr_card = new Param.User.UserCard();
		usr_card.card_id = card_id;
		
		//ローカルの描画を非表示
		if(action_ == eAction.DetailPopup){
			showPopup(CardListManager.ePanel.DetailPopup , false);
		}else if(action_ == eAction.DetailPocketPopup){
			showPopup(CardListManager.ePanel.DetailPocketPopup , false);
		}
		
		Singleton<StaticUI>.Instance.openCardBigMenu();
		// Waits for the big card playback to finish before closing the menu.
		yield return StartCoroutine(Singleton<StaticUI>.Instance.CardBig.play_pattern1(usr_card));
		Singleton<StaticUI>.Instance.closeCardBigMenu();
		
		closeCardBig(card_id);
		
		if(action_ == eAction.DetailPopup){
			openDetailPopup();
		}else if(action_ == eAction.DetailPocketPopup){
			openDetailPocketPopup();
		}
		
		yield break;
		
	}
	
	/* Action *///////////////////
	void showPopup ( CardListManager.ePanel panel , bool isShow )
	{
		// Keeps the manager's isDetailPopupDraw and isDetailPocketPopupDraw flags in step with the
		// two detail panels, because the detail routines read those flags to pick their slide-out.
		// Other panels are only toggled.
		Singleton<CardListManager>.Instance.setActivePanel((int)panel,isShow);
		
		switch (panel)
		{
		case CardListManager.ePanel.DetailPocketPopup:
			Singleton<CardListManager>.Instance.isDetailPocketPopupDraw = isShow;
			break;
		case CardListManager.ePanel.DetailPopup:
			Singleton<CardListManager>.Instance.isDetailPopupDraw = isShow;
			break;
		}
	}

	void openDetailPocketPopup ()
	{
		// With DetailOpenAnim set to Open, the MoveInLeft and MoveInRight branches in the detail
		// routines all skip, so the window reopens without a slide-out.
		CardListManager.Instance.DetailOpenAnim = CardListManager.eTweenAnim.Open;
		runRoutine(eRoutine.CardDetailPocketPopup.ToString());
	}
	
	void openDetailPopup ()
	{
		CardListManager.Instance.DetailOpenAnim = CardListManager.eTweenAnim.Open;
		runRoutine(eRoutine.CardDetailPopup.ToString());
	}
}
