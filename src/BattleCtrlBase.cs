/*
 * Abstract turn controller that sits as a component on a battle character and runs that
 * character's turn. attachCtrl swaps in a new controller and links it with the character in both
 * directions. turnStart registers the controller with the BattleManager singleton, resets the
 * per-turn skill record and draws cards. It then launches executeBase, which wraps the subclass's
 * execute coroutine in skill hooks and turn presentation. Subclasses supply execute and end, and
 * turnEnd calls end and then resets the character's time to the battle maximum.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class BattleCtrlBase : RoutineBase
{
	public BattleCharacterBase	Chara { get; private set; }

	public bool	IsExecuteCancel;

	public bool IsNowExecute{get;private set;}

	public bool IsRequestChangeNPC;

	public List<Param.Matching.BattleUpdateSkillData>	NowTurnUseSkillRecode{get;set;}

	public static T attachCtrl<T>(BattleCharacterBase target) where T : BattleCtrlBase
	{
		// Removes the character's current controller, if any, before the new one is attached.
		Object.Destroy( target.GetComponent<BattleCtrlBase>() );

		T ctrl = Libs.attachComponent<T>( target.gameObject);
		// The controller keeps a reference to its character and the character is given the
		// controller, so either side can reach the other.
		ctrl.Chara = target;
		ctrl.Chara.setCtrl( ctrl );
		return ctrl;
	}

	IEnumerator executeBase()
	{
		Singleton<BattleManager>.Instance.IsNowTurnCtrlAttackEnd = false;
		this.IsNowExecute = true;
		yield return StartCoroutine( Chara.SkillParam.turnStart(Chara));
		yield return StartCoroutine(Chara.playProd_turnStart());
		yield return StartCoroutine(Chara.playProd_turnThinking());
		// Started by method name so that executeStop can halt it with StopCoroutine using the same
		// string; the string overload only stops coroutines started by name.
		yield return StartCoroutine( "execute");
		yield return StartCoroutine(Chara.playProd_turnEnd());
		yield return StartCoroutine( Chara.SkillParam.turnEnd(Chara));
		this.IsNowExecute = false;
	}

	public IEnumerator gotoNextAction()
	{
		// Waits one frame, then moves to TurnChange only while the game end code is still UNKOWN,
		// so a finished battle never advances.
		yield return null;
		if( Singleton<BattleManager>.Instance.getGameEndCode()==BattleManager.GameEndCode.UNKOWN)
		{
			Singleton<BattleManager>.Instance.changeState( BattleManager.State.TurnChange);
		}
	}

	protected abstract IEnumerator execute();

	public void executeStop()
	{
		StopCoroutine( "execute");
		this.IsNowExecute = false;
	}

	public virtual IEnumerator turnStart()
	{
		Singleton<BattleManager>.Instance.setNowCharacterSeed(Chara);
		// Raised here before the card draw, so the turn counts as executing until executeBase
		// clears the flag at its end.
		IsNowExecute = true;
		this.NowTurnUseSkillRecode = new List<Param.Matching.BattleUpdateSkillData>();
		Singleton<BattleManager>.Instance.NowTurnCtrl = this;
		Singleton<BattleManager>.Instance.addNewLog(this);

		yield return StartCoroutine( drawCard());

		// Not yielded: turnStart finishes as soon as execution begins, and callers must watch
		// IsNowExecute to know when the turn is done.
		StartCoroutine( executeBase() );
	}

	public IEnumerator turnEnd ()
	{
		end();
		Chara.setTime( GP.Instance.BattleCommon.battle_time_max );
		yield break;
	}

	protected abstract void end();

	IEnumerator drawCard()
	{

		if( Chara.isNowShuffle())
		{
			Chara.shuffleJunkyardAndRefuleshDeck();
		}
		Chara.drawCardShortness( getNowDrawType() );
		yield break;
	}

	/// <summary>
	/// Tutorial sub-steps take priority over battle type: 12, 16 and 18 give NonAction and 17 gives
	/// Action. Otherwise raids give ATKFacter and everything else gives Normal; for example
	/// sub-step 5 in a raid gives ATKFacter.
	/// </summary>
	public BattleCharacterBase.eDrawType getNowDrawType()
	{
		int tutorialCommand = BattleManager.getTutorialSubStep();
		switch( tutorialCommand){
		case 12:
			return BattleCharacterBase.eDrawType.NonAction;
		case 16:
		case 18:
			return BattleCharacterBase.eDrawType.NonAction;
		case 17:
			return BattleCharacterBase.eDrawType.Action;
		}
		if( BattleManager.isRaid())
		{
			return BattleCharacterBase.eDrawType.ATKFacter;
		}

		return BattleCharacterBase.eDrawType.Normal;
	}

	public IEnumerator attackStart ()
	{
		yield return StartCoroutine(Chara.SkillParam.attackStart(Chara));
	}

	public IEnumerator attackEnd()
	{
		yield return StartCoroutine(Chara.SkillParam.attackEnd(Chara));
	}

	public virtual IEnumerator removeCards( List<BattleCard.Info> cards )
	{
		Chara.removeCards( cards );
		yield break;
	}

	public virtual IEnumerator playProd_PlaySkill( BattleCard.Info info )
	{
		if( info.is_use_skill)
		{
			yield break;
		}
		// The card is marked as used before any lookup, so a failed lookup or too little SP still
		// keeps it from being tried again.
		info.is_use_skill = true;


		Param.Card.CardData cardData = null;
		if( GP.Instance.getCardData( info.card_id, out cardData)==false)
		{
			yield break;
		}

		if( cardData.isUseActionCombo())
		{
		
			Param.Skill.ActionComboMst cObj = null;
			if( GP.Instance.getActionCombo( cardData.action_combo, out cObj)==false)
			{
				yield break;
			}	
			if( Chara.isUseOKSP( BattleSkillBase.getUseSP( cObj, Chara))==false)
			{
				yield break;
			}
			BattleSkillManager.stackCombo( cardData.action_combo, info, Chara);

		}else{
		
			Param.Skill.SkillData sObj = null;
			if( GP.Instance.getActionSkill( cardData.action_skill, out sObj)==false)
			{
				yield break;
			}
			if( Chara.isUseOKSP( BattleSkillBase.getUseSP( sObj, Chara))==false)
			{
				yield break;
			}
			BattleSkillManager.stackSkill( cardData.action_skill, info, BattleSkillManager.eSkillKind.Action, Chara);
		}


		// Runs only after a combo or skill has been stacked, resolving the Immediate phase.
		yield return StartCoroutine(BattleSkillManager.updateSkill( Param.Common.eSkillPhase.Immediate, false));
	}

	protected IEnumerator fixHitFieldSimple()
	{
		Chara.HitField = new BattleCharacterBase.BattleHitField();
		int[] select_point = BattleManager.calcBattleRandomNumbers(null);
		// Each hit-field point takes the random number at its own index and an order equal to that
		// index; select_point must be at least as long as hit_field_point.
		for(int i=0;i<Chara.HitField.hit_field_point.Length;i++)
		{
			Chara.HitField.hit_field_point[i].id = select_point[i];
			Chara.HitField.hit_field_point[i].order = i;
		}
		yield break;
	}
}
