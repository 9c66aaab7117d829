/*
 * Raises the battle drop rate by getArgValue(0), but only when the player uses the skill. An enemy
 * use changes nothing.
 */
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// ドロップしやすくする
/// </summary>
public class BattleSkill_ea_02006 : BattleSkillBase
{
	
	override protected IEnumerator action()
	{
		if (Chara == Singleton<BattleManager>.Instance.Player)
		{
			Singleton<BattleManager>.Instance.addDropRate(getArgValue(0));
		}
		yield break;
	}



	#region unity

	override protected void setup()
	{
	}

	override protected void end()
	{
	}

	#endregion
}
