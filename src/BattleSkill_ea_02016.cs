/*
 * Shows three numbers on the number advice menu. The player sees the enemy's numbers from
 * adviceEnemyNumbers, and the enemy's use shows "?" for each. onPlayStartEffect starts the menu
 * animation without waiting for it, so action polls IsPlaying to hold the skill until the menu
 * finishes.
 */
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// 数字を教えます
/// </summary>
public class BattleSkill_ea_02016 : BattleSkillBase
{

	override protected IEnumerator action()
	{
		while (Singleton<BattleManager>.Instance.Menu_NumAdvice.IsPlaying)
		{
			yield return null;
		}
	}

	#region unity

	override protected void setup()
	{
	}

	override protected void end()
	{
	}

	#region SKILLEFFECT イベント関連


	override protected IEnumerator onPlayStartEffect()
	{
		Menu_BattleNumAdvice.eAnim anim = Menu_BattleNumAdvice.eAnim.Enemy;
		string[] numbers = new string[3];
		if (Singleton<BattleManager>.Instance.Player == Chara)
		{
			// numbers has three entries, so ns must hold at most three. Any entries left unfilled
			// stay null.
			System.Collections.Generic.List<int> ns = Singleton<BattleManager>.Instance.adviceEnemyNumbers().numbers;
			for (int i=0;i< ns.Count; ++i)
			{
				numbers[i] = ns[i].ToString();
			}
			anim = Menu_BattleNumAdvice.eAnim.Player;
		}
		else
		{
			for(int i=0; i < 3; ++i)
			{
				numbers[i] = "?";
			}
			anim = Menu_BattleNumAdvice.eAnim.Enemy;
		}
		Singleton<BattleManager>.Instance.setActivePanel(17, true);
		// This is started, not yielded, so completion is tracked only through IsPlaying in action.
		StartCoroutine(Singleton<BattleManager>.Instance.Menu_NumAdvice.play(numbers, anim));
		yield break;
	}

	#endregion
	#endregion
}
