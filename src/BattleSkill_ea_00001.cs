/*
 * Adds a buff to the using character that lasts argument 0 turns and sets the attack boost for the
 * faction slot indexed by argument 1 to argument 2.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バトルスキル.
/// 火 攻撃力アップ (味方 or 敵）.
/// </summary>
public class BattleSkill_ea_00001 : BattleSkillBase
{
	public BattleSkill_ea_00001()
	{

	}

	protected override IEnumerator action()
	{
		BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();
		buff.rest_turn = (int)getArgValue(0);
		buff.boost_atk_faction[(int)getArgValue(1)] = getArgValue(2);
		Chara.SkillParam.addBuff(buff);

		yield break;
	}

	protected override void setup()
	{
		
	}

	protected override void end() { }

}
