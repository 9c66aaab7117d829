/*
 * Enemy side of a battle: takes its three hit-field numbers from the battle setup and implements
 * the presentation hooks by updating the enemy gauges on Menu_BattleMain and starting popups. The
 * turn banner is loaded once, replayed through start, wait and ready animations each turn, and
 * destroyed with this object. Damage, heal, SP and guard changes are applied inside the playProd_
 * coroutines, so they take effect only when the coroutine is iterated.
 */
using System.Collections;

public class BattleEnemy : BattleCharacterBase 
{
	//ターン開始時に回すやつ
	private enum eTurnAnim
	{
		enemyturnstart,
		enemyturnwait,
		enemyturnready,
	};
	
	/// <summary>
	/// Enemy turn banner, loaded on the first playProd_turnStart and reused every later turn.
	/// </summary>
	private UnityEngine.GameObject		turn_start_inst_;

	//敵のハイドフィールド
	public override void fixHitField()
	{
		HitField			= new BattleCharacterBase.BattleHitField();
		
		for( int i = 0; i < this.HitField.hit_field_point.Length; i++ )
		{
			this.HitField.hit_field_point[i].order 	= i;
			// Slot i gets order i and the id from enemy_numbers; the menu is then told through
			// IsOpenEnemyNumbers whether to show them.
			this.HitField.hit_field_point[i].id	= BattleManager.BattleSetupParam.enemy_numbers[i];
		}

		Singleton<BattleManager>.Instance.Menu_BattleMain.setEnemySelectNumber( HitField.getSelectNumbers(), Singleton<BattleManager>.Instance.IsOpenEnemyNumbers );
	}

	private void OnDestroy()
	{
		if( turn_start_inst_ != null )
		{
			UnityEngine.Object.Destroy( turn_start_inst_ );
		}
	}
	
