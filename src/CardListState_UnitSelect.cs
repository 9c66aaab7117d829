/*
 * Runs the unit-select screen of the card list as a state. It loads the user card IDs that the top
 * state stored in LastCardIDToUserCardID, then waits on action_, which onClick sets from the NG
 * and OK buttons. OK asks for confirmation and sends the chosen unit to the pocket. NG, a null
 * card lookup, or a finished send return to the top screen through ChangeCardListTop, while
 * declined dialogs and failed sends fall back to routine_Wait. Menu_CardCtrl.IsUpdateOK is turned
 * off around dialogs and sends and turned back on afterwards.
 */
using UnityEngine;
using System.Collections;

/*==========================================================================================
 * Created:2014/09/11
 * Outline:カードリストメニュー UnitSelect
 *=========================================================================================*/
public class CardListState_UnitSelect : StateBase
{
	enum eAction
	{
		Idle,
		Cancel,
		Wait,
		OK,
	};
	
	eAction action_ = eAction.Idle;
	///////////////////////////////////////////
	
	public CardListState_UnitSelect ()
	{
	}
	
	///////////////////////////////////////////

	enum eRoutine
	{
		Wait,
		ChangeCardListTop,
		UnitSelectWait,
		UnitInPocket,
	};

	protected override IEnumerator stateAction ()
	{
		//デッキ更新で通信中出してる
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting,true);
		
