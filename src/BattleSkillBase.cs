/*
 * Runs battle skills as components that are added at runtime: the static attach picks a concrete
 * subclass by kind and efficacy number, fills in the skill, character, card and efficacy data, and
 * hands back the component. The static isUse*OK checks combine an SP cost from getUseSP with state
 * checks, and some briefly attach a throwaway instance so that subclass isStackOK overrides get a
 * say. runAction and runCounter record the use on the character and then start the subclass
 * coroutine. playEffect spawns effect prefabs and binds them, waits for their animations, and
 * routes their animation events back into the onDamage, onHeal and onCommonEvent hooks through
 * onEffectEvent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


//============================================================================
/// <summary>
/// バトルスキルベース
/// </summary>
//============================================================================
public abstract class BattleSkillBase : MonoBehaviour
{
	//============================================================================
	//============================================================================
	public Param.Skill.SkillData	Skill	{ get; private set; }
	/// <summary>
	/// Null for player skills, because isUsePlayerSkillOK passes no card to attach.
	/// </summary>
	public BattleCard.Info			Card	{ get; private set; }
	public BattleCharacterBase		Chara	{ get; private set; }

	public BattleSkillManager.eSkillKind	Kind	{ get; private set; }

	/// <summary>
	/// A public field rather than a property, because attach fills it through an out argument.
	/// </summary>
	public Param.Skill.SkillEfficacyData	Effic;

	/// <summary>
	/// Only changed by outside callers and by turnEnd, which adds one per call.
	/// </summary>
	public int					ProgressTurn	{ get; set; }

	/// <summary>
	/// playEffect replaces this list and fills it with the spawned instances before
	/// onPlayStartEffect runs, then clears it when the effect ends, so it is only populated while
	/// an effect is playing.
	/// </summary>
	public List<GameObject>		NowEffects		{ get; private set; }

	public bool IsCombo	{ get; set; }

	//============================================================================
	/// <summary>
	/// 基本行動誘導部。
	/// </summary>
	//============================================================================
	protected virtual IEnumerator action() { yield break; }

	//============================================================================
	/// <summary>
	/// 被ダメ時オーラ出力。
	/// </summary>
	//============================================================================
	protected virtual IEnumerator counter( BattleSkillBase now_run_skill ) { yield break; }

	//============================================================================
	/// <summary>
	/// セットアップ。
	/// </summary>
	//============================================================================
	protected virtual void setup() {}

	//============================================================================
	/// <summary>
	/// 破棄。
	/// </summary>
	//============================================================================
	protected virtual void end() {}

	//============================================================================
	/// <summary>
	/// スキルのエフェクト再生が開始された時。
	/// </summary>
	//============================================================================
	protected virtual IEnumerator onPlayStartEffect() { yield break; }

	//============================================================================
	/// <summary>
	/// ダメージを受けた瞬間。
	/// </summary>
	//============================================================================
	protected virtual void onDamage() {}

	//============================================================================
	/// <summary>
	/// 回復瞬間。
	/// </summary>
	//============================================================================
	protected virtual void onHeal() {}

	//============================================================================
	/// <summary>
	/// 共通イベント。
	/// </summary>
	//============================================================================
	protected virtual void onCommonEvent( string str ) {}
	
	//============================================================================
	/// <summary>
	/// 消滅できるか。
	/// </summary>
	//============================================================================
	public virtual bool	isDestroyStackOK() { return true; }

	//============================================================================
	/// <summary>
	/// 使用可能か。
	/// </summary>
	//============================================================================
	public virtual bool	isPlayOK() { return !Calc.Battle.isDead( Chara.Param ); }

	//============================================================================
	/// <summary>
	/// 継続中に新しく追加できるか
	/// </summary>
	//============================================================================
	public virtual bool	isStackOK() { return true; }

	//============================================================================
	/// <summary>
	/// 被ダメ時。
	/// </summary>
	//============================================================================
	protected IEnumerator recvDamageProduct( int damage ) { yield break; }

	//============================================================================
	/// <summary>
	/// 与ダメ時。
	/// </summary>
	//============================================================================
	protected IEnumerator attackDamageProduct( int damage ) { yield break; }

	//============================================================================
	/// <summary>
	/// リーダースキルを使えるか。
	/// </summary>
	//============================================================================
	public static bool isUseLeaderSkillOK( Param.Skill.SkillData skill, BattleCharacterBase chara, BattleCard.Info card )
	{
		// All three checks must pass: the SP cost is affordable, the card has not already used its
		// skill this round, and the leader skill is unlocked for the card's owner.
		return	chara.isUseOKSP( getUseSP( skill, chara ) ) &&
				!card.is_use_skill &&
				GP.Instance.isOpenLeaderSkill( card.user_card );
	}

	//============================================================================
	/// <summary>
	/// アクション連携が発動できるか。
	/// </summary>
	//============================================================================
	public static bool	isUseActionComboOK( Param.Skill.ActionComboMst combo, BattleCharacterBase chara, BattleCard.Info card )
	{
		// The same gate as action skills; the combo's own cost is used, not the cost of the skills
		// it contains.
		if(	chara.isUseOKSP( getUseSP( combo, chara ) ) &&
			!card.is_use_skill &&
			GP.Instance.isOpenActionSkill( card.user_card ) &&
			!chara.SkillParam.IsNotUseSkill ){
			GP.ActionSkillComboTable combo_table = null;
			// A combo id with no table is never usable.
			if( !GP.Instance.getActionComboIDList( combo.combo_id, out combo_table ) ){ return false; }
			for( int i = 0; i < combo_table.action_skill_ids.Count; ++i ){
				int id = combo_table.action_skill_ids[ i ];
				Param.Skill.SkillData skill = null;
				// Ids that don't resolve to a skill are skipped and do not block the combo.
				if( GP.Instance.getActionSkill( id, out skill ) ){
					// Each skill is attached for real on the shared coroutine object so its
					// isStackOK override can run, and is then discarded; one refusal blocks the
					// whole combo.
					BattleSkillBase dmy = attach( skill, CoroutinePlayer.Instance.gameObject, chara, BattleSkillManager.eSkillKind.Action, card );
					bool is_stack_ok = dmy.isStackOK();
					// Unity's Destroy is deferred to the end of the frame, so the dummy stays on
					// the object until then, and the next attach on that object tears it down
					// through destroy().
					Destroy( dmy );
					dmy = null;
					if( !is_stack_ok ){ return false; }
				}
			}
			return	true;
		}
		return	false;
	}

	//============================================================================
	/// <summary>
	/// アクションスキルが発動できるか。
	/// </summary>
	//============================================================================
	public static bool	isUseActionSkillOK( Param.Skill.SkillData skill, BattleCharacterBase chara, BattleCard.Info card )
	{
		// Computed once here because the same value feeds the affordability check.
		int		use_sp = getUseSP( skill, chara );

		if(	chara.isUseOKSP( use_sp ) &&
			!card.is_use_skill &&
			GP.Instance.isOpenActionSkill( card.user_card ) &&
			!chara.SkillParam.IsNotUseSkill ){
			// A temporary instance decides whether the skill may be added while a copy is still in
			// effect; see isUseActionComboOK for how it is discarded.
			BattleSkillBase	dmy = attach( skill, CoroutinePlayer.Instance.gameObject, chara, BattleSkillManager.eSkillKind.Action, card );
			bool			is_stack_ok = dmy.isStackOK();
			Destroy( dmy );
			dmy = null;
			return	is_stack_ok;
		}
		return	false;
	}

	//============================================================================
	/// <summary>
	/// プレイヤースキルを使用できるか。
	/// </summary>
	//============================================================================
	public static bool	isUsePlayerSkillOK( Param.Skill.SkillData skill, BattleCharacterBase chara )
	{
		// Player skills skip the card and unlock checks and are gated only by SP and stacking.
		if(	chara.isUseOKSP( getUseSP( skill, chara ) ) ){
			BattleSkillBase	dmy = attach( skill, CoroutinePlayer.Instance.gameObject, chara, BattleSkillManager.eSkillKind.Player, null );
			bool			is_stack_ok = dmy.isStackOK();
			Destroy( dmy );
			return	is_stack_ok;
		}
		return	false;
	}

	//============================================================================
	/// <summary>
	/// 消費SPを取得。
	/// </summary>
	//============================================================================
	public static int	getUseSP( Param.Skill.SkillData skill, BattleCharacterBase chara )
	{
		// A missing skill costs nothing.
		if( skill == null ){ return 0; }
		// A negative cost means "spend all current SP". With SP 7 the cost is 7, and with SP 0 or
		// less it returns -1 as a marker that nothing can be paid.
		if( skill.use_sp < 0 ){
			if( chara.SP <= 0 ){ return -1; }
			return	chara.SP;
		}
		if( chara.SkillParam == null ){ return skill.use_sp; }
		// A boost is added and the result is floored at zero. With use_sp 3 and BoostUseSP -5 the
		// cost is max(-2, 0) = 0.
		return	Mathf.Max( skill.use_sp + chara.SkillParam.BoostUseSP, 0 );
	}
	//============================================================================
	/// <summary>
	/// 消費SPを取得。
	/// </summary>
	//============================================================================
	public static int	getUseSP( Param.Skill.ActionComboMst skill, BattleCharacterBase chara )
	{
		// Same rules as the SkillData overload, applied to a combo's cost.
		if( skill == null ){ return 0; }
		if( skill.use_sp < 0 ){
			if( chara.SP <= 0 ){ return -1; }
			return	chara.SP;
		}
		if( chara.SkillParam == null ){ return skill.use_sp; }
		return	Mathf.Max( skill.use_sp + chara.SkillParam.BoostUseSP, 0 );
	}

	//============================================================================
	/// <summary>
	/// アタッチ。
	/// </summary>
	//============================================================================
	/// <returns>アタッチしたオブジェクト</returns>
	/// 対象がnullならnullを返す。
	public static BattleSkillBase	attach( Param.Skill.SkillData skill, GameObject obj, BattleCharacterBase chara, BattleSkillManager.eSkillKind kind, BattleCard.Info card ) 
	{
		// Returns null on any null input, on an unknown kind, or when no matching component type
		// exists.
		if( skill == null || obj == null || chara == null )	{ return null; }
		BattleSkillBase		rv = obj.GetComponent<BattleSkillBase>();
		// One skill component per object: an existing one is torn down through destroy(), which
		// stops its action coroutine and runs its end() hook.
		if( rv != null ){ rv.destroy(); }
		string	name = "BattleSkill_";
		string	str = string.Empty;
		switch( kind ){
		case BattleSkillManager.eSkillKind.Action: str = "ea_"; break;
		case BattleSkillManager.eSkillKind.Leader: str = "el_"; break;
		case BattleSkillManager.eSkillKind.Player: str = "ep_"; break;
		default: return null;
		}
		// The type is looked up by name. An action skill with efficacy 12 resolves to
		// "BattleSkill_ea_00012", and leader and player skills use "el_" and "ep_".
		name += ( str + skill.skill_efficacy.ToString( "00000" ) );
		rv = Libs.attachComponent( System.Type.GetType( name ), obj ) as BattleSkillBase;
		if( rv == null ){ Debug.LogWarning( "failed! not found battle skill component : " + name ); return null; }
		// setup() runs before Skill, Chara, Card, Kind and Effic are assigned, so overrides must
		// not read them.
		rv.setup();
		rv.Skill = skill;
		rv.Chara = chara;
		rv.Card = card;
		rv.Kind = kind;
		switch( kind ){
		// Each kind reads its efficacy data from its own table, keyed by the same efficacy number.
		case BattleSkillManager.eSkillKind.Action: GP.Instance.getActionSkillEfficacy( skill.skill_efficacy, out rv.Effic ); break;
		case BattleSkillManager.eSkillKind.Leader: GP.Instance.getLeaderSkillEfficacy( skill.skill_efficacy, out rv.Effic ); break;
		case BattleSkillManager.eSkillKind.Player: GP.Instance.getPlayerSkillEfficacy( skill.skill_efficacy, out rv.Effic ); break;
		}
		return rv;
	}

	//============================================================================
	/// <summary>
	/// エフェクト再生。
	/// </summary>
	//============================================================================
	public IEnumerator playProd_skillEffect( int card_id, bool is_enemy, bool is_stack, bool is_notclear_fade )
	{
		// One of four effect ids is chosen: stack or run, in the enemy or ally version.
		int		eff_id = 0;
		if( is_stack ){
			eff_id = is_enemy ? Skill.enemy_stack_effect_id : Skill.stack_effect_id;
		} else {
			eff_id = is_enemy ? Skill.enemy_run_effect_id : Skill.run_effect_id;
		}
		// A negative id means the skill has no effect for this case.
		if( eff_id < 0 ){ yield break; }

		GameObject	obj = BattleManager.Instance.getSkillEffect( eff_id );
		if( obj == null ){ Debug.LogWarning( "[warning!] not found skill effect : Skill = " + GP.getMsg( Skill.name_msg_id ) + " eff id = " + eff_id ); yield break; }
		
		int		se_id = 0;
		if( is_stack ){
			se_id = is_enemy ? Skill.enemy_stack_se_id : Skill.stack_se_id;
		} else {
			se_id = is_enemy ? Skill.enemy_run_se_id : Skill.run_se_id;
		}
		// Only positive sound ids play; unlike the effect id, zero also means no sound.
		if( se_id > 0 ){ Sound.Instance.playSE( Sound.getSkillSEName( se_id ), false ); }

		// Passing this as owner lets playEffect fill NowEffects and call onPlayStartEffect, and
		// the bound onEffectEvent turns animation events into this skill's hooks.
		yield return StartCoroutine( playEffect( obj, new BattleSkillEffectInfo.OnEvent( onEffectEvent ), is_notclear_fade, this ) );

		// playEffect has already cleared the list, so this removal only matters if a subclass put
		// the prefab itself into it.
		NowEffects.Remove( obj );
	}

	//============================================================================
	/// <summary>
	/// エフェクト再生。
	/// </summary>
	//============================================================================
	public static IEnumerator playEffect( int eff_id, BattleSkillEffectInfo.OnEvent onEventCB, bool is_notclear_fade )
	{
		// A wrapper for callers without a skill instance: no owner is passed, so no NowEffects or
		// onPlayStartEffect handling takes place.
		GameObject	obj = BattleManager.Instance.getSkillEffect( eff_id );
		if( obj == null ){ Debug.LogWarning( "[warning!] not found skill effect : eff id = " + eff_id ); yield break; }

		yield return CoroutinePlayer.Instance.StartCoroutine( playEffect( obj, onEventCB, is_notclear_fade ) );
	}
	//============================================================================
	/// <summary>
	/// エフェクト再生。
	/// </summary>
	//============================================================================
	public static IEnumerator playEffect( GameObject obj, BattleSkillEffectInfo.OnEvent onEventCB, bool is_notclear_fade, BattleSkillBase owner = null )
	{
		// A fresh list is made even if the effect then aborts for lack of BattleSkillEffectInfo.
		if( owner != null ){ owner.NowEffects = new List<GameObject>(); }

		// エフェクト情報。
		BattleSkillEffectInfo	eff_info = obj.GetComponent<BattleSkillEffectInfo>();
		// The prefab must carry BattleSkillEffectInfo; without it nothing is spawned and the fade
		// is untouched.
		if( eff_info == null ){ Debug.LogWarning( "[error!] not found [BattleSkillEffectInfo]!!! to effect id of [" + obj + "]" ); yield break; }

		// ブラックイン。
		Fade.eState	fade_state = FadeSystem.Instance.getFadeState( FadeSystem.eType.BattleSkill );
		if( eff_info.IsFadeOn ){
			// The screen is darkened only if it isn't already dark or in transition, so
			// back-to-back effects don't fade twice.
			if( fade_state == Fade.eState.FadeIn || fade_state == Fade.eState.None ){
				yield return CoroutinePlayer.Instance.StartCoroutine( FadeSystem.Instance.fadeOut( FadeSystem.eType.BattleSkill ) );
			}
		}

		// エフェクト追加基準作成。
		List<GameObject>	insts = new List<GameObject>();
		// Kept parallel to insts by index; _Screen effects add no targets.
		List<Transform>		targets = new List<Transform>();
		
		// インスタンス作成。
		switch( eff_info.Type ){
		case BattleSkillEffectInfo.eType._Screen:
			insts.Add( Instantiate( obj ) as GameObject );
			break;
		// Exactly one instance, on the field card whose info matches the last skill card played;
		// if none matches, nothing is spawned and the waits below pass at once.
		case BattleSkillEffectInfo.eType._PowerdUseCardOne:
			//アビリティ元に直接かけられちゃう。
			foreach( BattleCard itr in BattleManager.Instance.NowFieldCard ){
				if( itr.NowInfo == BattleManager.Instance.LastPlaySkillCard ){
					Transform target = itr.PartsTextures;
					insts.Add( Instantiate( obj ) as GameObject );
					targets.Add( target );
					break;
				}
			}
			break;
		// One instance per card currently on the field.
		case BattleSkillEffectInfo.eType._PowerdFieldCards:
			//場にあるすべてのスロットにかけられるタイプ
			foreach( BattleCard itr in BattleManager.Instance.NowFieldCard ){
				Transform target = itr.PartsTextures;
				insts.Add( Instantiate( obj ) as GameObject );
				targets.Add( target );
			}
			break;
		}

		if( owner != null ){
			for( int i = 0; i < insts.Count; ++i ){
				owner.NowEffects.Add( insts[ i ] );
			}
			// Runs after the instances exist but before they are bound to parents and layers, so
			// subclasses can see or adjust NowEffects first.
			yield return CoroutinePlayer.Instance.StartCoroutine( owner.onPlayStartEffect() );
		}

		// スタート。
		for( int i = 0; i < insts.Count; ++i ){
			GameObject itr = insts[ i ];
			switch( eff_info.Dimension ){
			case BattleSkillEffectInfo.eDimention._2D:
				// The root and layer depend on the prefab's dimension setting, and any other value
				// leaves the instance where Instantiate put it.
				SceneBase.bindMenuRoot2D( itr );
				Libs.SetLayer( itr, LayerMask.NameToLayer( "Default" ) );
				break;
			case BattleSkillEffectInfo.eDimention._3D:
				SceneBase.bindMenuRoot3D( itr );
				Libs.SetLayer( itr, LayerMask.NameToLayer( "3D" ) );
				break;
			}
			//親にくっつける。
			if( eff_info.Type != BattleSkillEffectInfo.eType._Screen ){
				// Relies on the index pairing with targets, which holds for both card-based types.
				Transform target = targets[ i ];
				Libs.bindTransform( target, itr.transform );	
			}

			BattleSkillEffectInfo	inst_info = itr.GetComponent<BattleSkillEffectInfo>();
			// The callback goes on the instance's copy of the component, not on the prefab's.
			inst_info.OnEventCB = onEventCB;
		}

		// 終了待ち。
		for( int i = 0; i < insts.Count; ++i ){
			GameObject	o = insts[ i ];
			Animation	anim = o.animation;
			// Instances are waited on in order, each until its legacy Animation stops; one without
			// an Animation is destroyed at once.
			while( anim != null && anim.isPlaying ){
				yield return null;
			}
			Destroy( o );
			insts[ i ] = null;
		}

		// ブラックアウト。
		if( !is_notclear_fade && eff_info.IsFadeOn ){
			// Callers that chain effects pass is_notclear_fade so the screen stays dark between
			// them.
			yield return CoroutinePlayer.Instance.StartCoroutine( FadeSystem.Instance.fadeIn( FadeSystem.eType.BattleSkill ) );
		}

		insts = null;

		if( owner != null ){
			// Cleared only on normal completion, because an early yield break above leaves the
			// list as it was.
			owner.NowEffects.Clear();
		}
	}

	//============================================================================
	//============================================================================
	public IEnumerator	runAction()
	{
		// The first yield defers all work by one frame after the coroutine starts.
		yield return null;

		//チート対策。スキル使用を記憶させる。
		if( Application.isEditor ){ Debug.Log( "[skill] action : " + GP.getMsg( Skill.name_msg_id ) ); }
		// Use is recorded before the action runs, so a skill counts as used even if its action is
		// later stopped.
		addSkillRecode();

		// Started by name so that destroy() can stop it with StopCoroutine("action").
		yield return StartCoroutine( "action" );
	}
	//============================================================================
	//============================================================================
	public IEnumerator	runCounter( BattleSkillBase counter_skill )
	{
		yield return null;

		//チート対策。スキル使用を記憶させる。
		if( Application.isEditor ){ Debug.Log( "[skill] counter : " + GP.getMsg( Skill.name_msg_id ) ); }
		addSkillRecode();

		// The counter hook is started by name as well, with the triggering skill passed as its
		// argument.
		yield return StartCoroutine( "counter", counter_skill );
	}

	//============================================================================
	//============================================================================
	private void addSkillRecode()
	{
		// Action uses are appended to a history, a leader use replaces the single stored id, and
		// player skills are not recorded.
		switch( Kind ){
		case BattleSkillManager.eSkillKind.Action:
			Chara.Recode.skill_recode.Add( Skill.skill_id );
			break;
		case BattleSkillManager.eSkillKind.Leader:
			Chara.Recode.leader_skill_recode = Skill.skill_id;
			break;
		}
	}

	//============================================================================
	//============================================================================
	public void destroy()
	{
		// Stopped before end() so the action coroutine cannot keep running against state that
		// end() tears down.
		StopCoroutine( "action" );
		end();
		Destroy( this );
	}

	//============================================================================
	//============================================================================
	public void	turnEnd()
	{
		// Counts turns since this component was attached; the value lives only on this instance.
		++ProgressTurn;
		Debug.Log( "[TurnEnd] " + name + "," + ProgressTurn );
	}

	//============================================================================
	/// <summary>
	/// ブーストスキル倍率値を考慮した、指定ID＋１の引数値を取得。
	/// </summary>
	//============================================================================
	public float	getArgValue( int arg_id )
	{
		// Reads the instance's own efficacy, skill and character data.
		return	getArgValue( Effic, Skill, Chara, arg_id );
	}
	//============================================================================
	/// <summary>
	/// ブーストスキル倍率値を考慮した、指定ID＋１の引数値を取得。
	/// </summary>
	//============================================================================
	public static float	getArgValue( Param.Skill.SkillEfficacyData effic, Param.Skill.SkillData skill, BattleCharacterBase chara, int arg_id )
	{
		// Out-of-range or negative indexes give 0 rather than throwing.
		if( skill.array_e == null ){ return 0.0f; }
		if( skill.array_e.Length <= arg_id ){ return 0.0f; }
		if( arg_id < 0 ){ return 0.0f; }
		if( effic.array_skill_eff_boost_arg != null ){
			for( int i = 0; i < effic.array_skill_eff_boost_arg.Length; ++i ){
				// Boost argument numbers are 1-based while arg_id is 0-based, so a listed 2 boosts
				// arg_id 1.
				if( arg_id == effic.array_skill_eff_boost_arg[ i ] - 1 ){
					// A type of 0 means no boost. A BoostSkillType of 20 gives 1.2 and a sub-type
					// boost of 10 gives 1.1, so a base value of 10 becomes 13.2; negative results
					// are clamped to 0.
					float	boost_type = skill.skill_type > 0 ? ( (float)chara.SkillParam.BoostSkillType[ skill.skill_type ]		* 0.01f + 1.0f ) : 1.0f;
					float	boost_subtype = skill.skill_type_sub > 0 ? ( (float)chara.SkillParam.BoostSkillTypeSub[ skill.skill_type_sub ]	* 0.01f + 1.0f ) : 1.0f;
					return	Mathf.Max( 0.0f, skill.array_e[ arg_id ] * boost_type * boost_subtype );
				}
			}
		}
		// Arguments not in the boost list come back unchanged, without the zero floor.
		return skill.array_e[ arg_id ];
	}

	//============================================================================
	//============================================================================
	private void onEffectEvent( BattleSkillEffectInfo.eEvent ev, BattleSkillEffectInfo info )
	{
		// Bound as the effect's OnEventCB in playProd_skillEffect; events with any other value are
		// ignored.
		switch( ev ){
		case BattleSkillEffectInfo.eEvent._Damage: onDamage(); break;
		case BattleSkillEffectInfo.eEvent._Heal: onHeal(); break;
		case BattleSkillEffectInfo.eEvent._Common: onCommonEvent( info.LastEventString ); break;
		}
	}
}
