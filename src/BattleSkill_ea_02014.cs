/*
 * Gives both characters a buff that raises the boost_skilltype_facter_sub slot for skill type
 * getArgValue(1). The amount, getArgValue(…, 2), is computed separately for each target. It lasts
 * getArgValue(0) turns, and the first-turn character gets one more when the user went second.
 */
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// スキル補助威力増加
/// </summary>
public class BattleSkill_ea_02014 : BattleSkillBase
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
		buff.boost_skilltype_facter_sub[(int)getArgValue(1)] += getArgValue(Effic, Skill, chara, 2);
		BattleCharacterBase first_turn_chara = Singleton<BattleManager>.Instance.getFirstTurnChara();
		// For example, with an argument of 1 and the enemy using it after the player started: the
		// player's buff lasts 2 turns and the enemy's 1.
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
