/*
 * Adds argument 0 percent of the card's calcCardParam HP, rounded up, to the current GuardHP. For
 * example, GuardHP 100, HP 450 and argument 20 give 100 + 90 = 190. It then calls
 * checkDeckSPTween, flagged by whether the user is the enemy.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// バトルスキル.
/// 水 防御壁を張る（累積可）.
/// </summary>
public class BattleSkill_ea_01001 : BattleSkillBase
{
	public BattleSkill_ea_01001()
	{

	}

	protected override IEnumerator action()
	{
		int now_card_hp = GP.Instance.calcCardParam(Card.card_id, Card.user_card.lv, Chara.CardCompleteRateFactions).hp;
		yield return StartCoroutine(Chara.playProd_setGuardHP(Chara.GuardHP + Mathf.CeilToInt(getArgValue(0) * now_card_hp * 0.01f)));

		Singleton<BattleManager>.Instance.Menu_BattleMain.checkDeckSPTween(Chara == Singleton<BattleManager>.Instance.Enemy);
	}

	protected override void setup()
	{
		
	}

	protected override void end() { }

}
