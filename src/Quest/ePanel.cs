namespace Quest
{
	/// <summary>
	/// QuestState_AreaMap's names for QuestManager's panels, passed to setActivePanel as ints.
	/// </summary>
	public static class ePanel
	{
		public const int POINT				= (int)QuestManager.ePanel.AreaHUD;
		public const int QUESTINFO			= (int)QuestManager.ePanel.QuestInfo;
		public const int RAIDBOSS_QUESTINFO	= (int)QuestManager.ePanel.RaidbossQuestInfo;
	}
}