	/// <summary>
	/// ターン開始時の演出
	/// </summary>
	public override IEnumerator playProd_turnStart()
	{
		Singleton<BattleManager>.Instance.saveQuest( BattleManager.eQuestSaveTiming.Enemy_Attack_Start, null, false );
		
		//敵の攻撃開始演出
		StartCoroutine( Singleton<BattleManager>.Instance.startPreAttack() );
		
		//敵ターン開始の演出
		if(turn_start_inst_ == null)
		{
			turn_start_inst_ = 
				UnityEngine.Object.Instantiate( UnityEngine.Resources.Load( "Prefabs/NGUI/Panel/Battle/panel_Battle_enemyturn" ) )
					as UnityEngine.GameObject;
			
			SceneBase.bindMenuRoot(turn_start_inst_);
		}
		
		Sound.Instance.playSE(Sound.eSERoot.SE020);
		Libs.SetActive( turn_start_inst_, true);		
		turn_start_inst_.animation.Play( eTurnAnim.enemyturnstart.ToString() );
		
		Singleton<BattleManager>.Instance.Menu_BattleMain.enableLogLigth( Menu_BattleMain.eLog.Player, false );
		Singleton<BattleManager>.Instance.Menu_BattleMain.enableLogLigth( Menu_BattleMain.eLog.Enemy, true );
		
		// Returns once the enemyturnstart animation stops playing.
		while(turn_start_inst_.animation.isPlaying)
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// 行動中の演出
	/// </summary>
	public override IEnumerator playProd_turnThinking()
	{
		// Skipped when playProd_turnStart has not created the banner yet.
		if( turn_start_inst_ == null )
			yield break;
		
		//敵ターン待機
		UnityEngine.Animation anim = turn_start_inst_.animation;
		string anim_name = eTurnAnim.enemyturnwait.ToString();
		anim.Play( anim_name );
		// Waits the clip length of enemyturnwait instead of polling isPlaying.
		yield return new UnityEngine.WaitForSeconds( anim[anim_name].length );
	}
	
	/// <summary>
	/// ターン終了時の演出
	/// </summary>
	public override IEnumerator playProd_turnEnd()
	{
		if( turn_start_inst_ == null )
			yield break;
		
		turn_start_inst_.animation.Play( eTurnAnim.enemyturnready.ToString() );
		
		while(turn_start_inst_.animation.isPlaying)
		{
			yield return null;
		}
		
		// Hidden rather than destroyed, so the next turn reuses it.
		Libs.SetActive( turn_start_inst_, false );
	}
	
	/// <summary>
	/// スキルのカットイン演出
	/// </summary>
	public override IEnumerator playProd_skillCutin( int card_id, int skill_name, int skill_cutin_msg )
	{
		BattleManager.Instance.setActivePanel( BattleManager.eMenuType.CutinEnemy, true );
		
		// Yields one frame after activating the cutin panel, before playing the cutin.
		yield return null;
		
		yield return StartCoroutine( BattleManager.Instance.Menu_BattleCutin.play(
			GP.getMsg(skill_name),
			GP.getMsg( skill_cutin_msg ),
			card_id ) );

		BattleManager.Instance.setActivePanel( BattleManager.eMenuType.CutinEnemy, false, true );
	}
	
	/// <summary>
	/// スキルの演出
	/// </summary>
	public override IEnumerator playProd_skillEffect( int card_id, BattleSkillBase invoker, bool is_stack, bool is_notclear_fade )
	{
		// The enemy passes true as the second argument where BattlePlayer passes false.
		yield return StartCoroutine( invoker.playProd_skillEffect( card_id, true, is_stack, is_notclear_fade ) );
	}
	
	/// <summary>
	/// 奥義ゲージの演出
	/// </summary>
	public override IEnumerator playProd_addSP( int add_sp )
	{
		// Zero or negative amounts leave SP and the gauge unchanged.
		if( add_sp <= 0 )
		    yield break;

		addSP( add_sp );

		if( BattleManager.Instance.Menu_BattleMain != null )
		{
			BattleManager.Instance.Menu_BattleMain.setSPEnemy( SP, MaxSP, false );
		}
	}

	/// <summary>
	/// 奥義ゲージの演出
	/// </summary>
	public override IEnumerator playProd_useSP( int use_sp )
	{
		useSP( use_sp );

		if( BattleManager.Instance.Menu_BattleMain != null )
		{
			BattleManager.Instance.Menu_BattleMain.setSPEnemy( SP, MaxSP, false );
		}
		
		yield break;
	}
	
	/// <summary>
	/// 時間ゲージの演出
	/// </summary>
	public override void playProd_updateTime( float now_time, float max_time )
	{
		if( BattleManager.Instance.Menu_BattleMain != null )
		{
			BattleManager.Instance.Menu_BattleMain.setTimeGaugeEnemy( now_time, max_time );
		}
	}

	/// <summary>
	/// ダメージの演出
	/// </summary>
	public override IEnumerator playProd_damage( int damage, Param.Common.eDamage damage_type )
	{
		// Damage is applied first, so the gauge shows HP after guard absorption and clamping; the
		// popup is started without waiting.
		this.damage( damage, damage_type );

		if( BattleManager.Instance.Menu_BattleMain != null )
		{
			BattleManager.Instance.Menu_BattleMain.setHPEnemy( NowHP, Param.user_hp_max, false );
		}
		
		StartCoroutine( BattleManager.Instance.damagePopup( damage, BattleManager.eUser.Enemy ) );
		
		yield break;
	}
	
	/// <summary>
	/// 回復の演出
	/// </summary>
	public override IEnumerator playProd_healHP( int hp )
	{
		addHP( hp );
		
		if( BattleManager.Instance.Menu_BattleMain != null )
		{
			BattleManager.Instance.Menu_BattleMain.setHPEnemy( NowHP, Param.user_hp_max, false );
		}
		
		StartCoroutine( BattleManager.Instance.healPopup( hp, BattleManager.eUser.Enemy ) );
		
		yield break;
	}

	/// <summary>
	/// ガードウォールの演出
	/// </summary>
	public override IEnumerator playProd_setGuardHP( int hp )
	{
		// guardDamage also starts this with the already reduced value, which setGuardHP re-applies
		// before the wall gauge is refreshed.
		setGuardHP( hp );
		
		if( BattleManager.Instance.Menu_BattleMain != null )
		{
			BattleManager.Instance.Menu_BattleMain.setGuardWallHPEnemy( this.GuardHP );
		}
		
		yield break;
	}

	/// <summary>
	/// ユーザーの種類を取得
	/// </summary>
	public override BattleManager.eUser	getUserType()
	{
		return BattleManager.eUser.Enemy;
	}
}
