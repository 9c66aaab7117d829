/*
 * Gives both characters a buff that raises the factor of skill type getArgValue(1). The amount,
 * getArgValue(…, 2), is computed separately for each receiving character.
 */
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// スキル威力増加
/// </summary>
public class BattleSkill_ea_02009 : BattleSkillBase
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
		// Each target gets its own computed amount added to its own new buff.
		buff.boost_skilltype_facter[(int)getArgValue(1)] += getArgValue(Effic, Skill, chara, 2);
		BattleCharacterBase first_turn_chara = Singleton<BattleManager>.Instance.getFirstTurnChara();
		// The extra turn is given only when the user went second and the target went first. For
		// example, with an argument of 2, the enemy using it, and the player having started, the
		// player's buff lasts 3 turns and the enemy's lasts 2.
		if( Chara != first_turn_chara)
		{
			if (chara == first_turn_chara) {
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
