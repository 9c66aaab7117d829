/// <summary>
/// Older names of BattleManager's panels, states and end codes that some callers still use.
/// They are int constants where the callers pass them to setPanel, setActivePanel or
/// changeState without a cast.
/// </summary>
public partial class BattleManager
{
	// Panel names as Scene_Battle registers the prefabs.
	public static class ePanelType
	{
		public const int BASE				= (int)ePanel.MainMenu;
		public const int BG					= (int)ePanel.Back;
		public const int VS					= (int)ePanel.VSBack;
		public const int HUD				= (int)ePanel.MainMenuHUD;
		public const int BLOW_COUNTER_P		= (int)ePanel.HitAndBlow_Player;
		public const int BLOW_COUNTER_E		= (int)ePanel.HitAndBlow_Enemy;
		public const int SKILL_CUTIN_P		= (int)ePanel.SkillCutin_Player;
		public const int SKILL_CUTIN_E		= (int)ePanel.SkillCutin_Enemy;
		public const int CHECK				= (int)ePanel.ErrorDialog;
		public const int SKILL_NAME			= (int)ePanel.SkillDialog;
		public const int WIN				= (int)ePanel.WinProd;
		public const int LOSE				= (int)ePanel.LoseProd;
		public const int SELECT_NUMBER		= (int)ePanel.NumberSelect;
		public const int DECIDE				= (int)ePanel.VSMain;
		public const int SELECT_ORDER		= (int)ePanel.OrderSelect;
		public const int CONTINUE			= (int)ePanel.Continue;
		public const int REVIVE				= (int)ePanel.Revive;
		public const int ADVICE				= (int)ePanel.Num_Advice;
		public const int RAIDBATTLE_COMBO	= (int)ePanel.RaidBossComboProd;
	}

	// The skill cut-in panels as BattlePlayer and BattleEnemy name them.
	public static class eMenuType
	{
		public const int Cutin		= (int)ePanel.SkillCutin_Player;
		public const int CutinEnemy	= (int)ePanel.SkillCutin_Enemy;
	}

	/// <summary>
	/// The state each state moves on to, under the names the states use: number select leads to
	/// order select, order select (after the sync and loading) to the VS presentation, the start
	/// to the leader skill, the leader skill to the turn start, the turn start to the wait for the
	/// action choice (Attack), and that to the action.
	/// </summary>
	public static class BattleState
	{
		public const int OrderSelect	= (int)eState.OrderSelect;
		public const int NumberSelect	= (int)eState.VS;
		public const int BattleLoad		= (int)eState.LeaderSkill;
		public const int TurnStart		= (int)eState.TurnStart;
		public const int Action_Select	= (int)eState.Attack;
		public const int Action			= (int)eState.Action;
	}

	/// <summary>
	/// After a controller has chosen its move, the action state plays it out; BattleTurnManager
	/// waits on IsNowAction before the next controller's turn.
	/// </summary>
	public static class State
	{
		public const int TurnChange = (int)eState.Action;
	}

	// "No result yet", as BattleCtrlBase names it.
	public static class GameEndCode
	{
		public const eEndCode UNKOWN = eEndCode.Idle;
	}

	// BattleCtrl_Player passes the state enum itself.
	public StateBase changeState(eState state)
	{
		return changeState((int)state);
	}
}

/// <summary>
/// BattleTurnManager's names for the states that follow a turn: the next turn, the win or the loss.
/// </summary>
public static class eBtlState
{
	public const int RUN_TURN_FINISH	= (int)BattleManager.eState.TurnStart;
	public const int RUN_TURN_WIN		= (int)BattleManager.eState.Win;
	public const int RUN_TURN_LOSE		= (int)BattleManager.eState.Lose;
}

/// <summary>
/// BattleTurnManager's name for the order that acts first.
/// </summary>
public static class eNumber1or2
{
	public const BattleManager.eOrder Number1 = BattleManager.eOrder.First;
}
