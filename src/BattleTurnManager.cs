/*
 * Runs one battle turn as a coroutine. It builds the controller queue, lets each controller act
 * while polling its execution flags every frame, then runs end-of-turn skills and cleanup after
 * each action. The loop stops early once the battle manager reports a win or loss, after which
 * turn skills progress and the battle state changes according to the end code.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class BattleTurnManager : MonoBehaviour {
	
	//--------------------------------------------------------------------------
	//	パブリック関数
	//--------------------------------------------------------------------------
	
	// ターンの開始・終了
	public IEnumerator runTurn () {
		BattleManager.eEndCode end_code = BattleManager.eEndCode.Idle;
		// The order is computed before IsForceFirstOrder is cleared, so a forced first move
		// affects only this turn.
		Queue<BattleCtrlBase> now_turn_ctrls = calcTurnOrder ();
		
		Singleton<BattleManager>.Instance.IsForceFirstOrder = false;
		while( now_turn_ctrls.Count > 0 ) {
			Singleton<BattleManager>.Instance.IsThinkingCharacter = true;
			
			BattleCtrlBase ctrl = now_turn_ctrls.Dequeue();
			
			// turnStart is started but not awaited. The loop below polls IsNowExecute each frame
			// and clears a cancel request before calling executeStop, so each cancel is handled
			// once.
			StartCoroutine ( ctrl.turnStart() );
			
			//入力待機状態はdo-whileで表現できないのでフラグで管理する
			while(ctrl.IsNowExecute){
				// ユーザー入力による行動のキャンセル対応
				if( ctrl.IsExecuteCancel ) {
					ctrl.IsExecuteCancel = false;
					ctrl.executeStop();
				}
				
				yield return null;
			}
			
			// NPCの対応が依頼されたら、切り替え作業
			if( ctrl.IsRequestChangeNPC ) {
				ctrl.IsRequestChangeNPC = false;
				
				yield return CoroutinePlayer.Instance.StartCoroutine( Singleton<BattleManager>.Instance.changeCtrlAI(ctrl.Chara));
				
				// After an AI switch the manager's NowTurnCtrl replaces ctrl, so the remaining
				// steps run on the new controller.
				ctrl = Singleton<BattleManager>.Instance.NowTurnCtrl;
			}
			
			yield return StartCoroutine ( ctrl.gotoNextAction() );
			
			// 結果アナウンスが主力と重なるので、少し時間をおく
			yield return null;
			
			// ターンの終了時に武器等のスキルを測る（時間のかかるスキルがあるので、他の行動終了後に実行される）
			yield return StartCoroutine( BattleSkillManager.updateSkill( Param.Common.eSkillPhase.EndTurn, false ) );
			
			
			Singleton<BattleManager>.Instance.Menu_BattleMain.turnEnd();
			
			// Waits until no action is in progress before the controller's turnEnd runs.
			while( Singleton<BattleManager>.Instance.IsNowAction ) {
				yield return null;
			}
			
			Singleton<BattleManager>.Instance.IsThinkingCharacter = false;
			
			yield return StartCoroutine( ctrl.turnEnd() );
			
			yield return StartCoroutine( Libs.GC() );
			
			// Checked after each controller, so a win or loss skips the rest of the queue.
			end_code = Singleton<BattleManager>.Instance.getGameEndCode();
			
			if( end_code != BattleManager.eEndCode.Idle ) {
				break;
			}
		}

		// Runs whether the turn finished normally or the battle ended.
		BattleSkillManager.progressTurnSkills();
		
		switch( end_code ) {
		case BattleManager.eEndCode.Idle:
			Singleton<BattleManager>.Instance.turnEnd();
			Singleton<BattleManager>.Instance.changeState( eBtlState.RUN_TURN_FINISH );
			break;
		case BattleManager.eEndCode.Win:
			Singleton<BattleManager>.Instance.changeState( eBtlState.RUN_TURN_WIN );
			break;
		case BattleManager.eEndCode.Lose:
			Singleton<BattleManager>.Instance.changeState( eBtlState.RUN_TURN_LOSE );
			break;
		}
	}
	
	// ターン内のパーティの行動順を返す
	public Queue<BattleCtrlBase> calcTurnOrder(){
		Queue<BattleCtrlBase> now_turn_ctrls = new Queue<BattleCtrlBase>();
		
		// A saved order for resuming is used exactly as stored and then cleared.
		if( Singleton<BattleManager>.Instance.LoadQuestCtrl != null && Singleton<BattleManager>.Instance.LoadQuestCtrl.Count > 0 ) {
			foreach( var ctrl_user in Singleton<BattleManager>.Instance.LoadQuestCtrl ) {
				now_turn_ctrls.Enqueue( Singleton<BattleManager>.Instance.Ctrls[ctrl_user] );
			}
			
			// 切断からの復帰は一回のみ
			Singleton<BattleManager>.Instance.LoadQuestCtrl = null;
		} else {
			BattleCtrlBase order_first = null;
			
			// プレイヤーの行動順を強制で初期にする様に
			if( Singleton<BattleManager>.Instance.IsForceFirstOrder ) {
				order_first = Singleton<BattleManager>.Instance.Ctrls[ BattleManager.eUser.Player ];
			} else if( Singleton<BattleManager>.Instance.PlayerOrder == eNumber1or2.Number1 ) {
				order_first = Singleton<BattleManager>.Instance.Ctrls[ BattleManager.eUser.Player ];
			} else {
				order_first = Singleton<BattleManager>.Instance.Ctrls[ BattleManager.eUser.Enemy ];
			}
			
			now_turn_ctrls.Enqueue( order_first );
			// The second actor is whatever getRecever pairs with the first, so this branch always
			// queues two controllers.
			now_turn_ctrls.Enqueue( Singleton<BattleManager>.Instance.getRecever( order_first ) );
		}
		return now_turn_ctrls;
	}
}
