using UnityEngine;

/// <summary>
/// バトルスキル.
/// 火 固定ダメージ.
/// </summary>
public class BattleSkill_ea_00011 : BattleSkill_simple_directimpact
{
	public BattleSkill_ea_00011() : base()
	{

	}

	/// <summary>
	/// ダメージを計算する.
	/// </summary>
	protected override float calcDamage()
	{
		// Arg0 is the fixed damage.
		return getArgValue(0);
	}
}
