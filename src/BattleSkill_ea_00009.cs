/*
 * Direct-impact skill whose damage is a random float between argument 0 and argument 1.
 */
using UnityEngine;
using System;

/// <summary>
/// バトルスキル.
/// 火 ランダムダメージ.
/// </summary>
public class BattleSkill_ea_00009 : BattleSkill_simple_directimpact
{
	public BattleSkill_ea_00009() : base()
	{
		
	}
	
	/// <summary>
	/// ダメージを計算する.
	/// </summary>
	protected override float calcDamage()
	{
		// This runs before Random.Range so that the draw follows the seed state the battle manager
		// sets for this character.
		Singleton<BattleManager>.Instance.setNowCharacterSeed(Chara);
		float random_num = UnityEngine.Random.Range(getArgValue(0), getArgValue(1));
		return random_num;
	}
}
