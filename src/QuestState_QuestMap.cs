/*
 * Runs the quest map state. At start it picks a tutorial or a normal setup coroutine, plays the
 * pending presentation sequence, then waits until a map click supplies a quest id and hands that
 * id to QuestManager.transArea. onClickQuest and the two setup coroutines share last_quest_id_:
 * each setup resets it to -1 and polls it every frame, and the click handler is the only writer of
 * a real id. The tutorial path registers TutorialEndCallBack so that startProduct runs when the
 * tutorial ends. Map movement is blocked through IsMoveEnableD while presentations play.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// エリアクエスト
/// </summary>
public class QuestState_QuestMap : StateBase
{
	/// <summary>
	/// シーケンス制御
	/// </summary>
	enum eAction
	{
		Idle = 0,
		OK,
	}
	#region Member

	eAction action_;

	/// <summary>
	/// Static, so the information web view opens once for as long as this class stays loaded, not
	/// once per entry into this state.
	/// </summary>
	private static bool bShowInformation = false;

	#endregion Member
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public QuestState_QuestMap()
	{
		
	}
	
	/// <summary>
	/// ステート開始時のアクション
	/// </summary>
	protected override IEnumerator stateAction()
	{
		// Any phase other than End counts as tutorial in progress, so only one of the two setups
		// starts; stateAction returns at once while the chosen coroutine keeps running.
		Tutorial.eMainPhase now_tutorial_phase = Tutorial.TutorialManager.getNowMainPhase();

		if(now_tutorial_phase != Tutorial.eMainPhase.End)
		{
			StartCoroutine(TutorialSetup());
		}
		else
		{
			StartCoroutine(NormalSetup());
		}
		yield break;
	}

	/// <summary>
	/// チュートリアルセットアップ
	/// </summary>
	/// <returns></returns>
	IEnumerator TutorialSetup()
	{
		// Waits for the scene transition to finish before changing the tutorial step or the UI.
		while(SceneBase.IsTransitScene)
		{
			yield return null;
		}
		
		Tutorial.TutorialManager.setSubStep(6);

		Singleton<StaticUI>.Instance.setEnableButtonAll(false);
		
		// In Phase1 the area-open presentation is held back; in later tutorial phases it plays
		// before clicks are wired up.
		if(Tutorial.TutorialManager.getNowMainPhase() != Tutorial.eMainPhase.Phase1 &&
		   QuestManager.QuestMap.isOpenProduct()) 
		{	
			yield return StartCoroutine(QuestManager.QuestMap.playAreaOpenProducts());
		}

		QuestManager.QuestMap.OnClick = onClickQuest;
		//チュートリアルを終了するコールバックを登録
		QuestManager.QuestMap.setTutorialEndCB(TutorialEndCallBack);

		// Reset before the wait loop so an id from an earlier pass cannot end the wait at once;
		// the loop exits on the first frame after onClickQuest stores any id other than -1.
		last_quest_id_ = -1;
		while(true) 
		{
			if(last_quest_id_ != -1)
			{
				break;
			}
			yield return null;
		}
		
		Singleton<QuestManager>.Instance.StartCoroutine(Singleton<QuestManager>.Instance.transArea(last_quest_id_));
		
	}
	
	/// <summary>
	/// チュートリアル終了
	/// </summary>
	/// <param name="select">Select.</param>
	private void TutorialEndCallBack(int select)
	{
		// Started through CoroutinePlayer; the select argument is not used.
		CoroutinePlayer.Instance.StartCoroutine(TutorialEnd());
	}
	
	/// <summary>
	/// チュートリアル終了
	/// </summary>
	/// <returns></returns>
	IEnumerator TutorialEnd()
	{		
		// Passing true skips the raid boss reward and rescue step near the end of startProduct.
		yield return StartCoroutine(startProduct(true));
		
		Param.User.User user = GP.Instance.PlayerData;
		
		//メインメニュー更新
		Singleton<StaticUI>.Instance.MainMenu.update(user);
		
		//イベントバナー開始
		if(!Singleton<StaticUI>.Instance.isShowingEventBanner())
		{
			Singleton<StaticUI>.Instance.startEventBanner();
		}
		yield return null;
	}

	/// <summary>
	/// 演出 開始
	/// </summary>
	/// <param name="is_tutorial_end">チュートリアル直後の演出か</param>
	/// <returns></returns>

	IEnumerator startProduct(bool is_tutorial_end)
	{
		//ログインボーナスの演出があるか
		bool is_get_loginbonus = Singleton<QuestManager>.Instance.isShowLoginBonus();
		
		//ワールドマップ解放まで制覇演出
		bool is_worldmap_event = QuestManager.isFirstWorldMapCheck(is_get_loginbonus);
		
		// Read once, so the UI hidden below is restored by the same condition after
		// firstRaidbossEvent.
		bool bStartProduct = QuestManager.isStartProduct();
		
		//演出を見せる場合はUIを隠す
		if(bStartProduct)
		{
			Singleton<StaticUI>.Instance.disableUI();
		}		
		
		// Map movement stays blocked from here until the last line of this coroutine.
		QuestManager.QuestMap.IsMoveEnableD = false;
		
		//お知らせ
		if(!bShowInformation)
		{
			string url = GP.Instance.ExtendData.InformationURL;
			yield return StartCoroutine(Singleton<StaticUI>.Instance.openWebView(url));
			bShowInformation = true;
		}		
				
		//ログインボーナス登録
		if(is_get_loginbonus)
		{
			// Each presentation is preceded by a half-second pause and awaited in turn, so login
			// bonus, area opening and world map navigation never overlap.
			yield return new WaitForSeconds(0.5f);
			yield return StartCoroutine(Singleton<QuestManager>.Instance.showLoginBonus());
		}
		
		//エリア解放演出
		if(QuestManager.QuestMap.isOpenProduct())
		{
			yield return new WaitForSeconds(0.5f);
			yield return StartCoroutine(QuestManager.QuestMap.playAreaOpenProducts());
		}
		
		//ワールドマップ解放演出
		if(is_worldmap_event) 
		{
			yield return new WaitForSeconds(0.5f);
			int event_id = 0;
			// After the event coroutine returns, polling IsPlyaing keeps the next step from
			// starting while the navigation character is still playing.
			event_id = Singleton<StaticUI>.Instance.NaviCharaManager.getNaviCharaEvent(NaviCharaEventManager.eEventType.WorldMapIn);
			yield return StartCoroutine(Singleton<StaticUI>.Instance.playNaviCharaEvent(event_id));
			while(Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing)
			{
				yield return null;
			}
		}
		
		if(bStartProduct)
		{
			//ボスエリア解放演出
			yield return StartCoroutine(firstRaidbossEvent());
			Singleton<StaticUI>.Instance.enableUI(Menu_Main.eMode.Normal);
		}
		
		// Runs only on the normal path, where is_tutorial_end is false, and only while a raid boss
		// area exists.
		if(!is_tutorial_end && GP.Instance.IsExistsRaidBossArea)
		{
			yield return StartCoroutine(raidBossEvent());
			yield return new WaitForSeconds(0.1f);
			if(!GP.isFirstWorldMapFlg) is_worldmap_event = true;
		}
		
		// These flags are set after every branch above, so the first-world-map and login bonus
		// presentations are marked as done even when they were skipped.
		GP.isFirstWorldMapFlg = true;
		
		QuestManager.IsAlreadyPlayLoginBonus = true;
		
		QuestManager.QuestMap.IsMoveEnableD = true;
	}

	/// <summary>
	/// 通常セットアップ
	/// </summary>
	/// <returns></returns>
	IEnumerator NormalSetup()
	{
		// The UI is hidden or shown according to isStartProduct before the transition wait; when
		// it is hidden, it is shown again only after startProduct returns.
		bool is_start_product = QuestManager.isStartProduct();
		
		//演出を見せる場合はUIを隠す
		if(is_start_product)
		{
			Singleton<StaticUI>.Instance.disableUI();
		}	
		else 
		{
			Singleton<StaticUI>.Instance.enableUI(Menu_Main.eMode.Normal);
		}
		
		
		while(SceneBase.IsTransitScene) {
			yield return null;
		}
	
		yield return StartCoroutine(startProduct(false));
		
		//演出を見せた場合はUIを戻す
		if(is_start_product)
		{
			Singleton<StaticUI>.Instance.enableUI(Menu_Main.eMode.Normal);
		}	

		// The click handler is set only after startProduct has finished, and last_quest_id_ is
		// reset after that, so any id stored earlier is discarded.
		QuestManager.QuestMap.OnClick = onClickQuest;
		last_quest_id_ = -1;
		
		while(true) 
		{
			if(last_quest_id_ != -1)
			{
				break;
			}
			yield return null;
		}
		Singleton<QuestManager>.Instance.StartCoroutine(Singleton<QuestManager>.Instance.transArea(last_quest_id_));
		
	}
	
	/// <summary>
	/// ステート終了時のアクション
	/// </summary>
	protected override void endAction()
	{	
	}
	
	/// <summary>
	/// ステートメッセージ受信
	/// </summary>
	/// <param name="msg">Message.</param>
	public override void onRecvMessage(StateMessage msg)
	{
	}

	/// <summary>
	/// ボスエリア解放イベント
	/// </summary>
	/// <returns></returns>
	IEnumerator firstRaidbossEvent()
	{
		if(!GP.Instance.IsExistsRaidBossArea)
		{
			yield break;
		}

		// Plays the raid boss area opening once per area id. For example, saved 3 and current 5
		// plays the opening and saves 5, and the next call with 5 returns here.
		if(ACSaveDataUtil.getAlreadyStartRaidbossArea() == GP.Instance.RaidBossUserInfo.area_id) 
		{	
			yield break;
		}

		QuestManager.QuestMap.IsMoveEnableD = false;
		// Saved before the animation plays, so leaving mid-animation still marks this area as
		// shown.
		ACSaveDataUtil.SaveRaidbossStart(GP.Instance.RaidBossUserInfo.area_id);

		Singleton<StaticUI>.Instance.disableUI();
		Singleton<QuestManager>.Instance.setActivePanel((int)QuestManager.ePanel.RaidbossStart, true);
		Sound.Instance.playSE(Sound.eSERoot.SE040);

		// Waits on the Animation of the panel's child named loop. Scene_Quest.load registers the
		// RaidbossStart panel only when a raid boss area exists, which is the same condition
		// checked at the top.
		Animation anim = Singleton<QuestManager>.Instance.Panel_raidboss_start.transform.FindChild("loop").GetComponent<Animation>();
		while(anim.isPlaying)
		{
			yield return null;
		}
		
		Singleton<StaticUI>.Instance.enableUI(Menu_Main.eMode.Normal);
		
		Singleton<QuestManager>.Instance.setActivePanel((int)QuestManager.ePanel.RaidbossStart, false);
		
		Param.Quest.AreaData target_area = null;
		GP.Instance.getAreaData(GP.Instance.RaidBossUserInfo.area_id, out target_area);
		
		// The navigation event id is the area's open_event_id plus a base id for the player's
		// faction.
		int base_id =  Singleton<StaticUI>.Instance.NaviCharaManager.baseFactionEventID((Param.Common.eFaction)GP.Instance.PlayerData.user_faction);
		
		// Started on CoroutinePlayer without waiting; the IsPlyaing loop below is what holds this
		// coroutine until the speech ends.
		CoroutinePlayer.Instance.StartCoroutine(Singleton<StaticUI>.Instance.playNaviCharaEvent(target_area.open_event_id + base_id));
		
		
		//ナビが　発話終了まで待機
		while(Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing)
		{
			yield return null;
		}
		QuestManager.QuestMap.IsMoveEnableD = true;
		
	}
	
	/// <summary>
	/// ボス解放報酬、救助成功報酬
	/// </summary>
	/// <returns></returns>
	IEnumerator raidBossEvent()
	{		
		// The bonus presentation plays first, then the rescue one, each awaited in order.
		yield return StartCoroutine(Singleton<QuestManager>.Instance.playRaidbossBonusProd());
		
		//ゲーム起動時には救助に行っていてもイベントを出さない仕様はなくなった
		yield return StartCoroutine(Singleton<QuestManager>.Instance.playRaidbossRescue());		
				
		yield break;
	}

	private void onClickQuest (int quest_id)
	{
		// Clicks count only in tutorial Phase1, Phase4 or after the tutorial ends; in any other
		// phase the id is dropped and the setup keeps waiting.
		if(Tutorial.TutorialManager.getNowMainPhase() != Tutorial.eMainPhase.Phase1 &&
		   Tutorial.TutorialManager.getNowMainPhase() != Tutorial.eMainPhase.Phase4 &&
		   Tutorial.TutorialManager.getNowMainPhase() != Tutorial.eMainPhase.End)
		{
			return;
		}
		last_quest_id_ = quest_id;
	}

	/// <summary>
	/// -1 means no quest has been chosen yet; both setup coroutines poll this field.
	/// </summary>
	private int last_quest_id_;
}
