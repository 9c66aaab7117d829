/*
 * Direct-impact skill whose damage is the card's attack from calcCardParam, scaled by the card's
 * atk_facter and by argument 0 as a percentage.
 */
using UnityEngine;

/// <summary>
/// バトルスキル.
/// 火 火のカードのみで攻撃をするとき、火の攻撃力ダメージ増加.
/// </summary>
public class BattleSkill_ea_00003 : BattleSkill_simple_directimpact
{
	public BattleSkill_ea_00003() : base()
	{

	}

	/// <summary>
	/// ダメージを計算する.
	/// </summary>
	protected override float calcDamage()
	{
		float added_atk_value = 0.0f;

		Param.Card.CardData card_data = GP.Instance.calcCardParam(
			Card.card_id, Card.user_card.lv, Chara.CardCompleteRateFactions);

		// For example, attack 500, atk_facter 1.0 and argument 30 give 500 × 1.0 × 30 × 0.01 =
		// 150.
		added_atk_value = card_data.atk * Card.atk_facter * getArgValue(0) * 0.01f;

		return added_atk_value;
	}
}
