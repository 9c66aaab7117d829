/*
 * Runs the opening of a battle. Leader skills for both users are stacked, start-of-battle skills
 * resolve, and a raid boss combo bonus may be applied to the player. The versus animation then
 * plays, and the start flag is cleared. Each step is waited on in turn across frames, except the
 * combo animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * バトルの対戦ステート.
 */
public class BattleState_VS : StateBase
{
	protected override IEnumerator stateAction()
	{
		yield return null;

		//	リーダースキルによる初動スキル追加
		int[] run_leaderskill_order = new int[] { 0, 1 };
		// In PvP on the non-host side the order flips, so user 1's leader skill is stacked before
		// user 0's.
		if (BattleManager.isPvP() && BattleManager.BattleSetupParam.is_your_host == false) {
			run_leaderskill_order[0] = 1;
			run_leaderskill_order[1] = 0;
		}
		for (int u = 0 ; u < run_leaderskill_order.Length ; u ++)
		{
			var now_user = (BattleManager.eUser)run_leaderskill_order[u];
			BattleCharacterBase chara = Singleton<BattleManager>.Instance.Ctrls[now_user].Chara;
			BattleCard.Info leader_card = chara.Deck.leader_card;

			//	リーダースキルを適正な場所に入れて開く
			if (GP.Instance.isOpenLeaderSkill(leader_card.user_card)) {
				int skill_id = leader_card.user_card.getLeaderSkillID();
				BattleSkillManager.stackSkill( skill_id, leader_card, BattleSkillManager.eSkillKind.Leader, chara );
			}
		}

		Singleton<BattleManager>.Instance.NowTurnCtrl = null;

		// Resolves everything stacked above, including the leader skills, in the StartBattle
		// phase; this coroutine waits until it finishes.
		yield return StartCoroutine( BattleSkillManager.updateSkill(Param.Common.eSkillPhase.StartBattle, false) );
		
		//	コンボ演出
		int now_combo_num = BattleManager.BattleSetupParam.last_combo_num;
		// Needs both a raid boss last battle and a combo of at least 2; a combo of 1 applies
		// nothing. The combo animation is started but not awaited, so it runs alongside the versus
		// animation.
		if (BattleManager.IsLastBattleRaidboss == true && now_combo_num > 1) {
			//	コンボ演出
			Singleton<BattleManager>.Instance.setActivePanel(18, true);
			StartCoroutine( Singleton<BattleManager>.Instance.Menu_RaidBossComboProd.play(now_combo_num) );

			//	コンボ効果適用
			BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();
			// The factor is scaled by 100 to fill boost_atk, and only the player receives this
			// buff.
			buff.boost_atk = GP.Instance.calcRaidBossComboAtkFacter(now_combo_num)*100f;
			buff.rest_turn = 0;

			Singleton<BattleManager>.Instance.Player.SkillParam.addBuff(buff);
		}

		//	ＶＳ演出
		Singleton<BattleManager>.Instance.setActivePanel(13, true);
		yield return StartCoroutine( Singleton<BattleManager>.Instance.Menu_VSMain.play(
			Singleton<BattleManager>.Instance.Player,
			Singleton<BattleManager>.Instance.Enemy) );
		{
			Tutorial.eMainPhase PHASE = Tutorial.TutorialManager.getNowMainPhase();
			if (PHASE != Tutorial.eMainPhase.Phase2) {}
			else {
				Tutorial.TutorialManager.setSubStep(12);
			}
		}

		yield return null;
		Singleton<BattleManager>.Instance.setActivePanel(18, false);
		Singleton<BattleManager>.Instance.IsPlayingStartProduct = false;
	}

	
	protected override void endAction()
	{
	}
	
	public override void onRecvMessage(StateMessage msg)
	{
	}
}
