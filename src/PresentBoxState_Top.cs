/*
 * Drives the present box screen as a chain of routines that pass control to each other. Start
 * builds the list and Wait polls for a click. OpenFilter, GetAllData or Select each do one job,
 * then hand control back to Start or Wait, or leave for another scene. The UI callbacks do no work
 * themselves: they only store action_, plus the clicked present id or the chosen filter, and the
 * current routine's wait loop picks the value up. Each routine resets action_ to Idle before it
 * waits, so a click left over from an earlier step is not acted on twice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PresentBoxState_Top : StateBase {

	private enum eRoutine {
		Start = 0,
		Wait,
		OpenFilter,
		GetAllData,
		Select,
	}
	private enum eAction {
		Idle = 0,
		Return,
		Filter,
		GetAll,
		Select,
	}




	//ルーチン
	private eAction action_ = eAction.Idle;





	public PresentBoxState_Top() {
	}
	/// <summary>
	/// Resets the filter to All on every entry, so the first list shows every present. It then
	/// hands off to routine_Start and returns without waiting for it.
	/// </summary>
	protected override IEnumerator stateAction() {

		Singleton<StaticUI>.Instance.Setup( StaticUI.Type.PresentBox );
		Singleton<StaticUI>.Instance.MainMenu.OnClick += onClickMainMenu;

		last_select_filter_ = Menu_Present_Top.ePresentFilter.All;

		// runRoutine gets the enum's name, here "Start", and each routine in this class is named
		// routine_ followed by one of those names.
		runRoutine(eRoutine.Start.ToString());

		yield break;
	}

	/// <summary>
	/// Hides both panels, so leaving the state while the filter popup is open also closes the
	/// popup.
	/// </summary>
	protected override void endAction() {
		Singleton<PresentBoxManager>.Instance.setActivePanel((int)PresentBoxManager.ePanel.Top, false);
		Singleton<PresentBoxManager>.Instance.setActivePanel((int)PresentBoxManager.ePanel.FilterList, false);
	}

	public override void onRecvMessage (StateMessage msg)
	{
		switch(msg) {
		}
	}


	/// <summary>
	/// Rebuilds the list from the player's current presents under last_select_filter_, which is why
	/// it is rerun after a filter change or a receive. The callbacks are assigned, not added, on
	/// every run, so repeated runs keep one handler each.
	/// </summary>
	private IEnumerator routine_Start() {

		Singleton<PresentBoxManager>.Instance.setActivePanel((int)PresentBoxManager.ePanel.Top, true);
		
		Singleton<PresentBoxManager>.Instance.Menu_Top.setup( GP.Instance.PlayerData.user_present, last_select_filter_ );
		Singleton<PresentBoxManager>.Instance.Menu_Top.OnClickCB = onClick;
		Singleton<PresentBoxManager>.Instance.Menu_Top.OnClickItemCB = onClickPresentListItem;
		// Waits one frame after the list setup, runs Libs.GC, and only then starts waiting for
		// input.
		yield return 0;
		
		yield return StartCoroutine( Libs.GC() );
		
		runRoutine(eRoutine.Wait.ToString());

		yield break;
	}


	private IEnumerator routine_Wait() {

		action_ = eAction.Idle;
		while(action_ == eAction.Idle) {
			yield return null;
		}

		// When no caller has set NowSetupParam, it is created here with Quest mode, so Return
		// leads to the Quest scene.
		if( PresentBoxManager.NowSetupParam == null) {
			PresentBoxManager.NowSetupParam = new PresentBoxManager.SetupParam();
			PresentBoxManager.NowSetupParam.mode = PresentBoxManager.eMode.Quest;
		}

		// Return leaves for the scene that matches the stored mode. Filter, GetAll and Select each
		// start their routine, which later runs Start or Wait again.
		switch(action_) {
		case eAction.Return:
			switch(PresentBoxManager.NowSetupParam.mode) {
			case PresentBoxManager.eMode.Quest:			SceneBase.startNextScene(SceneBase.eScene.Quest, SceneBase.eFadeType.All); break;
			case PresentBoxManager.eMode.BattleSelect:	SceneBase.startNextScene(SceneBase.eScene.BattleSelect, SceneBase.eFadeType.All); break;
			case PresentBoxManager.eMode.Summons:		SceneBase.startNextScene(SceneBase.eScene.Summons, SceneBase.eFadeType.All); break;
			}
			break;
		case eAction.Filter:	runRoutine(eRoutine.OpenFilter.ToString()); break;
		case eAction.GetAll:	runRoutine(eRoutine.GetAllData.ToString()); break;
		case eAction.Select:	runRoutine(eRoutine.Select.ToString()); break;
		}

		yield break;
	}

	private IEnumerator routine_OpenFilter() {

		action_ = eAction.Idle;

		Singleton<PresentBoxManager>.Instance.setActivePanel((int)PresentBoxManager.ePanel.FilterList, true);
		// onClickFilterList stores the chosen filter and sets action_ to Filter, which ends the
		// wait below.
		Singleton<PresentBoxManager>.Instance.Menu_FilterList.CB = onClickFilterList;
		yield return StartCoroutine(
			Singleton<PresentBoxManager>.Instance.Menu_FilterList.open( last_select_filter_ ));
		
		// action_ is cleared again after the open animation, so clicks made while it played are
		// dropped and only a choice from the open list counts.
		action_ = eAction.Idle;
		while(action_ == eAction.Idle) {
			yield return null;
		}
		
		yield return StartCoroutine( Singleton<PresentBoxManager>.Instance.Menu_FilterList.close() );
		
		Singleton<PresentBoxManager>.Instance.setActivePanel((int)PresentBoxManager.ePanel.FilterList, false);
		
		// A chosen filter reruns Start, which rebuilds the list with the new last_select_filter_.
		// Every other action leaves for the Quest scene.
		switch(action_) {
		case eAction.Filter:	runRoutine(eRoutine.Start.ToString()); break;
		case eAction.Return:	SceneBase.startNextScene(SceneBase.eScene.Quest, SceneBase.eFadeType.All); break;
		default:
			SceneBase.startNextScene(SceneBase.eScene.Quest, SceneBase.eFadeType.All); 
			break;
		}

		yield break;
	}


	private IEnumerator routine_GetAllData() {

		action_ = eAction.Idle;
		// The present ids and the MP item count are both taken from Menu_Top before any send, so
		// the count can later be compared with data from after the send.
		List<int> present_list = Singleton<PresentBoxManager>.Instance.Menu_Top.getNowAllGetPresentBoxID();

		int mp_num = Singleton<PresentBoxManager>.Instance.Menu_Top.getMPItemNum();
		
		// With the MP filter selected, or with no ids to receive, only an information dialog is
		// shown and control goes back to Wait without sending anything.
		if( last_select_filter_ == Menu_Present_Top.ePresentFilter.MP
		   || present_list.Count == 0 ) {
			yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog( StaticUI.eCommonDialogType.Check
			                                                                          , GP.getMsg(308)
			                                                                          , GP.getMsg(2405008)
			                                                                          , GP.getMsg(300)
			                                                                          , GP.getMsg(301) ));
			
			runRoutine(eRoutine.Wait.ToString());

			yield break;
		}
		
		// The message id is offset by the filter's enum value; for example, a filter with value 2
		// shows message 2402003.
		yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(	StaticUI.eCommonDialogType.Choice
		                                                                              , GP.getMsg(308)
		                                                                              , GP.getMsg(2402001 + (int)last_select_filter_ ) 
		                                                                              , GP.getMsg(300)
		                                                                              , GP.getMsg(301)));
		switch( Singleton<StaticUI>.Instance.DialogResult ) {
		case StaticUI.eDialogResultType.OK:

			//一括受け取り送信
			FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, true );
			// The connecting overlay covers only the request and is hidden before the error
			// checks, whatever the result.
			yield return StartCoroutine( NetworkUtility.sendOpenPresentBox(present_list) );
			FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, false );

			// On a network error the routine stops without starting another routine. With
			// IsLastNetworkErrorStay set, it returns to Wait instead.
			if(Main.IsLastNetworkError) {
				yield break;
			}
			if(Main.IsLastNetworkErrorStay == true) {
				runRoutine(eRoutine.Wait.ToString());
				yield break;
			}

			Param.User.UserPresent[] presents = GP.Instance.PlayerData.user_present;
			// Counts the items under the current filter in the player data as it stands after the
			// send.
			int total_item_num = Singleton<PresentBoxManager>.Instance.Menu_Top.getItemCount(presents, last_select_filter_);


			//MP制限に引っかかったか
			if(total_item_num > mp_num) {
				// Reached when that count exceeds mp_num taken before the send, for example 5
				// against 3; otherwise the second dialog shows. Either way, Start then rebuilds
				// the list from the updated data.
				yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(	StaticUI.eCommonDialogType.Check
				                                                                          , GP.getMsg(308)
				                                                                          , GP.getMsg(2405003)
				                                                                          , GP.getMsg(300)
				                                                                          , GP.getMsg(301) ));
			}
			else {
				yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(	StaticUI.eCommonDialogType.Check
				                                                                          , GP.getMsg(2405007)
				                                                                          , GP.getMsg(2405006)
				                                                                          , GP.getMsg(300)
				                                                                          , GP.getMsg(301) ));
			}



			runRoutine(eRoutine.Start.ToString());

			break;
		// NG returns to Wait without sending anything.
		case StaticUI.eDialogResultType.NG:

			runRoutine(eRoutine.Wait.ToString());

			break;
		}

  
		yield break;
	}

	/// <summary>
	/// Present id stored by onClickPresentListItem and read by routine_Select.
	/// </summary>
	private int last_select_id_ = 0;
	/// <summary>
	/// Filter kept across routines: onClickFilterList sets it, Start and the popup read it, and
	/// stateAction resets it to All on entry.
	/// </summary>
	private Menu_Present_Top.ePresentFilter last_select_filter_ = Menu_Present_Top.ePresentFilter.All;

	private IEnumerator routine_Select() {

		action_ = eAction.Idle;

		yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(	StaticUI.eCommonDialogType.Choice
		                                                                              , GP.getMsg(308)
		                                                                              , GP.getMsg(2402000) 
		                                                                              , GP.getMsg(300)
		                                                                              , GP.getMsg(301) ));
		switch( Singleton<StaticUI>.Instance.DialogResult ) {
		case StaticUI.eDialogResultType.OK:

			List<int> present_box_ids = new List<int> ();
			// The one chosen id is sent through the same call the bulk receive uses, as a
			// one-element list.
			present_box_ids.Add (last_select_id_);

			// The prize type and the present count are read before the send, while the entry is
			// still in player data; the count is compared after the send.
			Param.Common.ePresentPrizeType present_type = (Param.Common.ePresentPrizeType)GP.Instance.PlayerData.getPresent (last_select_id_).present_type;
			int BeforeNum = GP.Instance.PlayerData.user_present.Length;

			FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, true );
			yield return StartCoroutine( NetworkUtility.sendOpenPresentBox(present_box_ids) );
			FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, false );

			if(Main.IsLastNetworkError) {
				yield break;
			}
			if(Main.IsLastNetworkErrorStay == true) {
				runRoutine(eRoutine.Wait.ToString());
				yield break;
			}

			// An unchanged count means the send removed no present, for example 10 before and 10
			// after. The notice shown is then chosen by type, with its own text for MP.
			if( GP.Instance.PlayerData.user_present.Length == BeforeNum ){
				string _dialog_text = string.Empty;
				switch( present_type ){
				case Param.Common.ePresentPrizeType.MP: _dialog_text = GP.getMsg(2405010); break;
				default: _dialog_text = GP.getMsg(2405004); break;
				}
				yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(	StaticUI.eCommonDialogType.Check
				                                                                          , GP.getMsg(308)
				                                                                          , _dialog_text
				                                                                          , GP.getMsg(300)
				                                                                          , GP.getMsg(301) ));
			}else{
				// Otherwise the success text is chosen by type: one for MP, one for Card and one
				// for every other type. Start then rebuilds the list.
				string _dialog_text = string.Empty;
				switch( present_type ){
				case Param.Common.ePresentPrizeType.MP: _dialog_text = GP.getMsg(2405009); break;
				case Param.Common.ePresentPrizeType.Card: _dialog_text = GP.getMsg(2405011); break;
				default: _dialog_text = GP.getMsg(2405005); break;
				}
				yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(	StaticUI.eCommonDialogType.Check
				                                                                          , GP.getMsg(2405007)
				                                                                          , _dialog_text
				                                                                          , GP.getMsg(300)
				                                                                          , GP.getMsg(301) ));
			}

			runRoutine(eRoutine.Start.ToString());

			break;
		// NG returns to Wait without sending anything.
		case StaticUI.eDialogResultType.NG:

			runRoutine(eRoutine.Wait.ToString());

			break;
		}

  
		yield break;
	}

	/// <summary>
	/// Only the All and Filter buttons of the Top menu set an action; other buttons are ignored.
	/// </summary>
	private void onClick( int select ) {
		switch( (Menu_Present_Top.eBtn)select ) {
		case Menu_Present_Top.eBtn.All:		action_ = eAction.GetAll; break;
		case Menu_Present_Top.eBtn.Filter:	action_ = eAction.Filter; break;
		}
	}

	/// <summary>
	/// select is kept as the present id that routine_Select passes to getPresent and sends to the
	/// server.
	/// </summary>
	private void onClickPresentListItem( int select ) {
		last_select_id_ = select;
		action_ = eAction.Select;
	}


	/// <summary>
	/// The int is cast straight to a filter value and stored before action_ is set, so OpenFilter
	/// sees the new filter when its loop ends.
	/// </summary>
	private void onClickFilterList( int select ) {
		last_select_filter_ = (Menu_Present_Top.ePresentFilter)select;
		action_ = eAction.Filter;
	}



	/// <summary>
	/// Next on the shared main menu counts as Return, which the Wait routine turns into a scene
	/// change.
	/// </summary>
	private void onClickMainMenu( int select ) {
		switch( (Menu_Main.eBtn)select ) {
		case Menu_Main.eBtn.Next:			action_ = eAction.Return; break;
		}
	}

}
