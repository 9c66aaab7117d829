/*
 * Adds a buff to the using character that lasts argument 0 turns and raises its general boost_atk
 * by argument 1; this code does no card or faction check.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バトルスキル.
/// 火 敵に火のカード以外での攻撃時、ダメージ増加。
/// </summary>
public class BattleSkill_ea_00002 : BattleSkillBase
{
	public BattleSkill_ea_00002()
	{

	}

	protected override IEnumerator action()
	{
		BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();
		buff.rest_turn = (int)getArgValue(0);
		buff.boost_atk += getArgValue(1);
		Chara.SkillParam.addBuff(buff);
		
		yield break;
	}

	protected override void setup()
	{
		
	}

	protected override void end() { }

}
