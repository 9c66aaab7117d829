namespace Param.Common {

	/// <summary>
	/// The battle end as BattleState_Action compares it with BattleManager.getGameEndCode().
	/// </summary>
	public static class eBattleEnd
	{
		public const BattleManager.eEndCode None = BattleManager.eEndCode.Idle;
	}
}
