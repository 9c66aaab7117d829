/*
 * Placement and fade settings for a skill effect prefab, plus a relay that turns animation events
 * into OnEventCB calls. When an AnimEventRecever sits on the same object, its string events come
 * in through onCommonEvent, while onDamage and onHeal relay the damage and heal events.
 * BattleSkillBase.playEffect sets OnEventCB on each spawned instance, so events on the prefab
 * itself go nowhere.
 */
using UnityEngine;

//============================================================================
/// <summary>
/// エフェクト情報。
/// </summary>
//============================================================================
public class BattleSkillEffectInfo : MonoBehaviour
{
	//============================================================================
	//============================================================================
	// 基本的には画面エフェクト。
	public enum eType
	{
		_Screen,				// スクリーン投影を基本とするタイプ。
		/// <summary>
		/// Spawned on the field card that played the last skill.
		/// </summary>
		_PowerdUseCardOne,		// 適用タイミングで使用した側にかけられるタイプ。
		_PowerdFieldCards,		// 場にあるすべてのスロットにかけられるタイプ。
	}

	// ２Ｄ投影モードか３Ｄ投影モードか
	public enum eDimention
	{
		_2D,	// 画面エフェクト。アニメ後に消える。
		_3D,	// ダンジョン３Ｄ画面を引き継ぐエフェクト。特定のイベントをコールバックしてスキルの演出を進めていく。
	}

	public enum eEvent
	{
		_Damage,
		_Heal,
		/// <summary>
		/// The handler reads LastEventString for the event text.
		/// </summary>
		_Common,	// 何かのイベント。文字列を参照する。
	}

	public delegate void OnEvent( eEvent ev, BattleSkillEffectInfo info );
	
	//============================================================================
	//============================================================================
	public string			LastEventString;
	public OnEvent			OnEventCB;

	public eDimention		Dimension;
	public eType			Type;
	public bool				IsFadeOn;

	//============================================================================
	//============================================================================
	void Awake()
	{
		// Hooked in Awake so events can be forwarded as soon as the instance exists.
		AnimEventRecever	recever = GetComponent<AnimEventRecever>();
		if( recever != null ){
			recever.OnEventCB = new AnimEventRecever.OnEvent( onCommonEvent );
		}
	}

	//============================================================================
	//============================================================================
	private void	onCommonEvent( string str )
	{
		// Set before the callback so the handler can read the text from the info it is passed.
		LastEventString = str;
		if( OnEventCB != null ){
			OnEventCB( BattleSkillEffectInfo.eEvent._Common, this );
		}
	}

	//============================================================================
	//============================================================================
	private void	onDamage()
	{
		// Without a callback, damage and heal events are dropped.
		if( OnEventCB != null ){
			OnEventCB( BattleSkillEffectInfo.eEvent._Damage, this );
		}
	}

	//============================================================================
	//============================================================================
	private void	onHeal()
	{
		if( OnEventCB != null ){
			OnEventCB( BattleSkillEffectInfo.eEvent._Heal, this );
		}
	}
}
