/*
 * Scene that loads and runs a battle. load starts matching and the start UI, then runs
 * setupBattle. setupBattle fills the static BattleSetupParam (quest resume, seed, enemy and player
 * numbers), attaches a BattleManager to a new object, registers its panels, then either loads a
 * saved quest or runs setupVS and picks BGM by mode. execute waits for the start product to
 * finish, then continues a loaded quest or ends VS and runs setup. end clears battle data and
 * destroys the manager and matching singletons.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// バトルを管理するシーンクラス.
/// </summary>
public class Scene_Battle : SceneBase
{
	private bool is_now_loading_ = true;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public Scene_Battle() : base()
	{

	}

	/// <summary>
	/// シーンのロード処理.
	/// </summary>
	protected override IEnumerator load()
	{
		// The matching singleton is created here so that end can shut it down; end checks it for
		// null first.
		Singleton<MatchingSystem>.createInstance();
		Singleton<MatchingSystem>.Instance.BattleStart();

		//盛り上げスタート
		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.BattleStart);

		is_now_loading_ = true;
		// The new btl_mng object becomes the BattleManager's host inside setupBattle;
		// is_now_loading_ is true only while this runs.
		yield return CoroutinePlayer.Instance.StartCoroutine(setupBattle(new GameObject("btl_mng")));
		is_now_loading_ = false;

		yield return null;
	}

	/// <summary>
	/// シーンの終了処理.
	/// </summary>
	protected override IEnumerator end()
	{
		// The order is clearBattleUpdateData, then the manager's end, then its destroyInstance.
		// The matching system is shut down only if it exists.
		GP.Instance.clearBattleUpdateData();
		Singleton<BattleManager>.Instance.end();
		Singleton<BattleManager>.destroyInstance();

		if (Singleton<MatchingSystem>.Instance != null)
		{
			Singleton<MatchingSystem>.Instance.EndBattleUpdate();
			Singleton<MatchingSystem>.destroyInstance();
		}

		yield return null;
	}

	/// <summary>
	/// シーン開始時の処理.
	/// </summary>
	protected override void start()
	{
	}

	/// <summary>
	/// シーンの機能を実行する処理.
	/// </summary>
	protected override IEnumerator execute()
	{
		// When the manager flags a move to the quest scene, that scene is started and the rest of
		// execute is skipped.
		if (Singleton<BattleManager>.Instance.IsNextTransitQuestScene)
		{//バトル終了後、クエストシーン遷移
			SceneBase.startNextScene(SceneBase.eScene.Quest, SceneBase.eFadeType.All);
			yield break;
		}

		//演出中防止
		if (this.is_now_loading_)
		{
			// This yields only one frame; the loop below is what waits for the start product.
			yield return null;
		}

		while (true)
		{
			// If the manager is gone, execute ends. Otherwise it polls each frame until
			// IsPlayingStartProduct turns false.
			if (Singleton<BattleManager>.Instance == null) {
				yield break;
			}

			if (!Singleton<BattleManager>.Instance.IsPlayingStartProduct) {
				break;
			}

			yield return null;
		}

		// A loaded quest finishes through loadQuestEnd; otherwise the VS intro is ended and the
		// manager's setup runs.
		if (Singleton<BattleManager>.Instance.IsLoadQuest) {
			yield return CoroutinePlayer.Instance.StartCoroutine(Singleton<BattleManager>.Instance.loadQuestEnd());
		}
		else {
			Singleton<BattleManager>.Instance.endVS();
			yield return CoroutinePlayer.Instance.StartCoroutine(Singleton<BattleManager>.Instance.setup());
		}

		yield break;
	}

/// <summary>
/// バトル画面のセットアップ
/// </summary>
	private static IEnumerator setupBattle(GameObject obj)
	{
		// Values already on the static BattleSetupParam are kept, and only a null one is replaced
		// with a fresh object. Player data is always overwritten.
		BattleManager.SetupParam setup_param = BattleManager.BattleSetupParam;
		if (setup_param == null)
		{
			setup_param = new BattleManager.SetupParam();
		}
		setup_param.player = GP.Instance.PlayerData;       

		//クエスト途中で落ちているか) (ボタン一つでのみ対応)
		BattleManager.QuestFirstSaveData first_save_quest = GP.Instance.localSaveData.first_quest_save;
		// A local first-quest save is resumed only when no BG is set yet. Resuming sets VS_Quest
		// mode, deck type 1, the saved drop list and the saved background, and picks a random VS
		// background if that texture fails to load.
		bool is_quest_save = (first_save_quest != null) && setup_param.BG == null;
		if(is_quest_save)
		{
			setup_param.loadQuestData(first_save_quest.quest_id, first_save_quest.area_id);
			setup_param.mode = BattleManager.eMode.VS_Quest;
			setup_param.BG = ResourceManager.loadTexture(first_save_quest.bg_name);
			if (setup_param.BG == null) 
			{
				setup_param.selectRandomBGVS();
			}
			setup_param.user_deck_type = 1;
			setup_param.drop_list = first_save_quest.drop_list;
		}

		// A seed of 0 counts as unset and is replaced with the current tick count; the int cast
		// keeps only the low 32 bits.
		if( setup_param.seed == 0)
		{//乱数シード未設定
			System.DateTime dt = DateTime.Now;
			setup_param.seed = (int)dt.Ticks;
		}
		
		int step = BattleManager.getTutorialSubStep();
		// Tutorial sub-step 25 forces the fixed enemy numbers 6, 8, 2 and skips every other
		// enemy-number rule.
		if (step == 25)
		{//エネミー討伐数4選択チュートリアル
			setup_param.enemy_numbers = new int[3];
			setup_param.enemy_numbers[0] = 6;
			setup_param.enemy_numbers[1] = 8;
			setup_param.enemy_numbers[2] = 2;
		}
		else
		{
			// NPC battles (not PvP, ghost or raid) always get fresh random enemy numbers, and a
			// debug flag can replace them with 8, 9, 0.
			if(!BattleManager.isPvP() &&
				!BattleManager.isGhost() &&
				!BattleManager.isRaid() )
			{
				// NPC
				setup_param.enemy_numbers = BattleManager.calcBattleRandomNumbers(null);
				if (GP.isDebugFlag(GP.eDebugFlag.IsForceEnemyNumber890))
				{
					setup_param.enemy_numbers = new int[3];
					setup_param.enemy_numbers[0] = 8;
					setup_param.enemy_numbers[1] = 9;
					setup_param.enemy_numbers[2] = 0;
				}
			}

			//レイドバトルだったら固定で指定された数字でバトルする
			if(BattleManager.isRaid() && setup_param.raidboss_info != null)
			{
				setup_param.enemy_numbers = new int[3];
				setup_param.enemy_numbers[0] = setup_param.raidboss_info.shield_id1;
				setup_param.enemy_numbers[1] = setup_param.raidboss_info.shield_id2;
				setup_param.enemy_numbers[2] = setup_param.raidboss_info.shield_id3;
			}
			
			// Any mode still without enemy numbers, such as PvP or ghost with none preset, gets
			// random ones. Player numbers use the same fallback below.
			if (setup_param.enemy_numbers == null)
			{
				setup_param.enemy_numbers = BattleManager.calcBattleRandomNumbers(null);
			}
		}

		if(setup_param.player_numbers == null)
		{
			setup_param.player_numbers = BattleManager.calcBattleRandomNumbers(null);
		}

		// Unity's global generator is seeded only after all the number picks above, so any
		// randomness those calls use runs before this seed applies.
		UnityEngine.Random.seed = setup_param.seed;

		bindMenuRoot(obj);

        // The BattleManager must be attached before any Singleton<BattleManager>.Instance use
        // below. Each setPanel registers a Resources prefab under its panel type.
        Libs.attachComponent<BattleManager>(obj);
		Singleton<BattleManager>.Instance.setPanel(BattleManager.ePanelType.BASE, Resources.Load("Prefabs/NGUI/Panel/Battle/Panel_Battle") as GameObject);
		Singleton<BattleManager>.Instance.setPanel(BattleManager.ePanelType.BG, Resources.Load("Prefabs/NGUI/Panel/Battle/Panel_Battleback_3D") as GameObject);
		Singleton<BattleManager>.Instance.setPanel(BattleManager.ePanelType.VS, Resources.Load("Prefabs/NGUI/Panel/VS/Panel_vs_back") as GameObject);
		Singleton<BattleManager>.Instance.setPanel(BattleManager.ePanelType.HUD, Resources.Load("Prefabs/NGUI/Panel/Battle/Panel_Battle_HUD_3D") as GameObject);
		Singleton<BattleManager>.Instance.setPanel(BattleManager.ePanelType.BLOW_COUNTER_P, Resources.Load("Prefabs/NGUI/Panel/Battle/Panel_playerhitandblow") as GameObject);
		Singleton<BattleManager>.Instance.setPanel(BattleManager.ePanelType.BLOW_COUNTER_E, Resources.Load("Prefabs/NGUI/Panel/Battle/Panel_enemyhitandblow") as GameObject);
		Singleton<BattleManager>.Instance.setPanel(BattleManager.ePanelType.SKILL_CUTIN_P, Resources.Load("Prefabs/NGUI/Panel/Battle/Panel_playerskillcutin") as GameObject);
		Singleton<BattleManager>.Instance.setPanel(BattleManager.ePanelType.SKILL_CUTIN_E, Resources.Load("Prefabs/NGUI/Panel/Battle/Panel_enemyskillcutin") as GameObject);
		Singleton<BattleManager>.Instance.setPanel(BattleManager.ePanelType.CHECK, Resources.Load("Prefabs/NGUI/Panel/Common/Panel_dialog2_check") as GameObject);
		Singleton<BattleManager>.Instance.setPanel(BattleManager.ePanelType.SKILL_NAME, Resources.Load("Prefabs/NGUI/Panel/Battle/Panel_dialog_skill") as GameObject);
		Singleton<BattleManager>.Instance.setPanel(BattleManager.ePanelType.WIN, Resources.Load("Prefabs/Effects/2D/FX_Battle_Win") as GameObject);
		Singleton<BattleManager>.Instance.setPanel(BattleManager.ePanelType.LOSE, Resources.Load("Prefabs/Effects/2D/FX_Battle_Lose") as GameObject);
		Singleton<BattleManager>.Instance.setPanel(BattleManager.ePanelType.SELECT_NUMBER, Resources.Load("Prefabs/NGUI/Panel/VS/Panel_vs_numberselect") as GameObject);
		Singleton<BattleManager>.Instance.setPanel(BattleManager.ePanelType.DECIDE, Resources.Load("Prefabs/NGUI/Panel/VS/Panel_vs_vs") as GameObject);
		Singleton<BattleManager>.Instance.setPanel(BattleManager.ePanelType.SELECT_ORDER, Resources.Load("Prefabs/NGUI/Panel/VS/Panel_vs_orderselect") as GameObject);
		Singleton<BattleManager>.Instance.setPanel(BattleManager.ePanelType.CONTINUE, Resources.Load("Prefabs/NGUI/Panel/Battle/Panel_BattleContinue") as GameObject);
		Singleton<BattleManager>.Instance.setPanel(BattleManager.ePanelType.REVIVE, Resources.Load("Prefabs/Scenes/Battle/Panel_Revive") as GameObject);
		Singleton<BattleManager>.Instance.setPanel(BattleManager.ePanelType.ADVICE, Resources.Load("Prefabs/NGUI/Panel/Battle/Panel_Num_Advice") as GameObject);

		if (BattleManager.IsLastBattleRaidboss)
		{//レイドボスバトル
			Singleton<BattleManager>.Instance.setPanel(BattleManager.ePanelType.RAIDBATTLE_COMBO, Resources.Load("Prefabs/Scenes/raidboss/RaidBoss_ComboFX") as GameObject);
		}

		BattleManager.BattleSetupParam = setup_param;

		Singleton<BattleManager>.Instance.IsOpenOKLogBoard = true;
		// Network battles (PvP or ghost) always get a random VS background, replacing any set
		// earlier, including a resumed quest's.
		if (BattleManager.isPvP() || BattleManager.isGhost()) 
		{	// ネット対戦
			setup_param.selectRandomBGVS();
		}

		BattleManager.BattleSetupParam = setup_param;

		//クエスト途中
		if (ACSaveDataUtil.isExistsQuestSaveData() && SceneBase.Prev == eScene.Title)
		{
			yield return CoroutinePlayer.Instance.StartCoroutine(Singleton<BattleManager>.Instance.loadQuest(ACSaveDataUtil.getQuestSaveData()));
		}
		else
		{
			yield return CoroutinePlayer.Instance.StartCoroutine(Singleton<BattleManager>.Instance.setupVS());
		}       

		//BGM再生
		float bgm_volume = (Singleton<BattleManager>.Instance.IsLoadQuest) ? Sound.BGM_VOLUME_DEFAULT : Sound.BGM_VOLUME_BATTLE_TO_VS;
		switch (setup_param.mode)
		{
			case BattleManager.eMode.VS_Quest:
				Sound.Instance.playBGM(Sound.eBGMRoot.BGM002, true, bgm_volume);
				break;

			case BattleManager.eMode.Raidboss_Quest:
				Sound.Instance.playBGM(Sound.eBGMRoot.BGM004, true, bgm_volume);
				break;

			case BattleManager.eMode.Watching_AI:
			case BattleManager.eMode.FreeBattlePvP:
			case BattleManager.eMode.FreeBattleGhost:
			case BattleManager.eMode.ColiseumPvP:
			case BattleManager.eMode.ColiseumGhost:
			case BattleManager.eMode.FriendBattlePvP:
			case BattleManager.eMode.FriendBattleGhost:
				Sound.Instance.playBGM(Sound.eBGMRoot.BGM003, true, bgm_volume);
				break;

			default:
				break;
		}
	}
}
