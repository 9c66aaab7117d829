namespace Tutorial {

	/// <summary>
	/// Main tutorial phases (user_tutorial[0].tutorial_step). The values are consecutive
	/// (getNextMainPhase adds 1): 0 before the user entry, 2 once the faction is set, 3 for the
	/// first quest, 8 when the deck is saved in Phase7, and 9 or more is cleared.
	/// </summary>
	public enum eMainPhase
	{
		Non = 0,
		Phase0,
		Phase1,
		Phase2,
		Phase3,
		Phase4,
		Phase5,
		Phase6,
		Phase7,
		End,
		// The same values under other names: None is "no tutorial yet", PHASE_ENTRY the first
		// phase after the user entry.
		None = Non,
		PHASE_ENTRY = Phase0,
	}

	/// <summary>
	/// One-shot tutorials shown the first time a scene is opened; the value is the index saved in
	/// LocalSaveData. MAX means none.
	/// </summary>
	public enum eOneShot
	{
		ChangeLeaderCard,
		Combine,
		SkillInstruction,
		Sale,
		Mission,
		UnitList,
		Friend,
		CrystalShop,
		MAX,
	}

	/// <summary>
	/// Kinds of tutorial overlay that TutorialManager.addTutorialMenu puts on a button.
	/// </summary>
	public enum eAnim
	{
		AnimTouch,
		AnimDrug,
		AnimLong,
		AnimCursor,
		AnimNumberSelect,
		AnimBattleSelect,
		Skip,
	}

	/// <summary>
	/// Fixed places of tutorial overlays (TutorialManager.getTutorialMenuPos).
	/// </summary>
	public enum eTutorialMenuPos
	{
		QuastArea,
		DialogBack,
		DialogDecide,
		HaveCard,
		EditMember,
		Decide,
		CardBig,
		GachaBunner,
		OneGachaBtn,
	}
}
