/*
 * Drives the quest area map screen as a chain of coroutines: a setup phase plays any pending
 * productions, then point selection, quest info, deck change and quest start run one after another
 * through runRoutine. Which setup, point selection and quest info variant runs depends on the
 * tutorial main phase (Phase1, Phase4 or normal play). UI callbacks and the startQuest check only
 * write act_ (and last_point_id_), while the running routine polls act_ until it leaves Idle and
 * then picks the next routine. The state coroutine ends only when routine_StartQuest sets
 * is_end_routine_ after a quest start with no network error.
 */
using UnityEngine;
using System.Collections;
using Quest;

/// <summary>
/// クエスト->エリアマップ画面ステート
/// </summary>
public class QuestState_AreaMap : StateBase
{
	#region 定数、列挙子、displayなど
	/// <summary>
	/// Routine names passed as strings through ToString to runRoutine; PointSelect, QuestInfo,
	/// ChangeDeck and StartQuest match the routine_ methods in this class, and MAX has no matching
	/// method.
	/// </summary>
	private enum eRoutine
	{
		PointSelect,
		QuestInfo,
		ChangeDeck,
		StartQuest,
		MAX
	}

	/// <summary>
	/// Pending user decision; Idle means a routine is still waiting, and any other value ends its
	/// polling loop and selects the next step.
	/// </summary>
	private enum eAction
	{
		Idle,           // アイドル
		SelectPoint,    // ポイント選択
		ReturnQuestMap, // クエストマップに戻る
		Enter,          // エリアに入る
		Cancel,         // 戻る
		ChangeDeck      // パーティ編成
	}

	#endregion

	#region メンバ変数

	/// <summary>
	/// Shared between the UI callbacks, which set it, and the routines, which poll it and reset it
	/// to Idle before waiting again.
	/// </summary>
	private eAction act_ = eAction.Idle;
	/// <summary>
	/// Id of the chosen quest point; -1 marks that none has been chosen yet in the current point
	/// selection.
	/// </summary>
	private int last_point_id_ = 0;
	/// <summary>
	/// Reset to false by each setup before waiting, and set true only at the end of a successful
	/// routine_StartQuest, so stateAction keeps running until a quest actually starts.
	/// </summary>
	private bool is_end_routine_ = false;

	#endregion

	#region MonoBehaviourコールバック
	#endregion

	#region StateBase

	/// <summary>
	/// Runs exactly one setup chosen by the tutorial main phase; each setup ends by starting
	/// PointSelect and waiting for is_end_routine_.
	/// </summary>
	protected override IEnumerator stateAction()
	{
		if (Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase1)
		{
			yield return StartCoroutine(TutorialPhase1Setup());
		}
		else if (Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase4)
		{
			yield return StartCoroutine(TutorialPhase4Setup());
		}
		else
		{
			yield return StartCoroutine(NormalSetup());
		}
	}

	/// <summary>
	/// Disables every StaticUI button and waits one frame before point selection starts, so the
	/// tutorial can steer input.
	/// </summary>
	private IEnumerator TutorialPhase1Setup()
	{
		Singleton<StaticUI>.Instance.setEnableButtonAll(false);

		yield return null;

		runRoutine(eRoutine.PointSelect.ToString());

		is_end_routine_ = false;
		while (!is_end_routine_)
		{
			yield return null;
		}
	}

