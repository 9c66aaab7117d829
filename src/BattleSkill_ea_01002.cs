/*
 * Adds a damage_guard buff of argument 0 that lasts one turn. When this character is not
 * getFirstTurnChara() it lasts two turns, so both movers keep it through their own turn.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バトルスキル.
/// 水 自分のターン終了時まで受けるダメージを軽減.
/// </summary>
public class BattleSkill_ea_01002 : BattleSkillBase
{
	public BattleSkill_ea_01002()
	{

	}

	protected override IEnumerator action()
	{
		BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();
		buff.rest_turn = 1;
		if (Chara != Singleton<BattleManager>.Instance.getFirstTurnChara())
		{
			buff.rest_turn++;
		}
		buff.damage_guard = getArgValue(0);
		Chara.SkillParam.addBuff(buff);

		yield break;
	}

	protected override void setup()
	{
	}

	protected override void end() { }

}
