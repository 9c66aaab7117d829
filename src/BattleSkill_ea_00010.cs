/*
 * Adds a one-turn attack boost that grows as HP falls: boost_atk is argument 0 times one minus the
 * MMath.facter value of NowHP over the range 0 to user_hp_max.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バトルスキル.
/// 火 キャラのHPが少ないほど火の与ダメージアップ.
/// </summary>
public class BattleSkill_ea_00010 : BattleSkillBase
{
	public BattleSkill_ea_00010()
	{

	}

	protected override IEnumerator action()
	{
		BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();
		buff.rest_turn = 1;
		buff.boost_atk = (1f - MMath.facter(0.0f, Chara.Param.user_hp_max, Chara.NowHP)) * getArgValue(0);
		Chara.SkillParam.addBuff(buff);

		yield break;
	}

	protected override void setup()
	{
	}

	protected override void end() { }

}
