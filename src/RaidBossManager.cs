/*
 * Sets up the raid boss scene. It registers panel and state counts with the base manager, makes
 * Top the only state, attaches the menu component for each panel type, and starts a raid boss
 * battle from a static coroutine. Static fields Mode and NowTransitionParam carry data across
 * scene changes. RaidBossState_Top fills and reads NowTransitionParam around the deck edit screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Param.RaidBoss;

/// <summary>
/// レイドボスシーンのマネージャー
/// </summary>
public class RaidBossManager : SceneManagerBase<RaidBossManager>
{
	public enum eMode
	{
		Quest = 0,
		RaidList,
	}
	/// <summary>
	/// Set by startBattle from its mode argument; defaults to Quest.
	/// </summary>
	public static eMode Mode = eMode.Quest;

	/// <summary>
	/// UIオブジェクトの種類
	/// </summary>
	public enum ePanel
	{
		Back = 0,
		ResqueList,
		ResqueDetail,
		QuestInfo,
		
		/// <summary>
		/// MAX is the panel count passed to setupBase, 4. The aliases after it reuse the values 1
		/// and 2, so they add no slots.
		/// </summary>
		MAX,
		// Older names some callers still use for the values above.
		RequestList = ResqueList,
		RequestDetail = ResqueDetail,
	}
	
	/// <summary>
	/// ステートの種類
	/// </summary>
	public enum eState
	{
		Top = 0,
		
		MAX,
	}
	
	/// <summary>
	/// 引数パラメータ
	/// </summary>
	public class TransitionParam
	{
		public Param.RaidBoss.RaidBossInfo Info;
		public Param.RaidBoss.RaidBossRescueList RescueList;
	}
	
	/// <summary>
	/// 引数格納場所
	/// </summary>
	public static TransitionParam NowTransitionParam = null;
	
	#region UI

	public Menu_RaidBossRescueList Menu_RequestList { get; private set; }
	public Menu_RaidBossRescueDetail Menu_RequestDetail { get; private set; }	
	public Menu_RaidBossQuestInfo Menu_QuestInfo { get; private set; }
	
	/// <summary>
	/// 一番最後に選んだレイドボス
	/// </summary>
	public Param.RaidBoss.RaidBossInfo LastSelectRaidBoss{ get; set; }

	#endregion UI
	
	#region EngineEvents

	// Use this for initialization
	void Awake()
	{	
		// Panel and state tables are sized before the Top state type is registered and before
		// setup activates panels.
		setupBase((int)ePanel.MAX, (int)eState.MAX);	
		setStateType((int)eState.Top, typeof(RaidBossState_Top)	);
	}
	
	/// <summary>
	/// シーン終了時に行う
	/// </summary>
	public override void end()
	{
		base.end();
	}
	
	#endregion EngineEvents
	
	/// <summary>
	/// セットアップ
	/// </summary>
	public IEnumerator setup()
	{
		// 基本UI
		setActivePanel((int)ePanel.Back, true);
		
		changeState((int)eState.Top);
		
		yield break;
	}
	
	#region callback
	
	/// <summary>
	/// Prefabからコンポーネントを設定
	/// </summary>
	protected override void attachPanelComponent(int panel, bool isActive, GameObject panelObj)
	{
		// Back has no case, so it gets no menu component; the three menu properties stay null
		// until this runs for their panel.
		switch(panel)
		{
		case (int)ePanel.ResqueList:		
			Menu_RequestList = panelObj.attachComponent<Menu_RaidBossRescueList>();
			break;
		case (int)ePanel.ResqueDetail:
			Menu_RequestDetail = panelObj.attachComponent<Menu_RaidBossRescueDetail>();
			break;
		case (int)ePanel.QuestInfo:
			Menu_QuestInfo = panelObj.attachComponent<Menu_RaidBossQuestInfo>();
			break;
		}
	}
	#endregion callback
	
	/// <summary>
	/// バトル画面へ移行
	/// </summary>
	/// <param name="info">Info.</param>
	/// <param name="mode">引数を持たせるモードを設定してください。</param>
	public static IEnumerator startBattle(Param.RaidBoss.RaidBossInfo info, eMode mode)
	{
		// This name is used only for the save below; later it is replaced by a name derived from
		// the loaded battle background.
		string bg_name = "areamap_0005.jpg";
		int area_id = GP.Instance.RaidBossUserInfo.area_id;
		ACSaveDataUtil.savePlayArea(area_id, bg_name);	
		
		int raidboss_id = info.raid_boss_type;
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
		
		//クエスト開始通信
		yield return CoroutinePlayer.Instance.StartCoroutine(NetworkUtility.sendRaidbossQuestStart(info.raid_boss_unique_id, info.raid_boss_type));
		
		//通信エラー時はここで止める
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
		// On a network error the connecting overlay is already hidden, and nothing further is
		// saved or changed.
		if(Main.IsLastNetworkError)
		{			
			yield break;
		}
		
		Param.Quest.QuestNPC npc;
		GP.Instance.getQuestNPC(raidboss_id,out npc);
		
		BattleManager.BattleSetupParam = new BattleManager.SetupParam();
		BattleManager.BattleSetupParam.area_id = GP.Instance.RaidBossUserInfo.area_id; 
		BattleManager.BattleSetupParam.BG = ResourceManager.loadTexture(ResourcesPath.Textures.AreaMapTex(5));
		BattleManager.BattleSetupParam.mode = BattleManager.eMode.Raidboss_Quest;
		BattleManager.BattleSetupParam.user_deck_type = 1;
		
		BattleManager.BattleSetupParam.player = GP.Instance.PlayerData;
		BattleManager.BattleSetupParam.enemy_user = GP.Instance.convertNPCToUser(npc);
		
		BattleManager.BattleSetupParam.raidboss_info = info;
		// Carries the current success combo count for this boss into the battle.
		BattleManager.BattleSetupParam.last_combo_num = GP.Instance.getNowSuccessComboNum(info.raid_boss_unique_id);
	
		//救助演出を見られるように、NowSetupParamを記憶しておく
		QuestManager.NowSetupParam = new QuestManager.SetupParam();
		QuestManager.NowSetupParam.area_id = area_id;
		QuestManager.NowSetupParam.mode = QuestManager.eMode.Area;
		
		BattleManager.IsLastBattleRaidboss = true;
		
		Mode = mode;
			
		// If the texture failed to load, a random background name is saved instead.
		if(BattleManager.BattleSetupParam.BG != null)
		{
			bg_name = BattleManager.calcBGName(BattleManager.BattleSetupParam.BG.name);
		}					
		else 
		{
			bg_name = BattleManager.SetupParam.selectRandomBGName();
		}
			
		BattleManager.saveBattleFastRaidboss(GP.Instance.PlayerData, info, bg_name);
	
		SceneBase.startNextScene(SceneBase.eScene.Battle, SceneBase.eFadeType.All);	
	}
}
