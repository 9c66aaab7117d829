/*
 * Tracks press, tap and drag on a card and runs a move coroutine supplied through OnMoveCB.
 * OnPress and OnDrag decide IsTap: a release counts as a tap only when no drag larger than the
 * battle tap sensitivity happened since the press. moveCard and stopMoveCard start and stop that
 * movement by name and set IsDurty.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// カードの複雑な挙動を管理する.
/// </summary>
public class BattleCardDrag : MonoBehaviour 
{
	public delegate IEnumerator MoveCB(Menu_BattleMain.MoveParam param );
	public MoveCB OnMoveCB;

	/// <summary>
	/// 移動ターゲット地点記録用.
	/// </summary>
	public Menu_BattleMain.MoveParam MoveParam;

	/// <summary>
	/// 掴む予定の指定の位置.
	/// </summary>
	public Vector3 offset_point;

	/// <summary>
	/// カードそのもの.
	/// </summary>
	public Transform rocater;

	/// <summary>
	/// カード拡縮対象.
	/// </summary>
	public Transform scale_rocater;

	/// <summary>
	/// 有効かどうか.
	/// </summary>
	public bool IsEnable = true;

	/// <summary>
	/// 掴まれている事を、カード自身が知る.
	/// </summary>
	public bool IsDurty;

	/// <summary>
	/// 押している間.
	/// </summary>
	public bool IsPress;

	/// <summary>
	/// 押して離したことの一瞬だけtrueになるフラグ.
	/// </summary>
	public bool IsTap;

	/// <summary>
	/// プレスされた回数.
	/// </summary>
	public int PressCount;

	private UIDragObject drag;
	private bool is_draging_;

	void Awake()
	{
		IsEnable = true;
		IsDurty = false;
		PressCount = 0;
	}

	/// <summary>
	/// カードの移動コルーチンを仕掛ける.
	/// </summary>
	public void moveCard(Menu_BattleMain.MoveParam param)
	{
		IsDurty = false;
		PressCount = 0;
		MoveParam = param;
		// Started by name so that stopMoveCard can stop it with the same string; OnMoveCB must be
		// assigned first.
		StartCoroutine("move");
	}

	/// <summary>
	/// カードの移動を止める.
	/// </summary>
	public void stopMoveCard()
	{
		IsDurty = true;
		StopCoroutine("move");
	}

	IEnumerator move()
	{
		yield return StartCoroutine( OnMoveCB(MoveParam) );
	}

	public void pressedAction()
	{
		// Pins the card's depth to offset_point.z before resyncing the drag origin; drag must
		// already be fetched, which OnPress does before calling this.
		Vector3 p = rocater.localPosition;
		p.z = offset_point.z;
		rocater.localPosition = p;
		
		// ターゲットの場所と差分をとる
		drag.updateLastPos( rocater.position );

		IsDurty = true;
	}
	
	void OnPress(bool pressed)
	{
		if ( pressed ) {
			IsDurty = true;
		}
		
		IsPress = pressed;
		
		if ( drag == null ) {
			drag = GetComponent<UIDragObject>();
		}
		
		if ( pressed ) {
			if ( IsEnable ) { pressedAction(); }
		}
		else {
			IsTap = !is_draging_;
		}
		
		// Cleared on both press and release, so each new gesture starts out as a tap.
		is_draging_ = false;
	}
	
	void OnDrag(Vector2 delta)
	{
		// Only a move larger than the sensitivity threshold cancels the tap.
		if ( delta.magnitude > GP.Instance.BattleCommon.battle_sensitive_tap_card_skill ) {
			is_draging_ = true;
			IsTap = false;
		}
	}
}
