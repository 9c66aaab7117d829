/*
 * Sets the opponent's guard HP to 0 and waits for that production. It then calls checkDeckSPTween,
 * passing true when the enemy was the user.
 */
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// ダメージなしまでガード
/// </summary>
public class BattleSkill_ea_02010 : BattleSkillBase
{

	override protected IEnumerator action()
	{
		BattleCharacterBase recever_character = Singleton<BattleManager>.Instance.getReceverChara(Chara);

		yield return StartCoroutine(recever_character.playProd_setGuardHP(0));
		Singleton<BattleManager>.Instance.Menu_BattleMain.checkDeckSPTween(Chara == Singleton<BattleManager>.Instance.Enemy);
		yield break;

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
