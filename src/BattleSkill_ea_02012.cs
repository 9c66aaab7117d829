/*
 * Gives the user a one-turn buff. It sets damage_guard_facter at index getArgValue(0) to
 * getArgValue(1), replacing the value rather than adding to it.
 */
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// 次のターンダメージ減少
/// </summary>
public class BattleSkill_ea_02012 : BattleSkillBase
{

	override protected IEnumerator action()
	{
		BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();
		buff.rest_turn = 1;
		buff.damage_guard_facter[(int)getArgValue(0)] = getArgValue(1);
		Chara.SkillParam.addBuff(buff);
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
