/*
 * Drives the raid boss rescue screens as a chain of routines. Start fetches the rescue list,
 * RequestSelect waits for a list choice, RequestDetail fetches and shows that request,
 * RequestDetailWait and WaitBattle wait for buttons, and DeckEdit leaves for the card menu. Each
 * routine ends by naming the next one through runRoutine, using an eRoutine name that matches a
 * routine_ method here. Button callbacks only write action_, which each waiting routine first
 * resets to Idle and then polls every frame. Before the deck edit screen it stores the selection
 * in RaidBossManager.NowTransitionParam, and Start uses that to reopen the same detail and quest
 * info on return.
 */
using UnityEngine;
using System.Collections;

/// <summary>
///レイドボスメインシーンのトップ
/// </summary>
public class RaidBossState_Top : StateBase
{
	// メンバ
	enum eAction
	{
		Idle = 0,
		Return,
		Select,
		DeckEdit,
	}
	/// <summary>
	/// Shared between callbacks and routines; any value but Idle ends the current wait loop.
	/// </summary>
	eAction action_;

	enum eRoutine
	{
		Start = 0,
		RequestSelect,
		RequestDetail,
		RequestDetailWait,
		WaitBattle,
		DeckEdit,
	}

	/// <summary>
	/// The request chosen in the list; its raid_boss_unique_id is the id sendGetRaidbossRecode
	/// sends.
	/// </summary>
	Param.RaidBoss.RaidBossRescueList raidBossRescueList;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public RaidBossState_Top()
	{	
	}
	
	/// <summary>
	/// ステート開始時のアクション
	/// </summary>
	protected override IEnumerator stateAction()
	{
		runRoutine(eRoutine.Start.ToString());
		yield break;
	}
	
	/// <summary>
	/// ステート終了時のアクション
	/// </summary>
	protected override void endAction()
	{
		// Hides all three menu panels when the state ends; the Back panel is left as it is.
		Singleton<RaidBossManager>.Instance.setActivePanel((int)RaidBossManager.ePanel.ResqueList, false);
		Singleton<RaidBossManager>.Instance.setActivePanel((int)RaidBossManager.ePanel.ResqueDetail, false);
		Singleton<RaidBossManager>.Instance.setActivePanel((int)RaidBossManager.ePanel.QuestInfo, false);
	}
	
	/// <summary>
	/// ステートメッセージ受信
	/// </summary>
	/// <param name="msg">Message.</param>
	public override void onRecvMessage(StateMessage msg)
	{
	}
	
	#region routine
	
