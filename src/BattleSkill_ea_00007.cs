/*
 * Adds a one-turn buff whose boost_atk is argument 0 times the character's PrevSP. For example,
 * argument 2 with PrevSP 5 gives 10.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バトルスキル.
/// 火 MPをすべて使用して、MPの値分ダメージアップ.
/// </summary>
public class BattleSkill_ea_00007 : BattleSkillBase
{
	public BattleSkill_ea_00007()
	{

	}

	protected override IEnumerator action()
	{
		BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();
		buff.rest_turn = 1;
		buff.boost_atk = getArgValue(0) * Chara.PrevSP;
		Chara.SkillParam.addBuff(buff);

		yield break;
	}

	protected override void setup()
	{
	}

	protected override void end() { }

}
