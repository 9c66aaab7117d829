/*
 * Adds a one-turn buff that sets first_hit3_damage and not_hit3_damage from arguments 0 and 1 as
 * percentages. It also registers playSkillEffect_0004 as the battle manager's attack-start effect.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バトルスキル.
/// 水 水のカードのみの攻撃（一回目：二回目：追撃で攻撃力割合変更）.
/// </summary>
public class BattleSkill_ea_00004 : BattleSkillBase
{
	public BattleSkill_ea_00004()
	{

	}

	protected override IEnumerator action()
	{
		BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();
		buff.rest_turn = 1;
		buff.first_hit3_damage = getArgValue(0)*0.01f;
		buff.not_hit3_damage = getArgValue(1)*0.01f;
		Chara.SkillParam.addBuff(buff);

		//開幕エフェクトを登録する
		Singleton<BattleManager>.Instance.AttackStartEffect = Singleton<BattleManager>.Instance.playSkillEffect_0004;
		// The effect's argument is whether this character is making the first attack, read at the
		// moment the skill runs.
		Singleton<BattleManager>.Instance.AttackStartEffectArg = Singleton<BattleManager>.Instance.isNowFirstAttack(this.Chara);

		yield break;
	}

	public override bool isDestroyStackOK()
	{
		// Stack removal is allowed once ProgressTurn reaches 1, which matches the buff's single
		// turn.
		return ProgressTurn >= 1;
	}
	
	protected override void setup()
	{

	}

	protected override void end() { }
}