	private IEnumerator TutorialPhase4Setup()
	{
		Singleton<StaticUI>.Instance.setEnableButtonAll(false);

		yield return null;

		runRoutine(eRoutine.PointSelect.ToString());

		is_end_routine_ = false;
		while (!is_end_routine_)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Plays, in order, the raid boss banner end, the login bonus, the area clear production, the
	/// raid boss dispatch and rescue productions, then rebuilds the quest UI and starts point
	/// selection.
	/// </summary>
	private IEnumerator NormalSetup()
	{
		
		// Read once up front because the same result decides both whether the UI is locked and
		// whether the bonus is shown later.
		bool isLoginBonus = Singleton<QuestManager>.Instance.isShowLoginBonus();
		bool isProduct = isLoginBonus || BattleManager.IsLastClearArea;
		//クエストマネージャのQuestMapに実態がある 型が同一mono内に異なる実態(エリア内ならQuestArea)がある為
		isProduct = true;
		if (isProduct)
		{
			// Map movement and the static UI stay locked while productions play; movement is
			// unlocked again further down under the same isProduct check.
			QuestManager.QuestMap.IsMoveEnableD	= false;
			Singleton<StaticUI>.Instance.disableUI();
		}

		//エリア演出
		if(QuestArea.isThisRaidbossArea() == true)
		{
			yield return StartCoroutine(Singleton<StaticUI>.Instance.endEventBanner());
		}

		//ログインボーナス
		if(isLoginBonus == true)
		{
			yield return StartCoroutine(Singleton<QuestManager>.Instance.showLoginBonus());
		}


		//エリアクリア演出
		if (BattleManager.IsLastClearArea)
		{
			yield return StartCoroutine(playAreaClearProduct());
			// Cleared after the production so returning to this screen does not replay the area
			// clear effect.
			BattleManager.IsLastClearArea = false;
		}

		//確認演出 伝令表示
		yield return StartCoroutine(Singleton<QuestManager>.Instance.QuestArea.showRaidbossProduct());

		//確認演出 レイドボス救出
		yield return StartCoroutine(Singleton<QuestManager>.Instance.playRaidbossRescue());

		// Rebuilds the static UI for the quest screen after disableUI, and hides the Lobi button
		// there.
		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.Quest);
		Singleton<StaticUI>.Instance.setActiveLobiBtn(false);
		yield return null;


		if (isProduct)
		{
			QuestManager.QuestMap.IsMoveEnableD = true;
		}
		yield return null;

		runRoutine(eRoutine.PointSelect.ToString());

		is_end_routine_ = false;
		while (!is_end_routine_)
		{
			yield return null;
		}
	}

	protected override void endAction()
	{
		Singleton<QuestManager>.Instance.setActivePanel(ePanel.POINT, false);
		Singleton<QuestManager>.Instance.setActivePanel(ePanel.QUESTINFO, false);
		Singleton<QuestManager>.Instance.setActivePanel(ePanel.RAIDBOSS_QUESTINFO, false);
	}

	public override void onRecvMessage(StateMessage msg)
	{
	}
	#endregion
	#region その他プライベート関数
	/// <summary>
	/// Locks input, plays the clear sound, instantiates the clear panel under the menu root and
	/// waits for its start animation, then pauses one second. Input is restored before the
	/// navigator area clear event, which uses the area id of the last battle. After that event the
	/// close animation plays and the panel is destroyed.
	/// </summary>
	IEnumerator playAreaClearProduct()
	{
		Input.enable = false;
		Sound.Instance.playSE(Sound.eSERoot.SE018);	//エリアクリアSE チリーン

		//エリアクリアアニメはPrefabで行います
		GameObject panel_clear = Instantiate(Resources.Load("Prefabs/Scenes/Quest/Panel_area_clear")) as GameObject;
		Libs.bindTransform(SceneBase.MenuRoot, panel_clear.transform);

		//再生する
		var anim = panel_clear.animation;
		anim.Play("FX_area_clear_start");
		while (anim.isPlaying == true)
		{
			yield return null;
		}

		//演出 エリアクリア演出が出た後1秒待機
		yield return new WaitForSeconds(1.0f);

		Input.enable = true;

		Singleton<StaticUI>.Instance.NaviCharaManager.setQuestAreaID(BattleManager.BattleSetupParam.area_id);
		Singleton<StaticUI>.Instance.NaviCharaManager.playNaviCharaEvent(NaviCharaEventManager.eEventType.AreaClearEvent);
		while (Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing)
		{
			yield return null;
		}


		//作成したアニメーションを撤退時
		anim.Play("FX_area_clear_close");
		while (anim.isPlaying == true)
		{
			yield return null;
		}

		// Destroyed only after the close animation reports it is no longer playing, so the exit
		// effect is not cut off.
		Destroy (panel_clear);
	}


