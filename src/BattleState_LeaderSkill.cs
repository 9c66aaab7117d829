/*
 * Applies leterHandicap to whichever character moves second. When that is the player outside the
 * tutorial, a random number absent from the enemy's selected numbers is marked no-hit-no-blow,
 * then the state moves to TurnStart.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// リーダースキル.
/// </summary>
public class BattleState_LeaderSkill : StateBase
{
	/// <summary>
	/// アクション開始.
	/// </summary>
	/// <returns>コルーチン用.</returns>
	protected override IEnumerator stateAction()
	{
		yield return null;

		BattleCharacterBase user = null;
		if(Singleton<BattleManager>.Instance.PlayerOrder == BattleManager.eOrder.First) {
			user = Singleton<BattleManager>.Instance.Enemy;
		}
		else {
			user = Singleton<BattleManager>.Instance.Player;
		}

		user.leterHandicap();

		if(BattleManager.getTutorialSubStep() <= 0 && user == Singleton<BattleManager>.Instance.Player) {
			int search_number = 0;
			int[] numbers = Singleton<BattleManager>.Instance.Enemy.HitField.getSelectNumbers();
			bool is_search_end = false;
			while(!is_search_end) {
				// Draws from 0 up to but not including BATTLE_FIELD_POINT_NUM, one draw per frame,
				// until a value not in the enemy's selected numbers turns up.
				int now = UnityEngine.Random.Range(0, AppliConstants.BATTLE_FIELD_POINT_NUM);

				bool is_exists = false;
				for(int i=0; i<numbers.Length; ++i) {
					if(numbers[i] == now) {
						is_exists = true;
						break;
					}
				}

				if(!is_exists) {
					search_number = now;
					is_search_end = true;
				}

				yield return null;
			}
			Singleton<BattleManager>.Instance.setFieldNoHitNoBlow(search_number);
		}

		Singleton<BattleManager>.Instance.changeState(BattleManager.BattleState.TurnStart);
	}

	/// <summary>
	/// アクション終了.
	/// </summary>
	protected override void endAction()
	{
	}
}
