using UnityEngine;
using System.Collections;
using STRUCT;

/// <summary>
/// 戦闘シーン:結果.
/// </summary>
public class BattleState_Result : StateBase
{   
	/// <summary>
	/// アクション開始.
	/// </summary>
	/// <returns>コルーチン用.</returns>
	protected override IEnumerator stateAction()
	{
		// This state does nothing; the result flow is run elsewhere.
		yield break;
	}

	/// <summary>
	/// アクション終了.
	/// </summary>
	protected override void endAction()
	{
	}
}