		//Menu_bottom
		//左下の戻るボタンを表示
		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.CardListUnitSelect);
		// Added with +=, so endAction removes it; endAction also calls endHaveCards.
		Singleton<StaticUI>.Instance.MainMenu.OnClick += this.onClick;
		//アクション
		action_ = eAction.Idle;
		
		//カード情報取得
		yield return StartCoroutine(Singleton<CardListManager>.Instance.Menu_UnitSelect.setup(Singleton<CardListManager>.Instance.LastCardIDToUserCardID));
		// The OK button is disabled once setup finishes, and nothing in this class enables it
		// again.
		Singleton<StaticUI>.Instance.MainMenu.setEnableButton(Menu_Main.eBtn.OK,false);
		
		//通信中ダイアログを消す
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting,false);

		//フェードイン
		yield return CoroutinePlayer.Instance.StartCoroutine(FadeSystem.Instance.fadeIn(FadeSystem.eType.Global));
		
		//action待ち
		while(action_ == eAction.Idle)
		{
			yield return null;
		}
		
		// Cancel comes from the NG button and goes back to the top screen; OK opens the
		// confirmation dialog.
		switch(action_){
		case eAction.Cancel:
			runRoutine(eRoutine.ChangeCardListTop.ToString());
			break;
		case eAction.OK:
			//バトルに入る？(ポケットへ移動)
			runRoutine(eRoutine.UnitSelectWait.ToString());
			break;
		}
		
		yield break;
	}

	protected override void endAction ()
	{
		Singleton<StaticUI>.Instance.MainMenu.OnClick -= this.onClick;
		
		Singleton<StaticUI>.Instance.endHaveCards ();
	}

	public override void onRecvMessage (StateMessage msg)
	{
	}
	
	/////////////////////////////
	/* RoutineStart *///////////////////
	
	IEnumerator routine_Wait ()
	{
		// Same dispatch as stateAction, reused after a declined dialog or a failed send.
		action_ = eAction.Wait;
		
		while(action_ == eAction.Wait)
		{
			yield return null;
		}
		
		switch(action_){
		case eAction.Cancel:
			runRoutine(eRoutine.ChangeCardListTop.ToString());
			break;
		case eAction.OK:
			//バトルに入る？(ポケットへ移動)
			runRoutine(eRoutine.UnitSelectWait.ToString());
			break;
		}
	}

	IEnumerator routine_ChangeCardListTop ()
	{
		StaticUI.Menu_CardCtrl.IsUpdateOK = false;
		
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting,true);
		yield return CoroutinePlayer.Instance.StartCoroutine(NetworkUtility.sendCardPocketData(-1 , GP.Instance.PlayerData));
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting,false);
		
		
		// After IsLastNetworkError the routine stops with updates still blocked. After
		// IsLastNetworkErrorStay, updates are allowed again and control returns to routine_Wait.
		if(Main.IsLastNetworkError){
			yield break;
		}
		
		//失敗った時
		if(Main.IsLastNetworkErrorStay){
			if(StaticUI.Menu_CardCtrl != null){
				StaticUI.Menu_CardCtrl.IsUpdateOK = true;
			}
			
			runRoutine(eRoutine.Wait.ToString());
			yield break;
		}
		
		//退場フェード
		yield return CoroutinePlayer.Instance.StartCoroutine(FadeSystem.Instance.fadeOut(FadeSystem.eType.Global));
		
		// Setting this flag makes the top state fade in when it next starts, and the top state
		// clears it there.
		Singleton<CardListManager>.Instance.isMenuTopFadeInFlg = true;
		
		Singleton<CardListManager>.Instance.setActivePanel((int)CardListManager.ePanel.LastMenu , true);
		Singleton<CardListManager>.Instance.setActivePanel((int)CardListManager.ePanel.DetailPopup , false);
		Singleton<CardListManager>.Instance.setActivePanel((int)CardListManager.ePanel.UnitSelect , false);
		
		// changeState(0) runs only after the fade-out and the panel swap.
		Singleton<CardListManager>.Instance.changeState (0);
	}
	
	IEnumerator routine_UnitSelectWait ()
	{
		//アップデート禁止
		StaticUI.Menu_CardCtrl.IsUpdateOK = false;
		
		//バトルに入る？(ポケットへ移動)
		yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Choice,GP.getMsg(2700007),GP.getMsg(2700018),GP.getMsg(300),GP.getMsg(301)));
		
		//アップデート再開
		StaticUI.Menu_CardCtrl.IsUpdateOK = true;
		
		// Only OK goes on to the send; NG, NG2 and Wait all return to routine_Wait.
		switch(Singleton<StaticUI>.Instance.DialogResult){
			case StaticUI.eDialogResultType.OK:
				runRoutine(eRoutine.UnitInPocket.ToString());
				break;
			case StaticUI.eDialogResultType.NG:
			case StaticUI.eDialogResultType.NG2:
				runRoutine(eRoutine.Wait.ToString());
				break;
			case StaticUI.eDialogResultType.Wait:
				runRoutine(eRoutine.Wait.ToString());
				break;
		}
	}
	
	IEnumerator routine_UnitInPocket ()
	{
		//操作禁止
		Input.enable = false;
		
		//アップデート禁止
		StaticUI.Menu_CardCtrl.IsUpdateOK = false;
		
		//少し待ち
		yield return null;
		
		// The card ID and the user card ID both come from the card chosen in Menu_UnitSelect.
		int select_card_id = Singleton<CardListManager>.Instance.Menu_UnitSelect.select_card_.user_card.card_id;
		int[] user_card_id_array = Singleton<CardListManager>.Instance.getCardIDToUserCardID(select_card_id);
		
		//Userのデッキに登録していないか？植木は弾いております
		if(user_card_id_array == null){
			Input.enable = true;
			Singleton<CardListManager>.Instance.setActivePanel((int)CardListManager.ePanel.DetailPopup , false);
			StaticUI.Menu_CardCtrl.IsUpdateOK = true;
			
			runRoutine(eRoutine.ChangeCardListTop.ToString());
			yield break;
		}
		
		int user_card_id = Singleton<CardListManager>.Instance.Menu_UnitSelect.select_card_.user_card.user_card_id;
		
		//user_card_idの位置を探す
		int index = 0;
		// Finds the chosen user card among the IDs for its card. If it is absent, index stays 0
		// and the first ID is sent. Example: with IDs {11,22,33}, choosing 22 sends 22, and
		// choosing 44 sends 11.
		for( int i=0;i<user_card_id_array.Length;i++ ){
			if(user_card_id == user_card_id_array[i]){
				index = i;
				break;
			}
		}

		//通信を入れる
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting,true);
		yield return CoroutinePlayer.Instance.StartCoroutine(NetworkUtility.sendCardPocketData(user_card_id_array[index] , GP.Instance.PlayerData));
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting,false);
		
		Input.enable = true;
		
		// On failure, the detail panel is hidden, updates are allowed again and the state goes to
		// routine_Wait. On success, updates are blocked again for the info dialog, then released
		// before returning to the top screen.
		if(Main.IsLastNetworkError || Main.IsLastNetworkErrorStay){
			Singleton<CardListManager>.Instance.setActivePanel((int)CardListManager.ePanel.DetailPopup , false);
			
			if(StaticUI.Menu_CardCtrl != null){
				StaticUI.Menu_CardCtrl.IsUpdateOK = true;
			}
			
			runRoutine(eRoutine.Wait.ToString());
			yield break;
		}

		StaticUI.Menu_CardCtrl.IsUpdateOK = false;
		
		//バトルに入る説明
		yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Check,GP.getMsg(2700005),GP.getMsg(2700019),GP.getMsg(300),GP.getMsg(301)));

		Singleton<CardListManager>.Instance.setActivePanel((int)CardListManager.ePanel.DetailPopup , false);
		StaticUI.Menu_CardCtrl.IsUpdateOK = true;
		
		//終わり
		runRoutine(eRoutine.ChangeCardListTop.ToString());
	}
	
	/* RoutineEnd *///////////////////	
	
	/* Callback *///////////////////	
	void onClick(int select)
	{
		// NG maps to Cancel and OK maps to OK; other buttons leave action_ unchanged.
		switch ((Menu_Main.eBtn)select) {
		case Menu_Main.eBtn.NG:
			action_ = eAction.Cancel;
			break;
		case Menu_Main.eBtn.OK:
			action_ = eAction.OK;
			break;
		}
	}
	/* Callback *///////////////////	
}
