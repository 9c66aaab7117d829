/*
 * Variant of Card for result screens: loads the card texture, builds a special-attack icon under
 * the Rocater's "special" child, and lets disableSPATK hide that icon.
 */
using UnityEngine;

//=========================================================================================
//===
//=== ResultCard管理スクリプト
//===
//=========================================================================================
public class ResultCard : Card
{
	private Menu_Raidboss_CardSPAtkIcon sp_atk_icon_;

	/// <summary>
 	/// カードの表示を設定.
	/// </summary>
	public override bool setup( int card_id, ResourcesPath.eCardTexType tex_type )
	{
		base.setup( card_id, tex_type );
		setTexture( GP.Instance.loadCardTexture( tex_type, card_id ) );
		
		sp_atk_icon_= new Menu_Raidboss_CardSPAtkIcon();
		sp_atk_icon_.setup( this.Rocater.FindChild( "special" ), Data.card_id );
		
		return true;
	}
	
	/// <summary>
	/// Does nothing if setup has not yet created the icon.
	/// </summary>
	public void disableSPATK()
	{
		if( sp_atk_icon_ != null )
		{
			Libs.SetActive( sp_atk_icon_.Icon, false );
		}
	}
}
