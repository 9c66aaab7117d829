/*
 * Puts Poison on the opposing character for argument 0 plus one turns, at argument 1 percent of
 * that rival's user_hp_max. For example, 10 with a max HP of 2000 gives 200.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バトルスキル.
/// 火 毒付与（状態異常数値（毒、睡眠、など）は説明が適してなかったり、使われて無かったら撤廃する）.
/// </summary>
public class BattleSkill_ea_00008 : BattleSkillBase
{
	public BattleSkill_ea_00008()
	{

	}

	protected override IEnumerator action()
	{
		BattleCharacterBase rival = Singleton<BattleManager>.Instance.getReceverChara(Chara);

		int turn = (int)getArgValue(0) + 1;//ターン計算が１ずれる為
		rival.SkillParam.addCondition(BattleSkillParameter.eCondition.Poison, rival, getArgValue(1) * 0.01f * rival.Param.user_hp_max, turn);

		yield break;
	}

	protected override void setup()
	{
	}

	protected override void end() { }

}
