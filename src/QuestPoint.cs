/*
 * Shows one quest point inside an area. Awake copies the Root prefab, and attach binds the copy to
 * this transform and finds the button, card texture, label and Clear/New icons inside it. setup
 * chooses the quest to show from the save data and the point ID. setupInner then records that
 * quest, looks up its NPC and leader card, fills in the texture and label, and refreshes the
 * icons. setupRaidboss reuses setupInner for a raid boss converted to quest data, and while
 * RaidbossData is set the state icons stay hidden. isOpenOK checks every open condition through
 * the nested Checker, and clicks are passed to OnClick with the point ID.
 */
using Param.Card;
using Param.RaidBoss;
using System;
using UnityEngine;
using Param;
using Param.Quest;

/// <summary>
/// クエスト単位.
/// </summary>
public class QuestPoint : MonoBehaviour {

	/// <summary>
	/// MAX sets the size of icons_: two slots, indexed by Clear and New.
	/// </summary>
	enum eIcon
	{
		Clear = 0,
		New,
		MAX,
	}

	public int ID;
	
	/// <summary>
	/// ボタン用アタッチドオブジェクト.
	/// </summary>	
	public GameObject Root;
	
	/// <summary>
	/// 選択時のコールバック.
	/// </summary>
	public Libs.SelectCB OnClick;


	/// <summary>
	/// エリアID.
	/// </summary>
	/// <value>The identifier area.</value>
	public int AreaID{get; private set;}

	/// <summary>
	/// クエストデータ
	/// </summary>
	public QuestData Data{get; private set;}
	
	/// <summary>
	/// クエスト人物コネコネデータ.
	/// </summary>
	public QuestNPC NPC{get; private set;}

	/// <summary>
	/// パーティの先頭カードデータ.
	/// </summary>
	public CardData LeaderCardData{get; private set;}

	
	UITexture		tex_;		// テクスチャ.
	UIButton		button_;	// ボタン.
	UIWidget[]		icons_;		// アイコン達.
	UILabel			label_;		// ラベル.
	
	/// <summary>
	/// OnDrawGizmos scales this by the x lossy scale; at a scale of 2 the cube is 20 units on each
	/// side.
	/// </summary>
	readonly Vector3 GizmosSize = new Vector3( 10f, 10f, 10f );


	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		var transform__ = this.transform;
		transform__.rotation = Quaternion.identity;
		transform__.localScale = Vector3.one;

		// Rootからコピー.
		if( this.Root != null )
		{
			// Working on a copy leaves the assigned prefab unchanged; the copy replaces Root
			// before attach runs.
			GameObject root_ = Instantiate( this.Root ) as GameObject;

			Libs.bindTransform( transform__, root_.transform );

			this.Root = root_;
		}
		
