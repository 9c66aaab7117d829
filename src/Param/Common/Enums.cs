namespace Param.Common {

	/// <summary>
	/// Factions. The player factions are 1 to 3 (user_faction is compared with 1, 2 and 3, and
	/// drawn with Random.Range(1, 4)); DamageGuardFacter holds 5 slots indexed by a card's
	/// faction, so the special faction is 4. SP and Bless are its two names.
	/// </summary>
	public enum eFaction
	{
		None = 0,
		Red = 1,
		Blue = 2,
		Green = 3,
		SP = 4,
		Bless = SP,
	}

	/// <summary>
	/// Deck types; the value is the user_deck_id of the deck. They count from 1 (CardState_Copy
	/// indexes user_deck with the value minus 1); the quest uses deck 1 and a friend battle the
	/// free battle deck 4. Menu_CardDeckTop loops 0 to MAX and skips None.
	/// </summary>
	public enum eDeckType
	{
		Invalid = -1,
		None = 0,
		Quest = 1,
		Coliseum = 2,
		ColiseumSP = 3,
		FreeBattle = 4,
		MAX,
	}

	/// <summary>
	/// Day effects (DayEffect.effect). DayMst.getArgs packs them into a bit mask, so they stay
	/// below 32.
	/// </summary>
	public enum eDayEffect
	{
		Combine = 1,
		Powerup,
		FreeBattleEther,
		FreeBattleExp,
		DropCard,
		DropLeaderCard,
		QuestEther,
		QuestExp,
	}

	/// <summary>
	/// Card menus that StaticUI.transitionCardMenu opens in the card scene.
	/// </summary>
	public enum eCardMenu
	{
		EditDeck,
		Combine,
		Sell,
		PowerUp,
		Instruction,
	}

	/// <summary>
	/// Item kinds (UserItem.item_type): the four MP bottles made from MP presents. MAX means no item;
	/// 0, backing out of the MP dialog, is none of them.
	/// </summary>
	public enum eItemType
	{
		MP1 = 1,
		MP2,
		MP3,
		MP4,
		MAX,
	}

	/// <summary>
	/// Damage kinds, indexes into BattleCharacterBase.Damages (2 slots). A normal attack is a card
	/// attack.
	/// </summary>
	public enum eDamage
	{
		Card = 0,
		Skill = 1,
		Normal = Card,
	}

	/// <summary>
	/// When a skill efficacy takes effect (SkillEfficacyData.skill_phase). Immediate is 9: when
	/// combos are stacked again on a resume, the members of phase 9 are left out, as they took
	/// effect when used.
	/// </summary>
	public enum eSkillPhase
	{
		StartBattle = 1,
		EndBattle,
		StartTurn,
		EndTurn,
		StartAttack,
		EndAttack,
		StartEnemyAttack,
		EndEnemyAttack,
		Immediate = 9,
	}

	/// <summary>
	/// Skill sub types (skill_type_sub), indexes into BattleSkillParameter.BoostSkillTypeSub (11
	/// slots).
	/// </summary>
	public enum eSkillTypeSub
	{
		Heal_HP = 1,
		Heal_SP,
		Heal_Condition,
		ProtectLost,
	}

	/// <summary>
	/// Network error handling (NetworkErrorData.error_type): 0 notice, 1 retry allowed, 2 retry
	/// forced, 3 return allowed, 4 return forced (the fallback). Invalid is the reset value.
	/// </summary>
	public enum eNetworkErrorType
	{
		Invalid = -1,
		SimpleDialog = 0,
		CancelOK_Stay = 1,
		CancelNG_ForceRetry = 2,
		CancelOK_GotoTitle = 3,
		CancelNG_GotoTitle = 4,
		SP = 5,
	}

	/// <summary>
	/// Coliseum types (coliseum_type); BattleSelectManager walks types 1 to 4.
	/// </summary>
	public enum eColiseumType
	{
		Leag_1 = 1,
		Leag_SP1 = 2,
	}

	/// <summary>
	/// Coliseum ticket types (ticket_type), one for each coliseum type.
	/// </summary>
	public enum eTicketType
	{
		Leag_1 = eColiseumType.Leag_1,
		Leag_SP1 = eColiseumType.Leag_SP1,
	}

	/// <summary>
	/// Contents of a coliseum result point (coliseum_result_point_content).
	/// </summary>
	public enum eColiseumPointType
	{
		Win = 1,
		Lose,
		GiantKilling,
		Wining,
		TurnUnder,
		TurnOver,
		NonActionSkill,
		SkillOver,
		SkillUnder,
		NonLeaderSkill,
		SkillDead,
		NonRecovary,
		HPOver,
		HPUnder,
		HitCount,
		BlowCount,
		TotalDamage,
		MaxDamage,
	}

	/// <summary>
	/// Whether a coliseum result point counts on a win or a loss.
	/// </summary>
	public enum eColiseumPointCategory
	{
		Win = 1,
		Lose,
	}

	/// <summary>
	/// State of the coliseum middle prize (is_middle_bonus); 0 means there is nothing to report.
	/// </summary>
	public enum eMiddlePrizeStateType
	{
		Invalid = 0,
		Success = 1,
	}

	/// <summary>
	/// What a coliseum middle prize is judged on (coliseum_bonus_judge_type).
	/// </summary>
	public enum eMiddlePrizeJudgeType
	{
		Winning = 1,
		Losing,
		Damage,
		TotalDamage,
		Rank,
		WinCount,
		LoseCount,
	}

	/// <summary>
	/// Battle result grades (ResultEvaluation.result_id). Menu_FreeBattleResult shows 1 to 6 with
	/// the objects 01_marvelous to 06_nicetry.
	/// </summary>
	public enum eBattleResultEvaluation
	{
		Marvelous = 1,
		Excellent,
		Great,
		Good,
		Fine,
		NiceTry,
	}

	/// <summary>
	/// Gacha kinds (GachaMst.gacha_type).
	/// </summary>
	public enum eGachaType
	{
		FreeSimple = 1,
		PaySimple,
		PayBox,
	}

	/// <summary>
	/// Rarities (card rarity): 1 to 12, two steps for each frame (ResourcesPath.CardFrame), the
	/// odd ones as CardListManager.eMatchRare.
	/// </summary>
	public enum eRare
	{
		N = 1,
		N2,
		HN,
		HN2,
		R,
		R2,
		HR,
		HR2,
		SR,
		SR2,
		LR,
		LR2,
	}

	/// <summary>
	/// Friend relation (UserFriend.status): following a follower makes the two mutual.
	/// </summary>
	public enum eFriendStatus
	{
		None = 0,
		Following = 1,
		Follower = 2,
		Mutual = Following | Follower,
	}

	/// <summary>
	/// How FriendManager.getSearchFriendData searches.
	/// </summary>
	public enum eFriendSearchType
	{
		Auto,
		Lv,
		UserName,
	}

	/// <summary>
	/// Area kinds (AreaData.area_type), in the order of QuestMapArea's animation clips 0 to 2.
	/// </summary>
	public enum eAreaType
	{
		Normal = 0,
		Event = 1,
		Special = 2,
	}

	/// <summary>
	/// Mission kinds (MissionData.mission_type): 1 to 16, the description being message
	/// 2499999 plus the type.
	/// </summary>
	public enum eMissionType
	{
		TutorialEnd = 1,
		AreaPointRelease,
		AreaPointClear,
		QuestBattlePlay,
		ColiseumBattlePlay,
		SpecialAndEventColiseumPlay,
		FreeBattlePlay,
		FriendAIBattlePlay,
		FriendBattlePlay,
		SumonCount,
		PowerUpCardCount,
		PowerUpMaxCardCount,
		LimitMaxCardCount,
		ReturnCardCount,
		SkillInitiationCount,
		CardListCompleteCount,
	}

	/// <summary>
	/// Prize kinds (present_type). A card is 1 (missions, raid bonuses and item codes compare
	/// with 1); an MP bottle is 4, the one kind whose present row has its own button label.
	/// </summary>
	public enum ePresentPrizeType
	{
		Card = 1,
		Crystal = 2,
		Ether = 3,
		MP = 4,
		Jewel = 5,
		Medal = 6,
	}

	/// <summary>
	/// How a present was got (present_text_type), 1 to 16; the code names none of them.
	/// </summary>
	public enum ePresentTextType
	{
	}
}
