/*
 * Removes Poison from the using character's own skill parameters; no buff is added.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バトルスキル.
/// 水 毒状態を解除.
/// </summary>
public class BattleSkill_ea_01004 : BattleSkillBase
{
	public BattleSkill_ea_01004()
	{

	}

	protected override IEnumerator action()
	{
		Chara.SkillParam.removeCondition(BattleSkillParameter.eCondition.Poison);

		yield break;
	}

	protected override void setup()
	{
	}

	protected override void end() { }

}
