/*
 * Adds a one-turn buff to the using character that reserves one no-damage entry (an array holding
 * 1) and sets boost_atk straight to argument 0, with no offset.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バトルスキル.
/// 火 ダメージを全部なしにして、次回の攻撃力をアップ.
/// </summary>
public class BattleSkill_ea_00006 : BattleSkillBase
{
	public BattleSkill_ea_00006()
	{

	}

	protected override IEnumerator action()
	{
		BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();
		buff.rest_turn = 1;
		buff.not_damage_turn_of_reserve = new int[]{1};
		buff.boost_atk = getArgValue(0);
		Chara.SkillParam.addBuff(buff);

		yield break;
	}

	protected override void setup()
	{
	}

	protected override void end() { }

}
