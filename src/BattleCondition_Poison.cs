/*
 * At attack end, plays a one-shot skill effect chosen by whether the owner is the player, then
 * deals the condition's Value to the owner as skill damage through playProd_damage.
 */
using Param.Common;

public class BattleCondition_Poison : BattleSkillParameter.Condition
{
	public override System.Collections.IEnumerator attackEnd(BattleCharacterBase owner)
	{
		int eff_id = (owner == BattleManager.Instance.Player) ? 36 : 37;
		
		//スキルエフェクトを再生
		yield return CoroutinePlayer.Instance.StartCoroutine(
			BattleManager.Instance.playSkillEffectOneShot(
				eff_id)
		);
		
		//スキルダメージの演出を再生
		yield return CoroutinePlayer.Instance.StartCoroutine(
			owner.playProd_damage(
				(int)Value,
				eDamage.Skill)
		);
	}
}
