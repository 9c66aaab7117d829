/*
 * Shows one user card in editing lists. On top of Card it displays attack and HP, a special-attack
 * icon and a favorite flag that writes straight into UserCard.is_favorite. IsChangeFavo reports
 * whether the flag differs from its value at the last setup. IsTickTap tells other code that the
 * card was pressed, and Update clears it one frame after the mouse button is released.
 */
using UnityEngine;

//=========================================================================================
//===
//=== EditCard管理スクリプト
//===
//=========================================================================================
public class EditCard : Card 
{
	/// <summary>
	/// True only while IsFavo differs from is_start_favo_, the value captured in setupEditCard.
	/// </summary>
	public bool IsChangeFavo { get; private set; }							// お気に入り状態が変わっているか
	public bool IsFavo { get; private set; }								// お気に入りかどうか
	public Param.User.UserCard UserCard { get; private set; }
	
	public Libs.CB	OnDetail;												// カードの詳細ボタンが押された時(ユニット選択時用)
	/// <summary>
	/// Set by either click handler and cleared by Update after the mouse is released.
	/// </summary>
	public bool IsTickTap;													// カードのどこか（ボタン以外）を押してる

	
	private SpriteNum atk_;													// 攻撃
	private SpriteNum hp_;													// 体力
	private UISprite favo_;													// お気に入りアイコン
	private Collider favo_col_;										// お気に入りアイコンの当たり判定
	private bool is_start_favo_;											// 初期状態はお気に入り状態かどうか
	
	private bool is_inited_ = false;										// 初期化済みかどうか
	
	/// <summary>
	/// Keeps IsTickTap true for the rest of the release frame and clears it on the following
	/// Update.
	/// </summary>
	private bool is_next_frame_tap_off_ = false;
	
	private GameObject cb_target;
	private Menu_Raidboss_CardSPAtkIcon sp_icon_ = null;					// スペシャル
	
	
	private void Update()
	{
		if( is_next_frame_tap_off_ )
		{
			is_next_frame_tap_off_ = false;
			IsTickTap = false;
		}
		
		if( IsTickTap && Input.GetMouseButtonUp( 0 ) )
		{
			is_next_frame_tap_off_ = true;
		}
	}
	
	/// <summary>
	/// カードの表示を設定.
	/// </summary>
	public override bool setup( int card_id, ResourcesPath.eCardTexType tex_type )
	{
		// カードの設定.
		base.setup( card_id, tex_type );
		
		setTexture( GP.Instance.loadCardTexture( tex_type, card_id ) );
		return true;
	}
	
	/// <summary>
	/// Fills the status, favorite and icon fields, which updateStatus, setEnableFavoIcon and
	/// setShowFavoIcon use without null checks, so it must run first. Each call also resets the
	/// favorite baseline.
	/// </summary>
	public void setupEditCard( Param.User.UserCard card, GameObject cb_target, bool favo_enable )
	{
		// 表示を戻す
		IsFavo = card.is_favorite == 1;
		is_start_favo_ = IsFavo;
		
		// カード情報を覚えておく
		UserCard = card;
		
		Transform t = transform;
		
		// ロケータを取得
		Transform tr = t.FindChild( "Rocater/status" );
		
		//ステータス用
		atk_			= Libs.getChildComponent<SpriteNum>(tr, "atk/num");
		hp_				= Libs.getChildComponent<SpriteNum>(tr, "hp/num");
		GameObject obj_favo = Libs.getChildGameObject( tr, "BTN_Favo" );
		// Clicks on the favorite button call onClickFavo by message name.
		NGUILibs.registerButtonMsgNGUI( obj_favo, gameObject, "onClickFavo", UIButtonMessage.Trigger.OnClick );
		favo_			= Libs.getChildComponent<UISprite>(obj_favo.transform, "Background");
		favo_col_ = obj_favo.collider;
		sp_icon_ = new Menu_Raidboss_CardSPAtkIcon();
		sp_icon_.setup( t.FindChild("Rocater/special"), card.card_id );
		updateStatus();
		
		// お気に入りの設定
		setEnableFavoIcon( favo_enable );
		setShowFavoIcon( favo_enable );
		
		if( !is_inited_ )
		{
			is_start_favo_ = IsFavo;
		}
		
		is_inited_ = true;
	}
	
	public void setEnableFavoIcon( bool is_enable )
	{
		favo_col_.enabled = is_enable;
	}
	
	public void setShowFavoIcon( bool is_show )
	{
		Libs.SetActive( favo_col_.gameObject, is_show );
	}
	
	public void updateStatus()
	{
		// ステータス用		
		Data = GP.Instance.calcCardParam( UserCard.card_id, UserCard.lv, GP.Instance.ComplateRateFactions );
		atk_.setNum(Data.atk);
		hp_.setNum(Data.hp);
		updateIcon();
	}
	
	public void updateIcon()
	{
		// お気に入りアイコンの表示物
		if( favo_ != null )
		{
			// Any nonzero value counts as a favorite.
			if( UserCard.is_favorite != 0 )
			{
				favo_.spriteName	= "edit_icon_flagon";
			}
			else
			{
				favo_.spriteName	= "edit_icon_flagoff";
			}
		}
		
		// スペシャルアイコン
		if( sp_icon_ != null )
		{
			sp_icon_.update();
		}
		
	}
	
	
	/// <summary>
	/// カードを選択したとき(カード以外に当たっても反応しない)
	/// </summary>
	public void onClickCardDetailButton()
	{
		IsTickTap = true;
	}
	
	/// <summary>
	/// お気に入りアイコンを選択したとき
	/// </summary>
	public void onClickFavo()
	{
		IsFavo = !IsFavo;
		IsTickTap = true;
		
		UserCard.is_favorite = IsFavo ? 1 : 0;
		
		// E.g. if the card was a favorite at setup, one tap makes IsFavo false and IsChangeFavo
		// true, and a second tap makes both match again, so IsChangeFavo becomes false.
		IsChangeFavo = is_start_favo_ == IsFavo ? false : true;
		updateIcon();
	}
}