		// オブジェクトの更新.
		this.attach( this.Root );
	}


	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawCube( this.transform.position, GizmosSize * this.transform.lossyScale.x );
	}


	/// <summary>
	/// Destroies the attach object.
	/// </summary>
	public void destroyAttachObj()
	{
		// Destroys whatever attach last stored in Root, which is the copy made in Awake unless
		// attach has been called again.
		GameObject.Destroy( this.Root );
	}


	/// <summary>
	/// 強制的に押下不能！.
	/// </summary>
	/// <param name="is_enable"></param>
	public void setEnable( bool is_enable )
	{
		// Does nothing until attach has found a button.
		if( this.button_ != null )
		{
			this.button_.isEnabled = is_enable;
		}
	}


	/// <summary>
	/// アタッチドオブジェクトの更新.
	/// </summary>
	/// <param name="obj"></param>
	public void attach( GameObject obj )
	{
		// A null object leaves the current parts and Root unchanged.
		if( obj == null ) return;
		
		Libs.bindTransform( this.transform, obj.transform );
		
		var t = obj.transform;
		// パーツのアタッチ.
		this.button_ = obj.GetComponentInChildren<UIButton>();
		// The texture is looked up under the button, while the icons and the label are found by
		// path under the whole object.
		this.tex_ = this.button_.GetComponentInChildren<UITexture>();

		// ボタンイベント登録.
		NGUILibs.registerButtonMsgNGUI( this.button_.gameObject, this.gameObject, "onClick", UIButtonMessage.Trigger.OnClick );
		
		// アイコン.
		this.icons_ = new UIWidget[(int)eIcon.MAX];
		this.icons_[(int)eIcon.Clear] 	= Libs.getChildComponent<UIWidget>( t, "Clear" );
		this.icons_[(int)eIcon.New] 	= Libs.getChildComponent<UIWidget>( t, "Status/New" );
		
		// ラベル.
		this.label_ = Libs.getChildComponent<UILabel>( t, "Button/mp/Label" );
		
		// 親.
		this.Root = obj;
	}


	/// <summary>
	/// クエストポイントのセットアップ.
	/// </summary>
	/// <returns>表示していい状態なら<c>true</c>.</returns>
	public bool setup( int area_id, int last_try_point_id, bool is_force_change )
	{
		this.AreaID = area_id;

		ACSaveData.Area.Point qp_save = ACSaveDataUtil.getQuestPoint( area_id, this.ID );
		
		// QuestDataを取得しています.
		QuestData data_ = null;	

		// セーブデータになければ、またはすでにクリア済み.
		if( is_force_change || qp_save == null || this.ID == last_try_point_id ) 
		{
			// A forced change, a point with no save entry, or the last tried point takes its quest
			// from the point itself. Save state 2 counts as cleared here, and a missing entry
			// counts as not cleared.
			bool is_cleared_ = (qp_save != null) ? qp_save.state == 2 : false;
			if( ! GP.Instance.getQuestDataOfPoint( this.ID, is_cleared_, out data_ ) )
			{
				return false;	// 表示していい状態にない.
			}
		}
		else
		{
			// Otherwise the quest last saved for this point is reused. If that ID is not found,
			// the point's uncleared quest is used instead, and if both lookups fail the point is
			// not shown.
			if( ! GP.Instance.getQuestData( qp_save.last_quest_id, out data_ )
			&&	! GP.Instance.getQuestDataOfPoint( this.ID, false, out data_ )
			)
			{
				return false;	// 表示していい状態にない.
			}
		}
		
		this.Data = data_;						// クエストデータ.

		setupInner( area_id );

		return true;

	}

	/// <summary>
	/// Shared by setup and setupRaidboss. It expects Data to be set and first saves Data.quest_id
	/// as this point's current quest in the given area.
	/// </summary>
	void setupInner( int area_id )
	{
		// 現在受けているクエストの保存.
		ACSaveDataUtil.setQuest( area_id, this.ID, this.Data.quest_id );

		// NPCデータ.
		QuestNPC npc_;
		GP.Instance.getQuestNPC( this.Data.quest_id, out npc_ );
		this.NPC = npc_;

		// 代表キャラデータ.
		CardData lc_data_;
		// The leader card comes from the NPC's leader_card, and its card_id drives both the
		// texture and the draw data below.
		GP.Instance.getCardData( npc_.leader_card, out lc_data_ );
		this.LeaderCardData = lc_data_;
		
		// テクスチャ適用.
		if( this.tex_ != null )
		{
			this.tex_.mainTexture = GP.Instance.loadCardTexture( ResourcesPath.eCardTexType.Small, this.LeaderCardData.card_id );
		}
		
		// 消費AP.
		UserCtrlCodeStore.Instance.setUserCtrlCode( 0, this.Data.use_cost );

		// ボタンラベル.
		if( this.label_ != null )
		{
			label_.text = GP.getMsg( 2300001 );	// Battle!.
		}
		
		CardDrawData cd_;
		if( GP.Instance.getCardDrawData( this.LeaderCardData.card_id, out cd_ ) )
		{
			if( this.tex_ != null )
			{
				// The draw data's point UV values crop the card texture to the region shown on the
				// point; without draw data, the texture keeps its current uvRect.
				this.tex_.uvRect = new Rect( cd_.point_uv_x, cd_.point_uv_y, cd_.point_uv_w, cd_.point_uv_h );
			}
		}




		// アイコン表示切り替え.
		this.setupStateIcon();

	}

	void setupStateIcon()
	{
		// 全て消去.
		Libs.SetActive( this.icons_[(int)eIcon.Clear].gameObject, false );
		Libs.SetActive( this.icons_[(int)eIcon.New].gameObject, false );

		// RaidBossはreturn.
		if( this.IsRaidboss ) return;


		// The icon follows the saved state of the quest in Data; states other than New and Clear
		// show no icon.
		var data_ = ACSaveDataUtil.getQuest( this.AreaID, this.Data.quest_id );
		
		switch( (ACSaveData.Area.eQuestState)data_.state )
		{
			case ACSaveData.Area.eQuestState.New:
			{
				Libs.SetActive( this.icons_[(int)eIcon.New].gameObject, true );
			}break;

			case ACSaveData.Area.eQuestState.Clear:
			{
				Libs.SetActive( this.icons_[(int)eIcon.Clear].gameObject, true );
			}break;

			default: break;
		}
	}


	/// <summary>
	/// オープン条件を満たしているか判定.
	/// </summary>
	public bool isOpenOK()
	{
		if( this.Data == null ) return false;
		
		// Missing Data or a missing open list means the point is closed, while an empty list
		// passes because the loop never runs.
		if( this.Data.array_open == null ) return false;

		for( int i = 0; i < this.Data.array_open.Length; i++ )
		{
			// Every condition must pass, and the first failing index ends the check.
			if( ! Checker.checkOpenPoint( this.Data, i, this.AreaID ) ) return false;
		}

		return true;
	}


	public void setShow( bool is_show )
	{
		Libs.SetActive( this.gameObject, is_show );
		if( is_show )
		{
			if( this.tex_ != null )
			{
				this.tex_.Update();
			}
			
			setupStateIcon();
		}
	}
	

	/// <summary>
	/// オブジェクトが押下された.
	/// </summary>
	/// <param name="obj"></param>
	void onClick( GameObject obj )
	{
		if( this.OnClick != null )
		{
			this.OnClick( this.ID );
		}
	}
	
	private class Checker
	{
		/// <summary>
		/// 開放条件のチェック.
		/// </summary>
		/// <returns></returns>
		public static bool checkOpenPoint( QuestData Data, int idx, int area_id )
		{
			int open_type = Data.array_open[idx];
			// Types of zero or below need no check at all, not even the faction check.
			if( open_type <= 0 ) return true;
			
			// 陣営条件.
			if( GP.Instance.PlayerData.user_faction == 1 )	// 赤陣営.
			{
				// Only the flag for the player's faction is checked; a faction value other than 1,
				// 2 or 3 skips this step.
				if( ! Data.is_open_r ) return false;
			}
			else if( GP.Instance.PlayerData.user_faction == 3 )	// 緑陣営.
			{
				if( ! Data.is_open_g ) return false;
			}
			else if( GP.Instance.PlayerData.user_faction == 2 )	// 青陣営.
			{
				if( ! Data.is_open_b ) return false;
			}
			
			
			// オープン判定.
			int[] args_ = new int[2];	// 引数は最大2つまで.
			// Both argument slots are always filled, even when a condition uses only the first.
			for( int i = 0; i < 2; i++ )
			{
				args_[i] = Data.getOpenArg( idx, i );
			}
			// The condition method is looked up on Checker from the "isopen_" prefix, open_type
			// and 4, and is called with args_ and area_id, which matches the signatures of
			// isopen_0001 and isopen_0002 below.
			return (bool)Libs.invokeSimpleMethod( typeof(QuestPoint.Checker), "isopen_", (int)open_type, 
			                                     new System.Object[2]{ args_, area_id }, 4 );
		}
		
		public static bool isopen_0001( int[] args, int area_id )
		{
			// クエストポイントIDのクエストが指定のエリアでクリア済み.
			return ACSaveDataUtil.isClearQuest( area_id, args[0] );
		}
		
		public static bool isopen_0002( int[] args, int area_id )
		{
			// クエストポイントIDのポイントが指定のエリアでクリア済み.
			return ACSaveDataUtil.isClearPoint( area_id, args[0] );
		}
	}




	/*** レイドボス箇所 ***/

	public RaidBossData RaidbossData{get; private set;}


	/// <summary>
	/// レイドボスか.
	/// </summary>
	public bool IsRaidboss{get{ return this.RaidbossData != null; }}	// nullでなければレイドボス.


	/// <summary>
	/// レイドボスをセット.
	/// </summary>
	public void setupRaidboss( int raidboss_id )
	{
		// RaidBoss側のテーブルを参照するよう変更.
		RaidBossData raidboss_data_ = null;
		// An unknown ID only logs a message and leaves the point unchanged.
		if( ! GP.Instance.getRaidBossData( raidboss_id, out raidboss_data_ ) )
		{
			Debug.Log( "not raidboss data...  " + raidboss_id );
			return;
		}


		// クエストデータに変換.
		this.RaidbossData = raidboss_data_;
		// RaidbossData is set first, so the icon refresh in setShow hides both icons. Data keeps
		// the flag on only for setupInner and setShow and is converted again with it off
		// afterwards, so later readers of Data see the off state.
		this.Data = GP.Instance.convertRaidbossToQuest( raidboss_id, true );	// フレンドフラグをonに.

		// それ以外のセットアップ.
		setupInner( GP.Instance.RaidBossUserInfo.area_id );

		// 強制的に表示.
		this.setShow( true );


		// 状態を戻しておく.
		this.Data = GP.Instance.convertRaidbossToQuest( raidboss_id, false );
	}
}