	//--------------------------------
	private IEnumerator routine_PointSelect()
	{
		// Dispatches on the tutorial main phase in the same way as stateAction.
		if (Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase1)
		{
			yield return StartCoroutine(TutorialPhase1PointSelect());
		}
		else if (Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase4)
		{
			yield return StartCoroutine(TutorialPhase4PointSelect());
		}
		else
		{
			yield return StartCoroutine(NormalPointSelect());
		}
	}

	/// <summary>
	/// Enables every point but disables the HUD Return button, plays a navigator tutorial event,
	/// and marks the button of the first point with a touch animation before waiting for a click.
	/// </summary>
	private IEnumerator TutorialPhase1PointSelect()
	{
		Singleton<StaticUI>.Instance.setEnableButtonAll(false);
		Singleton<QuestManager>.Instance.QuestArea.setEnablePointAll(true);
		Singleton<QuestManager>.Instance.QuestArea.OnClickPoint = onClickPoint;

		Singleton<QuestManager>.Instance.setActivePanel(ePanel.POINT, true);
		Singleton<QuestManager>.Instance.Menu_AreaHUD.isBtnEnable(Menu_QuestAreaHUD.eBtn.Return, false);
		Singleton<QuestManager>.Instance.Menu_AreaHUD.OnClick = onClickAreaHUD;
		yield return StartCoroutine(Singleton<QuestManager>.Instance.Menu_AreaHUD.setup(Singleton<QuestManager>.Instance.QuestArea.Data));

		Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7120);
		while (Singleton<StaticUI>.Instance.NaviChara.IsPlyaing) { yield return null; }

