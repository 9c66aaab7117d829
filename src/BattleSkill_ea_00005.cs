/*
 * Adds a one-turn buff that stores argument 1 in next_turn_boost_atk, then uses argument 0 either
 * to reserve a no-damage turn or to set boost_atk.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バトルスキル.
/// 火 ダメージを全部なしにして、次回の攻撃力をアップ.
/// </summary>
public class BattleSkill_ea_00005 : BattleSkillBase
{
	public BattleSkill_ea_00005()
	{

	}

	protected override IEnumerator action()
	{
		BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();
		buff.rest_turn = 1;
		buff.next_turn_boost_atk = getArgValue(1);
		if (getArgValue(0) <= 0.0f)
		{
			buff.not_damage_turn_of_reserve = new int[1];//一つの場合は、攻撃力増加させない。仕様変更のため
		}
		else
		{
			// Argument 0 is read against 100, so 150 gives boost_atk 50 and 80 gives -30.
			buff.boost_atk = getArgValue(0) - 100.0f;
		}
		Chara.SkillParam.addBuff(buff);

		yield break;
	}

	protected override void setup()
	{
	}

	protected override void end() { }

}
