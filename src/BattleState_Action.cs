/*
 * Plays out one attack from the action parameters BattleManager holds. stateAction flags the
 * manager as in action, records whether the attacker is the player, starts the Start routine and
 * polls is_end_routine_ every frame before clearing the flag. The routines hand over in fixed
 * order through runRoutine: Start, ActionSkill_Before, HitAndBlow, Attack, ActionSkill_After and
 * End, with Attack also registering onDamage as the menu's damage callback. They share
 * hit_and_blow_, last_damage_ and BattleManager.NowFieldCard, which Start fills, the middle steps
 * read and End empties. In non-Normal modes, ActionSkill_Before or End may end the chain early
 * once a game end code is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// アクション.
/// </summary>
public class BattleState_Action : StateBase
{
	/// <summary>
	/// ステートルーチン.
	/// </summary>
	private enum eRoutine
	{
		Start			,	/// 開始.
		ActionSkill_Before	,	/// アクションスキル発動(ダメージ前).
		HitAndBlow		,	/// 暗号演出.
		Attack			,	/// 攻撃.
		ActionSkill_After	,	/// アクションスキル発動(ダメージ後).
		End				,	/// 終了.
		MAX				,
	}

	/// <summary>
	/// ヒットアンドブロー計算結果.
	/// </summary>
	private Calc.Battle.HitAndBlowParam hit_and_blow_;

	/// <summary>
	/// 終了ルーチンが回っているかどうか.
	/// </summary>
	private bool is_end_routine_ = false;

	/// <summary>
	/// アクションパラメータ.
	/// </summary>
	private BattleManager.ActionParam act_param_;

	/// <summary>
	/// プレイヤーの攻撃かどうか.
	/// </summary>
	private bool is_player_ = false;

	/// <summary>
	/// アクションダメージ演出が終わったかどうか.
	/// </summary>
	private bool is_now_action_damage_end_ = false;

	/// <summary>
	/// 最後のダメージ請求.
	/// </summary>
	private int last_damage_ = 0;

	/// <summary>
	/// 追加SP回数.
	/// </summary>
	private int add_sp_count_ = 0;

	/// <summary>
	/// アクション開始.
	/// </summary>
	/// <returns>コルーチン用.</returns>
	protected override IEnumerator stateAction()
	{
		yield return null;

		yield return StartCoroutine(startAttack());
		
		runRoutine(eRoutine.Start.ToString());
		
		is_end_routine_ = false;
		
		// Only routine_ActionSkill_Before (on an early game end) and routine_End set
		// is_end_routine_, so this poll is what keeps endAttack from running before the chain
		// finishes.
		while(!is_end_routine_) {
			yield return null;
		}
		
		yield return StartCoroutine(endAttack());
	}

	/// <summary>
	/// アクション終了.
	/// </summary>
	protected override void endAction()
	{
	}

	/// <summary>
	/// 攻撃開始.
	/// </summary>
	/// <returns></returns>
	private IEnumerator startAttack() {
		// IsNowAction stays true from here until endAttack clears it, covering the whole routine
		// chain.
		Singleton<BattleManager>.Instance.IsNowAction = true;
		act_param_ = Singleton<BattleManager>.Instance.ActParam;
		// Every later choice between player and enemy productions, display cards and the 3-hit
		// reveal depends on this comparison of the attacker against the player's controller.
		is_player_ = (act_param_.attacker == Singleton<BattleManager>.Instance.Ctrls[BattleManager.eUser.Player]) ? true : false;
		yield break;
	}

	/// <summary>
	/// 攻撃終了.
	/// </summary>
	/// <returns></returns>
	private IEnumerator endAttack() {
		Singleton<BattleManager>.Instance.IsNowAction = false;
		yield break;
	}

	/// <summary>
	/// ルーチン: 開始.
	/// </summary>
	/// <returns></returns>
	private IEnumerator routine_Start() {
		
		//空いてる場所を探す
		foreach(BattleManager.ActionParam.FieldParam itr in act_param_.field_data) {
			// A slot numbered -1 gets the smallest non-negative number no slot uses yet, and slots
			// filled earlier in this loop count, so with numbers {-1, -1, 0} the first slot gets 1
			// and the second gets 2.
			if(itr.number == -1) {
				int number = 0;
				while(true) {
					bool is_exists = false;
					foreach(BattleManager.ActionParam.FieldParam check in act_param_.field_data) {
						if(check.number == number) {
							is_exists = true;
						}
					}
					if(!is_exists) {
						break;
					}
					number++;
				}
				itr.number = number;
			}
		}
		
		//ヒット＆ブロー計算
		hit_and_blow_ = Calc.Battle.calcHitAndBlow(act_param_);

		//使用したカードを記録
		List<int> use_cards = new List<int>();
		
		//履歴を作る
		BattleManager.BattleHitLog log = new BattleManager.BattleHitLog();
		// The log keeps the hit and blow counts plus every slot number in field order.
		log.blow = hit_and_blow_.blow;
		log.hit = hit_and_blow_.hit;
		
		foreach(BattleManager.ActionParam.FieldParam itr in act_param_.field_data) {
			use_cards.Add(itr.card.card_id);
			//履歴も追加
			log.numbers.Add(itr.number);
		}

		//今回使用したカードを記録(ルーチン管理を受ける前に)
		act_param_.attacker.Chara.addUseCards(use_cards);

		//履歴に設定
		act_param_.attacker.Chara.updateLastRecode(log);

		//最後に使われたカードを記録(ルーチン管理を受けた後に、リセットされてる場合がある)
		act_param_.attacker.Chara.Recode.last_use_card.Clear();
		// Clearing first leaves exactly this action's card ids, in field order.
		foreach(BattleManager.ActionParam.FieldParam itr in act_param_.field_data) {
			act_param_.attacker.Chara.Recode.last_use_card.Add(itr.card.card_id);
		}
		
		//表示に使用しているカードを記憶しておく
		Singleton<BattleManager>.Instance.NowFieldCard = new List<BattleCard>();
		// For the player the menu's existing field cards are reused; for the enemy a new
		// small-texture BattleCard is created per slot. Either way routine_End destroys the
		// GameObjects of whatever this list holds.
		if(is_player_) {
			Singleton<BattleManager>.Instance.NowFieldCard = Singleton<BattleManager>.Instance.Menu_BattleMain.getFieldCards();
		}
		else {
			foreach(BattleManager.ActionParam.FieldParam itr in act_param_.field_data) {
				BattleCard card = Card.create<BattleCard>(itr.card.card_id, Singleton<BattleManager>.Instance.transform, Singleton<BattleManager>.Instance.CardTextures[itr.card.card_id], ResourcesPath.eCardTexType.Small, null);//カード表示
				card.setInfo(itr.card);
				Singleton<BattleManager>.Instance.NowFieldCard.Add(card);
			}
		}

		//パラメータスキルスタックの追加分
		if(!is_player_ && Singleton<BattleManager>.Instance.DebugSkillStackList != null) {
			// Each queued id is stacked against the first display card's info, as a combo or an
			// action skill depending on DebugSkillIsComboList at the same index, so that list
			// needs at least as many entries and at least one display card must exist; the queue
			// is then cleared so each id applies once.
			BattleCard card = Singleton<BattleManager>.Instance.NowFieldCard[0];
			int len = Singleton<BattleManager>.Instance.DebugSkillStackList.Count;
			for(int i=0; i<len; ++i) {
				int id = Singleton<BattleManager>.Instance.DebugSkillStackList[i];
				bool is_combo = Singleton<BattleManager>.Instance.DebugSkillIsComboList[i];
				if(is_combo) {
					BattleSkillManager.stackCombo(id, card.NowInfo, act_param_.attacker.Chara);
				}
				else {
					BattleSkillManager.stackSkill(id, card.NowInfo, BattleSkillManager.eSkillKind.Action, act_param_.attacker.Chara);
				}
			}
			Singleton<BattleManager>.Instance.DebugSkillStackList.Clear();
		}

		//PvPの時は、自分のスキルを送信
		if(BattleManager.isPvP()) {
			// Only the side whose character is the local Player sends its update data, and only
			// when createNowBattleUpdataData returns one; receiving the opponent's skills starts
			// in every PvP action.
			if(Singleton<BattleManager>.Instance.Player == act_param_.attacker.Chara) {
				Param.Matching.BattleUpdateData update_data = Singleton<BattleManager>.Instance.createNowBattleUpdataData(act_param_.attacker);
				if(update_data != null) {
					yield return StartCoroutine(Singleton<MatchingSystem>.Instance.SendBattleUpdateData(update_data));
				}
			}
			Singleton<MatchingSystem>.Instance.StartBattleUpdateReceve();//相手のスキル受信開始
		}

		//相手の攻撃だった場合はセーブする
		if(act_param_.attacker.Chara == Singleton<BattleManager>.Instance.Enemy) {
			// The save happens only when the enemy is the attacker, before any damage is computed.
			Singleton<BattleManager>.Instance.saveQuest(BattleManager.eQuestSaveTiming.Enemy_Attack_End);
		}
		
		//攻撃開始用スキルの為のルーチンに移行
		runRoutine(eRoutine.ActionSkill_Before.ToString());
		yield break;
	}

	/// <summary>
	/// Computes damage, plays the start-of-attack production and runs the skill phases StartTurn
	/// (enemy attacks only), Immediate (AI or network attackers only), StartAttack and
	/// StartEnemyAttack in that order, then passes to HitAndBlow.
	/// </summary>
	private IEnumerator routine_ActionSkill_Before() {

		BattleCharacterBase recv = act_param_.receiver.Chara;
		BattleCharacterBase atk = act_param_.attacker.Chara;

		//ダメージ計算
		last_damage_ = Calc.Battle.calcDamage(atk, recv, hit_and_blow_, BattleManager.BattleSetupParam.hb_table_id);
		//最後のダメージを記録
		Singleton<BattleManager>.Instance.LastDamage = last_damage_;

		// Player and enemy use different start productions; the enemy one is given the display
		// cards built in routine_Start.
		if(is_player_) {
			yield return StartCoroutine(Singleton<BattleManager>.Instance.Menu_BattleMain.playProd_PlayerHitAndBlowStart());
		}
		else {
			yield return StartCoroutine(Singleton<BattleManager>.Instance.Menu_BattleMain.playProd_EnemyHitAndBlowStart(Singleton<BattleManager>.Instance.NowFieldCard));
		}

		if(Singleton<BattleManager>.Instance.Enemy == act_param_.attacker.Chara) {
			yield return StartCoroutine(BattleSkillManager.updateSkill(Param.Common.eSkillPhase.StartTurn));			
		}

		//NowTurnUseSkillRecordから値を回収してスキルスタック溜め直す
		//xmlで設定されたスキルのタイミングよりも前に、使用されているコンボ情報を追加する
		//ただし、念の為攻撃側のみ実施しておく
		if(Singleton<BattleManager>.Instance.ActParam.attacker.GetType() == typeof(BattleCtrl_AI) || Singleton<BattleManager>.Instance.ActParam.attacker.GetType() == typeof(BattleCtrl_NetworkPlayer)) {
			// The exact type checks above mean only BattleCtrl_AI or BattleCtrl_NetworkPlayer
			// attackers, not subclasses, replay their recorded skills: Action entries stack on the
			// deck card with the recorded unique id, Player entries on a fresh Info built from the
			// leader card, and other kinds are ignored; the Immediate phase then runs them.
			foreach(Param.Matching.BattleUpdateSkillData itr in act_param_.attacker.NowTurnUseSkillRecode) {
				switch((BattleSkillManager.eSkillKind)itr.kind) {
				case BattleSkillManager.eSkillKind.Action:
					if(itr.is_combo) {
						BattleSkillManager.stackCombo(itr.skill_id, atk.Deck.getCardOfUniqueID(itr.card_unique_id), atk);
					}
					else {
						BattleSkillManager.stackSkill(itr.skill_id, atk.Deck.getCardOfUniqueID(itr.card_unique_id), BattleSkillManager.eSkillKind.Action, atk);
					}
					break;
				case BattleSkillManager.eSkillKind.Player:
					//リーダーカードの取得
					BattleCard.Info card = new BattleCard.Info(atk.Deck.leader_card.user_card, atk.Deck.leader_card.user_card.user_card_id, 0, atk.CardCompleteRateFactions);
					BattleSkillManager.stackSkill(itr.skill_id, card, BattleSkillManager.eSkillKind.Player, atk);
					break;
				}
			}
			yield return StartCoroutine(BattleSkillManager.updateSkill(Param.Common.eSkillPhase.Immediate));
		}

		//怪盗スキルで盗めるように、ハンドポジションを設定
		for(int i=0; i<hit_and_blow_.hit_and_blow.Count; ++i) {
			// Entry i takes the current info of display card i, so NowFieldCard must hold at least
			// as many cards as there are hit-and-blow entries.
			hit_and_blow_.hit_and_blow[i].field_param.card = Singleton<BattleManager>.Instance.NowFieldCard[i].NowInfo;
		}

		yield return StartCoroutine(BattleSkillManager.updateSkill(Param.Common.eSkillPhase.StartAttack));

		//攻撃結果が決まっていたら、以降の処理をしない
		if(BattleManager.BattleSetupParam.mode != BattleManager.eMode.Normal) {
			// Only outside Normal mode can the chain stop here; setting is_end_routine_ lets
			// stateAction finish while HitAndBlow, Attack and End are skipped.
			if(Singleton<BattleManager>.Instance.getGameEndCode() != Param.Common.eBattleEnd.None) {
				Debug.Log("before");
				is_end_routine_ = true;
				yield break;
			}
		}

		//敵の攻撃時に相手の防御スキルを発動させるため、敵側の数字引きからもう一回ダメージ計算
		last_damage_ = Calc.Battle.calcDamage(atk, recv, hit_and_blow_, BattleManager.BattleSetupParam.hb_table_id);
		//最後のダメージを記録
		Singleton<BattleManager>.Instance.LastDamage = last_damage_;
		// Damage is computed both before and after this phase, so last_damage_ and LastDamage
		// match whatever the phase changed among calcDamage's inputs.
		yield return StartCoroutine(BattleSkillManager.updateSkill(Param.Common.eSkillPhase.StartEnemyAttack));
		last_damage_ = Calc.Battle.calcDamage(atk, recv, hit_and_blow_, BattleManager.BattleSetupParam.hb_table_id);
		//最後のダメージを記録
		Singleton<BattleManager>.Instance.LastDamage = last_damage_;

		//味方のために用意
		yield return StartCoroutine(Singleton<BattleManager>.Instance.NowTurnCtrl.attackStart());

		runRoutine(eRoutine.HitAndBlow.ToString());
	}

	/// <summary>
	/// ヒットアンドブロー演出.
	/// </summary>
	private IEnumerator routine_HitAndBlow() {

		int play_hit_and_blow_menu_id = 0;
		// The side decides both which log updateHitAndBlow writes and which panel shows the
		// result.
		if(is_player_) {
			Singleton<BattleManager>.Instance.updateHitAndBlow(Menu_BattleMain.eLog.Player, hit_and_blow_);
			play_hit_and_blow_menu_id = (int)BattleManager.ePanel.PlayHitA2Bs;	//をを・・・3Dメニュー
		}
		else {
			Singleton<BattleManager>.Instance.updateHitAndBlow(Menu_BattleMain.eLog.Enemy, hit_and_blow_);
			play_hit_and_blow_menu_id = (int)BattleManager.ePanel.PlayE_HitA2Bs;	//をを・・・3Dメニュー
		}

		// The panel stays active only while Menu_HitAndBlow.setup runs and is hidden straight
		// after it returns.
		Singleton<BattleManager>.Instance.setActivePanel(play_hit_and_blow_menu_id, true);

		yield return StartCoroutine(Singleton<BattleManager>.Instance.Menu_HitAndBlow.setup(hit_and_blow_.blow, hit_and_blow_.hit, hit_and_blow_.numbers));
		Singleton<BattleManager>.Instance.setActivePanel(play_hit_and_blow_menu_id, false);
		
		runRoutine(eRoutine.Attack.ToString());
	}

	/// <summary>
	/// 攻撃.
	/// </summary>
	/// <returns></returns>
	private IEnumerator routine_Attack() {

		//攻撃オーラを消しておく(消しとかないと攻撃演出の描画順で常に手前になってしまう)
		Singleton<BattleManager>.Instance.setActivePanel(17, false);//2local

		// Reset before registering the callback so onDamage plays the damage only on its first
		// call in this attack.
		is_now_action_damage_end_ = false;

		Singleton<BattleManager>.Instance.Menu_BattleMain.OnDamageCB = new Libs.CB(onDamage);

		//攻撃時にスキル発動演出
		if(Singleton<BattleManager>.Instance.AttackStartEffect !=  null) {
			// The effect is started without waiting for it, and the delegate and its argument are
			// cleared so it runs for one attack only.
			StartCoroutine(Singleton<BattleManager>.Instance.AttackStartEffect());
			Singleton<BattleManager>.Instance.AttackStartEffect = null;
			Singleton<BattleManager>.Instance.AttackStartEffectArg = null;
		}
		
		//暗号演出(攻撃演出)
		if(is_player_) {
			// The player production gets only the damage and numbers; the enemy one also gets the
			// display cards.
			yield return StartCoroutine(Singleton<BattleManager>.Instance.Menu_BattleMain.playProd_AttackStartPlayer(last_damage_, hit_and_blow_.numbers));	//←暗号演出
		}
		else {
			yield return StartCoroutine(Singleton<BattleManager>.Instance.Menu_BattleMain.playProd_AttackStartEnemy(Singleton<BattleManager>.Instance.NowFieldCard, last_damage_, hit_and_blow_.numbers));	//←暗号演出
		}

		yield return new WaitForSeconds(0.5f);	//待ち時間。こっからダメージ演出。

		runRoutine(eRoutine.ActionSkill_After.ToString());
	}

	/// <summary>
	/// ダメージ演出(ヒットエフェクト？)時のコールバック.
	/// </summary>
	private void onDamage () {

		// Calls after the first do nothing but keep the flag set.
		if (!is_now_action_damage_end_) {

			BattleCharacterBase receviver = act_param_.receiver.Chara;
			
			//相手へのダメージ演出
			StartCoroutine(receviver.playProd_damage(last_damage_, Param.Common.eDamage.Normal));

			//お題討伐クエストなら対象
			if (BattleManager.BattleSetupParam.mode == BattleManager.eMode.Normal && receviver == Singleton<BattleManager>.Instance.Enemy) {
				// The drop check runs only in Normal mode when the Enemy takes the hit, and it is
				// started on CoroutinePlayer rather than on this state's own StartCoroutine.
				CoroutinePlayer.Instance.StartCoroutine(Singleton<BattleManager>.Instance.checkDrop( hit_and_blow_.hit, hit_and_blow_.blow));
			}
		}

		is_now_action_damage_end_ = true;
	}

	/// <summary>
	/// 攻撃後アクションスキル.
	/// </summary>
	/// <returns></returns>
	private IEnumerator routine_ActionSkill_After() {
		// No work is done here; it only hands over to End.
		runRoutine(eRoutine.End.ToString());
		yield break;
	}

	/// <summary>
	/// 終了.
	/// </summary>
	/// <returns></returns>
	private IEnumerator routine_End() {

		//表示用に使っていたカードを消しておく
		if(Singleton<BattleManager>.Instance.NowFieldCard != null && Singleton<BattleManager>.Instance.NowFieldCard.Count  > 0) {
			// Each display card's GameObject is destroyed and its entry nulled, then the list is
			// emptied so the next action starts with none.
			for(int i=0; i<Singleton<BattleManager>.Instance.NowFieldCard.Count; ++i) {
				BattleCard card = Singleton<BattleManager>.Instance.NowFieldCard[i];
				if(card != null) {
					GameObject.Destroy(card.gameObject);
				}
				Singleton<BattleManager>.Instance.NowFieldCard[i] = null;
			}
			Singleton<BattleManager>.Instance.NowFieldCard.Clear();
		}
	
		// A miss means both counts are zero or less; it and the saved numbers are passed to
		// playProd_ActionEnd.
		bool is_not_hit_and_blow = (hit_and_blow_.hit <= 0 && hit_and_blow_.blow <= 0);

		//attack_numbers保存しておいて、ハズレになったら背景透明→攻撃分はしなくていいように
		int[] attack_numbers = hit_and_blow_.numbers;

		//攻撃終了処理--------
		yield return StartCoroutine(Singleton<BattleManager>.Instance.NowTurnCtrl.attackEnd());

		//プレイヤー攻撃時に、3HIT以上の時は数字すべて開ける
		if(is_player_ && hit_and_blow_.hit >= 3) {

			//敵数字を全て開ける予約をする
			for(int i=0; i<Singleton<BattleManager>.Instance.IsOpenEnemyNumbers.Length; ++i) {
				// Player hits of 3 or more reserve every enemy number as open, clear the enemy SP
				// text and reveal the whole enemy field.
				Singleton<BattleManager>.Instance.IsOpenEnemyNumbers[i] = true;
			}

			//敵のSP回復予告を消去しておく
			Singleton<BattleManager>.Instance.EnemyNumberSPText = string.Empty;

			//敵数字を全て開ける
			Singleton<BattleManager>.Instance.Enemy.fixHitField();
		}

		//場から出す(演出もするので、処理後は場に残ってないこと)
		List<BattleCard.Info> d_cards_info = new List<BattleCard.Info>();
		// Every card used in this action is collected and handed to removeCards.
		foreach(BattleManager.ActionParam.FieldParam itr in act_param_.field_data) {
			d_cards_info.Add(itr.card);
		}

		yield return StartCoroutine(act_param_.attacker.removeCards(d_cards_info));

		//アクションエンド
		yield return StartCoroutine(Singleton<BattleManager>.Instance.Menu_BattleMain.playProd_ActionEnd(is_not_hit_and_blow, attack_numbers, !is_player_));

		//プレイヤーがいる場所の処理に移行してOK
		Singleton<BattleManager>.Instance.IsNowTurnCtrlAttackEnd = true;

		//このタイミングで待ってみる(AI側のIsNowTurnCtrlAttackEnd反映待ちで、スキルのタイミングがズレるので)
		yield return new WaitForSeconds(0.25f);

		//ターン終了スキル.
		yield return StartCoroutine(BattleSkillManager.updateSkill(Param.Common.eSkillPhase.EndAttack));

		// EndAttack always runs before EndEnemyAttack, both after the 0.25 s wait.
		yield return StartCoroutine(BattleSkillManager.updateSkill(Param.Common.eSkillPhase.EndEnemyAttack));

		//攻撃結果が決まっていたら、以降の処理をしない
		if(BattleManager.BattleSetupParam.mode != BattleManager.eMode.Normal) {
			// Same early exit as in routine_ActionSkill_Before, here skipping the tutorial
			// navigation.
			if(Singleton<BattleManager>.Instance.getGameEndCode() != Param.Common.eBattleEnd.None) {
				Debug.Log("after");
				is_end_routine_ = true;
				yield break;
			}
		}

		//ナビ
		switch(BattleManager.getTutorialSubStep()) {
		// Each listed tutorial sub-step plays its navigation event, waits for it to finish and
		// advances the sub-step; 28 does so only when the player attacked, and any other sub-step
		// passes through.
		case 14://攻撃後
			Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7260);
			while(Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing) {
				yield return null;
			}
			Tutorial.TutorialManager.setSubStep(16);
			break;
		case 16://攻撃後(ミス)
			Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7300);
			while(Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing) {
				yield return null;
			}
			Tutorial.TutorialManager.setSubStep(18);
			break;
		case 27://チュートリアル-パーティ編（１ターン-勝-攻撃終了後）
			Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7520);
			while(Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing) {
				yield return null;
			}
			Tutorial.TutorialManager.setSubStep(28);
			break;
		case 28://チュートリアル-パーティ編（１ターン-敗-攻撃終了）
			if(is_player_) {
				Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7560);
				while(Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing) {
					yield return null;
				}
				Tutorial.TutorialManager.setSubStep(29);
			}
			break;
		}
		
		// Lets stateAction leave its poll and run endAttack.
		is_end_routine_ = true;
	}

	/// <summary>
	/// SP付与.
	/// </summary>
	/// <param name="chara"></param>
	/// <returns></returns>
	private IEnumerator addSP(BattleCharacterBase chara, int add_sp) {
		// add_sp_count_ rises only after playProd_addSP completes, so it counts finished SP
		// productions.
		yield return StartCoroutine(chara.playProd_addSP(add_sp));
		++add_sp_count_;
	}
}
