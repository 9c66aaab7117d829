/*
 * Starts a turn: saves the quest start outside the tutorial, runs BattleManager.turnStart and
 * moves on to Action_Select without yielding a frame.
 */
using UnityEngine;
using System.Collections;
using Param.Common;
using System.Collections.Generic;
using Param.Matching;

/// <summary>
/// ターン開始.
/// </summary>
public class BattleState_TurnStart : StateBase
{
	/// <summary>
	/// アクション開始.
	/// </summary>
	/// <returns>コルーチン用.</returns>
	protected override IEnumerator stateAction()
	{
		if(BattleManager.getTutorialSubStep() == 0) {
			ACSaveDataUtil.saveStartQuest();
		}
		
		//ターン開始処理
		Singleton<BattleManager>.Instance.turnStart();
		
		//次の行動選択でステート選択
		Singleton<BattleManager>.Instance.changeState(BattleManager.BattleState.Action_Select);
		yield break;
	}

	/// <summary>
	/// アクション終了.
	/// </summary>
	protected override void endAction()
	{
	}
}
