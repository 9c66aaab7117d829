/*
 * The skill does its work in the damage and heal callbacks, not in action. onDamage computes
 * argument 0 percent of the card's scaled attack, rounds it up, stores it in damage_ and plays it
 * on the rival. onHeal then heals argument 1 percent of that stored value, rounded up. Because
 * damage_ is shared between them, onDamage has to run before onHeal, or the heal uses 0.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バトルスキル.
/// 火 ダメージの20％敵に与え、与えたダメージの半分回復
/// </summary>
public class BattleSkill_ea_00012 : BattleSkillBase
{
	private int damage_ = 0;

	public BattleSkill_ea_00012() : base()
	{

	}

	protected override IEnumerator action()
	{
		yield break;
	}

	protected override void setup()
	{

	}

	protected override void end()
	{

	}

	// ダメージSEが再生されてから、ダメージが反映され終わるまで	
	protected override void onDamage()
	{
		base.onDamage();

		Param.Card.CardData card_data = GP.Instance.calcCardParam(Card.card_id, Card.user_card.lv, Chara.CardCompleteRateFactions);
		damage_ = Mathf.CeilToInt(card_data.atk * Card.atk_facter * (getArgValue(0) * 0.01f));

		BattleCtrlBase rival = Singleton<BattleManager>.Instance.getRecever(Chara.Ctrl);
		StartCoroutine(rival.Chara.playProd_damage(damage_, Param.Common.eDamage.Skill));
	}

	 //回復SEが再生されてから、回復が反映され終わるまで
	protected override void onHeal()
	{
		base.onHeal();
 
		StartCoroutine(heal());
	}

	private IEnumerator heal()
	{
		int heal_hp = Mathf.CeilToInt( damage_ * ( getArgValue(1) * 0.01f ) );
		yield return StartCoroutine(Chara.playProd_healHP(heal_hp));
	}
}
