/*
 * Debug viewer that shows one card, chosen by ID, over a loading step. Start runs as a coroutine:
 * after a short delay it hooks message, network and scene-loading callbacks into GP and Main,
 * loads local message and error tables, gets an access token, downloads and loads resources, then
 * shows card 1. Only then does it set is_started_, so Update ignores keys and OnGUI shows a
 * loading line until then. Arrow keys change the ID, and updateCard rebuilds the card under
 * CardLocator and copies its texture and point UV into PointTex.
 */
using UnityEngine;
using System.Collections;

public class CardViewer : MonoBehaviour
{
	//--------------------------------------------------------------
	//--------------------------------------------------------------
	//--------------------------------------------------------------
	//	public wariables
	public Transform	CardLocator;
	public UITexture	PointTex;
	public float		TextSize = 20.0f;

	//--------------------------------------------------------------
	//--------------------------------------------------------------
	private bool	is_started_;
	/// <summary>
	/// ID of the card on screen; Update keeps it within 1..9999999.
	/// </summary>
	private int		card_id_;
	private BasicCard	card_;

	private UITexture		point_;

	//--------------------------------------------------------------
	//--------------------------------------------------------------
	private IEnumerator Start()
	{
		is_started_ = false;

		yield return new WaitForSeconds(0.1f);

		//--------------------------------------------------------------
		//--------------------------------------------------------------

		MessageSystem.MessageSystemPath = "Prefabs/Scenes/Common/MessageSystem" ;
		Message.GetMessageResourceFuncCB = new Message.GetMessageResourceFunc( GP.Instance.getMessageResource );

		WWWManager.NowLoadingCB 		= new Libs.SetBoolCB( GP.Instance.setNowLoadingNetworkConnect );
		// These handlers are added with +=, so every start of this component adds another copy to
		// the WWWManager singleton.
		WWWManager.Instance.DoneCB 		+= Main.doneNetworkCB;
		WWWManager.Instance.TimeOutCB 	+= Main.timeoutNetworkCB;
		WWWManager.Instance.StartCB 	+= Main.startConnectCB;

		SceneBase.NowLoadingCB 	= new Libs.SetBoolCB( GP.Instance.setNowLoadingTransitScene );


		//--------------------------------------------------------------
		//--------------------------------------------------------------

		GP.Instance.loadingLocalMessageResource();

		GP.Instance.loadingLocalErrorTable();


		//	 web-server
		yield return StartCoroutine( NetworkUtility.getAccessToken( "test", "test" ) ) ;


		//	 filelist 
		yield return StartCoroutine( GP.Instance.downloadResources() ) ;

		//	Basic 
		yield return StartCoroutine( GP.Instance.loadAllBasicResources() ) ;

		card_id_ = 1;
		updateCard( card_id_ );

		is_started_ = true;
	}

	//--------------------------------------------------------------
	//--------------------------------------------------------------
	void updateCard( int id )
	{
		if( card_ != null )
		{
			// The old card is destroyed before a new one is made, so at most one card object sits
			// under CardLocator.
			Destroy( card_.gameObject );
			card_ = null;
		}

		card_ = Card.create<BasicCard>( id, CardLocator, ResourcesPath.eCardTexType.Small, null );

		// The uvRect changes only when draw data exists for this ID; otherwise the rect from the
		// previous card stays.
		PointTex.mainTexture = card_.Tex.mainTexture;
		Param.Card.CardDrawData draw_data = null;
		if( GP.Instance.getCardDrawData( id, out draw_data ) )
		{
			PointTex.uvRect = new Rect( draw_data.point_uv_x, draw_data.point_uv_y, draw_data.point_uv_w, draw_data.point_uv_h );
		}
		card_id_ = id;
	}

	//--------------------------------------------------------------
	//--------------------------------------------------------------
	void OnGUI()
	{
		if( is_started_ )
		{
			// Falls back to a placeholder name when card creation gave no card or the card has no
			// data.
			string name_msg = ( card_ != null && card_.Data != null ) ? GP.getMsg( card_.Data.name_msg_id ) : " unkwnon";

			string[] str_ary = new string[]{
				"|=====================",
				"|  カードビュアー　",
				"|=====================",
				"|ＩＤ　　　：" + card_id_,
				"|名前　　　：" + name_msg,
				"|レアリティ：" + GP.Instance.getCardRarityText( card_id_ ),
				"|勢力　　　：" + GP.Instance.getCardFacterText( card_id_ ),
				"|---------------------",
				"| 操作方法            ",
				"|---------------------",
				"|→ ： ＩＤ１上昇     ",
				"|← ： ＩＤ１下降     ",
				"|↑ ： ＩＤ１０上昇   ",
				"|↓ ： ＩＤ１０下降   ",
				"|---------------------",
			};
			DebugDrawStrings.draw( str_ary, null, TextSize, DebugDrawStrings.eAnchor.RBottom );
		}
		else
		{
			string[] str_ary = new string[]{
				"now loading....",
			};
			DebugDrawStrings.draw( str_ary, null, TextSize, DebugDrawStrings.eAnchor.RBottom );
		}
	}

	//--------------------------------------------------------------
	//--------------------------------------------------------------
	void Update()
	{
		if( !is_started_ )
		{
			return;
		}

		int pre_id = card_id_;
		// Keys are checked on their own, so two in one frame add up; for example, Up and Left on
		// ID 5 give 5-1+10 = 14.
		if( Input.GetKeyDown( KeyCode.LeftArrow ) )
		{
			card_id_--;
		}
		if( Input.GetKeyDown( KeyCode.RightArrow ) )
		{
			card_id_++;
		}
		if( Input.GetKeyDown( KeyCode.UpArrow ) )
		{
			card_id_ += 10;
		}
		if( Input.GetKeyDown( KeyCode.DownArrow ) )
		{
			card_id_ -= 10;
		}
		// Clamping keeps the ID at least 1; for example, Down on ID 3 gives -7, which becomes 1.
		card_id_ = Mathf.Clamp( card_id_, 1, 9999999 );
		// With no change, such as Left at ID 1, the card is not rebuilt.
		if( pre_id != card_id_ )
		{
			updateCard( card_id_ );
		}
	}


	//--------------------------------------------------------------
	//--------------------------------------------------------------
}
