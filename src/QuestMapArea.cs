/*
 * Shows one area on the quest map. Awake resets the transform and caches the area's AreaData by
 * ID. setup runs once the save data is ready: it builds the visible root object, wires its button,
 * name label, type animation and state icons, and then shows the area. The root is either the Root
 * field, copied on the first setup, or a default prefab that is loaded once and shared by every
 * instance through a static field. The icons are read from the area's save entry each time the
 * area is shown, so showState's writes appear only on the next setShow(true) or setup. A click on
 * the button is passed to OnClick with the area ID.
 */
using Param.Common;
using Param.RaidBoss;
using System;
using UnityEngine;
using Param.Quest;
using Param.Card;

/// <summary>
/// エリア.
/// </summary>
public class QuestMapArea : MonoBehaviour {

	/// <summary>
	/// Receives this area's ID when its button is clicked; while it is null, clicks do nothing.
	/// </summary>
	public Libs.SelectCB OnClick;

	public int ID;
	
	/// <summary>
	/// エリアのアタッチドオブジェクト.
	/// </summary>
	public GameObject Root;
	
	public UISpriteAnimationEx TypeAnimEX;
	
	public GameObject Clear;
	
	public GameObject New;
	
	public GameObject Capture;
	
	public UIButton Button;
	
	public UILabel Name;

	/// <summary>
	/// Loaded by the first getRoot call that finds no Root and reused by every area after that; if
	/// loading fails it stays null, so the next call tries again.
	/// </summary>
	private static UnityEngine.Object default_area_prefab_ = null;


	// データ.
	private AreaData area_data_;

	// プロパティ.
	public AreaData AreaData{get{return area_data_;}}

	/// <summary>
	/// Set by the first setup so Root is copied only once; later setups reuse that copy.
	/// </summary>
	private bool is_inited_root_;

	/// <summary>
	/// 画面上に表示中か.
	/// </summary>
	public bool IsShow{get; private set;}


	/// <summary>
	/// 表示.
	/// </summary>
	/// <param name="is_show"></param>
	public void setShow( bool is_show )
	{
		IsShow = is_show;
		Libs.SetActive( this.gameObject, is_show );	// データ上で表示していればエリアアニメから呼ばれた場合は画面上も表示したい.
		
		if( is_show )
		{
			// Icons are refreshed only when the area is shown, so a hidden area keeps whatever
			// icons it had before.
			updateStateIcons();
		}
	}


	void Awake()
	{
		var transform__ = this.transform;
		transform__.rotation = Quaternion.identity;
		transform__.localScale = Vector3.one;

		this.loadAreaData();
	}


