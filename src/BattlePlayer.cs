/*
 * Player side of a battle: takes its hit-field numbers from the battle setup, and for the last
 * raid-boss battle sets each card's atk_facter after the base setup. Its turn start saves the
 * quest, shows a per-turn banner, animates and sorts the cards, then starts the player turn and
 * refills the hand before enabling the controls. The remaining hooks update the player gauges on
 * Menu_BattleMain and apply damage, heal, SP and guard changes when iterated.
 */
using UnityEngine;
using System.Collections;

public class BattlePlayer : BattleCharacterBase 
{
	//HitField
	public override void fixHitField()
	{
		HitField = new BattleCharacterBase.BattleHitField();
		
		for (int i = 0; i < this.HitField.hit_field_point.Length; i++)
		{
			this.HitField.hit_field_point[i].order = i;
			// Slot i gets order i and the id from player_numbers; the menu shows them without a
			// visibility flag.
			this.HitField.hit_field_point[i].id = BattleManager.BattleSetupParam.player_numbers[ i ];
		}

		Singleton<BattleManager>.Instance.Menu_BattleMain.setPlayerSelectNumber( HitField.getSelectNumbers() );
	}

	/// <summary>
	/// 受入れ側（ ゲーム側 ）
	/// </summary>
	public override void setup(Param.User.User param, int deck_id)
	{
		// base.setup builds the deck first, so org_deck_info is filled by the time the loop below
		// runs.
		base.setup(param, deck_id);

		//ここでブラッシュアップする
		if( BattleManager.IsLastBattleRaidboss )
		{
			foreach (BattleCard.Info card in Deck.org_deck_info)
			{
				// org_deck_info shares its BattleCard.Info objects with now_deck (see
				// shuffleCard), so these atk_facter values are the ones the ATKFacter draw
				// compares.
				card.atk_facter = GP.Instance.getRaidbossSPAttackCardFacter(card.card_id);
			}
		}
	}
	
	
	/// <summary>
	/// ターン開始時の演出
	/// </summary>
	public override IEnumerator playProd_turnStart()
	{
		Singleton<BattleManager>.Instance.saveQuest( BattleManager.eQuestSaveTiming.Player_Attack_Start, null, false );
		
		Singleton<BattleManager>.Instance.Menu_BattleMain.enableLogLigth( Menu_BattleMain.eLog.Player, true );
		Singleton<BattleManager>.Instance.Menu_BattleMain.enableLogLigth( Menu_BattleMain.eLog.Enemy, false );
		
		Sound.Instance.playSE(Sound.eSERoot.SE020);
		// A fresh banner is instantiated each player turn and destroyed once its animation stops,
		// unlike the enemy's reused one.
		GameObject turn_start = Object.Instantiate( UnityEngine.Resources.Load( "Prefabs/NGUI/Panel/Battle/panel_Battle_playerturn" ) )
			as UnityEngine.GameObject;
		
		SceneBase.bindMenuRoot(turn_start);
		
		while(turn_start.animation.isPlaying)
		{
			yield return null;
		}
		
		Object.Destroy( turn_start );
		turn_start = null;		
		
		//残り枚数演出
		StartCoroutine( Singleton<BattleManager>.Instance.Menu_BattleMain.moveRestCard(Menu_BattleMain.eCardTween.In, Menu_BattleMain.eCardPlace.Hand) );
		StartCoroutine( Singleton<BattleManager>.Instance.Menu_BattleMain.moveRestCard(Menu_BattleMain.eCardTween.Out, Menu_BattleMain.eCardPlace.Hand)  );
		
		yield return StartCoroutine( Singleton<BattleManager>.Instance.Menu_BattleMain.waitMovingRestCard() );
		
		yield return StartCoroutine( Singleton<BattleManager>.Instance.Menu_BattleMain.sortCard() );
		
		// Cards are drawn after startPlayerTurn: raids pick by highest atk_facter, other battles
		// take cards from the top.
		Singleton<BattleManager>.Instance.startPlayerTurn();
		
		//カードを引く番号
		if( BattleManager.isRaid() )
		{
			drawCardShortness( eDrawType.ATKFacter );
		}
		else
		{
			drawCardShortness( eDrawType.Normal );
		}
		
		// Reads the pile through BattleManager's Player reference, after the draws above.
		Singleton<BattleManager>.Instance.Menu_BattleMain.setPlayerDeckNum( Singleton<BattleManager>.Instance.Player.Deck.now_deck.Count );
		
		//既にドローしていてロードしてきた場合は山札を置く
		yield return StartCoroutine( Singleton<BattleManager>.Instance.Menu_BattleMain.openDealOfShortness( this ) );

		// Button and skill-card checks run last, once the hand has been refilled and dealt.
		Singleton<BattleManager>.Instance.Menu_BattleMain.checkButtonEnableAll();

		Singleton<BattleManager>.Instance.Menu_BattleMain.checkUseOKSkillCard();
		
		yield break;
	}
	
	public override IEnumerator playProd_turnEnd()
	{
		//行動終了演出終了時点
		Singleton<BattleManager>.Instance.saveQuest( BattleManager.eQuestSaveTiming.Player_Attack_End, getLastLog(0), false );
		
		yield break;
	}
	
	/// <summary>
	/// スキルのカットイン演出
	/// </summary>
	public override IEnumerator playProd_skillCutin( int card_id, int skill_name, int skill_cutin_msg )
	{
		BattleManager.Instance.setActivePanel( BattleManager.eMenuType.Cutin, true );

		yield return null;

		yield return StartCoroutine( BattleManager.Instance.Menu_BattleCutin.play(
			GP.getMsg(skill_name),
			GP.getMsg( skill_cutin_msg ),
			card_id ) );

		BattleManager.Instance.setActivePanel( BattleManager.eMenuType.Cutin, false, true );
	}
	
	/// <summary>
	/// スキルの演出
	/// </summary>
	public override IEnumerator playProd_skillEffect( int card_id, BattleSkillBase invoker, bool is_stack, bool is_notclear_fade )
	{
		// The player passes false as the second argument where BattleEnemy passes true.
		yield return StartCoroutine( invoker.playProd_skillEffect( card_id, false, is_stack, is_notclear_fade ) );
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
			BattleManager.Instance.Menu_BattleMain.setSPPlayer( SP, MaxSP, false );
		}
		
		yield break;
	}
	
	/// <summary>
	/// 奥義ゲージの演出
	/// </summary>
	public override IEnumerator playProd_useSP( int use_sp )
	{
		useSP( use_sp );
		
		if( BattleManager.Instance.Menu_BattleMain != null )
		{
			BattleManager.Instance.Menu_BattleMain.setSPPlayer( SP, MaxSP, false );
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
			BattleManager.Instance.Menu_BattleMain.setTimeGaugePlayer( now_time, max_time );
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
			BattleManager.Instance.Menu_BattleMain.setHPPlayer( NowHP, Param.user_hp_max, false );
		}
		
		StartCoroutine( BattleManager.Instance.damagePopup( damage, BattleManager.eUser.Player ) );
		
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
			BattleManager.Instance.Menu_BattleMain.setHPPlayer( NowHP, Param.user_hp_max, false );
		}
		
		StartCoroutine( BattleManager.Instance.healPopup( hp, BattleManager.eUser.Player ) );
		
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
			BattleManager.Instance.Menu_BattleMain.setGuardWallHPPlayer( this.GuardHP );
		}
		
		yield break;
	}

	/// <summary>
	/// ユーザーの種類を取得
	/// </summary>
	public override BattleManager.eUser	getUserType()
	{
		return BattleManager.eUser.Player;
	}
}
