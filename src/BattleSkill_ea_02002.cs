/*
 * Restores SP when onHeal is called. action does not finish until heal has played its SP gain,
 * because it polls is_playing_damage_.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// パッシブ 与ダメージ時SP回復
/// </summary>
public class BattleSkill_ea_02002 : BattleSkillBase
{

	override protected IEnumerator action()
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
		yield return StartCoroutine(Chara.playProd_addSP(Calc.Battle.getHealSPValue(Chara, Skill, Effic)));
		is_playing_damage_ = false;
	}

	override protected void onHeal()
	{
        StartCoroutine(heal());
	}


	/// <summary>
	/// This starts true, so action keeps waiting even if onHeal has not run yet. It only ends after
	/// heal completes.
	/// </summary>
	bool is_playing_damage_ = true;

	#region unity

	override protected void setup()
	{
	}

	override protected void end()
	{
	}

	#endregion
}
