/*
 * Loads the quest scene. It starts the BGM, creates the QuestManager object, runs a series of
 * server checks, registers the quest panel prefabs, runs the manager's setup and replaces the
 * saved play area if it is not open. Once Main.IsLastNetworkErrorStay is seen after a check,
 * is_cancel skips the rest of that chain. On leaving, end picks the BGM from the next scene,
 * stores World mode before BattleSelect, and destroys the manager.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// クエスト画面
/// </summary>
public class Scene_Quest : SceneBase
{	
	#region override

	/// <summary>
	/// 初期ロード
	/// </summary>
	protected override IEnumerator load()
	{
		//-------------------
		// サウンドロード
		//-------------------

		if(!Sound.Instance.isPlayingBGM(Sound.eBGMRoot.BGM001))
		{
			Sound.Instance.playBGM(Sound.eBGMRoot.BGM001,true);

		}

		// 通信中表示
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);

		yield return null;

		// 各種マネージャ用GameObject生成
		GameObject obj = new GameObject("quest_mng");
		QuestManager mng = obj.attachComponent<QuestManager>();

		// The login bonus and raid event checks run only after the tutorial ends; their errors are
		// caught by the first IsLastNetworkErrorStay test below.
		if(Tutorial.TutorialManager.isEnd())
		{
			yield return StartCoroutine(GP.Instance.checkLoginBonus());
			yield return StartCoroutine(GP.Instance.checkRaidEvent());
		}

		// Latches on the first stay error. For example, an error after checkDayEffect skips the
		// coliseum and summon checks, while the later raid boss, present mission and setup steps
		// still run.
		bool is_cancel = false;
		if(Main.IsLastNetworkErrorStay)
		{
			is_cancel = true;
		}

		if(!is_cancel)
		{
			yield return StartCoroutine(GP.Instance.checkEventBanner());
			if(Main.IsLastNetworkErrorStay)
			{
				is_cancel = true;
			}
		}

		if(!is_cancel)
		{
			yield return StartCoroutine(GP.Instance.checkDayEffect());
			if(Main.IsLastNetworkErrorStay)
			{
				is_cancel = true;
			}
		}

		//コロシアム情報更新
		if(!is_cancel)
		{
			yield return StartCoroutine(GP.Instance.checkColiseumInfo());
			if(Main.IsLastNetworkErrorStay)
			{
				is_cancel = true;
			}
		}

		//配布ガチャ情報更新
		if(!is_cancel)
		{
			yield return StartCoroutine(GP.Instance.checkSummon());
			if(Main.IsLastNetworkErrorStay)
			{
				is_cancel = true;
			}
		}

		if(Singleton<StaticUI>.Instance != null && Singleton<StaticUI>.Instance.MainMenu != null)
		{
			Singleton<StaticUI>.Instance.MainMenu.updateDayEffectIcon();
		}

		//ボスエリアに行けるかチェック
		if(QuestManager.NowSetupParam != null && QuestManager.NowSetupParam.mode == QuestManager.eMode.World)
		{
			// World mode is set by end when leaving for BattleSelect; the Area mode set by
			// RaidBossManager.startBattle does not trigger this fetch.
			yield return StartCoroutine(NetworkUtility.checkGetRaidbossUserInfo());
		}

		yield return StartCoroutine(NetworkUtility.checkSendPresentMission());


		if(Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase2)
		{
			yield return StartCoroutine(Tutorial.TutorialManager.setTutorialStep(Tutorial.eMainPhase.Phase1));	
		}

		// プール処理
		Singleton<QuestManager>.Instance.setPanel((int)QuestManager.ePanel.World,         Resources.Load("Prefabs/NGUI/Panel/Quest/Panel_Quest_WorldHUD")    as GameObject);	
		Singleton<QuestManager>.Instance.setPanel((int)QuestManager.ePanel.Area,          Resources.Load("Prefabs/NGUI/Panel/Quest/Panel_Quest_AreaHUD")	    as GameObject);  
		Singleton<QuestManager>.Instance.setPanel((int)QuestManager.ePanel.QuestInfo,     Resources.Load("Prefabs/NGUI/Panel/Quest/Panel_Quest_QuestInfo")	as GameObject);
		Singleton<QuestManager>.Instance.setPanel((int)QuestManager.ePanel.Login,         Resources.Load("Prefabs/NGUI/Panel/Login/Panel_login_Top")		as GameObject);


		// The card detail, item detail and start panels are registered only when a raid boss area
		// exists; QuestState_QuestMap.firstRaidbossEvent returns before using the start panel when
		// there is none.
		if(GP.Instance.IsExistsRaidBossArea)
		{
			Singleton<QuestManager>.Instance.setPanel((int)QuestManager.ePanel.RaidbossCardDetail,     Resources.Load("Prefabs/NGUI/Panel/raidboss/Panel_raidboss_carddetail")	    as GameObject);
			Singleton<QuestManager>.Instance.setPanel((int)QuestManager.ePanel.RaidbossItemDetail,     Resources.Load("Prefabs/NGUI/Panel/raidboss/Panel_raidboss_itemdetail")	    as GameObject);
			Singleton<QuestManager>.Instance.setPanel((int)QuestManager.ePanel.RaidbossStart,     Resources.Load("Prefabs/NGUI/Panel/raidboss/Panel_raidboss_start")	    as GameObject);
		}
		
		Singleton<QuestManager>.Instance.setPanel((int)QuestManager.ePanel.RaidbossQuestInfo,     Resources.Load("Prefabs/NGUI/Panel/raidboss/Panel_raidboss_QuestInfo")	    as GameObject);
		
		yield return null;
		
		//前回スタートしたエリアデータを消す
		ACSaveDataUtil.saveStartQuest(null);

		// The manager's setup runs only after all panels are registered.
		yield return StartCoroutine(mng.setup());

		//以前遊んだエリアがオープンしていなかったら、現在開放中のエリアを保存
		ACSaveData.Area start_area = ACSaveDataUtil.getArea(ACSaveDataUtil.getLastPlayArea());

		// If the saved area is missing or has area_state 0, the area from getNowOpenAreaID is
		// saved with an empty background name, and the save data is sent.
		if(start_area == null || start_area.area_state == 0)
		{
			ACSaveDataUtil.savePlayArea(QuestManager.QuestMap.getNowOpenAreaID(), string.Empty);
			yield return StartCoroutine(NetworkUtility.sendSaveDataOnly());
		}
		
		// 通信中表示
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
	}
	
	/// <summary>
	/// 終了
	/// </summary>
	protected override IEnumerator end()
	{		
		// Staying in Quest leaves the BGM untouched; Battle, Title, Loading and None stop it;
		// every other scene switches to BGM005.
		if(Next != eScene.Quest)
		{
			if(Next == eScene.Battle || 
			   Next == eScene.Title || 
			   Next == eScene.Loading ||
			   Next == eScene.None)
			{
				Sound.Instance.stopBGM();
			}
			else
			{
				Sound.Instance.playBGM(Sound.eBGMRoot.BGM005,true);
			}
		}
			
		if(Next == eScene.BattleSelect)
		{
			//救助演出を見られるように、ボスエリア以外に移動しようとした時にNowSetupParamを記憶しておく
			QuestManager.NowSetupParam = new QuestManager.SetupParam();
			QuestManager.NowSetupParam.mode = QuestManager.eMode.World;
		}

		// QuestManager.end runs before its GameObject is destroyed.
		if(Singleton<QuestManager>.Instance != null)
		{
			Singleton<QuestManager>.Instance.end();
			Object.Destroy(Singleton<QuestManager>.Instance.gameObject);
		}

		// Waits for the event banner to end before the scene finishes.
		yield return StartCoroutine(Singleton<StaticUI>.Instance.endEventBanner());

	}
	/// <summary>
	/// 開始
	/// </summary>
	protected override void start()
	{		
	}
	/// <summary>
	/// 更新
	/// </summary>
	protected override IEnumerator execute()
	{
		yield break;
	}
	#endregion override
}
