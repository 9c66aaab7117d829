/*
 * Heals the character when onHeal fires, while action keeps the skill running until that heal is
 * done. action yields one frame, then waits on is_playing_damage_. That flag starts true and is
 * set false only at the end of heal, after the heal amount from Calc.Battle.getHealHPValue has
 * finished playing.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バトルスキル.
/// 水 火に与えたダメージの20％回復.
/// </summary>
public class BattleSkill_ea_01000 : BattleSkillBase
{
	bool is_playing_damage_ = true;

	public BattleSkill_ea_01000() : base()
	{

	}

	protected override IEnumerator action()
	{
		yield return null;

		while (is_playing_damage_)
		{
			yield return null;
		}
	}

	private IEnumerator heal()
	{
		is_playing_damage_ = true;

		int heal_hp = Calc.Battle.getHealHPValue(Card, Chara, Skill, Effic);
		yield return StartCoroutine(Chara.playProd_healHP(heal_hp));

		is_playing_damage_ = false;
	}

	protected override void onHeal()
	{
		StartCoroutine(heal());
	}

	protected override void setup()
	{
		
	}

	protected override void end() { }

}