	// データ読み込み.
	public void loadAreaData()
	{
		// Only the first call fetches the data; later calls keep the cached data even if ID has
		// changed.
		if( this.area_data_ != null ) return;
		
		// データ.
		GP.Instance.getAreaData( this.ID, out area_data_ );
	}


	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		var trans = transform;
		Vector3 size = trans.lossyScale;
		// The x scale is used for all three axes, so the gizmo is always a cube.
		size.z = size.y = size.x;
		Gizmos.DrawCube( trans.position, size );
	}



	void updateStateIcons()
	{
		// All three icons are hidden first so at most one stays visible; any state other than New,
		// Show and Clear shows none.
		Libs.SetActive( this.New, false );
		Libs.SetActive( this.Capture, false );
		Libs.SetActive( this.Clear, false );

		ACSaveData.Area area_save__ = ACSaveDataUtil.getArea( this.ID );

		switch( (ACSaveData.Area.eAreaState)area_save__.area_state )
		{
			case ACSaveData.Area.eAreaState.New:
			{
				Libs.SetActive( this.New, true );
			}break;

			case ACSaveData.Area.eAreaState.Show:
			{
				Libs.SetActive( this.Capture, true );
			}break;

			case ACSaveData.Area.eAreaState.Clear:
			{
				Libs.SetActive( this.Clear, true );
			}break;
		}
	}

	// ステータスの入れ替え.
	public void showState()
	{
		var data_ = ACSaveDataUtil.getArea( this.ID );

		// A missing entry or a state value of 0 or 4 is reset to New. Otherwise the area moves to
		// Clear once QuestArea reports it cleared. Any other case leaves the state unchanged.
		if( data_ == null
		||	data_.area_state == 0
		||	data_.area_state == 4
		)
		{
			ACSaveDataUtil.setAreaState( this.ID, ACSaveData.Area.eAreaState.New );
		}
		else if( QuestArea.isClear( this.ID ) )
		{
			ACSaveDataUtil.setAreaState( this.ID, ACSaveData.Area.eAreaState.Clear );
		}
	}



	/**
	 * エリアオブジェクトの取得.
	 */
	GameObject getRoot()
	{
		// 上でロードされているのか.
		if( this.Root != null )
		{
			// A Root that already exists, such as the copy made in setup, is used as is and only
			// has its parts wired up.
			setupRoot( this.Root.transform );
			return Root;
		}
		// デフォのアタッチドオブジェクト.
		if( default_area_prefab_ == null )
		{
			default_area_prefab_ = GP.Instance.getStreamAsset( 20000 ).get( ResourcesPath.ASB.QuestMapArea() );
		}

		if( default_area_prefab_ == null )	return null;

		GameObject root_ = Instantiate( default_area_prefab_ ) as GameObject;
		if( root_ == null )	return null;

		var root_t_ = root_.transform;
		this.setupRoot( root_t_ );

		return root_;
	}

	void setupRoot( Transform root_t )
	{
		if( root_t == null ) return;


		// Each field is replaced by the first matching child, and inactive children are searched
		// too, so the root's parts override the values set in the inspector.
		this.New = Libs.getChildGameObject( root_t, "Status" );
		this.Capture = Libs.getChildGameObject( root_t, "Capture" );
		this.Clear = Libs.getChildGameObject( root_t, "Clear" );

		var n_comps__ = root_t.GetComponentsInChildren<UILabel>( true );
		if( n_comps__ != null )
		{
			this.Name = n_comps__[0];
		}

		var anims__ = root_t.GetComponentsInChildren<UISpriteAnimationEx>( true );
		if( anims__ != null && anims__.Length > 0 )
		{
			TypeAnimEX = anims__[0];
		}

		UIButton[] buttons__ = root_t.GetComponentsInChildren<UIButton>( true );
		if( buttons__ != null )
		{
			Button = buttons__[0];
		}

		// レイヤー設定.
		Libs.SetLayer( root_t.gameObject, LayerMask.NameToLayer( "QuestMap" ) );
		
		// 同期.
		Libs.bindTransform( this.transform, root_t );
		// Zeroing the local position after binding places the root exactly on this area's
		// transform.
		root_t.localPosition = Vector3.zero;
	}


	// データをセットするタイミングがあるので、OnSceneLoadedのタイミングで行いたい.
	public void setup()
	{
		// An area whose save entry is missing or has state 0 is left hidden and untouched.
		var data_ = ACSaveDataUtil.getArea( this.ID );
		// まだ開放されていなければ表示しない.
		if( data_ == null || data_.area_state == 0 )
		{
			return;
		}

		// 初回のみRootをコピー.
		if( is_inited_root_ == false )
		{
			if( this.Root != null )
			{
				// The copy keeps changes away from the object assigned in the inspector; it
				// replaces Root, and getRoot then wires it up.
				this.Root = Instantiate( this.Root ) as GameObject;
			}

			is_inited_root_ = true;
		}

		// エリアオブジェクトの取得.
		this.Root = this.getRoot();
		if( this.Root == null )
		{
			return;
		}

		// カメラを向いて、Y軸だけ回転させる（自分もflipをxyzに対して行って対応）.
		this.transform.rotation = Quaternion.identity;

		// 一度破棄.
		GameObject.Destroy( this.GetComponent<Billboard>() );
		// The Billboard goes on the root rather than on this object, with rotation bound on Y and
		// Z but not X. Any Billboard on this object is destroyed first so that only the root turns
		// toward the camera.
		var billboard_ = Libs.attachComponent<Billboard>( this.Root.gameObject );
		billboard_.cameraToLookAt = QuestManager.QuestMap.QuestMapCamera;
		billboard_.IsBindY = true;
		billboard_.IsBindZ = true;
		billboard_.IsBindX = false;


		// ボタンイベント登録.
		if( Button != null )
		{
			// NGUI sends the click to a method found by the name "onClick" on this object, so
			// renaming onClick breaks the link.
			NGUILibs.registerButtonMsgNGUI( Button.gameObject, this.gameObject, "onClick", UIButtonMessage.Trigger.OnClick );
		}


		// エリア名.
		if( Name != null )
		{
			Name.text = GP.getMsg( area_data_.area_name_id );
		}


		// アニメーション切り替え.
		if( TypeAnimEX != null )
		{
			// Normal, Event and Special select clips 0, 1 and 2; any other type keeps the current
			// clip.
			switch( (eAreaType)this.AreaData.area_type )
			{
				case eAreaType.Normal:	TypeAnimEX.SetClip( 0 ); break;
				case eAreaType.Event:	TypeAnimEX.SetClip( 1 ); break;
				case eAreaType.Special:	TypeAnimEX.SetClip( 2 ); break;
			}
		}

		updateStateIcons();

		setShow( true );
	}


	// クエストエリアオブジェクトが押下された.
	void onClick( GameObject obj )
	{
		if( this.OnClick != null )
		{
			this.OnClick( this.ID );
		}
	}
}
