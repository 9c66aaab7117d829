/*
 * Runs one card battle built on a hit-and-blow number-guessing game. The static BattleSetupParam
 * is filled before the scene opens and picks the mode, opponent, secret numbers, drops and
 * background. setupVS then setup build a fresh battle, and loadQuest rebuilds a saved one; both
 * create the two characters, their controllers, menus and effects before handing over to the state
 * classes registered in Awake. During play the manager keeps each side's hit logs, rolls drops,
 * reseeds Random per turn, exchanges PvP packets, and saveQuest snapshots the live state at four
 * attack timings. sendResult reports the outcome for the mode and chooses the next scene, while
 * BattleSetupParam and the static flags outlive the manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static SceneBase;

public partial class BattleManager : SceneManagerBase<BattleManager>
{
	/// <summary>
	/// These values are stored as ints in QuestSaveData.mode and cast back in loadQuest, so
	/// reordering them changes what existing saves mean.
	/// </summary>
	public enum eMode
	{
		VS_Quest = 0,
		Watching_AI,
		FreeBattlePvP,
		FreeBattleGhost,
		ColiseumPvP,
		ColiseumGhost,
		FriendBattlePvP,
		FriendBattleGhost,
		Raidboss_Quest,

		MAX,
		// The quest battle, the one mode that offers a continue.
		Normal = VS_Quest,
	}

	/// <summary>
	/// sendResult resets this to false early in each call and sets it to true only when a quest win
	/// first moves an area to clear.
	/// </summary>
	public static bool IsLastClearArea;
	/// <summary>
	/// loadQuest sets this from whether the save carries raidboss_info, and setupRaidbossLogs needs
	/// it set before it builds the shared raid log.
	/// </summary>
	public static bool IsLastBattleRaidboss;

	[System.Serializable]
	public class SetupParam
	{
		/// <summary>
		/// Base value for every Random.seed set here. setupVS replaces it outside PvP,
		/// setNowCharacterSeed multiplies it by turn+1, and checkDrop multiplies it by NowTurn*10.
		/// </summary>
		public int seed;
		public eMode mode;
		/// <summary>
		/// setNowCharacterSeed reads this to decide which side's turn seed is halved.
		/// </summary>
		public bool is_your_host;
		public int area_id;
		public Param.Quest.QuestData quest_data;
		public Param.User.User enemy_user;
		public Param.User.User player;
		/// <summary>
		/// The player's secret numbers: AppliConstants.BATTLE_NUMBER_DIGIT_NUM distinct values from
		/// calcBattleRandomNumbers, or the values restored from a save.
		/// </summary>
		public int[] player_numbers;
		public int[] enemy_numbers;
		/// <summary>
		/// Drops are handed out in list order: now_drop_num counts the drops already given and is
		/// also the index of the next one.
		/// </summary>
		public int[] drop_list;
		public int now_drop_num;
		public eOrder player_order;
		public bool is_your_select_order;
		public Texture BG;
		public string bg_name;
		public int user_deck_type;
		public bool is_last_battle_ghost_npc;
		public bool is_last_friend_battle_oneside;

		/// <summary>
		/// Saved and restored with the battle, but setupCommon overwrites it for VS_Quest and
		/// Raidboss_Quest.
		/// </summary>
		public int hb_table_id;

		public int last_coliseum_type;

		public string enemy_number_sp_text;

		public Param.RaidBoss.RaidBossInfo raidboss_info;

		public int last_combo_num;


		/// <summary>
		/// Sets the quest and the opponent from quest_id and clears raidboss_info, so loadQuest
		/// reassigns raidboss_info from the save after calling this.
		/// </summary>
		public void loadQuestData(int quest_id,int area_id)
		{
			this.area_id = area_id;
			GP.Instance.getQuestData(quest_id,out quest_data);
			enemy_user = GP.Instance.convertQuestToUser(quest_id);
			raidboss_info = null;
		}

		public void selectRandomBGVS()
		{
			// A set name takes priority; a null or empty bg_name falls back to a randomly chosen
			// area map texture.
			if (bg_name != string.Empty && bg_name != null)
			{
				BG = ResourceManager.loadTexture(bg_name);
			}
			else
			{
				BG = ResourceManager.loadTexture(selectRandomBGName());
			}
		}

		public static string selectRandomBGName()
		{
			return ResourcesPath.Textures.AreaMapTex(Random.Range(
				AppliConstants.VS_BS_NUMBER_MIN,
				AppliConstants.VS_BS_NUMBER_MAX));
		}

		~SetupParam()
		{
			BG			= null;
		}
	};

	/// <summary>
	/// Static, so it survives scene changes. Most members here dereference it without a null check,
	/// so it must be assigned before the battle scene runs. end() drops only its BG texture.
	/// </summary>
	public static SetupParam BattleSetupParam = null;

	/// <summary>
	/// Keeps the text before the first dot, so "area_03.png" gives "area_03" and "a.b.c" gives "a".
	/// A name with no dot gives an empty string.
	/// </summary>
	public static string calcBGName(string name)
	{
		string bg_name = string.Empty;

		int idx = name.IndexOf(".");
		if (idx >= 0)
		{
			bg_name = name.Substring(0, idx);
		}

		return bg_name;
	}

    /// <summary>
    /// Derives the name from the loaded texture rather than from bg_name, so saves store the name
    /// of the texture actually shown.
    /// </summary>
    private string getBGName()
    {
        if (BattleSetupParam.BG == null)
        {
            return string.Empty;
        }

		return calcBGName(BattleSetupParam.BG.name);
    }

	public class QuestFirstSaveData
	{
		public int area_id;
		public int quest_id;
		public string bg_name;
		public int[] drop_list;

		public QuestFirstSaveData(int area_id,int quest_id,string bg_name,int[] drop_list)
		{
			this.area_id = area_id;
			this.quest_id = quest_id;
			this.bg_name = bg_name;
			this.drop_list = drop_list;
		}
	};

	[System.Serializable]
	public class QuestSaveData
	{
		public int seed;
		public int turn;
		public int mode;
		public int area_id;
		public int quest_id;
		public int[] drop_list;
		public int now_drop_num;
		public int[] player_numbers;
		public int[] enemy_numbers;
		public int player_hp;
		public int player_mp;
		public int player_guard_hp;
		public Param.User.User enemy;
		public int enemy_hp;
		public int enemy_mp;
		public int enemy_guard_hp;
		public string bg_name;
		/// <summary>
		/// The enemy's hit-log count at the player's last number change, taken from
		/// NumberChangeNowEnemyLogCount.
		/// </summary>
		public int change_number_log_num;
		public float boost_drop_rate;
		/// <summary>
		/// loadQuest compares this with the current continue count; a mismatch means a continue
		/// happened after the save, and the battle resumes with the player at full HP and SP.
		/// </summary>
		public int continue_count;
		/// <summary>
		/// One flag per digit telling which of the enemy's numbers are already revealed.
		/// </summary>
		public bool[] open_enemy_numbers;
		public int user_deck_type;
		/// <summary>
		/// Field ids marked by setFieldNoHitNoBlow; loadQuest replays them through that method.
		/// </summary>
		public List<int> nowhit_blow_field_numbers;
		public BattleCharacterBase.BattleDeck player_deck;
		public BattleCharacterBase.BattleDeck enemy_deck;
		/// <summary>
		/// An eQuestSaveTiming value; loadQuest uses it, together with order, to decide which log
		/// to drop and who acts next.
		/// </summary>
		public int timing;
		/// <summary>
		/// The hit log passed to saveQuest; on resume at Player_Attack_End it becomes
		/// ImmediatelyFastAttackLog.
		/// </summary>
		public BattleManager.BattleHitLog last_hit_log;
		public int order;
		public BattleCharacterBase.ActionRecode player_recode;
		public BattleCharacterBase.ActionRecode enemy_recode;
		public BattleSkillParameter player_skill;
		public BattleSkillParameter enemy_skill;
		public List<SaveSkill> save_stack_skills;
		public int last_coliseum_type;
		public bool is_last_battle_ghost_npc;
		public List<BattleSkillManager.SkillRecode> use_skill_recode_battle;
		public List<BattleSkillManager.SkillRecode> use_skill_recode_turn;

		public int hb_table_id;

		public string enemy_number_sp_text;

		public Param.RaidBoss.RaidBossInfo raidboss_info;

		public int last_combo_num;
	};

	public class SaveSkill
	{
		public int id;
		public int kind;
		public int now_turn;
		public int user_code;
		public bool is_combo;
		public BattleCard.Info card_info;
	};

	/// <summary>
	/// True for the three live-opponent modes. Reads BattleSetupParam without a null check, so it
	/// needs the setup to be assigned; isGhost and isRaid below share that requirement.
	/// </summary>
	public static bool isPvP()
	{
		return (
			BattleSetupParam.mode == eMode.ColiseumPvP ||
			BattleSetupParam.mode == eMode.FreeBattlePvP ||
			BattleSetupParam.mode == eMode.FriendBattlePvP
			);
	}

	public static bool isGhost()
	{
		return (
			BattleSetupParam.mode == eMode.ColiseumGhost ||
			BattleSetupParam.mode == eMode.FreeBattleGhost ||
			BattleSetupParam.mode == eMode.FriendBattleGhost
			);
	}

	public static bool isRaid()
	{
		return (
			BattleSetupParam.mode == eMode.Raidboss_Quest
			);
	}

	/// <summary>
	/// Writes the initial turn-0 save before the first attack. It does nothing when there is no
	/// setup, and friend battles and Watching_AI are never saved here.
	/// </summary>
	public static void saveBattleFast(
		Param.User.User player,Param.User.User enemy,eOrder order,
		Param.Common.eDeckType player_deck_type,string bg_name)
	{
		if (BattleSetupParam == null)
		{
			return;
		}

		switch (BattleSetupParam.mode)
		{
		case eMode.VS_Quest:
		case eMode.FreeBattlePvP:
		case eMode.FreeBattleGhost:
		case eMode.ColiseumPvP:
		case eMode.ColiseumGhost:
		case eMode.Raidboss_Quest:
			break;

		default:
			return;
		}

		ACSaveDataUtil.saveQuest(createSaveDataFast(player,enemy,order,player_deck_type,bg_name));
	}

	/// <summary>
	/// Raid version of saveBattleFast: it builds the opponent from the quest NPC for the boss type
	/// and then applies the boss's remaining HP.
	/// </summary>
	public static void saveBattleFastRaidboss(
		Param.User.User player,Param.RaidBoss.RaidBossInfo info,string bg_name)
	{
		if (BattleSetupParam == null)
		{
			return;
		}

		switch (BattleSetupParam.mode)
		{
		case eMode.Raidboss_Quest:
			break;

		default:
			return;
		}

		Param.Quest.QuestNPC npc = null;
		GP.Instance.getQuestNPC(info.raid_boss_type,out npc);
		Param.User.User enemy = GP.Instance.convertNPCToUser(npc);
		
		// A raid save always starts with the player first and the Quest deck type.
		eOrder order = eOrder.First;
		Param.Common.eDeckType player_deck_type = Param.Common.eDeckType.Quest;

		QuestSaveData saveData = createSaveDataFast(player,enemy,order,player_deck_type,bg_name);
		// createSaveDataFast computed the enemy's full deck HP, so this replaces it with the
		// boss's current HP from the raid info.
		saveData.enemy_hp = info.boss_hp;

		ACSaveDataUtil.saveQuest(saveData);
	}

	/// <summary>
	/// Builds a turn-0 QuestSaveData and also writes into BattleSetupParam: it sets the enemy, the
	/// player, fresh random numbers for both sides, the deck type and bg_name. Callers therefore
	/// see those setup values changed even if the save is discarded.
	/// </summary>
	private static QuestSaveData createSaveDataFast(Param.User.User player,Param.User.User enemy,eOrder order,Param.Common.eDeckType player_deck_type,string bg_name)
	{
		// Five-slot array passed to calcDeckParam for the enemy: slots 0 and 4 are 0, and slots 1
		// to 3 hold the enemy's complete_card_red, complete_card_blue and complete_card_green.
		int[] compReasto = new int[]
		{
			0,
			enemy.complete_card_red,
			enemy.complete_card_blue,
			enemy.complete_card_green,
			0,
		};
		int enemy_hp = 0;
		int player_hp = 0;
		int enemy_mp = 0;
		GP.Instance.calcDeckParam(enemy, 0, ref enemy_hp, ref enemy_mp, compReasto);

		BattleSetupParam.enemy_user = enemy;
		BattleSetupParam.player = player;
		// Each side gets its own call with no exclusions, so the two sets are distinct within
		// themselves but may share values with each other.
		BattleSetupParam.player_numbers = calcBattleRandomNumbers();
		BattleSetupParam.enemy_numbers = calcBattleRandomNumbers();

		BattleSetupParam.user_deck_type = (int)player_deck_type;

		QuestSaveData ret = new QuestSaveData();
		ret.mode = (int)BattleSetupParam.mode;
		ret.area_id = BattleSetupParam.area_id;
		ret.order = (int)order;

		// In raid mode the boss type is stored in quest_id; either source falls back to 0 when it
		// is missing.
		if (isRaid())
		{
			ret.quest_id = BattleSetupParam.raidboss_info != null ? BattleSetupParam.raidboss_info.raid_boss_type : 0;
		}
		else
		{
			ret.quest_id = BattleSetupParam.quest_data != null ? BattleSetupParam.quest_data.quest_id : 0;
		}

		ret.seed = BattleSetupParam.seed;
		ret.turn = 0;
		ret.drop_list = BattleSetupParam.drop_list;
		ret.now_drop_num = BattleSetupParam.now_drop_num;
		ret.enemy = enemy;
		ret.enemy_guard_hp = 0;
		ret.enemy_hp = enemy_hp;
		ret.enemy_mp = GP.Instance.getDeckSP(enemy,0);
		ret.enemy_numbers = BattleSetupParam.enemy_numbers;
		ret.enemy_recode = new BattleCharacterBase.ActionRecode();
		ret.change_number_log_num = 0;
		ret.player_guard_hp = 0;
		// player_hp is filled through ref from the player's deck of player_deck_type, using
		// ComplateRateFactions.
		GP.Instance.calcDeckParam(player, (int)player_deck_type, ref player_hp, ref enemy_mp, GP.Instance.ComplateRateFactions);
		ret.player_hp = player_hp;
		ret.player_mp = GP.Instance.getDeckSP(player, BattleSetupParam.user_deck_type);
		ret.player_numbers = BattleSetupParam.player_numbers;
		ret.player_recode = new BattleCharacterBase.ActionRecode();
		ret.hb_table_id = BattleSetupParam.hb_table_id;
		// No enemy digit is revealed at the start of a battle.
		ret.open_enemy_numbers = new bool[AppliConstants.BATTLE_NUMBER_DIGIT_NUM];
		for (int i = 0; i < ret.open_enemy_numbers.Length; i++)
		{
			ret.open_enemy_numbers[i] = false;
		}
		ret.nowhit_blow_field_numbers = new List<int>();
		ret.boost_drop_rate = 0f;
		ret.player_skill = new BattleSkillParameter();
		ret.enemy_skill = new BattleSkillParameter();
		ret.user_deck_type = BattleSetupParam.user_deck_type;
		// Player first saves Player_Attack_Start and player later saves Enemy_Attack_Start, so
		// loadQuest resumes with whoever opens turn 0.
		ret.timing = (order == eOrder.First)
			? (int)eQuestSaveTiming.Player_Attack_Start
			: (int)eQuestSaveTiming.Enemy_Attack_Start;

		ret.last_hit_log = null;
		ret.player_deck = null;
		ret.enemy_deck = null;

		// Snapshot of the continue count, so that loadQuest can tell whether a continue was used
		// after this save.
		ret.continue_count = GP.Instance.PlayerData.quest_continue_count;

		ret.bg_name = bg_name;
		ret.enemy = enemy;
		ret.save_stack_skills = new List<SaveSkill>();
		ret.is_last_battle_ghost_npc = BattleSetupParam.is_last_battle_ghost_npc;

		ret.last_coliseum_type = BattleSetupParam.last_coliseum_type;

		Debug.Log("save coliseum type --- " + (Param.Common.eColiseumType)ret.last_coliseum_type);

		ret.use_skill_recode_battle = new List<BattleSkillManager.SkillRecode>();
		ret.use_skill_recode_turn = new List<BattleSkillManager.SkillRecode>();

		ret.enemy_number_sp_text = BattleSetupParam.enemy_number_sp_text;

		ret.raidboss_info = BattleSetupParam.raidboss_info;

		ret.last_combo_num = BattleSetupParam.last_combo_num;

		BattleSetupParam.bg_name = bg_name;

		return ret;
	}

	/// <summary>
	/// Snapshots the running battle. Tutorial sub-steps and non-saving modes are skipped. Unless
	/// is_force is set, a save at the same timing as the stored one is skipped, and so is a
	/// Player_Attack_Start that would overwrite a stored Player_Attack_End. continueBattle passes
	/// is_force to overwrite any timing.
	/// </summary>
	public void saveQuest(eQuestSaveTiming timing,BattleHitLog now_log = null,bool is_force = false)
    {
		// No save is written while a tutorial sub-step is running in Phase2 or Phase4.
		if (BattleManager.getTutorialSubStep() > 0)
		{
			return;
		}

		// The same mode filter as saveBattleFast: friend battles and Watching_AI are never saved.
		switch (BattleSetupParam.mode)
		{
		case BattleManager.eMode.VS_Quest:
		case BattleManager.eMode.FreeBattlePvP:
		case BattleManager.eMode.FreeBattleGhost:
		case BattleManager.eMode.ColiseumPvP:
		case BattleManager.eMode.ColiseumGhost:
		case BattleManager.eMode.Raidboss_Quest:
			break;

		default:
            return;
		}

        if (!is_force)
        {
            BattleManager.QuestSaveData save = ACSaveDataUtil.getQuestSaveData();
            // Example: when the stored save is at Player_Attack_End and the player's next attack
            // calls this with Player_Attack_Start, the call is ignored and the end-of-attack state
            // is kept.
            if (save != null && (int)timing == (int)eQuestSaveTiming.Player_Attack_Start && save.timing == (int)eQuestSaveTiming.Player_Attack_End)
            {
                // Don't save Player_Attack_Start if Player_Attack_End is already saved
                return;
            }

            if (save != null && (int)timing == save.timing)
            {
                // Don't save in the same timing
                return;
            }
        }

        QuestSaveData quest_save;

        quest_save = new QuestSaveData();
        quest_save.mode = (int)BattleSetupParam.mode;
        quest_save.area_id = BattleSetupParam.area_id;
        // The current PlayerOrder is stored, not the one from setup, so the order set by
        // continueBattle survives a reload.
        quest_save.order = (int)PlayerOrder;

		if (isRaid())
		{
			quest_save.quest_id = BattleSetupParam.raidboss_info != null ? BattleSetupParam.raidboss_info.raid_boss_type : 0;
		}
		else
		{
			quest_save.quest_id = BattleSetupParam.quest_data != null ? BattleSetupParam.quest_data.quest_id : 0;
		}

        quest_save.seed = BattleSetupParam.seed;
        quest_save.turn = NowTurn;
        quest_save.drop_list = BattleSetupParam.drop_list;
        quest_save.now_drop_num = BattleSetupParam.now_drop_num;

        // From here on the fields take the characters' live objects, so the save reflects their
        // state at the moment ACSaveDataUtil.saveQuest runs.
        quest_save.enemy = this.Enemy.OrgParam;
        quest_save.enemy_guard_hp = this.Enemy.GuardHP;
        quest_save.enemy_hp = this.Enemy.NowHP;
        quest_save.enemy_mp = this.Enemy.SP;
        quest_save.enemy_numbers = this.Enemy.HitField.getSelectNumbers();
        quest_save.enemy_recode = this.Enemy.Recode;

        quest_save.change_number_log_num = this.NumberChangeNowEnemyLogCount;
        quest_save.player_guard_hp = this.Player.GuardHP;
        quest_save.player_hp = this.Player.NowHP;
        quest_save.player_mp = this.Player.SP;
        quest_save.player_numbers = this.Player.HitField.getSelectNumbers();
        quest_save.player_recode = this.Player.Recode;

        quest_save.open_enemy_numbers = this.IsOpenEnemyNumbers;
        quest_save.nowhit_blow_field_numbers = this.NowNotHBFieldNumbers;
        quest_save.boost_drop_rate = this.BoostDropRate;

        quest_save.player_skill = this.Player.SkillParam;
        quest_save.enemy_skill = this.Enemy.SkillParam;
        quest_save.user_deck_type = BattleSetupParam.user_deck_type;
        quest_save.timing = (int)timing;
        quest_save.last_hit_log = now_log;
        quest_save.player_deck = this.Player.Deck;
        quest_save.enemy_deck = this.Enemy.Deck;
        quest_save.continue_count = GP.Instance.PlayerData.quest_continue_count;
        quest_save.is_last_battle_ghost_npc = BattleSetupParam.is_last_battle_ghost_npc;
        quest_save.enemy_number_sp_text = BattleSetupParam.enemy_number_sp_text;

        quest_save.use_skill_recode_battle = BattleSkillManager.use_skill_recode_battle;
        quest_save.use_skill_recode_turn = BattleSkillManager.use_skill_recode_turn;

        quest_save.last_coliseum_type = BattleSetupParam.last_coliseum_type;

		Debug.Log("save coliseum type --- " + (Param.Common.eColiseumType)quest_save.last_coliseum_type);

        // When no background texture is loaded, bg_name stays unset in the save.
        if (BattleSetupParam.BG != null)
        {
            quest_save.bg_name = getBGName();
        }

        quest_save.save_stack_skills = BattleSkillManager.getNowSaveSkills();

		quest_save.raidboss_info = BattleSetupParam.raidboss_info;

		quest_save.last_combo_num = BattleSetupParam.last_combo_num;

        ACSaveDataUtil.saveQuest(quest_save);
    }

	/// <summary>
	/// Rebuilds a battle from a QuestSaveData. It restores the setup, characters, skills and logs,
	/// trims the log of an attack that had already ended, and works out in LoadQuestCtrl who still
	/// acts this turn. It then runs setupCommon and loadSkillEffects, plays the opening animation
	/// and reloads stacked skills. Friend battles, and any save whose opponent can't be rebuilt,
	/// end early with the local save cleared.
	/// </summary>
	public IEnumerator loadQuest(QuestSaveData save)
    {
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
		FadeSystem.Instance.setFadeConnectingText(1200000);

        // IsPlayingStartProduct stays true until the opening animation near the end of this method
        // has finished.
        IsLoadQuest = true;
        IsPlayingStartProduct = true;

        NowTurn = save.turn;

        BattleSetupParam.mode = (BattleManager.eMode)save.mode;

		// A saved live match resumes as the ghost mode of the same battle type; FriendBattlePvP is
		// not converted here and is handled by the friend branch below.
		switch (BattleSetupParam.mode)
		{
		case BattleManager.eMode.ColiseumPvP:
			BattleSetupParam.mode = BattleManager.eMode.ColiseumGhost;
			break;

		case BattleManager.eMode.FreeBattlePvP:
			BattleSetupParam.mode = BattleManager.eMode.FreeBattleGhost;
			break;
		}

		BattleSetupParam.hb_table_id = save.hb_table_id;

        BattleSetupParam.area_id = save.area_id;

		BattleSetupParam.enemy_number_sp_text = save.enemy_number_sp_text;
		
		PlayerOrder = (eOrder)save.order;

        // Quest and raid saves rebuild the opponent from quest data, and free battle and coliseum
        // saves use a deep copy of the saved enemy. Friend battles get no opponent, which sends
        // them down the early exit below.
        switch (BattleSetupParam.mode)
        {
        case BattleManager.eMode.VS_Quest:
        case BattleManager.eMode.Raidboss_Quest:
            BattleSetupParam.loadQuestData(save.quest_id, save.area_id);
            break;

        case BattleManager.eMode.FreeBattlePvP:
        case BattleManager.eMode.FreeBattleGhost:
        case BattleManager.eMode.ColiseumPvP:
        case BattleManager.eMode.ColiseumGhost:
            BattleSetupParam.enemy_user = MemoryUtil.DeepCopy<Param.User.User>(save.enemy);
            break;

		case BattleManager.eMode.FriendBattlePvP:
		case BattleManager.eMode.FriendBattleGhost:
			BattleSetupParam.enemy_user = null;
			break;

        default:
            break;
        }

		// With no opponent the local save is wiped and IsNextTransitQuestScene is raised. The
		// coroutine stops here with the connecting fade still shown.
		if (BattleSetupParam.enemy_user == null)
		{
			GP.Instance.clearLocalSaveData();
			IsNextTransitQuestScene = true;
			yield break;
		}

        BattleSetupParam.seed = save.seed;
        BattleSetupParam.drop_list = save.drop_list;
        BattleSetupParam.now_drop_num = save.now_drop_num;
        // Saves without skill records restore empty lists, so BattleSkillManager never holds null
        // here.
        BattleSkillManager.use_skill_recode_battle = save.use_skill_recode_battle;
        if (BattleSkillManager.use_skill_recode_battle == null)
        {
            BattleSkillManager.use_skill_recode_battle = new System.Collections.Generic.List<BattleSkillManager.SkillRecode>();
        }
        BattleSkillManager.use_skill_recode_turn = save.use_skill_recode_turn;
        if (BattleSkillManager.use_skill_recode_turn == null)
        {
            BattleSkillManager.use_skill_recode_turn = new System.Collections.Generic.List<BattleSkillManager.SkillRecode>();
        }
        BattleSetupParam.raidboss_info = save.raidboss_info;
        BattleSetupParam.last_combo_num = save.last_combo_num;

        IsLastBattleRaidboss = (save.raidboss_info != null);

        // Restoring the saved seed makes later Random draws follow the same sequence as a fresh
        // battle with this seed.
        Random.seed = BattleSetupParam.seed;

        GP.Instance.updateCardComplateRate();

        BattleSetupParam.player = GP.Instance.PlayerData;

        this.Player = BattleCharacterBase.create<BattlePlayer>();
        this.Enemy = BattleCharacterBase.create<BattleEnemy>();

        BattleSetupParam.user_deck_type = save.user_deck_type;
        this.Player.setup(BattleSetupParam.player, BattleSetupParam.user_deck_type);
        this.Enemy.setup(BattleSetupParam.enemy_user);

		// A raid boss type overrides the quest id; with neither set, quest id 0 is looked up, and
		// a missing NPC is replaced by createDummyNPC.
		int quest_id = 0;
		Param.Quest.QuestNPC npc = null;
		if (BattleSetupParam.quest_data != null)
		{
			quest_id = BattleSetupParam.quest_data.quest_id;
		}
		if (BattleSetupParam.raidboss_info != null)
		{
			quest_id = BattleSetupParam.raidboss_info.raid_boss_type;
		}
		GP.Instance.getQuestNPC(quest_id,out npc);
		this.Enemy.NPC = npc;
		if (this.Enemy.NPC == null)
		{
			this.createDummyNPC();
		}

        // A continue taken after the save restarts from timing 0 (Player_Attack_Start) with the
        // player's HP and SP at their maximums. The enemy values below still come from the save.
        if (GP.Instance.PlayerData.quest_continue_count != save.continue_count)
        {
            save.timing = 0;
            save.player_hp = this.Player.Param.user_hp_max;
            save.player_mp = this.Player.MaxSP;
        }

        this.Enemy.NowHP = save.enemy_hp;
        this.Enemy.SP = save.enemy_mp;
        this.Enemy.Recode = save.enemy_recode;
        // The saved skill parameters are assigned first and then reinitialised and reloaded in
        // place, so their runtime state comes from those two calls.
        this.Enemy.SkillParam = save.enemy_skill;
        this.Enemy.SkillParam.initParams();
        this.Enemy.SkillParam.reload();
        this.Enemy.setGuardHP(save.enemy_guard_hp);

        this.Player.NowHP = save.player_hp;
        this.Player.SP = save.player_mp;
        this.Player.Recode = save.player_recode;
        this.Player.SkillParam = save.player_skill;
        this.Player.SkillParam.initParams();
        this.Player.SkillParam.reload();
        this.Player.setGuardHP(save.player_guard_hp);

        this.NumberChangeNowEnemyLogCount = save.change_number_log_num;

        this.IsOpenEnemyNumbers = save.open_enemy_numbers;

        BattleSetupParam.player_numbers = save.player_numbers;
        BattleSetupParam.enemy_numbers = save.enemy_numbers;

        // The saved name loads the texture, and bg_name is then recomputed from the texture's own
        // name through getBGName.
        BattleSetupParam.BG = ResourceManager.loadTexture(save.bg_name);
        BattleSetupParam.bg_name = getBGName();

        this.BoostDropRate = save.boost_drop_rate;

        BattleSetupParam.user_deck_type = save.user_deck_type;

        BattleSetupParam.is_last_battle_ghost_npc = save.is_last_battle_ghost_npc;

        IsLastBattleRaidboss = (BattleSetupParam.raidboss_info != null);

		Debug.Log("load coliseum type --- " + (Param.Common.eColiseumType)save.last_coliseum_type);

		BattleSetupParam.last_coliseum_type = save.last_coliseum_type;

        switch ((eQuestSaveTiming)save.timing)
        {
        case eQuestSaveTiming.Player_Attack_Start:
            // do nothing
            break;

        // The player's attack had already finished: the saved hit log is kept as
        // ImmediatelyFastAttackLog, and the last entry in the player's record is removed.
        case eQuestSaveTiming.Player_Attack_End:
            IsImmediatelyFastAttackPlayer = true;
            this.ImmediatelyFastAttackLog = save.last_hit_log;
            {
                BattleManager.BattleHitLog log = this.Player.getLastLog();
                if (log != null)
                {
                    this.Player.Recode.hit_logs.Remove(log);
                }
            }
            break;

        case eQuestSaveTiming.Enemy_Attack_Start:
            // do nothing
            break;

        // The enemy's attack had already finished, so only the last entry in the enemy's record is
        // removed.
        case eQuestSaveTiming.Enemy_Attack_End:
            {
                BattleManager.BattleHitLog log = this.Enemy.getLastLog();
                if (log != null)
                {
                    this.Enemy.Recode.hit_logs.Remove(log);
                }
            }
            break;
        }

        // Lists who still acts in the resumed turn. Example: at Enemy_Attack_Start with the player
        // Later, the enemy acts and then the player; with the player First, only the enemy remains
        // because the player has already attacked.
        this.LoadQuestCtrl = new List<eUser>();
        switch ((eQuestSaveTiming)save.timing)
        {
        case eQuestSaveTiming.Player_Attack_Start:
        case eQuestSaveTiming.Player_Attack_End:
            switch ((eOrder)save.order)
            {
            case eOrder.First:
                this.LoadQuestCtrl.Add(eUser.Player);
                this.LoadQuestCtrl.Add(eUser.Enemy);
                break;

            case eOrder.Later:
                this.LoadQuestCtrl.Add(eUser.Player);
                break;
            }
            break;

        case eQuestSaveTiming.Enemy_Attack_Start:
        case eQuestSaveTiming.Enemy_Attack_End:
            switch ((eOrder)save.order)
            {
            case eOrder.First:
                this.LoadQuestCtrl.Add(eUser.Enemy);
                break;

            case eOrder.Later:
                this.LoadQuestCtrl.Add(eUser.Enemy);
                this.LoadQuestCtrl.Add(eUser.Player);
                break;
            }
            break;
        }

        // setupCommon creates the controllers that loadSkillEffects iterates, so these two calls
        // must stay in this order.
        yield return StartCoroutine(setupCommon(save.player_deck, save.enemy_deck));
        yield return StartCoroutine(loadSkillEffects());

		// Marked fields go back through setFieldNoHitNoBlow, which rebuilds NowNotHBFieldNumbers
		// and the menu state together.
		if (save.nowhit_blow_field_numbers != null)
		{
			foreach (int itr in save.nowhit_blow_field_numbers)
			{
				setFieldNoHitNoBlow(itr);
			}
		}

		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);

		StartCoroutine(playRootAnim(eRootAnim.Battle_battle_prod_first));
		while (isPlayingRootAnim(eRootAnim.Battle_battle_prod_first))
		{
			yield return null;
		}

        IsPlayingStartProduct = false;

		// Stacked skills are restored only after the opening animation has finished.
		BattleSkillManager.loadSaveSkills(save.save_stack_skills);
    }

	/// <summary>
	/// Each id is recorded at most once, but the menu is told about the id on every call.
	/// </summary>
	public void setFieldNoHitNoBlow(int id)
	{
		if (NowNotHBFieldNumbers == null)
		{
			NowNotHBFieldNumbers = new List<int>();
		}
		
		if (!NowNotHBFieldNumbers.Contains(id))
		{
			NowNotHBFieldNumbers.Add(id);
		}
		
		Menu_BattleMain.setFieldNoHitNoBlow(id);
	}

	public void clearFieldNoHitNoBlow()
	{
		NowNotHBFieldNumbers = new List<int>();
		Menu_BattleMain.clearFieldStateAll();
	}

	/// <summary>
	/// Deals the hand and then moves to TurnStart; this is the second step after loadQuest.
	/// </summary>
	public IEnumerator loadQuestEnd()
    {
        yield return StartCoroutine(Singleton<BattleManager>.Instance.openDeal());

        changeState((int)eState.TurnStart);
    }

    /// <summary>
    /// Menu components are assigned by attachPanelComponent when their panels are activated, and
    /// stay null until then.
    /// </summary>
    public Menu_BattleMain   Menu_BattleMain   { get; private set; }
    public Menu_BattleHitAndBlow Menu_HitAndBlow { get; private set; }
    public Menu_BattleCutin Menu_BattleCutin { get; private set; }
    public Menu_BattleSkillDialog Menu_SkillDialog { get; private set; }
    public Menu_DialogCheck Menu_ErrorDialog { get; private set; }
    public Menu_VSNumberSelect Menu_NumberSelect { get; private set; }
    public Menu_VSOrderSelect Menu_OrderSelect { get; private set; }
    public Menu_VSMain Menu_VSMain { get; private set; }
    public Menu_BattleContinue Menu_Continue { get; private set; }
    public Menu_BattleNumAdvice Menu_NumAdvice { get; private set; }
    public Menu_RaidBossComboProd Menu_RaidBossComboProd { get; private set; }

    public BattlePlayer Player { get; private set; }
    public BattleEnemy Enemy { get; private set; }
    public Dictionary<eUser,BattleCtrlBase> Ctrls { get; private set; }
    public Param.User.User EnemyUser { get; private set; }
    public Dictionary<int,Texture> CardTextures { get; private set; }
    public bool IsThinkingCharacter;
    public bool IsNowAction;
    public bool IsPlayingStartProduct;
    public bool IsNowTurnCtrlAttackEnd;
    /// <summary>
    /// Describes the current attack: the attacker, the receiver and the cards placed with their
    /// numbers. receveBattleUpdateData rebuilds it and sets it to null when the packet can't be
    /// read.
    /// </summary>
    public ActionParam ActParam;

	public Param.Matching.BattleUpdateData LastReceveUpdateData { get; private set; }

	public int TickNumberChangeTrunPlayer { get; private set; }

    public class ActionParam
    {
        public List<FieldParam> field_data;
        public BattleCtrlBase attacker;
        public BattleCtrlBase receiver;

        public ActionParam()
        {
            this.field_data = new List<FieldParam>();
        }

        public class FieldParam
        {
            public BattleCard.Info card;
            public int number;
            /// <summary>
            /// The card's index in the incoming packet; because skipped cards leave gaps, this can
            /// differ from the card's position in field_data.
            /// </summary>
            public int order;
        }
    }

	/// <summary>
	/// Sent to the opponent in every update packet and copied back from theirs; getGameEndCode
	/// reads it inverted unless IsYoerDebugEnd is set.
	/// </summary>
	public eEndCode DebugEndCode;

	public int NowTurn { get; private set; }
	/// <summary>
	/// The controller whose turn it is; Update advances its character's clock while IsCountTime is
	/// set.
	/// </summary>
	public BattleCtrlBase NowTurnCtrl;
	public bool IsCountTime;
	public bool IsUpdateMainMenu;

	public eOrder PlayerOrder;

	/// <summary>
	/// Filled by loadQuest with the sides that still act in the resumed turn, in order.
	/// </summary>
	public List<eUser> LoadQuestCtrl;

	public bool IsNowLoadQuestOddChara;

	public bool IsYoerDebugEnd;

	/// <summary>
	/// One flag per enemy digit. receveBattleUpdateData clears all of them when the enemy's numbers
	/// change.
	/// </summary>
	public bool[] IsOpenEnemyNumbers;

	public List<BattleCard> NowFieldCard;

	public BattleCard.Info LastPlaySkillCard;

	/// <summary>
	/// playSkillEffect_0004 unboxes this as a bool, so it must hold one when that effect runs.
	/// </summary>
	public object AttackStartEffectArg;
	public AttackStartEffectDelegater AttackStartEffect;

	public delegate IEnumerator AttackStartEffectDelegater();

	/// <summary>
	/// Reads and writes BattleSetupParam directly, so the text survives into saves and reloads.
	/// </summary>
	public string EnemyNumberSPText
	{
		get
		{
			return BattleSetupParam.enemy_number_sp_text;
		}
		set
		{
			BattleSetupParam.enemy_number_sp_text = value;
		}
	}

    /// <summary>
    /// Builds a log from raidboss_info.battle_log, a string of "a,b,c" entries joined by '|'. Each
    /// entry is scored against the enemy's current numbers, and at most 10 entries are kept.
    /// setupCommon calls this after both fixHitField calls. updateLogs appends the result after the
    /// player's own logs.
    /// </summary>
    private void setupRaidbossLogs()
    {
        this.raidboss_player_log_ = new List<BattleManager.BattleHitLog>();
        if (IsLastBattleRaidboss && BattleSetupParam.raidboss_info != null && BattleSetupParam.raidboss_info.battle_log != string.Empty)
        {
            string[] lines = BattleSetupParam.raidboss_info.battle_log.Split('|');
            if (lines.Length <= 0)
            {
                lines = new string[] { BattleSetupParam.raidboss_info.battle_log };
            }

            // The single buffer of three numbers is reused for every line of the log.
            int[] nums = new int[3];

            foreach (string line in lines)
            {
                bool isErr = false;
                string[] divs = line.Split(',');
                // Any field that is not an integer drops the whole line. Example: "1,2,3|4,x,6"
                // keeps only the first entry.
                for (int i = 0; i < divs.Length; i++)
                {
                    if (!int.TryParse(divs[i],out nums[i]))
                    {
                        isErr = true;
                        break;
                    }
                }

                if (isErr)
                {
                    continue;
                }

                BattleManager.BattleHitLog log = new BattleManager.BattleHitLog();
                log.numbers = new List<int>();
                foreach (int num in nums)
                {
                    log.numbers.Add(num);
                }

                Calc.Battle.HitAndBlowParam ret = Calc.Battle.calcHitAndBlow(Enemy.HitField.getSelectNumbers(), nums);
                log.hit = ret.hit;
                log.blow = ret.blow;

                raidboss_player_log_.Add(log);

                // Stops after 10 parsed entries; remaining lines are ignored.
                if (10 <= raidboss_player_log_.Count)
                {
                    break;
                }
            }
        }
    }

	/// <summary>
	/// Field ids marked as no-hit-no-blow; setFieldNoHitNoBlow adds them and clearFieldNoHitNoBlow
	/// replaces the list.
	/// </summary>
	public List<int> NowNotHBFieldNumbers { get; private set; }

	public Dictionary<BattleCard.Info,int> ReservePreAttack { get; private set; }

	public List<int> DebugSkillStackList { get; private set; }
	public List<bool> DebugSkillIsComboList { get; private set; }

	/// <summary>
	/// A percentage added by addDropRate; checkDrop scales the drop chance by (100 + BoostDropRate)
	/// / 100.
	/// </summary>
	public float BoostDropRate { get; private set; }

    public bool IsNextTransitQuestScene { get; private set; }

    /// <summary>
    /// When set, checkDrop guarantees the next roll and clears this flag, so it affects one roll.
    /// </summary>
    public bool IsForceDropOne { get; set; }

    public bool IsOpenOKLogBoard { get; set; }

	/// <summary>
	/// Prepares a fresh battle before number selection. It settles the background and seed, creates
	/// both characters, attaches the quest or raid NPC (or a dummy for ghosts) and moves to the
	/// NumberSelect state.
	/// </summary>
	public IEnumerator setupVS()
    {
		if (BattleSetupParam.BG == null)
		{
			BattleSetupParam.BG = ResourceManager.loadTexture(BattleSetupParam.bg_name);
		}
		else
		{
			BattleSetupParam.bg_name = getBGName();
		}

        GP.Instance.updateCardComplateRate();

        BattleSetupParam.player = GP.Instance.PlayerData;

        // PvP keeps the seed supplied in BattleSetupParam; every other mode takes the current tick
        // count modulo int.MaxValue.
        if (!isPvP())
		{
			BattleSetupParam.seed = (int)(System.DateTime.Now.Ticks % int.MaxValue);
        }

		Random.seed = BattleSetupParam.seed;

        this.setActivePanel((int)ePanel.VSBack, true);

        IsPlayingStartProduct = true;

        this.Player = BattleCharacterBase.create<BattlePlayer>();
		this.Enemy = BattleCharacterBase.create<BattleEnemy>();

        this.Player.setup(BattleSetupParam.player,BattleSetupParam.user_deck_type);
        this.Enemy.setup(BattleSetupParam.enemy_user);

        // Any mode other than Raidboss_Quest drops leftover raid info, so the raid checks below
        // can't fire.
        switch (BattleSetupParam.mode)
        {
        case eMode.Raidboss_Quest:
            break;

        default:
            BattleSetupParam.raidboss_info = null;
            break;
        }

		if (BattleSetupParam.quest_data != null ||
			BattleSetupParam.raidboss_info != null)
		{
			// quest_data takes precedence over raid info as the NPC id when both are present.
			int npc_id = (BattleSetupParam.quest_data != null) ? BattleSetupParam.quest_data.quest_id : BattleSetupParam.raidboss_info.raid_boss_type;

			Param.Quest.QuestNPC npc = null;
			if (GP.Instance.getQuestNPC(npc_id, out npc))
			{
				this.Enemy.NPC = npc;
			}
		}
		else if (isGhost())
		{
			this.createDummyNPC();
		}

        // A raid opponent starts at the boss's remaining HP rather than at full HP.
        if (BattleSetupParam.raidboss_info != null)
        {
            this.Enemy.setNowHP(BattleSetupParam.raidboss_info.boss_hp);
        }

        this.changeState((int)eState.NumberSelect);

        yield break;
    }

	/// <summary>
	/// Builds an NPC profile from the enemy's current deck when none exists: every card may use its
	/// skill, and skills are allowed from turn 1 to 3. The enemy must already be set up, because
	/// its Param and Deck are read.
	/// </summary>
	private void createDummyNPC()
	{
		// 戦う相手が見つからない場合はモンスターを派遣する
		if (this.Enemy.NPC == null)
		{
			this.Enemy.NPC = new Param.Quest.QuestNPC();
			this.Enemy.NPC.ai_change_turn = 0;
			this.Enemy.NPC.skill_use_turn_from = 1;
			this.Enemy.NPC.skill_use_turn_to = 3;
			this.Enemy.NPC.faction = this.Enemy.Param.user_faction;
			this.Enemy.NPC.lv = this.Enemy.Param.user_level;
			int num = this.Enemy.Deck.now_deck.Count;
			this.Enemy.NPC.array_card_id = new int[num];
			this.Enemy.NPC.array_card_lv = new int[num];
			this.Enemy.NPC.array_is_useskill = new bool[num];
			for (int i = 0; i < num; i++)
			{
				BattleCard.Info card_info = this.Enemy.Deck.now_deck[i];
				this.Enemy.NPC.array_card_id[i] = card_info.card_id;
				this.Enemy.NPC.array_card_lv[i] = card_info.user_card.lv;
				this.Enemy.NPC.array_is_useskill[i] = true;
			}
		}
	}
    
    public void endVS()
    {
        this.setActivePanel((int)ePanel.NumberSelect, false);
        this.setActivePanel((int)ePanel.OrderSelect, false);
        this.setActivePanel((int)ePanel.VSMain, false);

		StartCoroutine(Sound.Instance.setBGMVolumeFade(Sound.Instance.LastPlayingBGM, Sound.BGM_VOLUME_DEFAULT));
    }

    /// <summary>
    /// Exchanges opening data with the live opponent. It sends this side's numbers and order, reads
    /// the opponent's numbers from the reply and, when the reply is missing or unreadable, turns
    /// the match into the ghost mode with random enemy numbers and a dummy NPC.
    /// </summary>
    public IEnumerator syncroBattleStartPacket()
    {
        MatchingSystem.Instance.Init();

        Param.Matching.BattleStartPacket send_packet = new Param.Matching.BattleStartPacket();

        // This side's own numbers go out in the enemy_number field, because to the receiver they
        // are the enemy's numbers.
        send_packet.enemy_number = new int[AppliConstants.BATTLE_NUMBER_DIGIT_NUM];
		for (int i = 0; i < send_packet.enemy_number.Length; i++)
		{
			send_packet.enemy_number[i] = BattleSetupParam.player_numbers[i];
		}

        send_packet.enemy_order = (int)BattleSetupParam.player_order;

        yield return StartCoroutine(MatchingSystem.Instance.MatchingBattleStart(send_packet));

        Param.Matching.BattleStartPacket recv_packet = null;

        bool is_error = false;
        if (MatchingSystem.Instance.LastBattleStartData == null)
        {
            is_error = true;
        }
        else
        {
            try
            {
                string bin = MatchingSystem.Instance.LastBattleStartData.opponent_binary_data;
                recv_packet = NetworkUtility.deserializeBinary<Param.Matching.BattleStartPacket>(bin) as Param.Matching.BattleStartPacket;
                BattleSetupParam.enemy_numbers = recv_packet.enemy_number;
            }
            catch (System.Exception e)
            {
                Debug.Log(e);
                is_error = true;
            }
        }

        // カードの受信に失敗したときはNPCを派遣する
        if (is_error)
        {
			// The fallback switches each PvP mode to its ghost counterpart, so createCtrls later
			// attaches an AI instead of a network controller.
			switch (BattleSetupParam.mode)
			{
			case BattleManager.eMode.ColiseumPvP:
				BattleSetupParam.mode = eMode.ColiseumGhost;
				break;
			case BattleManager.eMode.FreeBattlePvP:
				BattleSetupParam.mode = eMode.FreeBattleGhost;
				break;
			case BattleManager.eMode.FriendBattlePvP:
				BattleSetupParam.mode = eMode.FriendBattleGhost;
				break;
			}
            BattleSetupParam.enemy_numbers = calcBattleRandomNumbers();

			this.createDummyNPC();
        }
    }

	/// <summary>
	/// Registers one state class per eState value; the indices must match the eState enum, whose
	/// MAX sizes the table in setupBase.
	/// </summary>
	private void Awake()
	{
		IsYoerDebugEnd = false;

		this.setupBase((int)ePanel.MAX, (int)eState.MAX);
		this.setStateType((int)eState.NumberSelect,		typeof(BattleState_NumberSelect));
        this.setStateType((int)eState.OrderSelect,		typeof(BattleState_OrderSelect));
        this.setStateType((int)eState.VS,				typeof(BattleState_VS));
		this.setStateType((int)eState.Start,			typeof(BattleState_Start));
		this.setStateType((int)eState.LeaderSkill,		typeof(BattleState_LeaderSkill));
		this.setStateType((int)eState.TurnStart,		typeof(BattleState_TurnStart));
		this.setStateType((int)eState.Attack,			typeof(BattleState_Attack));
		this.setStateType((int)eState.Action,			typeof(BattleState_Action));
		this.setStateType((int)eState.Win,				typeof(BattleState_Win));
		this.setStateType((int)eState.Lose,				typeof(BattleState_Lose));
		this.setStateType((int)eState.Result,			typeof(BattleState_Result));
	}

	/// <summary>
	/// Success counts only when the ally's battle-update flag is set; an Error result is recorded
	/// unconditionally.
	/// </summary>
	private void onResultNetwork(MatchingSystem.ResponseResult ret)
	{
		switch (ret.returnType)
		{
			case MatchingSystem.eReturnType.Success:
                if (GP.Instance.IsBattleUpdate[ (int)MatchingSystem.ePlayerID.Ally ])
                {
				    this.act_ = eAction.Success;
                }
				break;
			case MatchingSystem.eReturnType.Error:
				this.act_ = eAction.Error;
				break;
		}
	}

	/// <summary>
	/// Ends the battle. It releases effects and sounds, closes matching, computes win or loss,
	/// sends the mode's result and updates local area, quest and drop state. It then routes to the
	/// next scene, or to the world map after a network error. The connecting fade stays shown while
	/// the network calls run.
	/// </summary>
	public IEnumerator sendResult()
	{
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting,true);
		yield return StartCoroutine(clearEffects());
        yield return StartCoroutine(clearSkillSE());

		// Only live matches send the end-of-battle message, but any existing matching instance is
		// shut down and destroyed.
		if (isPvP() && MatchingSystem.Instance != null)
		{
			yield return StartCoroutine(MatchingSystem.Instance.SendEndBattle());
		}
		
		if (MatchingSystem.Instance != null)
		{
			MatchingSystem.Instance.EndBattleUpdate();
			MatchingSystem.destroyInstance();
		}

		IsLastClearArea = false;

		// The outcome is read once here, after the clean-up, and every branch below uses it.
		bool bIsWin = (getGameEndCode() == eEndCode.Win);
		switch (BattleSetupParam.mode)
		{
		case eMode.VS_Quest:
			// With no quest_data the coroutine ends here, before the report and the scene change
			// further down.
			if (BattleSetupParam.quest_data == null)
			{
				yield break;
			}
			else
			{
				// During a tutorial sub-step the quest counts as won.
				if (getTutorialSubStep() > 0)
				{
					bIsWin = true;
				}

                int area_id = BattleSetupParam.area_id;
                BattleResultManager.ResultData result = new BattleResultManager.ResultData();
                result.is_win = bIsWin;
                if (bIsWin)
				{
					result.evaluation = GP.Instance.calcBattleResultEvaluation(this.NowTurn);
				}
                else
                {
					result.evaluation = Param.Common.eBattleResultEvaluation.NiceTry;
                }
                // Drops earned during the battle count only on a win; a loss reports none.
                int now_drop_num = 0;
                if (bIsWin)
                {
                    now_drop_num = BattleSetupParam.now_drop_num;
                }
                Param.Battle.InQuestResultData ret_dat = new Param.Battle.InQuestResultData();
                // The bonus indexes are simply 0..n-1; for example, two drops give [0, 1].
                if (now_drop_num > 0)
                {
                    ret_dat.bounus_idxs = new int[now_drop_num];
                    for (int dd = 0; dd < now_drop_num; dd++)
                    {
                        ret_dat.bounus_idxs[dd] = dd;
                    }
                }

				Param.Quest.QuestData point = BattleSetupParam.quest_data;

				Param.Quest.QuestNPC npc = null;
				GP.Instance.getQuestNPC(point.quest_id, out npc);

                ret_dat.area_id = area_id;
                ret_dat.quest_id = point.quest_id;
                ret_dat.result_id = (int)result.evaluation;

				if (bIsWin)
				{
					// The turn table's leader-drop rate is scaled by 10000 and floored, so 0.035
					// becomes 350.
					ret_dat.drop_leadercard_rate = Mathf.FloorToInt(GP.Instance.getBattleResultTurn(this.NowTurn).drop_leadercard * 10000.0f);
				}
				else
				{
					ret_dat.drop_leadercard_rate = 0;
				}

				if (GP.isDebugFlag(GP.eDebugFlag.ForceLeaderDrop))
				{
					ret_dat.drop_leadercard_rate = 10000000;
				}

				Debug.Log("leader!!! --- \n" + ret_dat.drop_leadercard_rate + "\n" + this.NowTurn);

				// Exp and growth are snapshotted before the request, so the gains below are the
				// differences after the server reply.
				int prev_growth_point = GP.Instance.PlayerData.growth_point;
				int prev_user_exp = GP.Instance.PlayerData.user_exp;

				// ポイントの状態を管理
				ACSaveData.Area.Point point_save = ACSaveDataUtil.getArea(area_id).getPoint(point.point_id);
				// A point with no local record is first created in the Show state; a win then
				// moves it to Clear.
				if (point_save == null)
				{
					ACSaveDataUtil.setPointState(area_id,point.point_id,ACSaveData.Area.ePointState.Show);
				}
				// エリア、クエストの状態を管理
				if (bIsWin)
				{
					ACSaveDataUtil.setPointState(area_id,point.point_id,ACSaveData.Area.ePointState.Clear);
					ACSaveDataUtil.setQuestState(area_id,point.quest_id,ACSaveData.Area.eQuestState.Clear);
				}
				else
				{
					// On a loss the quest is set to Show only when it has no record or is in Show
					// or Lock, so a cleared quest keeps its state.
					ACSaveData.Area.Quest save = ACSaveDataUtil.getQuest(area_id,point.quest_id);
					if (save == null || save.state == (int)ACSaveData.Area.eQuestState.Show || save.state == (int)ACSaveData.Area.eQuestState.Lock)
					{
						ACSaveDataUtil.setQuestState(area_id,point.quest_id,ACSaveData.Area.eQuestState.Show);
					}
				}

				// The active raid area is never marked clear here, even when all of its quests are
				// cleared.
				bool is_now_raid_area = GP.Instance.IsExistsRaidBossArea
					? GP.Instance.RaidBossUserInfo.area_id == area_id
					: false;

				// エリアの最後のクエストをクリアした場合
				if (QuestArea.isClear(area_id) && !is_now_raid_area)
				{
					if (ACSaveDataUtil.getArea(area_id).area_state != 3) // 3はgoal
					{
						IsLastClearArea = true;
					}
					ACSaveDataUtil.setAreaState(area_id,ACSaveData.Area.eAreaState.Clear);
				}
				else
				{
					ACSaveDataUtil.setAreaState(area_id,ACSaveData.Area.eAreaState.Show);
				}

				// A next tutorial step is sent only from Phase2 or Phase4; -1 means none.
				var prev_phase = Tutorial.TutorialManager.getNowMainPhase();
                ret_dat.next_tutorial_step = -1;
                if (prev_phase == Tutorial.eMainPhase.Phase2 || prev_phase == Tutorial.eMainPhase.Phase4)
                {
                    ret_dat.next_tutorial_step = (int)Tutorial.TutorialManager.getNextMainPhase();
                }

                // Card count before the result, used for the present-box check below.
                int prev_card_num = GP.Instance.PlayerData.user_cards.Length;
                bool is_area_of_raidboss = false;
                if (GP.Instance.RaidBossUserInfo != null && GP.Instance.RaidBossUserInfo.area_id == area_id)
                {
                    is_area_of_raidboss = true;
                }

                // Quests in the raid boss's area report through the raid area endpoint instead of
                // the normal quest result.
                if (is_area_of_raidboss)
                {
                    yield return StartCoroutine(NetworkUtility.sendRaidbossAreaNormalResultQuest(ret_dat));
                }
                else
                {
                    yield return StartCoroutine(NetworkUtility.sendQuestResult(ret_dat));
                }

                // リザルトの情報を通知
				#region BattleResult結果
				try
				{
                    if (BattleSetupParam.drop_list != null && BattleSetupParam.drop_list.Length > 0)
                    {
                        result.drop_cards = new List<Param.Quest.QuestDropCard>();
                        // The first now_drop_num ids of drop_list are the ones earned, in order,
                        // and each is also registered through addGetCard.
                        for (int i = 0; i < now_drop_num; i++)
                        {
                            Param.Quest.QuestDropCard now_drop = new Param.Quest.QuestDropCard();
                            now_drop.card_id = BattleSetupParam.drop_list[i];
                            now_drop.user_card_id = 0;

                            result.drop_cards.Add(now_drop);
							GP.Instance.addGetCard(now_drop.card_id);
                        }
                    }

                    if (GP.Instance.QuestResultData != null)
                    {
						// Gains are the server's new totals minus the values saved before the
						// request.
						result.get_exp = GP.Instance.QuestResultData.user_exp - prev_user_exp;
						result.get_upgrade_pt = GP.Instance.QuestResultData.growth_point - prev_growth_point;
                        result.is_drop_leader = GP.Instance.QuestResultData.is_get_leader_card > 0;
                        if (result.is_drop_leader)
                        {
                            if (result.drop_cards == null)
                            {
                                result.drop_cards = new List<Param.Quest.QuestDropCard>();
                            }
                            Param.Quest.QuestDropCard now_drop = new Param.Quest.QuestDropCard();
                            now_drop.card_id = npc.leader_card;
                            now_drop.user_card_id = 0;
                            // The leader card goes in front of the normal drops.
                            result.drop_cards.Insert(0, now_drop);
							GP.Instance.addGetCard(npc.leader_card);
                        }
                    }

                    result.is_raidboss_area = is_area_of_raidboss;

                    // Example: 98 cards owned plus 3 drops gives 101, which is over 100, so the
                    // flag is set.
                    result.is_exists_send_present = prev_card_num + result.drop_cards.Count > 100;

					// The resume save is cleared only when the last request succeeded, so a failed
					// report leaves the battle resumable.
					if (!Main.IsLastNetworkError)
					{
						ACSaveDataUtil.saveQuest(null);
					}
					// Exceptions in this block are only logged, so the scene change below still
					// happens after a failure here.
					GP.Instance.setBattleResult(result);
                    GP.Instance.updateCardComplateRate();
				}
				catch (System.Exception e)
				{
					Debug.Log(e);
				}
				#endregion
			}

			// 更新通知が他サーバーから上がってきている可能性があるので
			// カード所有状態更新は必ず同期通信後にすること
			if (!Main.IsLastNetworkError)
			{
				yield return StartCoroutine(NetworkUtility.sendCardCompleteRate(GP.Instance.PlayerData));
			}

			break;

		case eMode.FreeBattlePvP:
		case eMode.FreeBattleGhost:
			yield return StartCoroutine(NetworkUtility.sendFreeBattleResult(bIsWin));

			Param.User.User myUser = GP.Instance.PlayerData;
			// Free battle gains are measured against PrevUserMasterData rather than a snapshot
			// taken in this method.
			Param.User.User prev_user = GP.Instance.PrevUserMasterData;

			int prev_growth_point2 = prev_user.growth_point;
			int prev_user_exp2 = prev_user.user_exp;

			int now_user_exp = myUser.user_exp;
			int now_growth_point = myUser.growth_point;

			FreeBattleManager.NowResultParam = new FreeBattleManager.ResultParam();
            if (bIsWin) 
            {
                FreeBattleManager.NowResultParam.evaluation = (int)GP.Instance.calcBattleResultEvaluation(this.NowTurn);
            }
            else
            {
                FreeBattleManager.NowResultParam.evaluation = (int)Param.Common.eBattleResultEvaluation.NiceTry;
            }
			FreeBattleManager.NowResultParam.get_exp = now_user_exp - prev_user_exp2;
			FreeBattleManager.NowResultParam.get_upgrade_pt = now_growth_point - prev_growth_point2;

			FreeBattleManager.NowResultParam.is_win = bIsWin;

			if (!Main.IsLastNetworkError)
			{
				ACSaveDataUtil.saveQuest(null);
			}

			break;

		case eMode.FriendBattlePvP:
		case eMode.FriendBattleGhost:

			int friend_user_id = BattleSetupParam.enemy_user.user_id;
			// A one-sided friend battle reports through its own endpoint; both send the friend's
			// user id and the outcome.
			if (BattleSetupParam.is_last_friend_battle_oneside)
			{
				yield return StartCoroutine(NetworkUtility.sendFriendBattleOneSideResult(friend_user_id,bIsWin));
			}
			else
			{
				yield return StartCoroutine(NetworkUtility.sendFriendBattleResult(friend_user_id,bIsWin));
			}

			break;

		case eMode.ColiseumPvP:
		case eMode.ColiseumGhost:

			// Coliseum results are handed to ColiseumManager for its Result screen; the player's
			// record is deep-copied into it.
			ColiseumManager.NowResultParam = new ColiseumManager.ResultParam();
			ColiseumManager.NowResultParam.IsWin = bIsWin;
			ColiseumManager.NowResultParam.NowTurn = this.NowTurn;
			ColiseumManager.NowResultParam.Damage = new BattleCharacterBase.BattleDamage();
			ColiseumManager.NowResultParam.Damage.Max = this.Enemy.getMaxDamage();
			ColiseumManager.NowResultParam.Damage.Sum = this.Enemy.getSumDamage();
			ColiseumManager.NowResultParam.Recode = MemoryUtil.DeepCopy<BattleCharacterBase.ActionRecode>(this.Player.Recode);
			ColiseumManager.NowResultParam.NowHP = this.Player.NowHP;
			ColiseumManager.NowResultParam.MaxHP = this.Player.Param.user_hp_max;

			if (!Main.IsLastNetworkError)
			{
				ACSaveDataUtil.saveQuest(null);
			}
			break;

        case eMode.Raidboss_Quest:
            {
                var result = new BattleResultManager.ResultData();
                if (bIsWin)
                {
                    result.evaluation = GP.Instance.calcBattleResultEvaluation(this.NowTurn);
                }
                else
                {
                    result.evaluation = Param.Common.eBattleResultEvaluation.NiceTry;
                }

                var indat = new Param.RaidBoss.RaidbossResultInData();

                indat.raid_boss_unique_id = BattleSetupParam.raidboss_info.raid_boss_unique_id;
                indat.quest_id = Enemy.NPC.quest_id;
                // With the debug end code at Win, the damage sent is the boss's full HP; otherwise
                // it is the damage summed from the enemy.
                if (DebugEndCode == eEndCode.Win)
                {
                    indat.now_damage = this.Enemy.Param.user_hp_max;
                }
                else
                {
                    indat.now_damage = this.Enemy.getSumDamage();
                }
                indat.is_win = bIsWin;
                indat.result_id = (int)result.evaluation;

                int[] en_numbers = this.Enemy.HitField.getSelectNumbers();
                // The enemy's first three numbers are joined with commas.
                indat.sheld_numbers = en_numbers[0] + "," + en_numbers[1] + "," + en_numbers[2];

                indat.now_log = string.Empty;
                // Guesses are joined newest first, and entries with fewer than three numbers are
                // skipped. Example: records [1,2,3] then [4,5,6] give "4,5,6|1,2,3|", and the
                // trailing '|' is cut below.
                for (int cnt = this.Player.Recode.hit_logs.Count - 1; cnt >= 0; cnt--)
                {
                    var itr = this.Player.Recode.hit_logs[cnt];
                    if (itr.numbers == null || itr.numbers.Count < 3)
                    {
                        continue;
                    }

                    indat.now_log += itr.numbers[0] + "," + itr.numbers[1] + "," + itr.numbers[2] + "|";
                }
                if (indat.now_log != string.Empty)
                {
                    indat.now_log = indat.now_log.Substring(0, indat.now_log.Length - 1);
                }

                int prev_user_exp = GP.Instance.PlayerData.user_exp;
                int prev_growth_point = GP.Instance.PlayerData.growth_point;
                int prev_raid_point = GP.Instance.RaidBossUserInfo.now_point;

                yield return StartCoroutine(NetworkUtility.sendResultRaidbossQuest(indat));

                result.get_exp = GP.Instance.PlayerData.user_exp - prev_user_exp;
                result.get_upgrade_pt = GP.Instance.PlayerData.growth_point - prev_growth_point;
                result.raidboss_point = GP.Instance.RaidBossUserInfo != null ? GP.Instance.RaidBossUserInfo.now_point - prev_raid_point : 0;
                result.is_win = bIsWin;
                result.is_raidboss_area = true;

                // The raid branch clears the resume save without checking for a network error.
                ACSaveDataUtil.saveQuest(null);
                GP.Instance.setBattleResult(result);
            }

            // レイドボスのサインを消す
            if (bIsWin && BattleSetupParam.raidboss_info.user_id == GP.Instance.PlayerData.user_id)
            {
                ACSaveDataUtil.hiddenRaidboss();
            }

            break;
        }

		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
		
		// The network-error path applies only when no scene transition is already under way, and
		// the coliseum branch below never takes it.
		bool is_last_network_error = (Main.IsLastNetworkError && !SceneBase.IsTransitScene);
		switch (BattleSetupParam.mode)
		{
		case eMode.ColiseumPvP:
		case eMode.ColiseumGhost:
			is_last_network_error = false;
			break;
		}
		if (is_last_network_error)
		{
			CoroutinePlayer.Instance.StartCoroutine(Singleton<StaticUI>.Instance.gotoWorldMapForce(false));
		}
		else
		{
			switch (BattleSetupParam.mode)
			{
            case eMode.ColiseumPvP:
            case eMode.ColiseumGhost:
				// The coliseum scene is reopened on its Result mode for the coliseum type recorded
				// in the setup.
				if (ColiseumManager.NowSetupParam == null)
				{
					ColiseumManager.NowSetupParam = new ColiseumManager.SetupParam();
				}
				ColiseumManager.NowSetupParam.ColiseumType = (Param.Common.eColiseumType)BattleSetupParam.last_coliseum_type;
				ColiseumManager.NowSetupParam.Mode = ColiseumManager.eMode.Result;
				SceneBase.startNextScene(SceneBase.eScene.Coliseum,SceneBase.eFadeType.All);
				break;

			case eMode.FreeBattlePvP:
			case eMode.FreeBattleGhost:
				FreeBattleManager.NowSetupParam = new FreeBattleManager.SetupParam();
				FreeBattleManager.NowSetupParam.Mode = FreeBattleManager.eMode.Result;
                SceneBase.startNextScene(SceneBase.eScene.FreeBattle, SceneBase.eFadeType.All);
				break;

			case eMode.FriendBattlePvP:
			case eMode.FriendBattleGhost:
				FriendManager.NowSetupParam.Mode = FriendManager.eMode.BattleAfter;
				SceneBase.startNextScene(SceneBase.eScene.Friend,SceneBase.eFadeType.All);
				break;

			default:
                SceneBase.startNextScene(SceneBase.eScene.BattleResult, SceneBase.eFadeType.All);
				break;
			}
		}
	}
	
	/// <summary>
	/// Indices for setActivePanel and attachPanelComponent; MAX sizes the panel table in Awake.
	/// </summary>
	public enum ePanel
	{
		VSBack = 0,
		MainMenu,
		MainMenuHUD,
		Back,
		HitAndBlow_Player,
		HitAndBlow_Enemy,
		SkillCutin_Player,
		SkillCutin_Enemy,
		SkillDialog,
		WinProd,
		LoseProd,
		ErrorDialog,
		NumberSelect,
		VSMain,
		OrderSelect,
		Continue,
		Revive,
		Num_Advice,
		RaidBossComboProd,

		MAX,
		// Older names some callers still use for the values above.
		ContinueDialog = Continue,
		Lose = LoseProd,
		PlayHitA2Bs = HitAndBlow_Player,
		PlayE_HitA2Bs = HitAndBlow_Enemy,
	}

	public enum eDropType
	{
		Card_1 = 0,
		Card_2,
		Card_3,
	}

	public enum eState
	{
		NumberSelect = 0,
		OrderSelect,
		VS,
		Start,
		LeaderSkill,
		TurnStart,
		Attack,
		Action,
		Win,
		Lose,
		Result,
		MAX,
		// Older names some callers still use for the values above.
		ResultWin = Win,
		ResultLose = Lose,
	}
	
	public enum eContinueResult
	{
		OK = 0,
		Cancel,
		MAX
	}
	
	/// <summary>
	/// Stored as an int in saves, so its values must keep their numbers.
	/// </summary>
	public enum eOrder
	{
		First = 0,
		Later,
		MAX,
		// Older names some callers still use for the values above.
		Second = Later,
	}

	public enum eEndCode
	{
		Idle = 0,
		Win,
		Lose,
		// Older names some callers still use for the values above.
		None = Idle,
	}

	/// <summary>
	/// Also used as an array index: damage_popup_ and heal_popup_ hold the player's prefab at 0 and
	/// the enemy's at 1.
	/// </summary>
	public enum eUser
	{
		Player = 0,
		Enemy,
		MAX
	}

	/// <summary>
	/// Indices into effects_, which loadEffects fills for slots 0 to 2 in this order.
	/// </summary>
	public enum eEffect
	{
		NormalAttackHit = 0,
		EnemyGuardEffect,
		CardSet,
		MAX,
	}

	/// <summary>
	/// Stored as an int in QuestSaveData.timing; saveQuest and loadQuest compare these values
	/// directly.
	/// </summary>
	public enum eQuestSaveTiming
	{
		Player_Attack_Start = 0,
		Player_Attack_End,
		Enemy_Attack_Start,
		Enemy_Attack_End,
	}
	
	/// <summary>
	/// Written by onResultNetwork as Success or Error.
	/// </summary>
	private enum eAction
	{
		Idle = 0,
		OK,
		Cancel,
		Success,
		Error,
	}

	[System.Serializable]
	public class BattleHitLog
	{
		public List<int> numbers;
		public int hit;
		public int blow;

		public BattleHitLog()
		{
			numbers = new List<int>();
		}
	}

	private Menu_BattleRevive Menu_Revive;

	private eAction act_;

	/// <summary>
	/// Starts the effect without waiting for it, so the yield finishes immediately.
	/// </summary>
	public IEnumerator playEffect(Transform parent,Vector3 offset,eEffect effect,bool is_3D)
	{
		StartCoroutine(Effect.Play(
			this.transform, 
			parent,
			offset,
			effects_[ (int)effect ],
			is_3D));
			
        yield break;
	}

	/// <summary>
	/// Returns a cached effect object, or tries to load it on first use. When loading fails it
	/// returns null, and the next call tries again.
	/// </summary>
	public GameObject getSkillEffect(int effect_id)
	{
		BattleSkillEffectInfo info = null;

		if (skill_effects_ == null)
		{
			skill_effects_ = new Dictionary<int, BattleSkillEffectInfo>();
		}

		// エフェクトの情報が見つかった場合
		if (skill_effects_.TryGetValue(effect_id,out info))
		{
			return info.gameObject;
		}
		
		// エフェクトがありえる
		this.addSkillEffect(effect_id);
		
		skill_effects_.TryGetValue(effect_id,out info);
		if (info == null)
		{
			return null;
		}

		return info.gameObject;
	}
	
	public bool IsForceFirstOrder;
	public int NowDrawNum;
	public int LastDamage;
	public static bool IsInvincible;

	public BattleCharacterBase getFirstTurnChara()
	{
		if (this.PlayerOrder == eOrder.First)
		{
			return this.Player;
		}
		
		return this.Enemy;
	}

	/// <summary>
	/// Keeps each id once; values of 0 or below are ignored.
	/// </summary>
	private void addSkillSE(int se_id)
	{
		if (skill_se_list == null)
		{
			skill_se_list = new List<int>();
		}

		if (skill_se_list.Contains(se_id))
		{
			return;
		}

		// -1や0はありえる
		if (se_id > 0)
		{
			skill_se_list.Add(se_id);
		}
	}

	/// <summary>
	/// Queues a skill's sounds and effects: the four sound ids go to skill_se_list and the four
	/// effect ids to skill_effects_.
	/// </summary>
	private void addSkillEffect(int skill_id,BattleSkillManager.eSkillKind kind)
	{
		Param.Skill.SkillData skill_data = null;
		switch (kind)
		{
		case BattleSkillManager.eSkillKind.Action:
			if (!GP.Instance.getActionSkill(skill_id,out skill_data))
			{
				return;
			}
			break;
		case BattleSkillManager.eSkillKind.Leader:
			if (!GP.Instance.getLeaderSkill(skill_id,out skill_data))
			{
				return;
			}
			break;
		}

		// 音
		this.addSkillSE(skill_data.run_se_id);
		this.addSkillSE(skill_data.stack_se_id);
		this.addSkillSE(skill_data.enemy_run_se_id);
		this.addSkillSE(skill_data.enemy_stack_se_id);

		// エフェクト
		this.addSkillEffect(skill_data.run_effect_id);
		this.addSkillEffect(skill_data.stack_effect_id);
		this.addSkillEffect(skill_data.enemy_run_effect_id);
		this.addSkillEffect(skill_data.enemy_stack_effect_id);
	}

	/// <summary>
	/// Caches the effect only when it loaded, so a missing effect is tried again on later calls.
	/// </summary>
	private void addSkillEffect(int effect_id)
	{
		if (skill_effects_ == null)
		{
			skill_effects_ = new Dictionary<int,BattleSkillEffectInfo>();
		}

		if (skill_effects_.ContainsKey(effect_id))
		{
			return;
		}

		BattleSkillEffectInfo skill_effect = loadSkillEffect(ResourcesPath.Prefabs.Battle.SkillEffectName(effect_id));

		if (skill_effect != null)
		{
			skill_effects_.Add(effect_id,skill_effect);
		}

		return;
	}

	/// <summary>
	/// Tries Resources first, then each loaded stream asset in list order, and returns the first
	/// match or null.
	/// </summary>
	public BattleSkillEffectInfo loadSkillEffect(string effect_file_name)
	{
		// リソース内からエフェクト情報のファイルが見つかるか
		 BattleSkillEffectInfo skill_effect = null;

		if (skill_effect == null)
		{
			GameObject skill_eff_obj = Resources.Load(effect_file_name) as GameObject;
			if (skill_eff_obj != null)
			{
				skill_effect = skill_eff_obj.GetComponent<BattleSkillEffectInfo>();
			}
		}

		if (skill_effect == null)
		{
			foreach (StreamAsset skill_eff_asset in skill_effect_assets_)
			{
				skill_effect = skill_eff_asset.get(effect_file_name) as BattleSkillEffectInfo;
				if (skill_effect != null)
				{
					break;
				}
			}
		}

		return skill_effect;
	}

	/// <summary>
	/// Inclusive bounds for asset bundle ids, so loadSkillEffects checks 21 ids.
	/// </summary>
	private const int SKILL_EFFECT_ASB_MIN = 90000;
	private const int SKILL_EFFECT_ASB_MAX = 90020;

	private Effect.Data[] effects_;
	private GameObject[] damage_popup_;
	private GameObject[] heal_popup_;
    private Dictionary<int, BattleSkillEffectInfo> skill_effects_;
	private List<StreamAsset> skill_effect_assets_;

	/// <summary>
	/// Sound ids gathered by addSkillSE, loaded by loadSkillEffects and released by clearSkillSE.
	/// </summary>
	List<int> skill_se_list;

	private UITexture vs_back_tex_;

	private Dictionary<eDropType, GameObject> drop_item_prefab_;

	/// <summary>
	/// Fills effects_ at the slot indices of eEffect.
	/// </summary>
	private IEnumerator loadEffects()
	{
		this.effects_ = new Effect.Data[(int)eEffect.MAX];
		this.effects_[0] = new Effect.Data(this.transform, "Prefabs/Scenes/Battle/hit_eff", 3);
		this.effects_[1] = new Effect.Data(this.transform, "Prefabs/Scenes/Battle/battle_guardeff", 3);
		this.effects_[2] = new Effect.Data(this.transform, "Prefabs/Effects/2D/FX_CardSet", 3);

		yield break;
	}

	/// <summary>
	/// Loads the skill effect bundles once per manager, then queues effects and sounds for every
	/// skill that either side's deck can use. It needs Ctrls, so it runs after createCtrls. An
	/// action skill counts only when getActionSkillOpenID returns 2; combo cards add every skill in
	/// their combo table.
	/// </summary>
	public IEnumerator loadSkillEffects()
	{
		// 内蔵エフェクトがない場合は外部データを読み込む
		if (this.skill_effect_assets_ == null)
		{
			this.skill_effect_assets_ = new List<StreamAsset>();

			for (int asb_id = SKILL_EFFECT_ASB_MIN; asb_id <= SKILL_EFFECT_ASB_MAX; asb_id++)
			{
				string now_path = ResourcesPath.ASB.AssetBundle(asb_id);
				if (ResourceManager.isExistsAssetBundle(now_path))
				{
					yield return StartCoroutine(GP.Instance.loadingStreamAssets(asb_id, typeof(BattleSkillEffectInfo)));
					StreamAsset ast = GP.Instance.getStreamAsset(asb_id);
					if (ast == null)
					{
						continue;
					}
					skill_effect_assets_.Add(ast);
				}
			}
		}

		foreach (BattleCtrlBase ctrl in this.Ctrls.Values)
		{
			// 使用アクションのエフェクトを追加
			foreach (BattleCard.Info itr in ctrl.Chara.Deck.org_deck_info)
			{
				Param.Card.CardData card = null;
				GP.Instance.getCardData(itr.card_id,out card);
				
				if (GP.Instance.getActionSkillOpenID(itr.user_card) == 2)
				{
					if (card.isUseActionCombo())
					{
						GP.ActionSkillComboTable combo_table = null;
						if (!GP.Instance.getActionComboIDList(card.action_combo, out combo_table))
						{
							continue;
						}
						
						foreach (int id in combo_table.action_skill_ids)
						{
							this.addSkillEffect(id, BattleSkillManager.eSkillKind.Action);
						}
					}
					else
					{
						this.addSkillEffect(card.action_skill, BattleSkillManager.eSkillKind.Action);
					}
				}
			}
			// リーダースキルのエフェクト
			if (GP.Instance.getLeaderSkillOpenID(ctrl.Chara.Deck.leader_card.user_card) == 2)
			{
				Param.Card.CardData card = null;
				if (GP.Instance.getCardData(ctrl.Chara.Deck.leader_card.card_id,out card))
				{
					this.addSkillEffect(card.leader_skill, BattleSkillManager.eSkillKind.Leader);
				}
			}
		}

		#region スキルの音を読み込む
		yield return StartCoroutine(Sound.Instance.loadSkillSE(skill_se_list));
		#endregion
	}
	
	/// <summary>
	/// Loads one small texture per distinct card id across both decks, so a card held by both sides
	/// is loaded once.
	/// </summary>
	private void loadTextures()
	{
        	this.CardTextures = new Dictionary<int,Texture>();
        	foreach (Param.User.UserDeckCard itr in this.Player.Deck.org_deck.user_deck_card)
        	{
				Param.User.UserCard user_card = this.Player.OrgParam.getCard(itr.user_card_id);
				if (!this.CardTextures.ContainsKey(user_card.card_id))
				{
					this.CardTextures.Add(user_card.card_id, 
						GP.Instance.loadCardTexture(ResourcesPath.eCardTexType.Small, user_card.card_id)
						);
				}
        	}

		foreach (Param.User.UserDeckCard itr in this.Enemy.Deck.org_deck.user_deck_card)
        	{
				Param.User.UserCard user_card = this.Enemy.OrgParam.getCard(itr.user_card_id);
				if (!this.CardTextures.ContainsKey(user_card.card_id))
				{
					this.CardTextures.Add(user_card.card_id, 
						GP.Instance.loadCardTexture(ResourcesPath.eCardTexType.Small, user_card.card_id)
						);
				}
			}
	}

	/// <summary>
	/// Makes sure the acting side's record has an open log. An incomplete last log, with fewer
	/// numbers than the digit count, is reused; otherwise a blank log is appended. Both log
	/// displays are refreshed either way.
	/// </summary>
	public void addNewLog(BattleCtrlBase ctrl)
	{
		if (ctrl.Chara.Recode == null)
		{
			ctrl.Chara.Recode = new BattleCharacterBase.ActionRecode();
		}

		if (ctrl.Chara.Recode.hit_logs == null)
		{
			ctrl.Chara.Recode.hit_logs = new List<BattleManager.BattleHitLog>();
		}
		
		BattleManager.BattleHitLog last_log = ctrl.Chara.getLastLog();
		if (last_log != null && last_log.numbers.Count < AppliConstants.BATTLE_NUMBER_DIGIT_NUM)
		{
			// The player's log list gets its hit-and-blow refresh when the enemy is acting, and
			// the enemy's list when the player is acting.
			this.updateLogs(ctrl == this.Ctrls[BattleManager.eUser.Enemy]);
			this.updateEnemyLogs(ctrl == this.Ctrls[BattleManager.eUser.Player]);

			return;
		}

		last_log = new BattleManager.BattleHitLog();
		
		last_log.numbers = new List<int>();

		last_log.hit    = 0;
		last_log.blow   = 0;
		
		ctrl.Chara.Recode.hit_logs.Add(last_log);

		this.updateLogs(ctrl == this.Ctrls[BattleManager.eUser.Enemy]);
		this.updateEnemyLogs(ctrl == this.Ctrls[BattleManager.eUser.Player]);
	}

	/// <summary>
	/// Shows the player's logs newest first, followed by any raid logs parsed in setupRaidbossLogs.
	/// </summary>
	public void updateLogs(bool bUpdateHB)
	{
		BattleManager.BattleHitLog[] logs = Libs.getInverceList(this.Player.Recode.hit_logs);
		List<BattleManager.BattleHitLog> ll = new List<BattleHitLog>();
		foreach (BattleHitLog itr in logs)
		{
			ll.Add(itr);
		}
		if (this.raidboss_player_log_ != null)
		{
			foreach (BattleHitLog itr in this.raidboss_player_log_)
			{
				ll.Add(itr);
			}
		}

		this.Menu_BattleMain.setupLogs(Menu_BattleMain.eLog.Player,ll.ToArray(),bUpdateHB);
	}

	public void updateEnemyLogs(bool bUpdateHB)
	{
		BattleManager.BattleHitLog[] logs = Libs.getInverceList(this.Enemy.Recode.hit_logs);
		this.Menu_BattleMain.setupLogs(Menu_BattleMain.eLog.Enemy,logs,bUpdateHB);
	}

	/// <summary>
	/// Draws BATTLE_NUMBER_DIGIT_NUM distinct values in [0, BATTLE_FIELD_POINT_NUM), skipping every
	/// value in prev_numbers. Example: with three digits and prev [1,4,7], none of 1, 4 or 7 is
	/// returned. The field range must hold enough values outside prev_numbers, or the loop keeps
	/// drawing.
	/// </summary>
	public static int[] calcBattleRandomNumbers(int[] prev_numbers = null)
	{
		List<int> prevs = new List<int>();
		List<int> ret = new List<int>();

		int num = 0;
		if (prev_numbers != null)
		{
			foreach (int itr in prev_numbers)
			{
				prevs.Add(itr);
			}
		}

		while (num < AppliConstants.BATTLE_NUMBER_DIGIT_NUM)
        {
			int rnd_num = Random.Range(0,AppliConstants.BATTLE_FIELD_POINT_NUM);
            if (!prevs.Contains(rnd_num))
			{
				++num;
				ret.Add(rnd_num);
				prevs.Add(rnd_num);
			}
        }

        return ret.ToArray();
	}

	/// <summary>
	/// Builds the packet describing this attack for the opponent: skill records, the remaining
	/// time, up to the digit count of placed cards and numbers, this side's numbers and the debug
	/// end code.
	/// </summary>
	public Param.Matching.BattleUpdateData createNowBattleUpdataData(BattleCtrlBase attacker)
	{
		Param.Matching.BattleUpdateData ret = new Param.Matching.BattleUpdateData();

		ret.card_lvs = new int[AppliConstants.BATTLE_NUMBER_DIGIT_NUM];
		ret.cards = new int[AppliConstants.BATTLE_NUMBER_DIGIT_NUM];
		ret.numbers = new int[AppliConstants.BATTLE_NUMBER_DIGIT_NUM];

		ret.use_skill_recode = new Param.Matching.BattleUpdateSkillData[attacker.NowTurnUseSkillRecode.Count];

		ret.now_rest_time = attacker.Chara.NowTime;

		for (int i = 0, num = ret.use_skill_recode.Length; i < num; ++i)
		{
			// The skill records go into the packet in reverse order; with three records, record 0
			// lands at index 2.
			ret.use_skill_recode[num - i - 1] = attacker.NowTurnUseSkillRecode[i];
		}

		for (int conti_idx = 0; conti_idx < AppliConstants.BATTLE_NUMBER_DIGIT_NUM; conti_idx++)
		{
			// Slots with no placed card keep their default 0; card_lvs is sent as 0 in every slot.
			if (this.ActParam.field_data.Count <= conti_idx)
			{
				break;
			}
			ret.card_lvs[conti_idx] = 0;
			ret.cards[conti_idx] = this.ActParam.field_data[conti_idx].card.unique_id;
			ret.numbers[conti_idx] = this.ActParam.field_data[conti_idx].number;
		}

		ret.enemy_select_numbers = attacker.Chara.HitField.getSelectNumbers();

		ret.debug_end_code = (int)DebugEndCode;

		return ret;
	}

	/// <summary>
	/// Rebuilds ActParam from the opponent's latest packet, with data_recever as the attacker. It
	/// syncs the opponent's clock and numbers and resets revealed digits when the numbers changed.
	/// Any exception leaves ActParam null, which callers can check.
	/// </summary>
	public void receveBattleUpdateData(BattleCtrlBase data_recever)
	{		
		try
		{
			this.ActParam = new ActionParam();
			this.ActParam.attacker = data_recever;
			this.ActParam.receiver = this.getRecever(data_recever);

			this.ActParam.field_data = new List<ActionParam.FieldParam>();
			
			string bin = GP.Instance.BattleUpdateData[(int)MatchingSystem.ePlayerID.Ally].opponent_binary_data;
			Param.Matching.BattleUpdateData update_data =
				NetworkUtility.deserializeBinary<Param.Matching.BattleUpdateData>(bin) as Param.Matching.BattleUpdateData;
			
			for (int i = 0; i < update_data.cards.Length; i++)
			{
				ActionParam.FieldParam param = new ActionParam.FieldParam();
	 
				param.card   = data_recever.Chara.Deck.getCardOfUniqueID(update_data.cards[i]);
                // Cards whose unique id isn't in the attacker's deck are skipped, but order keeps
                // the packet index.
                if (param.card == null)
                {
                    continue;
                }
				param.order  = i;
				param.number = update_data.numbers[i];
				
				this.ActParam.field_data.Add(param);
			}

			// カード情報を受け取る
            data_recever.Chara.setTime(update_data.now_rest_time);

			// 敵の数字が変わるかどうか
			bool isChange = false;
			// Any changed position resets every revealed-digit flag and the special number text;
			// the new numbers replace the old ones either way.
			if (BattleSetupParam.enemy_numbers != null)
			{
				for (int i = 0; i < BattleSetupParam.enemy_numbers.Length; i++)
				{
					if (BattleSetupParam.enemy_numbers[i] != update_data.enemy_select_numbers[i])
					{
						isChange = true;
						break;
					}
				}
			}

			BattleSetupParam.enemy_numbers = update_data.enemy_select_numbers;

			if (isChange)
			{
				for (int i = 0; i < this.IsOpenEnemyNumbers.Length; i++)
				{
					this.IsOpenEnemyNumbers[i] = false;
					this.EnemyNumberSPText = string.Empty;
				}
			}
			
			data_recever.Chara.fixHitField();

			// When the numbers are unchanged the special text is shown again.
			if (!isChange)
			{
				if (EnemyNumberSPText != null && EnemyNumberSPText != string.Empty)
				{
					Menu_BattleMain.setEnemySelectNumberText(EnemyNumberSPText);
				}
			}

			this.DebugEndCode = (eEndCode)update_data.debug_end_code;

            LastReceveUpdateData = update_data;
		}
		catch (System.Exception e)
		{
			Debug.Log("invalid packet : " + e);
			this.ActParam = null;
		}
	}

	public IEnumerator damagePopup(int damage,eUser user)
	{
        yield return StartCoroutine(basicPopup(damage,damage_popup_[(int)user]));
	}

	public IEnumerator healPopup(int heal_hp, eUser user)
	{
        yield return StartCoroutine(basicPopup(heal_hp, heal_popup_[(int)user]));
    }

    /// <summary>
    /// The value is clamped to 0..99999. The popup waits one frame after it is bound to the menu
    /// root before playing, and is destroyed when playback ends.
    /// </summary>
    private IEnumerator basicPopup(int val,GameObject prefab)
	{
		val = Mathf.Clamp(val,0,99999);

		GameObject popup = Instantiate(prefab) as GameObject;
        BattleDamagePopup num = Libs.getChildComponent<BattleDamagePopup>(popup.transform,"num");

		bindMenuRoot(popup);

		yield return null;

        yield return StartCoroutine(num.play(val));
		
		Destroy(popup);
		popup = null;
	}

	public int NumberChangeNowEnemyLogCount { get; private set; }

	/// <summary>
	/// Drops every cached effect, then clears and releases each stream asset by id one at a time,
	/// so later effect loads start from scratch.
	/// </summary>
	public IEnumerator clearEffects()
	{
		if (skill_effects_ != null)
		{
			List<int> keys = new List<int>();
			foreach (int key in skill_effects_.Keys)
			{
				keys.Add(key);
			}
			foreach (int key in keys)
			{
				skill_effects_[key] = null;
			}
			skill_effects_.Clear();
			skill_effects_ = null;
		}

		if (skill_effect_assets_ != null)
		{
			for (int i = 0, num = skill_effect_assets_.Count; i < num; i++)
			{
				StreamAsset asb = skill_effect_assets_[i];
				int asb_id = asb.ID;
				asb.clear();
				yield return StartCoroutine(GP.Instance.clearStreamAsset(asb_id));
				skill_effect_assets_[i] = null;
			}
			skill_effect_assets_ = null;
		}
	}

    public IEnumerator clearSkillSE()
    {
        yield return StartCoroutine(Sound.Instance.unloadSkillSE(skill_se_list));

        if (skill_se_list != null)
        {
            skill_se_list.Clear();
            skill_se_list = null;
        }
    }

	public float DropFlyingTime = 1.0f;
	public iTween.EaseType FlyingTweenType = iTween.EaseType.easeInBack;

	private int isUpdateMainMenuCount_;

	/// <summary>
	/// Rolls for the next drop with a seed derived from the setup seed and turn, then restores the
	/// previous Random seed. Example: a factor of 0.3 gives 30, a 20 boost gives 36, and an integer
	/// roll in 0..99 drops when it is 36 or less. The debug flag and IsForceDropOne push the chance
	/// to 1000, so the drop is certain.
	/// </summary>
	public IEnumerator checkDrop(int hit, int blow)
	{
		// Nothing happens when there is no drop list or when every listed drop has already been
		// given.
		if (BattleSetupParam.drop_list == null ||
			BattleSetupParam.drop_list.Length <= 0)
		{
			yield break;
		}

		if (BattleSetupParam.now_drop_num >= BattleSetupParam.drop_list.Length)
		{
			yield break;
		}

        int prev_seed = Random.seed;
        Random.seed = BattleSetupParam.seed * NowTurn * 10;
		float card_facter = GP.Instance.getBattleDropCardFacter(NowTurn,hit,blow,BattleSetupParam.now_drop_num) * 100.0f;
        card_facter *= (100.0f + BoostDropRate) * 0.01f;
        float now_random = Random.Range(0, 100);
        if (GP.isDebugFlag(GP.eDebugFlag.ForceBattleDrop))
        {
            card_facter = 1000f;
        }
        if (IsForceDropOne)
        {
            card_facter = 1000f;
            IsForceDropOne = false;
        }
        Debug.Log("drop facter : " + now_random + "<=" + card_facter);
		if (now_random <= card_facter)
		{
			int drop_id = BattleSetupParam.drop_list[BattleSetupParam.now_drop_num];
			BattleSetupParam.now_drop_num++;
			
			yield return StartCoroutine(dropItem(drop_id));
			
			Menu_BattleMain.setDropNum(BattleSetupParam.now_drop_num);
		}

        Random.seed = prev_seed;
	}

    /// <summary>
    /// Plays a small, medium or large card effect by rarity: N and N2 use Card_1, HN and HN2 use
    /// Card_2, and anything else uses Card_3. The coroutine waits for the animation to stop and
    /// then destroys the object.
    /// </summary>
    private IEnumerator dropItem(int drop_id)
    {
		Param.Card.CardData card = null;
		if (!GP.Instance.getCardData(drop_id, out card))
		{
			yield break;
		}

		Sound.Instance.playSE(Sound.eSERoot.SE032);

        GameObject obj = null;
		switch ((Param.Common.eRare)card.rarity)
		{
		case Param.Common.eRare.N:
		case Param.Common.eRare.N2:
			obj = Instantiate(this.drop_item_prefab_[BattleManager.eDropType.Card_1]) as GameObject;
			break;

		case Param.Common.eRare.HN:
		case Param.Common.eRare.HN2:
			obj = Instantiate(this.drop_item_prefab_[BattleManager.eDropType.Card_2]) as GameObject;
			break;

		default:
			obj = Instantiate(this.drop_item_prefab_[BattleManager.eDropType.Card_3]) as GameObject;
			break;
		}
		bindMenuRoot2D(obj);
		obj.animation.Play();

		while (obj.animation.isPlaying)
        {
            yield return 0;
        }

        Destroy(obj);
    }

	/// <summary>
	/// Debug-style forced skill use. For the player it runs only on the player's turn: input, menu
	/// updates and card movement are frozen, the skill is stacked on the first field card or on a
	/// placeholder card with id 1, and immediate skills are resolved before the previous state is
	/// restored. For the enemy the skill and combo flag are pushed to the front of the debug lists.
	/// </summary>
	public IEnumerator useSkillForce(bool is_player, int skill_id, bool is_combo)
	{
		if (is_player)
		{
			if ((this.NowTurnCtrl == this.Ctrls[BattleManager.eUser.Player]))
			{
				// 入力を止めて
				bool is_input_enable = Input.enable;
				Input.enable = false;

				bool prev_update = this.IsUpdateMainMenu;
				this.IsUpdateMainMenu = false;

				// テント固定
				this.Menu_BattleMain.setCardDragEnable(false);
				this.Menu_BattleMain.setCardStickEnable(false);

				// パラメータを作って
				BattleCharacterBase chara = this.Player;
				
				Param.User.UserCard card = new Param.User.UserCard();
				card.card_id = 1;

				this.NowFieldCard = new List<BattleCard>();
				foreach (Menu_BattleMain.CardParam itr in this.Menu_BattleMain.CardParams.Values)
				{
					this.NowFieldCard.Add(itr.card_point.card);
				}

				// カードがなかったら一応作る
				BattleCard.Info info = null;
				if (this.NowFieldCard.Count > 0)
				{
					info = this.NowFieldCard[0].NowInfo;
				}
				else
				{
					info = new BattleCard.Info(card,-1,0,this.Player.CardCompleteRateFactions);
				}

				// スキルの情報を詰む
				if (is_combo)
				{
					BattleSkillManager.stackCombo(skill_id,info,chara);
				}
				else
				{
					BattleSkillManager.stackSkill(skill_id,info,BattleSkillManager.eSkillKind.Action,chara);
				}

				yield return null;

				// 使用
				yield return StartCoroutine(BattleSkillManager.updateSkill(Param.Common.eSkillPhase.Immediate,true));
				
				// テント動かし始める
				this.Menu_BattleMain.setCardDragEnable(true);
				this.Menu_BattleMain.setCardStickEnable(true);
				
				this.IsUpdateMainMenu = prev_update;
				Input.enable = is_input_enable;
			}
		}
		else
		{
			if (this.DebugSkillStackList == null)
			{
				this.DebugSkillStackList = new List<int>();
			}

			if (this.DebugSkillIsComboList == null)
			{
				this.DebugSkillIsComboList = new List<bool>();
			}

			this.DebugSkillStackList.Insert(0,skill_id);
			this.DebugSkillIsComboList.Insert(0,is_combo);
		}
	}

	/// <summary>
	/// Buttons are ignored until IsOpenOKLogBoard is set or while a card is moving; only the log
	/// board button is handled, and only when the board is closed.
	/// </summary>
	private void onMainMenuButton(int btn)
	{
		if (!IsOpenOKLogBoard)
		{
			return;
		}

		if (this.Menu_BattleMain.isMovingCard())
		{
			return;
		}

		switch ((Menu_BattleMain.eBtn)btn)
		{
		case Menu_BattleMain.eBtn.LogBoard:
			if (!this.Menu_BattleMain.IsOpenLogBoard)
			{
				StartCoroutine(this.Menu_BattleMain.openLogBoard());
			}
			break;
		}
	}

	public void continueHeal()
	{
		this.Menu_BattleMain.setHPPlayer(this.Player.NowHP,this.Player.Param.user_hp_max,false);
		this.Menu_BattleMain.setSPPlayer(this.Player.SP,this.Player.MaxSP,false);
	}


	/// <summary>
	/// Revives the player after a continue: new numbers that avoid all previous ones, skill turns
	/// ended, and HP and SP raised by 99999. A save is forced at Player_Attack_Start, the field
	/// cards are removed, the player is set to go first and play restarts at TurnStart.
	/// </summary>
	public IEnumerator continueBattle()
	{
		BattleSetupParam.player_numbers = BattleManager.calcBattleRandomNumbers(BattleSetupParam.player_numbers);
		this.Player.fixHitField();
		updateNumberChangeTrunPlayer(true);

		Menu_BattleMain.setPlayerSelectNumber(BattleSetupParam.player_numbers);
		Menu_BattleMain.refleshCardParam();

        foreach (BattleCtrlBase ctrl in this.Ctrls.Values)
        {
            ctrl.Chara.SkillParam.allTurnEnd();
        }

		List<BattleCard.Info> targets = new List<BattleCard.Info>();
		foreach (Menu_BattleMain.CardParam itr in this.Menu_BattleMain.CardParams.Values)
		{
			if (itr.card_point.card != null)
			{
				targets.Add(itr.card_point.card.NowInfo);
			}
		}

		this.Player.addHP(99999);
		this.Player.addSP(99999);
		// Forced so that the dedupe rules in saveQuest can't keep an older save from before the
		// continue.
		this.saveQuest(eQuestSaveTiming.Player_Attack_Start,null,true);
		
		yield return StartCoroutine(Menu_BattleMain.deleteCards(targets, false));

		this.IsForceFirstOrder = true;
		this.PlayerOrder = eOrder.First;
		Sound.Instance.playSE(Sound.eSERoot.SE033);

        this.setActivePanel((int)ePanel.Revive, true);
		yield return StartCoroutine(Menu_Revive.play(BattleSetupParam.player_numbers));
        this.setActivePanel((int)ePanel.Revive, false);

		this.IsYoerDebugEnd = false;
		this.DebugEndCode = eEndCode.Idle;

		this.changeState((int)eState.TurnStart);
	}

	/// <summary>
	/// Replaces one side's controller with an AI and makes it the current turn controller; before
	/// the enemy is switched, createDummyNPC makes sure it has an NPC profile.
	/// </summary>
	public IEnumerator changeCtrlAI(BattleCharacterBase chara)
	{
		eUser user = eUser.Enemy;
		if (chara == this.Player)
		{
			user = eUser.Player;
		}
		else
		{
			this.createDummyNPC();
		}

		Destroy(this.Ctrls[user]);
		this.Ctrls[user] = BattleCtrlBase.attachCtrl<BattleCtrl_AI>(chara);
		Singleton<BattleManager>.Instance.NowTurnCtrl = this.Ctrls[user];

		yield return StartCoroutine((this.Ctrls[user] as BattleCtrl_AI).sync(true));
	}

	/// <summary>
	/// The player's branch records the enemy's log count, which saveQuest stores as
	/// change_number_log_num.
	/// </summary>
	public void updateNumberChangeTrunPlayer(bool is_player)
	{
		this.TickNumberChangeTrunPlayer = this.NowTurn;
		if (is_player)
		{
			this.NumberChangeNowEnemyLogCount = this.Enemy.Recode.hit_logs.Count;
		}
	}

	/// <summary>
	/// Both cut-in panels, and both hit-and-blow panels, share a single field, so the panel
	/// attached last is the one referenced.
	/// </summary>
	protected override void attachPanelComponent(int panel, bool isActive, GameObject panelObj)
	{
		switch ((ePanel)panel)
		{
		case ePanel.MainMenu:
			this.Menu_BattleMain = Libs.attachComponent<Menu_BattleMain>(panelObj);
			break;

		case ePanel.SkillCutin_Player:
		case ePanel.SkillCutin_Enemy:
			this.Menu_BattleCutin = Libs.attachComponent<Menu_BattleCutin>(panelObj);
			break;

		case ePanel.HitAndBlow_Player:
		case ePanel.HitAndBlow_Enemy:
			this.Menu_HitAndBlow = Libs.attachComponent<Menu_BattleHitAndBlow>(panelObj);
			break;

		case ePanel.SkillDialog:
			this.Menu_SkillDialog = Libs.attachComponent<Menu_BattleSkillDialog>(panelObj);
			break;

		case ePanel.ErrorDialog:
			this.Menu_ErrorDialog = Libs.attachComponent<Menu_DialogCheck>(panelObj);
			break;

		case ePanel.NumberSelect:
			this.Menu_NumberSelect = Libs.attachComponent<Menu_VSNumberSelect>(panelObj);
			break;

		case ePanel.OrderSelect:
			this.Menu_OrderSelect = Libs.attachComponent<Menu_VSOrderSelect>(panelObj);
			break;

		case ePanel.VSMain:
			this.Menu_VSMain = Libs.attachComponent<Menu_VSMain>(panelObj);
			break;

		// The VS background takes the setup texture when one is loaded; setup later fades this
		// panel out through its TweenAlpha children.
		case ePanel.VSBack:
			this.vs_back_tex_ = panelObj.GetComponentInChildren<UITexture>();
			if (BattleSetupParam.BG != null)
			{
				this.vs_back_tex_.mainTexture = BattleSetupParam.BG;
			}
			break;

		case ePanel.Back:
			if (BattleSetupParam.BG != null)
			{
				panelObj.GetComponentInChildren<UITexture>().mainTexture = BattleSetupParam.BG;
			}
			break;

		case ePanel.Continue:
			this.Menu_Continue = Libs.attachComponent<Menu_BattleContinue>(panelObj);
			break;

		case ePanel.Revive:
			this.Menu_Revive = Libs.attachComponent<Menu_BattleRevive>(panelObj);
			break;

		case ePanel.Num_Advice:
			this.Menu_NumAdvice = Libs.attachComponent<Menu_BattleNumAdvice>(panelObj);
			break;

		case ePanel.RaidBossComboProd:
			this.Menu_RaidBossComboProd = Libs.attachComponent<Menu_RaidBossComboProd>(panelObj);
			break;
		}
	}

	public IEnumerator playSkillEffectOneShot(int effect_id)
	{
		GameObject obj = getSkillEffect(effect_id);
		if (obj == null)
		{
			yield break;
		}

		yield return StartCoroutine(BattleSkillBase.playEffect(obj, null, false, null));
	}

	/// <summary>
	/// Produces a hint guess against the enemy's numbers from the player's log, excluding every
	/// digit that appeared in a guess scoring zero hits and zero blows.
	/// </summary>
	public BattleManager.BattleHitLog adviceEnemyNumbers()
	{
		int[] secretNumbers = this.Enemy.HitField.getSelectNumbers();

		List<int> invalidNumberList = createInvalidNumberList(this.Player.Recode);

		return thinkAI01(this.Player, secretNumbers, invalidNumberList);
	}

	/// <summary>
	/// Releases effects, card textures and the skill stack only while the application is playing,
	/// then drops field cards, controllers, characters and the setup's background texture in any
	/// case.
	/// </summary>
	public override void end()
	{
		base.end();

		if (UnityEngine.Application.isPlaying)
		{
			if (effects_ != null)
			{
				for (int i = 0; i < (int)eEffect.MAX; i++)
				{
					if (effects_[i] != null)
					{
						Effect.Destroy(effects_[i]);
						effects_[i] = null;
					}
				}
			}
			
			if (this.CardTextures != null)
			{
				List<int> keys = new List<int>();
				foreach (int key in this.CardTextures.Keys)
				{
					keys.Add(key);
				}

				for (int i = 0; i < keys.Count; i++)
				{
					this.CardTextures[keys[i]] = null;
				}

				this.CardTextures.Clear();
			}

			BattleSkillManager.clearStack();
		}
		
		if (this.NowFieldCard != null)
		{
			for (int i = 0; i < NowFieldCard.Count; i++)
			{
				if (NowFieldCard[i] != null)
				{
					Destroy(NowFieldCard[i].gameObject);
					NowFieldCard[i] = null;
				}
			}
			this.NowFieldCard.Clear();
		}

		this.ImmediatelyFastAttackLog = null;

		this.NowTurnCtrl = null;
		
		if (this.ActParam != null)
		{
			this.ActParam.attacker = null;
			this.ActParam.receiver = null;
			this.ActParam.field_data = null;
			this.ActParam = null;
		}

		this.Player = null;
		this.Enemy = null;

        if (Ctrls != null)
        {
            this.Ctrls.Clear();
            this.Ctrls = null;
        }

		if (BattleSetupParam != null)
		{
			BattleSetupParam.BG = null;
		}
	}

	/// <summary>
	/// Returns early when the existing controllers already belong to the current Player and Enemy.
	/// Otherwise it builds new ones: a local player against an AI for quest, ghost and raid modes,
	/// two AIs for Watching_AI, and a network controller for PvP.
	/// </summary>
	public void createCtrls()
    {
		if (Ctrls != null)
		{
            if (Ctrls[BattleManager.eUser.Player].Chara == Player &&
                Ctrls[BattleManager.eUser.Enemy].Chara == Enemy)
            {
			    return;
            }
		}

		EnemyUser = BattleSetupParam.enemy_user;

		this.Ctrls = new Dictionary<eUser, BattleCtrlBase>();

		BattleCtrl_AI ctrl = null;

		switch (BattleSetupParam.mode)
		{
		case eMode.VS_Quest:
			this.Ctrls.Add(eUser.Player, BattleCtrlBase.attachCtrl<BattleCtrl_Player>(this.Player));
			ctrl = BattleCtrlBase.attachCtrl<BattleCtrl_AI>(this.Enemy);
			this.Ctrls.Add(eUser.Enemy,ctrl);
			break;

		case eMode.Watching_AI:
			ctrl = BattleCtrlBase.attachCtrl<BattleCtrl_AI>(this.Player);
			this.Ctrls.Add(eUser.Player,ctrl);
			ctrl = BattleCtrlBase.attachCtrl<BattleCtrl_AI>(this.Enemy);
			this.Ctrls.Add(eUser.Enemy,ctrl);
			break;
		
		case eMode.FreeBattleGhost:
		case eMode.ColiseumGhost:
		case eMode.FriendBattleGhost:
			this.Ctrls.Add(eUser.Player, BattleCtrlBase.attachCtrl<BattleCtrl_Player>(this.Player));
			ctrl = BattleCtrlBase.attachCtrl<BattleCtrl_AI>(this.Enemy);
			this.Ctrls.Add(eUser.Enemy,ctrl);
			break;
		
		case eMode.FreeBattlePvP:
		case eMode.ColiseumPvP:
		case eMode.FriendBattlePvP:
			MatchingSystem.Instance.Init();
			this.Ctrls.Add(eUser.Player, BattleCtrlBase.attachCtrl<BattleCtrl_Player>(this.Player));
			this.Ctrls.Add(eUser.Enemy,  BattleCtrlBase.attachCtrl<BattleCtrl_NetworkPlayer>(this.Enemy));
			break;

        case eMode.Raidboss_Quest:
			this.Ctrls.Add(eUser.Player, BattleCtrlBase.attachCtrl<BattleCtrl_Player>(this.Player));
			ctrl = BattleCtrlBase.attachCtrl<BattleCtrl_AI>(this.Enemy);
			this.Ctrls.Add(eUser.Enemy,ctrl);
            break;
		}
	}

	/// <summary>
	/// Shared setup for fresh and resumed battles. The order matters: the menu is set up before the
	/// controllers, both hit fields are fixed before the raid logs score against them, and saved
	/// decks replace the current ones after textures are loaded and before setupMainMenu reads
	/// them.
	/// </summary>
	private IEnumerator setupCommon(BattleCharacterBase.BattleDeck player_deck, BattleCharacterBase.BattleDeck enemy_deck)
	{
		this.damage_popup_		    = new GameObject[2];
		this.heal_popup_			= new GameObject[2];
		this.damage_popup_[0]       = Resources.Load("Prefabs/Effects/2D/FX_DamNum_Player") as GameObject;
		this.damage_popup_[1]       = Resources.Load("Prefabs/Effects/2D/FX_DamNum_Enemy")  as GameObject;
		this.heal_popup_[0]			= Resources.Load("Prefabs/Effects/2D/FX_HealNum_Player") as GameObject;
		this.heal_popup_[1]			= Resources.Load("Prefabs/Effects/2D/FX_HealNum_Enemy") as GameObject;

		this.drop_item_prefab_ = new Dictionary<eDropType, GameObject>();
		this.drop_item_prefab_.Add(BattleManager.eDropType.Card_1, Resources.Load("Prefabs/Effects/2D/FX_Card_S") as GameObject);
		this.drop_item_prefab_.Add(BattleManager.eDropType.Card_2, Resources.Load("Prefabs/Effects/2D/FX_Card_M") as GameObject);
		this.drop_item_prefab_.Add(BattleManager.eDropType.Card_3, Resources.Load("Prefabs/Effects/2D/FX_Card_L") as GameObject);

        this.setActivePanel((int)ePanel.MainMenu, true);
        this.setActivePanel((int)ePanel.Back, true);
        this.setActivePanel((int)ePanel.MainMenuHUD, true);

		this.Menu_BattleMain.setHUDPanel(panels_[ (int)ePanel.MainMenuHUD ].panel);

		this.Menu_BattleMain.setup();

		this.createCtrls();

        this.IsCountTime = false;

		loadTextures();

		this.Player.fixHitField();
		this.Enemy.fixHitField();

		this.setupRaidbossLogs();

		if (player_deck != null)
		{
			this.Player.Deck = player_deck;
		}
		if (enemy_deck != null)
		{
			this.Enemy.Deck = enemy_deck;
		}

		setupMainMenu();

		if (BattleSetupParam.mode == BattleManager.eMode.VS_Quest
            || BattleSetupParam.mode == eMode.Raidboss_Quest)
        {
			// Quest and raid battles always overwrite hb_table_id, replacing any value from the
			// setup or the save.
			BattleSetupParam.hb_table_id = 800000;
        }

		yield return StartCoroutine(loadEffects());
	}

	/// <summary>
	/// Starts a fresh battle after setupVS: turn 0, no revealed digits, no drops, then setupCommon
	/// without saved decks. It waits for the opening animation and the background fades, hides the
	/// VS background and moves to Start.
	/// </summary>
	public System.Collections.IEnumerator setup()
	{
		NowTurn = 0;

		this.IsOpenEnemyNumbers = new bool[AppliConstants.BATTLE_NUMBER_DIGIT_NUM];
		for (int i = 0; i < this.IsOpenEnemyNumbers.Length; i++)
		{
			this.IsOpenEnemyNumbers[i] = false;
		}

		this.PlayerOrder = BattleSetupParam.player_order;

		BattleSetupParam.now_drop_num = 0;

		yield return StartCoroutine(setupCommon(null, null));

		yield return new WaitForSeconds(0.2f);

		// 背景のアニメーションを開始
		TweenAlpha[] tweens = vs_back_tex_.transform.parent.GetComponentsInChildren<TweenAlpha>();
		foreach (TweenAlpha tween in tweens)
		{
			tween.Reset();
			tween.enabled = true;
			tween.Play(true);
		}

		StartCoroutine(playRootAnim(eRootAnim.Battle_battle_prod_first));
		while (isPlayingRootAnim(eRootAnim.Battle_battle_prod_first))
		{
			yield return null;
		}
		foreach (TweenAlpha tween in tweens)
		{
			while (tween.enabled)
			{
				yield return null;
			}
		}

		this.setActivePanel((int)ePanel.VSBack,false);

		yield return null;

		changeState((int)eState.Start);
	}

	/// <summary>
	/// While the clock runs, only the current turn's character loses time. Once the game has an end
	/// code, the current controller is told to cancel.
	/// </summary>
	private void Update()
	{
		if (this.IsCountTime)
		{
			this.NowTurnCtrl.Chara.updateTime(Time.deltaTime);

			if (this.getGameEndCode() != eEndCode.Idle)
			{
				Singleton<BattleManager>.Instance.NowTurnCtrl.IsExecuteCancel = true;
			}
		}
	}

	/// <summary>
	/// Pushes both characters' HP, SP, time, names and levels into the main menu, along with guard
	/// walls when they are above 0 and any special enemy number text. It also subscribes
	/// onMainMenuButton on each call.
	/// </summary>
	private void setupMainMenu()
	{
		this.Menu_BattleMain.setHPPlayer(this.Player.NowHP, this.Player.Param.user_hp_max, true);
		this.Menu_BattleMain.setHPEnemy(this.Enemy.NowHP, this.Enemy.Param.user_hp_max, true);

		this.Menu_BattleMain.setSPPlayer(this.Player.SP, this.Player.MaxSP, true);
		this.Menu_BattleMain.setSPEnemy(this.Enemy.SP, this.Enemy.MaxSP, true);

		this.Menu_BattleMain.setTimeGaugePlayer(this.Player.NowTime, GP.Instance.BattleCommon.battle_time_max);
		this.Menu_BattleMain.setTimeGaugeEnemy(this.Enemy.NowTime, GP.Instance.BattleCommon.battle_time_max);
		this.Menu_BattleMain.setLeaderCardEnemy(this.EnemyUser.getDeckLeaderCard(0).card_id);

		this.Menu_BattleMain.setPlayerName(this.Player.Param.user_name);
		this.Menu_BattleMain.setPlayerLevel(this.Player.Param.user_level);
		this.Menu_BattleMain.setPlayerFaction((Param.Common.eFaction)this.Player.Param.user_faction);

		this.Menu_BattleMain.setEnemyName(this.Enemy.Param.user_name);
		this.Menu_BattleMain.setEnemyLevel(this.Enemy.Param.user_level);
		this.Menu_BattleMain.setEnemyFaction((Param.Common.eFaction)this.Enemy.Param.user_faction);

        this.Menu_BattleMain.setDropNum(BattleSetupParam.now_drop_num);

		this.Menu_BattleMain.setPlayerDeckNum(this.Player.Deck.now_deck.Count);

		this.Menu_BattleMain.setNowTurn(this.NowTurn);

		this.Menu_BattleMain.OnButtonCB += onMainMenuButton;

		if (this.Player.GuardHP > 0)
		{
			this.Menu_BattleMain.setGuardWallHPPlayer(this.Player.GuardHP);
			Singleton<BattleManager>.Instance.Menu_BattleMain.checkDeckSPTween(false);
		}
		if (this.Enemy.GuardHP > 0)
		{
			this.Menu_BattleMain.setGuardWallHPEnemy(this.Enemy.GuardHP);
			Singleton<BattleManager>.Instance.Menu_BattleMain.checkDeckSPTween(true);
		}

		if (this.EnemyNumberSPText != null && this.EnemyNumberSPText != string.Empty)
		{
			Menu_BattleMain.setEnemySelectNumberText(EnemyNumberSPText);
		}

		NGUILibs.updateAllWidgetNGUI(Menu_BattleMain.transform);
	}

	public IEnumerator openDeal()
    {   
		yield return StartCoroutine(this.Menu_BattleMain.openDeal(this.Player.Deck.now_hand_card.ToArray()));
    }

	/// <summary>
	/// Returns the other side's controller: the enemy's when the attacker is the player, and the
	/// player's otherwise.
	/// </summary>
	public BattleCtrlBase getRecever(BattleCtrlBase attacker)
	{
		if (attacker.Chara == this.Player)
		{
			return this.Ctrls[BattleManager.eUser.Enemy];
		}
		else
		{
			return this.Ctrls[BattleManager.eUser.Player];
		}
	}

	public BattleCharacterBase getReceverChara(BattleCharacterBase attacker)
	{
		if (attacker == this.Player)
		{
			return this.Ctrls[BattleManager.eUser.Enemy].Chara;
		}
		else
		{
			return this.Ctrls[BattleManager.eUser.Player].Chara;
		}
	}

	public IEnumerator startPreAttack()
	{

        yield break;
	}

	public IEnumerator endPreAttack()
	{
        this.Menu_BattleMain.turnEnd();
		this.IsUpdateMainMenu = false;
		this.Menu_BattleMain.setCardDragEnable(false);
		this.Menu_BattleMain.setFieldStickEnable(false);

		yield break;
	}

	public void startPlayerTurn()
    {
		NowDrawNum = 0;

        this.Menu_BattleMain.turnStart();
    }

	/// <summary>
	/// Seeds Random per turn so that both PvP peers draw the same values for the same acting
	/// character: the host halves the seed on the enemy's turn and the guest halves it on its own
	/// turn. Example: seed 1000 on turn 2 gives 3000, or 1500 when halved.
	/// </summary>
	public void setNowCharacterSeed(BattleCharacterBase now_turn_chara)
	{
		int seed = BattleSetupParam.seed * (this.NowTurn + 1);
		if (BattleSetupParam.is_your_host)
		{
			if (now_turn_chara == this.Enemy)
				seed = seed / 2;
		}
		else
		{
			if (now_turn_chara == this.Player)
				seed = seed / 2;
		}
	
		Random.seed = seed;
	}

    public IEnumerator deleteCards(List<BattleCard.Info> cards)
    {
        yield return StartCoroutine(this.Menu_BattleMain.deleteCards(cards,false));
	}

	/// <summary>
	/// Advances the turn counter shown in the menu and ends the turn for both sides' skills.
	/// </summary>
	public void turnEnd()
	{
		this.NowTurn++;

		this.Menu_BattleMain.setNowTurn(this.NowTurn);

        foreach(BattleCtrlBase ctrl in this.Ctrls.Values)
		{
			ctrl.Chara.SkillParam.allTurnEnd();
		}
    }

	/// <summary>
	/// Starts the turn for both sides' skills and hands the turn to a BattleTurnManager attached to
	/// this object.
	/// </summary>
	public void turnStart()
	{
		foreach(BattleCtrlBase ctrl in this.Ctrls.Values)
		{
			ctrl.Chara.SkillParam.allTurnStart();
		}
		
		BattleTurnManager ret_man = Libs.attachComponent<BattleTurnManager>(this.gameObject);
		StartCoroutine(ret_man.runTurn());
	}

	/// <summary>
	/// Writes the score into the current turn character's latest log, so that log must already
	/// exist (see addNewLog), and refreshes menu row 0.
	/// </summary>
	public void updateHitAndBlow(Menu_BattleMain.eLog logType,Calc.Battle.HitAndBlowParam hit_and_blow)
	{
		BattleManager.BattleHitLog log = this.NowTurnCtrl.Chara.Recode.hit_logs[this.NowTurnCtrl.Chara.Recode.hit_logs.Count - 1];
		log.hit = hit_and_blow.hit;
		log.blow = hit_and_blow.blow;

		this.Menu_BattleMain.updateLog(logType, 0, log, true);
	}
	
	public void addDropRate(float rate)
	{
		this.BoostDropRate += rate;
	}

	/// <summary>
	/// Returns a skill's effect value scaled by the character's skill-type boosts. The first boost
	/// argument is a 1-based index into array_e. Example: argument 2 selects array_e[1] = 50; a
	/// type boost of 20 gives 50 * 1.2 = 60, and a sub type of 0 leaves a factor of 1. Missing data
	/// or an index out of range returns 0, and results below 0 return 0.
	/// </summary>
	public float getActionSkillEfficValue(int skill_id,BattleCharacterBase chara)
	{
		Param.Skill.SkillData skill = null;
		Param.Skill.SkillEfficacyData effic = null;
		if (!GP.Instance.getActionSkill(skill_id,out skill))
		{
			return 0.0f;
		}

		if (!GP.Instance.getActionSkillEfficacy(skill.skill_efficacy,out effic))
		{
			return 0.0f;
		}

		if (effic.array_skill_eff_boost_arg == null)
		{
			return 0.0f;
		}

		if (effic.array_skill_eff_boost_arg.Length <= 0)
		{
			return 0.0f;
		}

		int effic_id = effic.array_skill_eff_boost_arg[0] - 1;
		if (effic_id < 0 || effic_id >= skill.array_e.Length)
		{
			Debug.Log("[skill data error!!] not input data  skill-id " + skill_id);
			return 0.0f;
		}

		float ret = skill.array_e[effic_id];

		float type_boost = skill.skill_type > 0 ? chara.SkillParam.BoostSkillType[skill.skill_type] * 0.01f + 1.0f : 1.0f;
		float sub_type_boost = skill.skill_type_sub > 0 ? chara.SkillParam.BoostSkillTypeSub[skill.skill_type_sub] * 0.01f + 1.0f : 1.0f;

		return Mathf.Max(0.0f,ret * type_boost * sub_type_boost);
	}

	/// <summary>
	/// TURN_MAX is the turn at which getGameEndCode settles the game by comparison.
	/// </summary>
	private const float TIME_MAX = 600.0f;
	private const int TURN_MAX = 99;
	/// <summary>
	/// Decides the outcome in priority order: a missing character, then the debug end code, then
	/// deaths (the player's death is checked first, so both dead means Lose), then at TURN_MAX
	/// higher HP, higher summed damage and finally a win for the player going Later. Idle means the
	/// battle continues.
	/// </summary>
	public eEndCode getGameEndCode()
	{
		if (this.Player == null)
		{
			return eEndCode.Lose;
		}

		if (this.Enemy == null)
		{
			return eEndCode.Win;
		}

		if (Singleton<BattleManager>.Instance.IsYoerDebugEnd)
		{
			switch (Singleton<BattleManager>.Instance.DebugEndCode)
			{
			case eEndCode.Win: return eEndCode.Win;
			case eEndCode.Lose: return eEndCode.Lose;
			}
		}
		else
		{
			// A debug end code received from the opponent describes their result, so it is
			// inverted here.
			switch (Singleton<BattleManager>.Instance.DebugEndCode)
			{
			case eEndCode.Win: return eEndCode.Lose;
			case eEndCode.Lose: return eEndCode.Win;
			}
		}
		
		if (Calc.Battle.isDead(Player.Param))
		{
			return eEndCode.Lose;
		}
		
		if (Calc.Battle.isDead(Enemy.Param))
		{
			return eEndCode.Win;
		}
		
		
		if (this.NowTurn >= BattleManager.TURN_MAX)
		{
			if (Player.NowHP > Enemy.NowHP)
			{
				return eEndCode.Win;
			}
			if (Player.NowHP < Enemy.NowHP)
			{
				return eEndCode.Lose;
			}

			if (Player.getSumDamage() > Enemy.getSumDamage())
			{
				return eEndCode.Win;
			}
			if (Player.getSumDamage() < Enemy.getSumDamage())
			{
				return eEndCode.Lose;
			}

			if (this.PlayerOrder == eOrder.Later)
			{
				return eEndCode.Win;
			}
			return eEndCode.Lose;
		}
		
		return eEndCode.Idle;
	}

	/// <summary>
	/// True only when the character's newest log scores a full hit and no earlier log did; the
	/// record must hold at least one log.
	/// </summary>
	public bool isNowFirstAttack(BattleCharacterBase Chara)
	{
		if (Chara == null)
		{
			return false;
		}

		if (Chara.Recode == null)
		{
			return false;
		}

		if (Chara.Recode.hit_logs == null)
		{
			return false;
		}

		BattleManager.BattleHitLog nowLog = Chara.Recode.hit_logs[ Chara.Recode.hit_logs.Count - 1 ];
		if (nowLog.hit >= AppliConstants.BATTLE_NUMBER_DIGIT_NUM)
		{
			foreach (BattleManager.BattleHitLog log in Chara.Recode.hit_logs)
			{
				if (nowLog == log)
				{
					continue;
				}
				if (log.hit >= AppliConstants.BATTLE_NUMBER_DIGIT_NUM)
				{
					return false;
				}
			}
			return true;
		}

		return false;
	}

	public bool IsLoadQuest;

    public bool IsImmediatelyFastAttackPlayer { get; set; }
    public BattleManager.BattleHitLog ImmediatelyFastAttackLog { get; private set; }

	/// <summary>
	/// Only Phase2 and Phase4 report a sub-step; every other phase gives 0, which saveQuest and
	/// sendResult treat as no tutorial.
	/// </summary>
	public static int getTutorialSubStep()
	{
		switch (Tutorial.TutorialManager.getNowMainPhase())
		{
		case Tutorial.eMainPhase.Phase2:
		case Tutorial.eMainPhase.Phase4:
			return Tutorial.TutorialManager.SubStep;
		}
		return 0;
	}

	/// <summary>
	/// Shows a 2D attack-start effect whose sprite depends on the bool in AttackStartEffectArg,
	/// waits for its tween to finish and destroys it; without the effect asset it returns at once.
	/// </summary>
	public IEnumerator playSkillEffect_0004()
	{
		BattleSkillEffectInfo info = loadSkillEffect(ResourcesPath.Prefabs.Battle.SkillEffectName(101) + "_2d");

		if (info == null)
		{
			yield break;
		}

		GameObject eff = Instantiate(info.gameObject) as GameObject;
		bindMenuRoot2D(eff);

		UISprite sprite = Libs.getChildComponent<UISprite>(eff.transform,"sprite");
		if ((bool)AttackStartEffectArg)
		{
			sprite.spriteName = "Skill_0101_00";
		}
		else
		{
			sprite.spriteName = "Skill_0101_01";
		}

		sprite.MakePixelPerfect();

		yield return null;

		UITweener tween = eff.GetComponent<UITweener>();
		while (tween.enabled)
		{
			yield return null;
		}

		Destroy(eff);
		eff = null;
	}

	/// <summary>
	/// Collects, without duplicates, every number from guesses that scored zero hits and zero
	/// blows.
	/// </summary>
	private List<int> createInvalidNumberList(BattleCharacterBase.ActionRecode recode)
	{
		List<int> invalidNumberList = new List<int>();
		if (recode.hit_logs.Count > 0)
		{
			for (int i = 0; i < recode.hit_logs.Count; i++)
			{
				if (recode.hit_logs[i].hit <= 0 && recode.hit_logs[i].blow <= 0)
				{
					BattleManager.BattleHitLog tmp = recode.hit_logs[i];
					for (int n = 0; n < tmp.numbers.Count; n++)
					{
						int num = tmp.numbers[n];
						if (invalidNumberList.Contains(num))
							continue;

						invalidNumberList.Add(num);
					}
				}
			}
		}
		
		return invalidNumberList;
	}

	/// <summary>
	/// Adds to hit and blow instead of resetting them, so callers pass zeros. Each code counts at
	/// most once, against the first equal answer. Example: codes [1,2,3] against answers [3,2,5]
	/// give hit 1 and blow 1. Returns true only when hit equals the digit count.
	/// </summary>
	public bool calcHitAndBlow(int[] codes, int[] answers, ref int hit, ref int blow)
	{
		for (int i = 0; i < codes.Length; ++i)
		{
			for (int ii = 0; ii < answers.Length; ++ii)
			{
				int answer = answers[ii];
				int code = codes[i];
				if (code == answer)
				{
					if (i == ii)
					{
						++hit;
					}
					else
					{
						++blow;
					}
					break;
				}
			}
		}
		
		return (hit == AppliConstants.BATTLE_NUMBER_DIGIT_NUM);
	}

	/// <summary>
	/// Builds a log holding the codes and their score against the answer.
	/// </summary>
	private BattleManager.BattleHitLog createHitLog(int[] codes, int[] answer)
	{
		BattleManager.BattleHitLog ret = new BattleHitLog();
		for (int i = 0; i < codes.Length; ++i)
		{
			ret.numbers.Add(codes[i]);
		}

		int hit = 0;
		int blow = 0;
		this.calcHitAndBlow(codes,answer,ref hit,ref blow);
		ret.hit = hit;
		ret.blow = blow;

		return ret;
	}

	/// <summary>
	/// Asks the HitAndBlow solver, over digits 0..9, for a guess based on every player log except
	/// the newest, then scores that guess against the real answer in a new log.
	/// </summary>
	private BattleManager.BattleHitLog thinkAI01(BattleCharacterBase player, int[] answers, List<int> invalidNumberList)
	{
		HitAndBlow num = new HitAndBlow(10, AppliConstants.BATTLE_NUMBER_DIGIT_NUM);
		BattleThinkManager.InputData input = new BattleThinkManager.InputData();
		input.invalidNumberList = invalidNumberList;
		input.attacker_action_recode = new BattleCharacterBase.ActionRecode();
		input.attacker_action_recode.hit_logs = new List<BattleHitLog>();
		for (int i = 0; i < player.Recode.hit_logs.Count - 1; i++)
		{
			input.attacker_action_recode.hit_logs.Add(player.Recode.hit_logs[i]);
		}

		int[] codes = num.answer(input);
		int hit = 0;
		int blow = 0;
		this.calcHitAndBlow(codes, answers, ref hit, ref blow);
		return createHitLog(codes, answers);
	}

    /// <summary>
    /// Raid history built by setupRaidbossLogs; updateLogs shows it after the player's own logs
    /// when it is not null.
    /// </summary>
    private List<BattleHitLog> raidboss_player_log_;
}
