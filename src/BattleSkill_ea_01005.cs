/*
 * Adds a buff with is_guard_hit and is_guard_blow set, lasting argument 0 turns, plus one when
 * this character is not getFirstTurnChara(). So argument 1 gives 2 turns for the second mover.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バトルスキル.
/// 水 次に受けるダメージを無効化.
/// </summary>
public class BattleSkill_ea_01005 : BattleSkillBase
{
	public BattleSkill_ea_01005()
	{

	}

	protected override IEnumerator action()
	{
		BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();
		buff.rest_turn = (int)getArgValue(0);
		if (Chara != Singleton<BattleManager>.Instance.getFirstTurnChara())
		{
			buff.rest_turn++;
		}
		buff.is_guard_hit = true;
		buff.is_guard_blow = true;
		Chara.SkillParam.addBuff(buff);

		yield break;
	}

	protected override void setup()
	{
	}

	protected override void end() { }

}