		GameObject point = Libs.getChildGameObject(Singleton<QuestManager>.Instance.QuestArea.Points[0].gameObject.transform, "QuestPoint(Clone)/Button").gameObject;
		Tutorial.TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimTouch, point.transform);

		// Reset before waiting so a click left over from an earlier pass cannot end the loop at
		// once.
		last_point_id_ = -1;
		act_ = eAction.Idle;
		while (act_ == eAction.Idle)
		{
			yield return null;
		}

		// Hides the point panel and disables all points once a decision is made, so further taps
		// cannot overwrite act_ while the next routine runs.
		Singleton<QuestManager>.Instance.setActivePanel(ePanel.POINT, false);
		Singleton<QuestManager>.Instance.QuestArea.setEnablePointAll(false);

		switch (act_)
		{
			case eAction.SelectPoint:
				// Falls back to point 1 if SelectPoint arrived without a point id.
				if (last_point_id_ == -1)
				{
					last_point_id_ = 1;
				}
				Tutorial.TutorialManager.clearTutorialMenu();
				runRoutine(eRoutine.QuestInfo.ToString());
				break;
			case eAction.ReturnQuestMap:
				StartCoroutine(Singleton<QuestManager>.Instance.transQuestMap());
				break;
		}
	}

	/// <summary>
	/// Same flow as Phase1 without the navigator event, except the button of the first point is
	/// disabled and the touch animation marks the second point.
	/// </summary>
	private IEnumerator TutorialPhase4PointSelect()
	{
		Singleton<StaticUI>.Instance.setEnableButtonAll(false);
		Singleton<QuestManager>.Instance.QuestArea.setEnablePointAll(true);
		Singleton<QuestManager>.Instance.QuestArea.OnClickPoint = onClickPoint;

		Singleton<QuestManager>.Instance.setActivePanel(ePanel.POINT, true);
		Singleton<QuestManager>.Instance.Menu_AreaHUD.isBtnEnable(Menu_QuestAreaHUD.eBtn.Return, false);
		Singleton<QuestManager>.Instance.Menu_AreaHUD.OnClick = onClickAreaHUD;
		yield return StartCoroutine(Singleton<QuestManager>.Instance.Menu_AreaHUD.setup(Singleton<QuestManager>.Instance.QuestArea.Data));

		UIButton btn = Libs.getChildComponent<UIButton>(Singleton<QuestManager>.Instance.QuestArea.Points[0].gameObject.transform, "QuestPoint(Clone)/Button");
		btn.isEnabled = false;
		GameObject point = Libs.getChildGameObject(Singleton<QuestManager>.Instance.QuestArea.Points[1].gameObject.transform, "QuestPoint(Clone)/Button").gameObject;
		Tutorial.TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimTouch, point.transform);

		last_point_id_ = -1;
		act_ = eAction.Idle;
		while (act_ == eAction.Idle)
		{
			yield return null;
		}

		Singleton<QuestManager>.Instance.setActivePanel(ePanel.POINT, false);
		Singleton<QuestManager>.Instance.QuestArea.setEnablePointAll(false);

		switch (act_)
		{
			case eAction.SelectPoint:
				if (last_point_id_ == -1)
				{
					last_point_id_ = 1;
				}
				Tutorial.TutorialManager.clearTutorialMenu();
				runRoutine(eRoutine.QuestInfo.ToString());
				break;
			case eAction.ReturnQuestMap:
				StartCoroutine(Singleton<QuestManager>.Instance.transQuestMap());
				break;
		}
	}

	/// <summary>
	/// Enables all buttons and points, then either waits for a click or restores a selection saved
	/// before a deck change.
	/// </summary>
	private IEnumerator NormalPointSelect()
	{
		Singleton<StaticUI>.Instance.setEnableButtonAll(true);
		Singleton<QuestManager>.Instance.QuestArea.setEnablePointAll(true);
		Singleton<QuestManager>.Instance.QuestArea.OnClickPoint = onClickPoint;

		Singleton<QuestManager>.Instance.setActivePanel(ePanel.POINT, true);
		Singleton<QuestManager>.Instance.Menu_AreaHUD.OnClick = onClickAreaHUD;
		yield return StartCoroutine(Singleton<QuestManager>.Instance.Menu_AreaHUD.setup(Singleton<QuestManager>.Instance.QuestArea.Data));

		act_ = eAction.Idle;
		last_point_id_ = -1;

		//復帰用トランスファが呼ばれた以外はクリアする
		if (SceneBase.Prev != SceneBase.eScene.Card)
		{
			// The saved transition is kept only when returning from the Card scene (the deck edit
			// route); any other entry discards it, so it is never reused.
			QuestManager.NowTransitionParam = null;
		}

		if (QuestManager.NowTransitionParam != null)
		{
			var param = QuestManager.NowTransitionParam;
			QuestPoint check_point = Singleton<QuestManager>.Instance.QuestArea.getPoint(param.LastPointID);

			// A saved raid boss point is dropped when no raid boss is active now, so the screen
			// waits for a normal click instead.
			if( (param.IsRaidBoss == true) && (GP.Instance.NowRaidBossInfo == null) ) {
				check_point = null;
			}

			if (check_point != null)
			{
				// Restores the point selected before the deck change and goes straight to quest
				// info without waiting for a tap.
				act_ = eAction.SelectPoint;
				last_point_id_ = param.LastPointID;

				// Waits for the scene transition to finish so quest info does not open
				// mid-transition.
				while( SceneBase.IsTransitScene == true ) { yield return 0; }
			}
			// Consumed once, whether or not the point could be restored.
			QuestManager.NowTransitionParam = null;
		}

		while (act_ == eAction.Idle)
		{
			yield return null;
		}

		Singleton<QuestManager>.Instance.setActivePanel(ePanel.POINT, false);
		Singleton<QuestManager>.Instance.QuestArea.setEnablePointAll(false);

		switch (act_)
		{
			case eAction.SelectPoint:
				if (last_point_id_ == -1)
				{
					last_point_id_ = 1;
				}
				runRoutine(eRoutine.QuestInfo.ToString());
				break;
			case eAction.ReturnQuestMap:
				{
					// Return from a raid boss area forces a move to the world map through
					// CoroutinePlayer; other areas go back to the quest map.
					if (QuestArea.isThisRaidbossArea() == true)
					{
						//戻る
						CoroutinePlayer.Instance.StartCoroutine(Singleton<StaticUI>.Instance.gotoWorldMapForce(false));
					}
					else 
					{
						StartCoroutine(Singleton<QuestManager>.Instance.transQuestMap());
					}
				}
				break;
		}
	}

	private IEnumerator routine_QuestInfo()
	{
		if (Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase1)
		{
			yield return StartCoroutine(TutorialPhase1QuestInfo());
		}
		else if (Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase4)
		{
			yield return StartCoroutine(TutorialPhase4QuestInfo());
		}
		else
		{
			yield return StartCoroutine(NormalQuestInfo());
		}
	}

	/// <summary>
	/// Enables or disables the CallFade component on the quest info menu; does nothing if the menu
	/// or that child component is missing.
	/// </summary>
	private void showQuestInfoFade(bool bShow)
	{
		if (Singleton<QuestManager>.Instance.Menu_QuestInfo == null)
		{
			return;
		}
		CallFade call_fade = Libs.getChildComponent<CallFade>(Singleton<QuestManager>.Instance.Menu_QuestInfo.transform, "CallFade");
		if (call_fade != null)
		{
			call_fade.enabled = bShow;
		}
	}

	/// <summary>
	/// Turns the quest info fade back on when the navigator character is destroyed.
	/// </summary>
	private void onNavicharaDestroy()
	{
		showQuestInfoFade(true);
	}

	/// <summary>
	/// Opens quest info with Close and mini team buttons disabled and input locked for one second,
	/// then turns the fade off while the navigator tutorial event plays. The destroy handler is
	/// attached only for that event and removed afterwards. Enter advances the tutorial to the next
	/// main phase before starting the quest.
	/// </summary>
	private IEnumerator TutorialPhase1QuestInfo()
	{
		Input.enable = false;

		openQuestInfo();
		Singleton<QuestManager>.Instance.Menu_QuestInfo.isBtnEnable(Menu_QuestQuestInfo.eBtn.Close, false);
		Singleton<QuestManager>.Instance.Menu_QuestInfo.isMiniTeamBtnEnable(false);

		yield return new WaitForSeconds(1.0f);
		showQuestInfoFade(false);
		Input.enable = true;

		Singleton<StaticUI>.Instance.NaviChara.OnNavicharaDestroy += onNavicharaDestroy;
		Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7140);
		while (Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing) { yield return null; }
		Singleton<StaticUI>.Instance.NaviChara.OnNavicharaDestroy -= onNavicharaDestroy;

		GameObject enter_btn = Libs.getChildGameObject(Singleton<QuestManager>.Instance.Menu_QuestInfo.gameObject.transform, "locator/BTN_Start").gameObject;
		Tutorial.TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimTouch, enter_btn.transform);

		act_ = eAction.Idle;
		while (act_ == eAction.Idle)
		{
			yield return null;
		}

		Singleton<QuestManager>.Instance.setActivePanel(ePanel.QUESTINFO, false, true);

		//state_id
		eAction act = act_;
		// Copies the action and resets act_ to Idle before the switch, so the routine started next
		// begins from a waiting state.
		act_ = eAction.Idle;
		switch (act)
		{
			case eAction.Enter:
				Tutorial.TutorialManager.clearTutorialMenu();
				Tutorial.eMainPhase next_phase =  Tutorial.TutorialManager.getNextMainPhase();
				yield return StartCoroutine(Tutorial.TutorialManager.setTutorialStep(next_phase));
				runRoutine(eRoutine.StartQuest.ToString());
				break;
			case eAction.Cancel:
				runRoutine(eRoutine.PointSelect.ToString());
				break;
			case eAction.ChangeDeck:
				runRoutine(eRoutine.ChangeDeck.ToString());
				break;
		}
	}

	/// <summary>
	/// Same as the Phase1 flow without the one second wait, fade change or navigator event; Enter
	/// sets the tutorial sub step before starting the quest.
	/// </summary>
	private IEnumerator TutorialPhase4QuestInfo()
	{
		Input.enable = false;
		
		openQuestInfo();
		Singleton<QuestManager>.Instance.Menu_QuestInfo.isBtnEnable(Menu_QuestQuestInfo.eBtn.Close, false);
		Singleton<QuestManager>.Instance.Menu_QuestInfo.isMiniTeamBtnEnable(false);

		Input.enable = true;

		GameObject enter_btn = Libs.getChildGameObject(Singleton<QuestManager>.Instance.Menu_QuestInfo.gameObject.transform, "locator/BTN_Start").gameObject;
		Tutorial.TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimTouch, enter_btn.transform);

		act_ = eAction.Idle;
		while (act_ == eAction.Idle)
		{
			yield return null;
		}

		Singleton<QuestManager>.Instance.setActivePanel(ePanel.QUESTINFO, false, true);

		//state_id
		eAction act = act_;
		act_ = eAction.Idle;
		switch (act)
		{
			case eAction.Enter:
				Tutorial.TutorialManager.clearTutorialMenu();
				Tutorial.TutorialManager.setSubStep(25);
				runRoutine(eRoutine.StartQuest.ToString());
				break;
			case eAction.Cancel:
				runRoutine(eRoutine.PointSelect.ToString());
				break;
			case eAction.ChangeDeck:
				runRoutine(eRoutine.ChangeDeck.ToString());
				break;
		}
	}

	/// <summary>
	/// Requires last_point_id_ to name a point in the current area. A raid boss point opens the
	/// raid boss panel fed from the current raid boss info, and any other point opens the normal
	/// panel with that point's quest data. Both route their buttons to onClickQuestInfo and team
	/// edit to onClickTeamEdit.
	/// </summary>
	private void openQuestInfo()
	{
		QuestPoint point = Singleton<QuestManager>.Instance.QuestArea.getPoint(last_point_id_);
		Param.Quest.QuestData pointdata = point.Data;

		Singleton<StaticUI>.Instance.setEnableButtonAll(false);
		if (point.IsRaidboss)
		{
			Singleton<QuestManager>.Instance.setActivePanel(ePanel.RAIDBOSS_QUESTINFO, true);
			Singleton<QuestManager>.Instance.Menu_RaidbossQuestInfo.OnClick = onClickQuestInfo;
			Singleton<QuestManager>.Instance.Menu_RaidbossQuestInfo.setupRaidBoss(GP.Instance.NowRaidBossInfo, GP.Instance.PlayerData, onClickTeamEdit);
		}
		else
		{
			Singleton<QuestManager>.Instance.setActivePanel(ePanel.QUESTINFO, true);
			Singleton<QuestManager>.Instance.Menu_QuestInfo.OnClick = onClickQuestInfo;
			Singleton<QuestManager>.Instance.Menu_QuestInfo.setup(pointdata, GP.Instance.PlayerData, onClickTeamEdit);
		}
	}

	private IEnumerator NormalQuestInfo()
	{
		openQuestInfo();

		act_ = eAction.Idle;
		while (act_ == eAction.Idle)
		{
			yield return null;
		}

		//state_id
		eAction act = act_;
		act_ = eAction.Idle;

		//クエストに関するパネルを閉じる
		Singleton<QuestManager>.Instance.setActivePanel(ePanel.QUESTINFO, false, true);
		// Both info panels are closed because openQuestInfo may have opened either one.
		Singleton<QuestManager>.Instance.setActivePanel(ePanel.RAIDBOSS_QUESTINFO, false);

		switch (act)
		{
			case eAction.Enter:
				runRoutine(eRoutine.StartQuest.ToString());
				break;
			case eAction.Cancel:
				runRoutine(eRoutine.PointSelect.ToString());
				break;
			case eAction.ChangeDeck:
				runRoutine(eRoutine.ChangeDeck.ToString());
				break;
			case eAction.SelectPoint:
				// SelectPoint reaches here when startQuest's check fails; quest info then reopens
				// for the same point.
				runRoutine(eRoutine.QuestInfo.ToString());
				break;
		}
	}

	/// <summary>
	/// Stores the current area id, Area mode, the selected point and whether it is a raid boss in
	/// QuestManager.NowTransitionParam, then opens the quest deck editor with Quest as the return
	/// scene. NormalPointSelect reads this parameter back when the previous scene is Card.
	/// </summary>
	private IEnumerator routine_ChangeDeck()
	{
		QuestManager.TransitionParam param = new QuestManager.TransitionParam();

		//選択したサレンダーエリア情報をトランスファーパラメータのセーブデータに格納する前処理
		QuestManager.SetupParam setup_param = new QuestManager.SetupParam();

		//それぞれのエリアID情報をセットし引数をクエストに戻した後、その引数を元にエリアを復元させる
		setup_param.area_id = Singleton<QuestManager>.Instance.QuestArea.ID;
		setup_param.mode = QuestManager.eMode.Area;

		param.NowSetupParam = setup_param;
		param.LastPointID = last_point_id_;

		// If the point cannot be found, the saved selection is treated as a normal point.
		QuestPoint point = Singleton<QuestManager>.Instance.QuestArea.getPoint(last_point_id_);
		if (point != null)
		{
			param.IsRaidBoss = point.IsRaidboss;
		}
		else
		{
			param.IsRaidBoss = false;
		}

		//サレンダエリアに戻す為格納する
		QuestManager.NowTransitionParam = param;

		Singleton<StaticUI>.Instance.transitionCardMenu(Param.Common.eCardMenu.EditDeck, Param.Common.eDeckType.Quest, SceneBase.eScene.Quest);

		yield break;
	}

	/// <summary>
	/// Starts the quest for the selected point and waits for QuestManager.startQuest to finish,
	/// then checks the network error flags.
	/// </summary>
	private IEnumerator routine_StartQuest()
	{
		QuestPoint pt = Singleton<QuestManager>.Instance.QuestArea.getPoint(last_point_id_);
		Param.Quest.QuestData point = pt.Data;

		//引数取得
		yield return StartCoroutine(Singleton<QuestManager>.Instance.startQuest(point));

		if (Main.IsLastNetworkError == true || Main.IsLastNetworkErrorStay == true)
		{
			Singleton<QuestManager>.Instance.setActivePanel(ePanel.POINT, false);
			Singleton<QuestManager>.Instance.setActivePanel(ePanel.QUESTINFO, false);

			// On a network error, when a raid boss area matches this point's area the game waits
			// one frame and forces the world map; otherwise quest info is shown again for the same
			// point.
			if (GP.Instance.RaidBossUserInfo != null && pt.AreaID == GP.Instance.RaidBossUserInfo.area_id)
			{
				//フィールド残留
				//バトル画面をいったん上に排除して、TOPへの遷移を開始する
				yield return null; //必ず1フレーム演出待ち
				CoroutinePlayer.Instance.StartCoroutine(Singleton<StaticUI>.Instance.gotoWorldMapForce(false));
			}
			else
			{
				runRoutine(eRoutine.QuestInfo.ToString());
			}
			yield break;
		}

		Singleton<QuestManager>.Instance.setActivePanel(ePanel.POINT, false);
		Singleton<QuestManager>.Instance.setActivePanel(ePanel.QUESTINFO, false);
		Singleton<QuestManager>.Instance.setActivePanel(ePanel.RAIDBOSS_QUESTINFO, false);

		// Only this success path ends the setup's waiting loop and so the state coroutine.
		is_end_routine_ = true;
		yield break;
	}

	/// <summary>
	/// Started by the quest info Start button, and runs alongside the QuestInfo routine that is
	/// polling act_. The cost is the raid boss cost from the current raid boss info, or use_cost
	/// from the point data. If GP.Instance.checkStartQuest passes, act_ becomes Enter; otherwise it
	/// becomes SelectPoint, which NormalQuestInfo uses to reopen quest info.
	/// </summary>
	private	IEnumerator	startQuest()
	{
		//クエストに関するパネルを閉じる
		Singleton<QuestManager>.Instance.setActivePanel(ePanel.QUESTINFO, false, true);
		Singleton<QuestManager>.Instance.setActivePanel(ePanel.RAIDBOSS_QUESTINFO, false, true);

		QuestPoint pt = Singleton<QuestManager>.Instance.QuestArea.getPoint(last_point_id_);
		Param.Quest.QuestData point = pt.Data;

		int use_mp = 0;

		if (pt.IsRaidboss)
		{
			use_mp = GP.Instance.getUseCostRaidboss(GP.Instance.NowRaidBossInfo);
		}
		else
		{
			use_mp = point.use_cost;
		}

		yield return StartCoroutine(GP.Instance.checkStartQuest(1800022, 1800023, use_mp)); //エリア入場 スタミナ不足チェック
		
		if (GP.Instance.IsLastCheckPassStartQuest)
		{
			act_ = eAction.Enter;
		}
		else
		{
			act_ = eAction.SelectPoint;
		}
	}

	//カード選択ダイアログコールバック
	private void onCloseCardMenu(int idx)
	{
		// Closing the card menu is treated as Cancel, which returns to point selection from quest
		// info.
		act_ = eAction.Cancel;
	}



	//ポップアップボタンコールバック
	private void onClick(int idx)
	{
		// Only the Next button maps to Cancel; every other index is ignored.
		Menu_Main.eBtn btn = (Menu_Main.eBtn)idx;
		switch (btn)
		{
			case Menu_Main.eBtn.Next:
				act_ = eAction.Cancel;
				break;
			default:
				break;
		}
	}

	//ポイント選択コールバック
	private void onClickPoint(int point_id)
	{
		// The id is stored before act_ changes so the routine that wakes on SelectPoint already
		// sees the chosen point.
		last_point_id_ = point_id;
		act_ = eAction.SelectPoint;
	}

	//エリア情報
	private void onClickAreaHUD(int button_id)
	{
		// Only Return is handled; other HUD buttons leave act_ unchanged.
		Menu_QuestAreaHUD.eBtn btn = (Menu_QuestAreaHUD.eBtn)button_id;
		switch (btn)
		{
			case (    Menu_QuestAreaHUD.eBtn.Return):
				act_ = eAction.ReturnQuestMap;
				break;
		}
	}

	//チーム編成ボタン
	private void onClickTeamEdit(int select_id)
	{
		// Only OPEN_TEAMEDIT sets an action, leading the QuestInfo routine to run ChangeDeck.
		Menu_CardMiniDeck.eBtn btn = (Menu_CardMiniDeck.eBtn)select_id;
		switch (btn)
		{
			case Menu_CardMiniDeck.eBtn.OPEN_TEAMEDIT:
				act_ = eAction.ChangeDeck;
				break;
		}
	}

	//クエスト情報
	private void onClickQuestInfo(int select_id)
	{
		
		// Start does not set act_ directly; the action comes from startQuest after its check,
		// while Close sets Cancel at once.
		Menu_QuestQuestInfo.eBtn btn = (Menu_QuestQuestInfo.eBtn)select_id;
		switch (btn)
		{
			case Menu_QuestQuestInfo.eBtn.Start:
			StartCoroutine (startQuest ()) ;
				break;
			case Menu_QuestQuestInfo.eBtn.Close:
				act_ = eAction.Cancel;
				break;
		}
	}

	#endregion
}