	/// <summary>
	/// 開始
	/// </summary>
	IEnumerator routine_Start()
	{				
		// Only the Next button on the main menu has an effect here, and it sets Return.
		Singleton<StaticUI>.Instance.MainMenu.OnClick += onClickMainMenu;

		// The stored selection is kept only when coming back from the card scene; from any other
		// scene, Start begins at the list.
		if(SceneBase.Prev != SceneBase.eScene.Card)
		{
			RaidBossManager.NowTransitionParam = null;
		}

		if(RaidBossManager.NowTransitionParam != null)
		{
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
			yield return StartCoroutine(NetworkUtility.sendGetRaidbossRescueList());

			// Each fetch is followed by the same check: if the raid boss area no longer exists or
			// the last error was a simple dialog, the overlay is hidden and the world map is
			// opened by force instead of continuing.
			if(!GP.Instance.IsExistsRaidBossArea ||
			   Main.LastErrorType == Param.Common.eNetworkErrorType.SimpleDialog)
			{
				FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
				CoroutinePlayer.Instance.StartCoroutine(Singleton<StaticUI>.Instance.gotoWorldMapForce());
				yield break;
			}

			// Rebuilds the list, then hiddenResqueDetail slides the list in and, if a detail menu
			// exists, slides the detail out.
			yield return StartCoroutine(showResqueList());
			yield return StartCoroutine(hiddenResqueDetail());
			
			// Restored before sendGetRaidbossRecode, which reads raidBossRescueList for the boss
			// id.
			raidBossRescueList = RaidBossManager.NowTransitionParam.RescueList;
			yield return StartCoroutine(sendGetRaidbossRecode());

			if(!GP.Instance.IsExistsRaidBossArea ||
			   Main.LastErrorType == Param.Common.eNetworkErrorType.SimpleDialog)
			{
				FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
				CoroutinePlayer.Instance.StartCoroutine(Singleton<StaticUI>.Instance.gotoWorldMapForce());
				yield break;
			}

			Singleton<RaidBossManager>.Instance.LastSelectRaidBoss = RaidBossManager.NowTransitionParam.Info;

			yield return StartCoroutine(showResqueDetail());
			
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
			// Cleared once it has been used, so a later Start in this scene takes the list path.
			RaidBossManager.NowTransitionParam = null;
			
			runRoutine(eRoutine.WaitBattle.ToString());
		}
		else 
		{
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
			//救助依頼一覧
			yield return StartCoroutine(NetworkUtility.sendGetRaidbossRescueList());
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);

			if(!GP.Instance.IsExistsRaidBossArea ||
			   Main.LastErrorType == Param.Common.eNetworkErrorType.SimpleDialog)
			{
				CoroutinePlayer.Instance.StartCoroutine(Singleton<StaticUI>.Instance.gotoWorldMapForce());
				yield break;
			}


			// One frame passes between activating the panel and using Menu_RequestList, the
			// component that RaidBossManager.attachPanelComponent assigns for this panel.
			Singleton<RaidBossManager>.Instance.setActivePanel((int)RaidBossManager.ePanel.ResqueList, true);
			yield return null;
			Singleton<RaidBossManager>.Instance.Menu_RequestList.setup(GP.Instance.NowRaidResceList);
			Singleton<RaidBossManager>.Instance.Menu_RequestList.OnSelectCB = onSelectRequest;		
			runRoutine(eRoutine.RequestSelect.ToString());
		}

	}
	
	/// <summary>
	/// リクエスト選択
	/// </summary>
	/// <returns>The request select.</returns>
	IEnumerator routine_RequestSelect()
	{
		// Input is off while the detail slides out and the list slides in, so no choice can be
		// made mid-animation.
		Input.enable = false;
		yield return StartCoroutine(hiddenResqueDetail());
		Input.enable = true;
		
		action_ = eAction.Idle;
		while(action_ == eAction.Idle) {
			yield return null;
		}
		
		// Only Return and Select are handled: Return loads the Quest scene and Select opens the
		// detail.
		switch(action_)
		{
		case eAction.Return:
			SceneBase.startNextScene(SceneBase.eScene.Quest,SceneBase.eFadeType.All);
			break;
		case eAction.Select:
			runRoutine(eRoutine.RequestDetail.ToString());
			break;
		}
		
	}
	
	/// <summary>
	/// 救助依頼詳細
	/// </summary>
	/// <returns></returns>
	IEnumerator routine_RequestDetail()
	{
		//詳細情報取得
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
		yield return StartCoroutine(sendGetRaidbossRecode());
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);

		if(!GP.Instance.IsExistsRaidBossArea ||
		   Main.LastErrorType == Param.Common.eNetworkErrorType.SimpleDialog)
		{
			CoroutinePlayer.Instance.StartCoroutine(Singleton<StaticUI>.Instance.gotoWorldMapForce());
			yield break;
		}

		// The first entry of NowRaidBossInfos becomes the selected boss that WaitBattle and
		// DeckEdit read.
		Singleton<RaidBossManager>.Instance.LastSelectRaidBoss = GP.Instance.NowRaidBossInfos[0];
		
		Input.enable = false;
		yield return StartCoroutine(showResqueDetail());
		Input.enable = true;
		
		runRoutine(eRoutine.RequestDetailWait.ToString());
	}
	
	/// <summary>
	/// 救助依頼詳細状態
	/// </summary>
	/// <returns>The request detail wait.</returns>
	IEnumerator routine_RequestDetailWait()
	{
		action_ = eAction.Idle;
		while(action_ == eAction.Idle) {
			yield return null;
		}
		
		// Return goes back to Start, which fetches the list again; Select opens the quest info.
		switch(action_)
		{
		case eAction.Return:
			runRoutine(eRoutine.Start.ToString());
			break;
		case eAction.Select:
			runRoutine(eRoutine.WaitBattle.ToString());
			break;
		}
	}
	
	/// <summary>
	/// クエスト情報選択時の処理
	/// </summary>
	/// <returns>The wait battle.</returns>
	IEnumerator routine_WaitBattle()
	{		
		//クエストI情報
		Param.RaidBoss.RaidBossInfo info = Singleton<RaidBossManager>.Instance.LastSelectRaidBoss;
		int quest_id = info.raid_boss_type;
		
		Singleton<RaidBossManager>.Instance.setActivePanel((int)RaidBossManager.ePanel.QuestInfo, true);
		// The deck edit button leads to onClickDeckEditBtn, and Start and Close lead to
		// onClickBattle; both write action_.
		Singleton<RaidBossManager>.Instance.Menu_QuestInfo.setupRaidBoss(info, GP.Instance.PlayerData,onClickDeckEditBtn);
		Singleton<RaidBossManager>.Instance.Menu_QuestInfo.OnClick = onClickBattle;
		
		action_ = eAction.Idle;
		while(action_ == eAction.Idle) {
			yield return null;
		}

		// The panel is hidden before branching, whatever the action.
		Singleton<RaidBossManager>.Instance.setActivePanel((int)RaidBossManager.ePanel.QuestInfo, false);

		// 次画面へ
		switch(action_)
		{
		case eAction.DeckEdit:
			runRoutine(eRoutine.DeckEdit.ToString());
			break;
		case eAction.Return:
			Singleton<RaidBossManager>.Instance.setActivePanel((int)RaidBossManager.ePanel.QuestInfo, false);
			runRoutine(eRoutine.RequestDetailWait.ToString());
			break;
		case eAction.Select:
			//バトル開始
			yield return StartCoroutine(GP.Instance.checkStartQuest(1800022, 1800023, GP.Instance.getUseCostRaidboss(Singleton<RaidBossManager>.Instance.LastSelectRaidBoss)));
			if(GP.Instance.IsLastCheckPassStartQuest)
			{
				// RaidList mode is stored in RaidBossManager.Mode. On success startBattle changes
				// scene; the check after it covers a start that stopped on an error.
				yield return StartCoroutine(RaidBossManager.startBattle(Singleton<RaidBossManager>.Instance.LastSelectRaidBoss, RaidBossManager.eMode.RaidList));
				if(!GP.Instance.IsExistsRaidBossArea ||
				   Main.LastErrorType == Param.Common.eNetworkErrorType.SimpleDialog)
				{
					CoroutinePlayer.Instance.StartCoroutine(Singleton<StaticUI>.Instance.gotoWorldMapForce());
					yield break;
				}
			}
			else 
			{
				//通信に失敗した時
				runRoutine(eRoutine.RequestDetail.ToString());
			}
			break;
		}
	}
	
	/// <summary>
	/// デッキ編成画面へ
	/// </summary>
	/// <returns></returns>
	IEnumerator routine_DeckEdit()
	{
		// Saves the boss and the request so Start can rebuild the detail after the card scene,
		// which is told to return to RaidBoss.
		RaidBossManager.NowTransitionParam = new RaidBossManager.TransitionParam();
		RaidBossManager.NowTransitionParam.Info = Singleton<RaidBossManager>.Instance.LastSelectRaidBoss;
		RaidBossManager.NowTransitionParam.RescueList = raidBossRescueList;
		Singleton<StaticUI>.Instance.transitionCardMenu(Param.Common.eCardMenu.EditDeck, Param.Common.eDeckType.Quest, SceneBase.eScene.RaidBoss);
		
		yield break;
	}
	
	#endregion routine
	
	#region callback
	
	/// <summary>
	/// リクエストリストの表示
	/// </summary>
	/// <returns></returns>
	IEnumerator showResqueList()
	{
		//一覧メニュー
		Singleton<RaidBossManager>.Instance.setActivePanel((int)RaidBossManager.ePanel.ResqueList, true);
		yield return null;
		Singleton<RaidBossManager>.Instance.Menu_RequestList.setup(GP.Instance.NowRaidResceList);
		Singleton<RaidBossManager>.Instance.Menu_RequestList.OnSelectCB = onSelectRequest;
	}
	/// <summary>
	/// リクエスト詳細の非表示
	/// </summary>
	/// <returns></returns>
	IEnumerator hiddenResqueDetail()
	{
		// When no detail menu exists, only the list slide-in starts and the routine returns
		// without waiting.
		bool is_now_exist_detail = Singleton<RaidBossManager>.Instance.Menu_RequestDetail != null;
		
		if(is_now_exist_detail)
		{
			// Both animations start together; only the detail's animation is awaited before its
			// panel is turned off.
			StartCoroutine(Singleton<RaidBossManager>.Instance.Menu_RequestDetail.playInOutAnim(Menu_InOutAnim.eInOutAnim.Out));
		}
		
		StartCoroutine(Singleton<RaidBossManager>.Instance.Menu_RequestList.playInOutAnim(Menu_InOutAnim.eInOutAnim.In));
		
		if(is_now_exist_detail)
		{			
			while(Singleton<RaidBossManager>.Instance.Menu_RequestDetail.IsPlayingInoutAnim)
			{
				yield return null;			
			}
			
			Singleton<RaidBossManager>.Instance.setActivePanel((int)RaidBossManager.ePanel.ResqueDetail, false);
		}
	}
	
	/// <summary>
	/// リクエスト詳細の表示
	/// </summary>
	/// <returns></returns>
	IEnumerator showResqueDetail()
	{
		//詳細メニュー
		Singleton<RaidBossManager>.Instance.setActivePanel((int)RaidBossManager.ePanel.ResqueDetail, true);
		// One frame passes after activation before Menu_RequestDetail is used, as with the list.
		yield return null;
		StartCoroutine(Singleton<RaidBossManager>.Instance.Menu_RequestList.playInOutAnim(Menu_InOutAnim.eInOutAnim.Out));
		StartCoroutine(Singleton<RaidBossManager>.Instance.Menu_RequestDetail.playInOutAnim(Menu_InOutAnim.eInOutAnim.In));
		Singleton<RaidBossManager>.Instance.Menu_RequestDetail.setup(Singleton<RaidBossManager>.Instance.LastSelectRaidBoss, GP.Instance.NowRaidResceDetail, GP.Instance.PlayerData.user_id);
		Singleton<RaidBossManager>.Instance.Menu_RequestDetail.OnClickCB = onClickOpenQuestInfo;
		
		// Returns once the detail slide-in ends; the list slide-out is not awaited.
		while(Singleton<RaidBossManager>.Instance.Menu_RequestDetail.IsPlayingInoutAnim)
		{
			yield return null;
		}
	}
	
	IEnumerator sendGetRaidbossRecode()
	{
		yield return StartCoroutine(NetworkUtility.sendGetRaidbossRecode(raidBossRescueList.raid_boss_unique_id));
		// Libs.GC runs after each record fetch.
		yield return StartCoroutine(Libs.GC());
	}

	/// <summary>
	/// クリスタルが足りない時のダイアログ確定時
	/// </summary>
	/// <param name="id">Identifier.</param>
	void onCloseCardMenu(int id)
	{
		action_ = eAction.Return;
	}
	#endregion
	
	/// <summary>
	/// リクエスト選択時
	/// </summary>
	/// <param name="o">O.</param>
	void onSelectRequest(object o)
	{
		// The request is stored before Select is raised, so RequestDetail fetches the record for
		// this request.
		raidBossRescueList = o as Param.RaidBoss.RaidBossRescueList;
		action_ = eAction.Select;
	}
	
	/// <summary>
	/// リクエスト内容のOKが押された時に、クエスト情報を開く
	/// クエスト情報が押された時
	/// </summary>
	void onClickOpenQuestInfo()
	{
		action_ = eAction.Select;
	}
	
	/// <summary>
	/// バトル開始時
	/// </summary>
	/// <param name="id">Identifier.</param>
	void onClickBattle(int id)
	{
		// Start maps to Select and Close maps to Return; any other button id leaves action_
		// unchanged.
		switch((Menu_QuestQuestInfo.eBtn)id)
		{
		case Menu_QuestQuestInfo.eBtn.Start:
			action_ = eAction.Select;
			break;
		case Menu_QuestQuestInfo.eBtn.Close:
			action_ = eAction.Return;
			break;
		}
	}
	
	//メインメニューのコールバック
	void onClickMainMenu(int select)
	{
		Menu_Main.eBtn btn = (Menu_Main.eBtn)select;
		
		switch(btn)
		{
			//行き先があるボタンはひとつ
		case Menu_Main.eBtn.Next:
			action_ = eAction.Return;
			break;
		}
	}

	/// <summary>
	/// The deck number is not used; any deck edit click leads to DeckEdit.
	/// </summary>
	void onClickDeckEditBtn(int deck)
	{
		action_ = eAction.DeckEdit;
	}
}
