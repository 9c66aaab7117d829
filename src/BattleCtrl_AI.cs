/*
 * Computer-driven controller whose execute calls sync. sync picks a think mode and runs
 * BattleThinkManager.think, then turns the resulting records into an ActionParam with field orders
 * numbered from zero. It appends the think's skill usage to the turn's record and publishes the
 * ActionParam on BattleManager. When this AI drives the player's own character, it moves the
 * chosen cards on the battle menu; otherwise it ends the pre-attack phase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class BattleCtrl_AI : BattleCtrlBase
{
	const int INFINITY_RANDOM_AI = -1;
	public BattleThinkManager.eThink ThinkID{get;private set;}

	void Start()
	{
		// Only characters with NPC data get Simple; for others ThinkID keeps its default until
		// setThinkID is called.
		if( Chara.NPC!=null){
			ThinkID = BattleThinkManager.eThink.Simple;
		}
	}

	public void setThinkID( BattleThinkManager.eThink think_id)
	{
		ThinkID = think_id;
	}

	protected override void end()
	{
		// Only the player's character touches the menu and the timer, disabling card drag and
		// stopping time counting.
		if(Singleton<BattleManager>.Instance.Player==Chara)
		{
			Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(false);
			Singleton<BattleManager>.Instance.IsCountTime = false;
		}
	}

	protected override IEnumerator execute()
	{
		yield return StartCoroutine(sync( false));
	}

	public IEnumerator sync( bool is_fast)
	{
		BattleManager.ActionParam	act_param = new BattleManager.ActionParam();
		act_param.attacker = this;
		act_param.receiver = Singleton<BattleManager>.Instance.getRecever(act_param.attacker);

		if( !Tutorial.TutorialManager.isEnd()){
			this.setThinkID( BattleThinkManager.eThink.AI02);
		}
		else
		{
			//AI切り替えターンのチェック
			int	change_turn = Chara.NPC.ai_change_turn;

			// A value of -1 keeps the NPC's starting mode for the whole battle. For example, with
			// ai_change_turn 3, turns 3 and later use AI01.
			if(  change_turn!=INFINITY_RANDOM_AI && Singleton<BattleManager>.Instance.NowTurn >= change_turn)
			{
				this.setThinkID( BattleThinkManager.eThink.AI01);
			}
		}

		
		BattleThinkManager.InputData	input_data = BattleThinkManager.createInputData( act_param.attacker, act_param.receiver, ThinkID, Chara.NPC);
		yield return StartCoroutine( BattleThinkManager.think( input_data));

		int	now_order_idx = 0;
		BattleThinkManager.OutputData	think_output = BattleThinkManager.output_data;
		foreach(BattleThinkManager.OutputRecode itr in think_output.recode)
		{
			BattleManager.ActionParam.FieldParam field = new BattleManager.ActionParam.FieldParam();
			// Orders follow the output record sequence: 0 for the first card, 1 for the next, and
			// so on.
			field.order = now_order_idx;
			field.number = itr.number;
			field.card = itr.card;
			now_order_idx++;
			act_param.field_data.Add( field);
		}

		// Created here because sync can run without turnStart having set up the list.
		if( act_param.attacker.NowTurnUseSkillRecode==null)
		{
			act_param.attacker.NowTurnUseSkillRecode = new List<Param.Matching.BattleUpdateSkillData>();
		}
		foreach(Param.Matching.BattleUpdateSkillData itr in think_output.use_skill_data)
		{
			act_param.attacker.NowTurnUseSkillRecode.Add( itr);
		}


		Singleton<BattleManager>.Instance.ActParam = act_param;

		if( Chara == Singleton<BattleManager>.Instance.Player )
		{
			foreach(BattleManager.ActionParam.FieldParam itr in act_param.field_data){
				Singleton<BattleManager>.Instance.Menu_BattleMain.moveCardField( itr.card, itr.number);
			}
			// Waits until the menu finishes moving cards; is_fast skips the extra half-second
			// pause.
			while(Singleton<BattleManager>.Instance.Menu_BattleMain.isMovingCard()){
				yield return null;
			}
			if(is_fast==false){
				yield return new WaitForSeconds(0.5f);
			}
		}
		else
		{
			yield return StartCoroutine(Singleton<BattleManager>.Instance.endPreAttack());
		}
	}

	public override IEnumerator removeCards( List<BattleCard.Info> cards )
	{
		yield return StartCoroutine( base.removeCards( cards ));
		// For the player's character the removed cards are also deleted through BattleManager, not
		// just from the character.
		if( Singleton<BattleManager>.Instance.Player == Chara)
		{
			yield return StartCoroutine( Singleton<BattleManager>.Instance.deleteCards( cards ));
		}
		yield break;
	}
}
