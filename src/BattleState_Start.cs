using UnityEngine;
using System.Collections;

/// <summary>
/// 戦闘シーン:初期化.
/// </summary>
public class BattleState_Start : StateBase
{
	/// <summary>
	/// アクション開始.
	/// </summary>
	/// <returns>コルーチン用.</returns>
	protected override IEnumerator stateAction()
	{
		// Short opening delay before the battle loads.
		yield return null;
		
		//適当に演出入れておく
		yield return new WaitForSeconds(0.5f);

		//ステート遷移
		Singleton<BattleManager>.Instance.changeState(BattleManager.BattleState.BattleLoad);
	}

	/// <summary>
	/// アクション終了.
	/// </summary>
	protected override void endAction()
	{
	}
}
