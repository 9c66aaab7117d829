/*
 * Holds the battle in this state, after a one-frame skip, polling each frame until BattleManager
 * no longer reports a character thinking, then switches to Action.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// アタック.
/// </summary>
public class BattleState_Attack : StateBase
{
	/// <summary>
	/// アクション開始.
	/// </summary>
	/// <returns>コルーチン用.</returns>
	protected override IEnumerator stateAction()
	{
		yield return null;
		
		while(Singleton<BattleManager>.Instance.IsThinkingCharacter) {
			yield return null;
		}
		
		Singleton<BattleManager>.Instance.changeState(BattleManager.BattleState.Action);
	}

	/// <summary>
	/// アクション終了.
	/// </summary>
	protected override void endAction()
	{
	}
}
