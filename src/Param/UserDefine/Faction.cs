namespace Param.UserDefine
{
	/// <summary>
	/// QuestMap's name for the player factions; the same values as Param.Common.eFaction.
	/// </summary>
	public static class Faction
	{
		public const Param.Common.eFaction Red		= Param.Common.eFaction.Red;
		public const Param.Common.eFaction Blue		= Param.Common.eFaction.Blue;
		public const Param.Common.eFaction Green	= Param.Common.eFaction.Green;
	}
}
