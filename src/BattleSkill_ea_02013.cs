/*
 * Gives both characters a buff that lowers the factor of skill type getArgValue(1). The amount,
 * getArgValue(…, 2), is computed separately for each target. It lasts getArgValue(0) turns, and
 * the first-turn character gets one more when the user went second.
 */
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// スキル威力減少
/// </summary>
public class BattleSkill_ea_02013 : BattleSkillBase
{

	override protected IEnumerator action()
	{
		addBuff(Singleton<BattleManager>.Instance.Player);
		addBuff(Singleton<BattleManager>.Instance.Enemy);
		yield break;
	}

	private void addBuff(BattleCharacterBase chara)
	{
		BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();

		//SkillParameterに保存する都合上、行動キャラクターによってボーナスに違いが出てしまうことはできない
		buff.rest_turn = (int)getArgValue(0);
		// Subtracts the target's own computed amount from that slot of its new buff.
		buff.boost_skilltype_facter[(int)getArgValue(1)] -= getArgValue(Effic, Skill, chara, 2);
		BattleCharacterBase first_turn_chara = Singleton<BattleManager>.Instance.getFirstTurnChara();
		if (Chara != first_turn_chara)
		{
			if (chara == first_turn_chara)
			{
				buff.rest_turn++;
			}
		}

		chara.SkillParam.addBuff(buff);
	}

	#region unity

	override protected void setup()
	{
	}

	override protected void end()
	{
	}

	#endregion
}
