/*
 * Runs the scrollable, zoomable 3D quest map: a "Locater" transform carries the view, and a child
 * camera is placed along a zoom value from 0 (far) to 1 (near). create builds the map, and setHUD
 * must then supply the drag collider. setup or setActive decides which areas show from save data,
 * quest events and faction, and may start a tutorial coroutine. LateUpdate turns mouse drags into
 * inertial movement, while OnPinch drives zoom and suspends dragging. Static fields keep the view
 * across disable and re-creation, so a returning player sees the same spot. Areas newly set to New
 * are queued in now_open_areas_ and revealed one by one by playAreaOpenProducts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Param;
using Param.Quest;

public class QuestMap : MonoBehaviour
{
	/// <summary>
	/// Frames to wait after the pinch fingers lift before dragging resumes, so the release frame is
	/// not read as a drag.
	/// </summary>
	private const int	MOVE_RESUME_COUNT = 3;
	private const int	QUEST_MAP_ASSET_ID = 20000;
	
	/// <summary>
	/// True only while IsMoveEnable is set and the navi character is not playing. Enabling through
	/// the setter also clears drag momentum, so leftover now_move_ cannot push the map when
	/// movement comes back.
	/// </summary>
	public bool	IsMoveEnableD
	{	get
		{	return IsMoveEnable && !Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing;
		}
		set
		{	if(value == true){ resetMovePower();}
			IsMoveEnable = value;
		}
	}
	
	[HideInInspector]
	public bool IsMoveEnable;
	public float NearMoveSpeed;
	public float FarMoveSpeed;
	public float SkyUVMoveSpeedX;
	public float SkyUVMoveSpeedY;
	/// <summary>
	/// Used by bindPosition as bounds on the locater: x is the minimum X, y the minimum Z, width
	/// the maximum X and height the maximum Z, not sizes. The two rects are blended by now_zoom_.
	/// </summary>
	public Rect Near_BindRect;
	public Rect Far_BindRect;
	
	/// <summary>
	/// now_move_ is multiplied by this every scroll frame; below MovePowerError it snaps to zero,
	/// which ends the inertia.
	/// </summary>
	public float MovePowerResistance;
	public float MovePowerError;
	
	/// <summary>
	/// Starting zoom for setup paths; OnDisable writes the live zoom back into it, so a re-enabled
	/// map keeps its zoom.
	/// </summary>
	public float InitZoomFacter;
	public float FocusTime;
	public iTween.EaseType FocusType;
	public float FocusZoomLength;
	public Vector3 FocusOffset;
	public float FocusLengthFacter;
	
	public	float	CamZoomNearY;
	public	float	CamZoomNearZ;
	public	float	CamZoomNearRotateX;
	public	float	CamZoomFarY;
	public	float	CamZoomFarZ;
	public	float	CamZoomFarRotateX;
	public	float	PinchZoomSpeed;
	public	float	PinchFocusSpeed;
	public	float	ZoomSpeedMax;
	
    /// <summary>
    /// applyZoomScales sets area scale to facter * (1 - zoom) + AreaScaleMin, so with the defaults
    /// areas are 1.5 at full zoom-out and 0.5 at full zoom-in.
    /// </summary>
    public float AreaScaleMin = 0.5f;
    public float AreaScaleFacterX = 1.0f;
    public float AreaScaleFacterY = 1.0f;
	
	public	float	CrossFadeTime;
	public	float	CrossFadeProductScale;
	public	Libs.SelectCB	OnClick;
	
	public bool IsNowFocus{ get; private set; }
	private Object[] quest_area_prefabs_;
	private UVScroll sky_scroller_;
	private BoxCollider scroll_collider_;
	private Transform locater_;
	
	private QuestMapArea[] areas_;
	private bool is_push_scroll_;
	/// <summary>
	/// IDs of areas waiting for their opening effect, rebuilt by checkOpenProduct and emptied after
	/// playAreaOpenProducts.
	/// </summary>
	List<int>				now_open_areas_ = new List<int>();
	/// <summary>
	/// Snapshot of each area's world position keyed by area ID, taken by saveAreaPositions and used
	/// as focus targets.
	/// </summary>
	Dictionary<int,Vector3>	area_positions_;
	
	public Dictionary<int,Vector3>	AreaPositions{ get{ return area_positions_; } }

    public Camera QuestMapCamera { get; private set; }

	float 	now_zoom_;
	
	float	move_speed_facter_x_;
	float	move_speed_facter_y_;
	
	/// <summary>
	/// Static, so these survive destruction of the map; OnDisable fills them and reloadSaveParams
	/// puts them back. IsSaveTRC stays false until the first setup has focused on the last played
	/// area, and later setups then restore instead of refocusing.
	/// </summary>
	private static Vector3 SaveCamPos;
	private static Quaternion SaveCamRot;
	private static bool IsSaveTRC = false;
	private static Vector3 SaveT = Vector3.zero;
	private static Quaternion SaveR = Quaternion.identity;
	private static Vector3 SaveC = Vector3.zero;
	private Libs.SelectCB	TutorialEndCB = null;
	
	/// <summary>
	/// Child lookups run only while their fields are null, so calling this again from setup after
	/// Awake resets just the drag, zoom and focus state.
	/// </summary>
	void init()
	{	IsMoveEnableD = true; 

		Transform trans = transform;
        if (locater_ == null)
        {
			locater_ = trans.FindChild("Locater");
        }
        if (areas_ == null)
        {
            areas_ = trans.FindChild("areas").GetComponentsInChildren<QuestMapArea>(true);
        }
		if(QuestMapCamera == null)
		{ QuestMapCamera = locater_.getChildComponent<Camera>("Quest_3DCamera");
		}
        if (sky_scroller_ == null)
        {
            sky_scroller_ = locater_.getChildComponent<UVScroll>("sky");
        }
		
		is_push_scroll_ = false;
		now_zoom_ = 0f;
		IsNowFocus = false;
		// Scales screen pixels to a 640x960 reference, so a drag covers the same map distance on
		// any resolution; a 1280-pixel-wide screen gives 0.5.
		move_speed_facter_x_ = 640.0f / Screen.width;
		move_speed_facter_y_ = 960.0f / Screen.height;
		
	}
	public void setTutorialEndCB(Libs.SelectCB call_back)
	{	TutorialEndCB = call_back;
	}
	/// <summary>
	/// Loads the asset by QUEST_MAP_ASSET_ID, instantiates the QuestMap prefab from it and attaches
	/// this component; the Tuning calls bracket each step for timing logs.
	/// </summary>
	public static QuestMap create()
	{	Tuning.Tuning_TimeBegin();
		StreamAsset	asb = GP.Instance.getStreamAsset( QUEST_MAP_ASSET_ID );
		Tuning.Tuning_TimeEnd( "  [create]: get asset " );
		
		Tuning.Tuning_TimeBegin();
		GameObject obj = asb.inst( ResourcesPath.ASB.QuestMap() ) as GameObject;
        if (obj == null)
        {
			Debug.LogWarning("[error!!] not found QuestMap");
        }
		Tuning.Tuning_TimeEnd( "  [create]: instanciate " );
		
		Tuning.Tuning_TimeBegin();
        QuestMap questmap = Libs.attachComponent<QuestMap>(obj);
		Tuning.Tuning_TimeEnd( "  [create]: attach questmap " );
		return questmap;
	}
	
    /// <summary>
    /// Clears drag and pinch state and saves the locater, camera and zoom, so reloadSaveParams or
    /// OnEnable can rebuild the view. It also turns multi-touch off and shows the menu 3D camera
    /// again, which OnEnable hides.
    /// </summary>
    private void OnDisable()
    {
		now_move_ = Vector3.zero;
		last_pos_ = Vector2.zero;
		Pinching = false;
		
        if (locater_ != null)
        {
			SaveT = locater_.position;
			SaveR = locater_.localRotation;
			SaveC = locater_.localScale;
		}
		
		if (QuestMapCamera != null)
		{ Transform trans = QuestMapCamera.transform;
			SaveCamPos = trans.position;
			SaveCamRot = trans.rotation;
		}
		
		InitZoomFacter = now_zoom_;
		Input.multiTouchEnabled = false;
		
		if(SceneBase.MenuCamera3D != null){ Libs.SetActive(SceneBase.MenuCamera3D.gameObject, true);}
    }
    private void OnDestroy()
    {
		// Repeats the save so the static view is stored even when the object is destroyed.
		OnDisable();
    }
    private void OnEnable()
    {
		if(SceneBase.MenuCamera3D != null){ Libs.SetActive(SceneBase.MenuCamera3D.gameObject, false);}
		
		Input.multiTouchEnabled = true;
		// Re-applies the saved zoom so the camera pose and area scales match InitZoomFacter right
		// away.
		now_zoom_ = InitZoomFacter;
		zoom(0);
    }
    void Awake()
    {	init();
    }

    bool is_move_resuming_;
    int move_resume_count_;
    Vector3 last_pos_;
    Vector3 now_move_;
    void LateUpdate()
    {
		// Clamps first, so a zoom change since the last frame cannot leave the locater outside the
		// bounds for the new zoom.
		bindPosition();

		if(Input.touchCount >= 2)
		{	resetMovePower();
		}
		
		// While pinching, no dragging happens. The first frame with no touches or with mouse-up
		// starts a countdown; three frames later Pinching clears and momentum resets, and only
		// then does scrolling resume.
		if(Pinching)
		{	if(!is_move_resuming_)
			{	if(Input.touchCount <= 0 || Input.GetMouseButtonUp(0))
				{	is_move_resuming_ = true;
				}
			}else
			{	move_resume_count_ ++;
				if(move_resume_count_ >= MOVE_RESUME_COUNT)
				{	Pinching = false;
					move_resume_count_ = 0;
					is_move_resuming_ = false;
					resetMovePower();
				}
			}
			return;
		}
		
        // An open popup freezes the map and drops any inertia, so it does not glide once the popup
        // closes.
        if (Singleton<StaticUI>.Instance.IsOpenPopup)
        {
			resetMovePower();
            return;
        }
		
        if (IsMoveEnableD && !IsNowFocus && !Pinching)
        {	updateScroll();
			bindPosition();
		}
    }
	
	private void resetMovePower()
	{	now_move_ = Vector3.zero;
		last_pos_ = Vector2.zero;
	}
	
	/// <summary>
	/// Clamps X and Z to the rect blended from Far_BindRect and Near_BindRect by now_zoom_. For
	/// example, with a blended x of -15 and width of 15, a pos.x of 20 becomes 15; Y is never
	/// changed.
	/// </summary>
	public Vector3 bindPosition(Vector3 pos)
	{
        Rect rect = MMath.lerpRect(Far_BindRect, Near_BindRect, now_zoom_);
        if (rect.x > pos.x)
        {
            pos.x = rect.x;
        }
        if (rect.width < pos.x)
        {
            pos.x = rect.width;
        }
        if (rect.y > pos.z)
        {
            pos.z = rect.y;
        }
        if (rect.height < pos.z)
        {
            pos.z = rect.height;
        }
		return pos;
	}
	
    private void bindPosition()
    {
		locater_.position = bindPosition(locater_.position);
    }
	
	/// <summary>
	/// Needs scroll_collider_ from setHUD and Input.enable on. A mouse-down raycast that hits the
	/// HUD collider starts a drag; while the button stays held, each frame's screen delta becomes
	/// now_move_. After release now_move_ keeps decaying, which gives the glide.
	/// </summary>
	private void updateScroll()
	{
		if(locater_ == null)
		{	return;
		}
		if(Pinching)
		{
			return;
		}
		
        if (scroll_collider_ == null)
        {
            return;
        }
        if (Input.enable == false)
        {
            return;
        }
		
        Vector3 mousePos = Input.mousePosition;
		if( Input.touchCount < 2)
		{
			Vector3 pos =Vector3.zero;
	        if (Input.GetMouseButtonUp(0) == true)
	        {
	            is_push_scroll_ = false;
	        }
	        bool down = Input.GetMouseButtonDown(0);
	        if (down || (is_push_scroll_ == true && Input.GetMouseButton(0) == true))
	        {
	            // The collider is enabled only for this raycast and disabled again below, so
	            // outside this check it takes no hits.
	            scroll_collider_.enabled = true;
				
				Ray ray = SceneBase.MenuCamera.ScreenPointToRay(mousePos);
	            RaycastHit hit;
	            if (
					(is_push_scroll_ == true && Input.GetMouseButton(0) == true) ||
					(down == true && Physics.Raycast(ray, out hit, 100000, 1 << LayerMask.NameToLayer("Default")) &&
	                hit.collider == scroll_collider_))
	            {
	                pos = mousePos;
						
					if(down)
					{	last_pos_ = pos;
	                	is_push_scroll_ = true;
						
						// Tells TutorialPhase1Setup that the player has started a drag.
						tutorial_scroll_flg = true;
					}
	            }else
				{	if(down == true)
					{	is_push_scroll_ = false;
					}
				}
	            scroll_collider_.enabled = false;
	        }
	        if (is_push_scroll_ == true)
	        {
	            now_move_ = Vector3.zero;
	            // A zero last_pos_ means no previous point (after resetMovePower), so the first
	            // frame gives no jump.
	            if (last_pos_ == Vector3.zero)
	            {
	                last_pos_ = pos;
	            }
				
	            // Movement is last minus current. Moving the finger from (100,200) to (110,200)
	            // gives (-10,0), so the locater moves the other way from the finger.
	            Vector3 move = last_pos_ - pos;
	            now_move_ = move;
	            last_pos_ = pos;
	        }
		}
        // Screen Y maps to world Z, and speed blends from FarMoveSpeed to NearMoveSpeed with zoom.
        Vector3 next_msove = new Vector3(now_move_.x, 0, now_move_.y);
        next_msove.x *= move_speed_facter_x_;
        next_msove.z *= move_speed_facter_y_;
        Vector3 now_pos = locater_.position;
        Vector3 move_pos = now_pos + next_msove * Mathf.Lerp(FarMoveSpeed, NearMoveSpeed, now_zoom_);
        locater_.position = move_pos;
        bindPosition();
        
        // Uses the distance actually moved after clamping, so the sky stops scrolling when the map
        // hits its bounds.
        Vector3 mov = (locater_.position - now_pos);
        Vector2 sky_uv_move = new Vector2(mov.x * SkyUVMoveSpeedX * move_speed_facter_x_, mov.z * SkyUVMoveSpeedY * move_speed_facter_y_);
        sky_scroller_.moveUV(sky_uv_move);
		
        now_move_ *= MovePowerResistance;
        if (now_move_.magnitude < MovePowerError)
        {
            now_move_ = Vector3.zero;
        }
		
		return;
	}

	
	/// <summary>
	/// Must be called before dragging can work; the collider is left disabled until updateScroll's
	/// raycast.
	/// </summary>
	public void setHUD(Menu_QuestWorldHUD hud)
	{	scroll_collider_ = hud.ScrollCollider;
		scroll_collider_.enabled = false;
	}

	
	/// <summary>
	/// Moves the locater so that pos plus FocusOffset is under the view, keeping the locater's
	/// height. Does nothing if a focus is already running, and jumps straight there when is_no_wait
	/// is set. While IsNowFocus is true, LateUpdate does no scrolling.
	/// </summary>
	public IEnumerator focus( Vector3 pos, bool is_no_wait )
	{	if(IsNowFocus){ yield break;}
		if(is_no_wait)
		{	tickFocus( pos );
			yield break;
		}
		
		last_focus_this_pos_ = locater_.position;
		last_focus_target_pos_ = pos + FocusOffset;
		last_focus_target_pos_.y = last_focus_this_pos_.y;
		
		IsNowFocus = true;
		// Duration scales with distance: with FocusLengthFacter 0.01, a distance of 50 gives 0.5
		// and half of FocusTime. The clamp keeps the factor between FocusLengthFacter and 1.
		float len = (locater_.position - pos).magnitude * FocusLengthFacter;
		len = Mathf.Clamp(len, FocusLengthFacter, 1f);
		
		float now_focus_time = FocusTime * len;
		if(len <= 0.25f)
		{	is_no_wait = true;
		}
		
		focus_start_zoom_ = now_zoom_;
		GameObject target = locater_.gameObject;
		yield return StartCoroutine
        ( TweenObject.tweenValueTo(target, new TweenObject.ValueToCB(onFocusValue), null, now_focus_time, FocusType) );
		
		// Zoom only rises toward FocusZoomLength and is never lowered. The final assignment snaps
		// exactly to the target whatever the tween's last step was.
		if(now_zoom_ < FocusZoomLength)
		{	now_zoom_ = FocusZoomLength;
			zoom(0f);
		}
		locater_.position = last_focus_target_pos_;
		
		IsNowFocus = false;
	}
	private void tickFocus( Vector3 world_pos )
	{	Vector3 target_pos = world_pos + FocusOffset;
		target_pos.y = locater_.position.y;
		locater_.position = target_pos;
	}
	float focus_start_zoom_;
	Vector3 last_focus_this_pos_;
	Vector3 last_focus_target_pos_;
	/// <summary>
	/// Tween callback with progress t: it blends the position from the start snapshot, and zoom
	/// from focus_start_zoom_ when below FocusZoomLength.
	/// </summary>
	private void onFocusValue( float t )
	{	locater_.position = MMath.lerpVector3( last_focus_this_pos_, last_focus_target_pos_, t); 	
		
		if(now_zoom_ < FocusZoomLength)
		{	now_zoom_ = Mathf.Lerp( focus_start_zoom_, FocusZoomLength, t);
			zoom(0f);
		}
	}
	
	/// <summary>
	/// Hides areas that have no save record or are Hidden, if their opening effect has not been
	/// played yet or they are already queued for it.
	/// </summary>
	public void checkOpenProducts()
	{	foreach(QuestMapArea area in areas_)
		{	ACSaveData.Area s_area = ACSaveDataUtil.getArea( area.ID );
			if(s_area == null || s_area.area_state == (int)ACSaveData.Area.eAreaState.Hidden)
			{	if( !ACSaveDataUtil.isAlreadyOpenProductArea(area.ID) ||
					now_open_areas_.Contains( area.ID ) )
				{	area.setShow( false );
				}
			}
		}
	}
	/// <summary>
	/// Shows or hides the map and sets each area's visibility from save state. With the tutorial
	/// finished, quest events run first because they can change area states. checkOpenProduct runs
	/// after the loop, so its hiding of New areas overrides the show set here.
	/// </summary>
	public void setActive( bool is_active )
	{	Libs.SetActive(gameObject, is_active);
		if(Tutorial.TutorialManager.isEnd() && is_active)
		{	checkAreaEvents();
		}
		foreach(QuestMapArea area in areas_)
		{	
			// Areas queued for an opening effect stay hidden; the effect reveals them later.
			if(now_open_areas_.Contains( area.ID ) && is_active == true)
			{	area.setShow( false );
			}else
			{	bool show = is_active;
				// An area_state of 0 always hides the area, as does an area with no save record.
				ACSaveData.Area s_area = ACSaveDataUtil.getArea( area.ID );
				if( s_area == null || s_area.area_state == 0 )
				{
					show = false;
				}
				area.setShow( show );
			}
		}
		if(Tutorial.TutorialManager.isEnd() && is_active)
		{	checkOpenProduct();
		}
	}
	
	/// <summary>
	/// Callers can check this before playAreaOpenProducts to see whether any opening effects are
	/// pending.
	/// </summary>
	public bool isOpenProduct()
	{
		if(now_open_areas_ == null)
		{	return false;
		}
		
		return (now_open_areas_.Count > 0);
	}
	
	/// <summary>
	/// Plays the opening effects for every queued area in order, then empties the queue so they do
	/// not play twice.
	/// </summary>
	public IEnumerator playAreaOpenProducts()
	{
		if(now_open_areas_ == null)
		{	now_open_areas_ = new List<int>();
		}
		if(now_open_areas_.Count > 0)
		{	yield return StartCoroutine(openAreaProducts( now_open_areas_ ));
			now_open_areas_.Clear();
		}
	}
	
	/// <summary>
	/// Only the phase-7 sub-step 41 case is tested ahead of plain phase 7, and order matters there.
	/// The chosen coroutine is started but not awaited, so setup ends at once while the tutorial
	/// flow runs on its own.
	/// </summary>
	public IEnumerator setup()
	{
		init();
		
		if(Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase1)
		{ StartCoroutine(TutorialPhase1Setup());
		}
		else if(Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase3){ StartCoroutine( TutorialPhase3Setup () ); }
		else if(Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase4){ StartCoroutine( TutorialPhase4Setup () ); }
		else if(Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase5){ StartCoroutine( TutorialPhase5Setup () ); }
		else if(Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase6){ StartCoroutine( TutorialPhase6Setup () ); }
		else if(Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase7
				&& Tutorial.TutorialManager.SubStep == 41)	{ StartCoroutine( TutorialPhase7SubStep41Setup () ); }
		else if(Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase7){ StartCoroutine( TutorialPhase7Setup () ); }
		else
		{
			NormalSetup();
		}
		yield break;
	}

	/// <summary>
	/// Set by updateScroll when a drag starts; the phase-1 tutorial waits for it.
	/// </summary>
	bool tutorial_scroll_flg;
	/// <summary>
	/// First tutorial run: it locks movement and asks for a drag, waits 5 seconds until the glide
	/// stops, then plays the opening effect for the first area allowed for the player's faction. It
	/// ends by pointing a touch hint at that area.
	/// </summary>
	private IEnumerator TutorialPhase1Setup()
	{
		IsMoveEnableD = false;
		setupAreas();
		now_zoom_ = InitZoomFacter;
		zoom(0);
		
		GP.Instance.clearLocalSaveData();
		GP.Instance.localSave();

		//全てのエリアを閉じます
		saveAreaPositions();
		// Hides every area that has a save record after clearing local save data.
		List<ACSaveData.Area> areas = ACSaveDataUtil.getAreas();
		foreach(ACSaveData.Area itr in areas)
		{	int area_id = itr.getAreaID();
			QuestMapArea area = getArea( area_id );
			area.setShow( false );
		}
		GP.Instance.localSave();

		Input.enable = false;
		yield return new WaitForSeconds(1.5f);	
		Input.enable = true;
				
		Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7100);
		yield return null;
		
		while(Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing){ yield return null;}
		IsMoveEnableD = true;
		
		Tutorial.TutorialManager.addTutorialMenu( Tutorial.eAnim.AnimDrug, Singleton<StaticUI>.Instance.gameObject.transform );
		
		while(tutorial_scroll_flg == false)
		{	yield return null;
		}
		
		// Waits until the drag glide has fully stopped before the next navi event.
		yield return new WaitForSeconds(5f);
		while(now_move_ != Vector3.zero)
		{	yield return null;
		}
		
		Tutorial.TutorialManager.clearTutorialMenu();
		IsMoveEnableD = false;
		Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7101);
		
		while(Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing){ yield return null;}
		Singleton<StaticUI>.Instance.disableUI();
		
		Input.enable = false;
		
		// The last played area is the default; the first is_first_open area that the player's
		// faction may open replaces it.
		QuestMapArea q_area = getArea( ACSaveDataUtil.getLastPlayArea() );
		foreach(QuestMapArea item in areas_)
		{
			if(item.AreaData.is_first_open && (
				(GP.Instance.PlayerData.user_faction == (int)Param.UserDefine.Faction.Red && item.AreaData.is_open_r)||
				(GP.Instance.PlayerData.user_faction == (int)Param.UserDefine.Faction.Blue && item.AreaData.is_open_b)||
				(GP.Instance.PlayerData.user_faction == (int)Param.UserDefine.Faction.Green && item.AreaData.is_open_g)))
			{
				q_area = item;
				break;
			}
		}
		
		yield return StartCoroutine( focus( area_positions_[ q_area.ID ], false ) );
		
		Sound.Instance.playSE(Sound.eSERoot.SE018);
		
		GameObject panel = null;
		Animation anim = null;
		int q_area_id = 0;
		// The effect is placed at the area's position plus the prefab's own offset. Its animation
		// event calls onOpenAreaProduct_ShowAreaTiming, which needs last_product_area_ set first.
		Vector3 pos = q_area.transform.position;
		
		Object prefab_area_product = Resources.Load( "Prefabs/Scenes/Quest/area_open" );
		GameObject area_product = Instantiate(prefab_area_product) as GameObject;
		AnimEventRecever cb = area_product.GetComponent<AnimEventRecever>();
		last_product_area_ = q_area;
		cb.OnEventCB = onOpenAreaProduct_ShowAreaTiming;
		Transform area_trans = area_product.transform;
		gameObject.transform.bindTransform( area_trans );
		area_trans.position = pos + area_trans.position;
		
		Object prefab_panel = Resources.Load( "Prefabs/Scenes/Quest/Panel_area_open" );
		panel = Instantiate(prefab_panel) as GameObject;
		SceneBase.MenuRoot.bindTransform( panel.transform );
		
		AreaData area_data;
		GP.Instance.getAreaData( q_area.ID, out area_data );
		q_area_id = area_data.area_id;
		
		anim = panel.animation;
		
		// openArea applies the area's opened state, then the area is hidden so the effect can
		// reveal it; setShow(true) after the animation makes sure it ends up visible.
		openArea( q_area_id );
		q_area.setShow(false);
		
		anim.Play("FX_area_open_start");
		while(area_product.animation.isPlaying){ yield return null;}
		q_area.setShow(true);
		yield return new WaitForSeconds(2f);
		Input.enable = true;
		
			
		Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7102);
		
		while(Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing){ yield return null;}
		anim.Play("FX_area_open_close");
		while(anim.isPlaying){ yield return null;}
		Destroy(panel);
		Destroy(area_product);
		panel = null;
		area_product = null;
		Singleton<StaticUI>.Instance.enableUI(Menu_Main.eMode.Normal);
		
		TutorialQuestAreaTouchAnim(q_area);
		IsMoveEnableD = true;
	
	}
	
	/// <summary>
	/// Card tutorial: enables only the Card button with a touch hint, waits for its popup, then
	/// leaves only Card_Powerup usable and points a hint at it.
	/// </summary>
	private IEnumerator TutorialPhase3Setup()
	{
		yield return StartCoroutine( TutorialSetupNaviCharaEvent(7380) );
		
		IsMoveEnableD = false;
		
		TutorialMainMenuBtnActiveTouchAnim( Menu_Main.eBtn.Card );
		
		while(!Singleton<StaticUI>.Instance.IsOpenPopup)
		{	yield return null;
		}
		Input.enable = false;
		TutorialCardMenuPopupActiveBtn(StaticUI.ePopupBtn.Card_Powerup);
		Input.enable = true;
		GameObject target_btn = Singleton<StaticUI>.Instance.getBtnObject(StaticUI.ePopupBtn.Card_Powerup);
		
		if(target_btn != null)
		{	GameObject touch_obj = Tutorial.TutorialManager.addTutorialMenu( Tutorial.eAnim.AnimTouch, target_btn.transform );
		}
		
	}
	
	/// <summary>
	/// Points a touch hint at the last played area, falling back to the first area in the array.
	/// </summary>
	private IEnumerator TutorialPhase4Setup()
	{
		yield return StartCoroutine( TutorialSetupNaviCharaEvent(7460) );
		QuestMapArea q_area = getArea( ACSaveDataUtil.getLastPlayArea() );
		if(q_area == null)
		{	q_area = areas_[0];
		}
		TutorialQuestAreaTouchAnim(q_area);
		
	}
	
	/// <summary>
	/// Leaves only Summons enabled; TutorialSummonsCB removes the hint on the next main-menu click
	/// and unsubscribes itself.
	/// </summary>
	private IEnumerator TutorialPhase5Setup()
	{	yield return StartCoroutine( TutorialSetupNaviCharaEvent(7580) );
		
		IsMoveEnableD = false;
		TutorialMainMenuBtnActiveTouchAnim( Menu_Main.eBtn.Summons);
		Singleton<StaticUI>.Instance.MainMenu.OnClick += TutorialSummonsCB;
	}
	
	private IEnumerator TutorialPhase6Setup()
	{	yield return StartCoroutine( TutorialSetupNaviCharaEvent(7680) );
		
		IsMoveEnableD = false;
		TutorialMainMenuBtnActiveTouchAnim( Menu_Main.eBtn.Card);
		while(!Singleton<StaticUI>.Instance.IsOpenPopup)
		{	yield return null;
		}
		Input.enable = false;
		TutorialCardMenuPopupActiveBtn(StaticUI.ePopupBtn.Card_EditDeck);
		Input.enable = true;
		GameObject target_btn = Singleton<StaticUI>.Instance.getBtnObject(StaticUI.ePopupBtn.Card_EditDeck);
		
		if(target_btn != null)
		{
			GameObject touch_obj = Tutorial.TutorialManager.addTutorialMenu( Tutorial.eAnim.AnimTouch, target_btn.transform );
		}
	}
	
	private IEnumerator TutorialPhase7Setup()
	{	yield return StartCoroutine( TutorialSetupNaviCharaEvent(7760) );
		
		IsMoveEnableD = false;
		TutorialMainMenuBtnActiveTouchAnim( Menu_Main.eBtn.PvP);
	}
	/// <summary>
	/// Ends the tutorial: plays the final navi event, sets the step to End, re-enables all buttons,
	/// then calls TutorialEndCB if one was set.
	/// </summary>
	private IEnumerator TutorialPhase7SubStep41Setup()
	{
		yield return StartCoroutine( TutorialSetupNaviCharaEvent(7800) );
		yield return StartCoroutine(Tutorial.TutorialManager.setTutorialStep(Tutorial.eMainPhase.End));
		Singleton<StaticUI>.Instance.setEnableButtonAll(true);
		if(TutorialEndCB != null){ TutorialEndCB(0);}
	}
	
	
	/// <summary>
	/// The hint is moved to the QuestMap layer so it draws with the map, and it gets the fixed
	/// tutorial position with zero rotation.
	/// </summary>
	private void TutorialQuestAreaTouchAnim( QuestMapArea q_area )
	{	GameObject ui_obj = q_area.Button.gameObject;
		GameObject anim_obj = Tutorial.TutorialManager.addTutorialMenu( Tutorial.eAnim.AnimTouch, ui_obj.transform);
		Libs.SetLayer( anim_obj, LayerMask.NameToLayer("QuestMap"));
		Vector3 pos = anim_obj.transform.localPosition;
		pos = Tutorial.TutorialManager.getTutorialMenuPos(Tutorial.eTutorialMenuPos.QuastArea);
		anim_obj.transform.localPosition = pos;
		anim_obj.transform.localEulerAngles = Vector3.zero;
		SyncroAnimations.syncroAll();
	}
	
	private void TutorialSummonsCB(int id)
	{	Tutorial.TutorialManager.clearTutorialMenu();
		Singleton<StaticUI>.Instance.MainMenu.OnClick -= TutorialSummonsCB;
	}
	
	/// <summary>
	/// Common tutorial setup: it prepares areas and zoom, then focuses on the last played area the
	/// first time or restores the saved view otherwise, as NormalSetup does. After 1.5 seconds of
	/// blocked input it plays the navi event and waits for it to finish. Buttons stay disabled, so
	/// the caller enables the ones it needs.
	/// </summary>
	IEnumerator TutorialSetupNaviCharaEvent(int event_id)
	{	setupAreas();
		now_zoom_ = InitZoomFacter;
		zoom(0);
		
		
		saveAreaPositions();
		
		Input.enable = false;
		Singleton<StaticUI>.Instance.setEnableButtonAll(false);
			if(!IsSaveTRC){ IsSaveTRC = true;
							
				QuestMapArea area = getArea( ACSaveDataUtil.getLastPlayArea() );
				if(area == null)
				{	area = areas_[0];
				}
				StartCoroutine( focus( area_positions_[ area.ID ], true) );
			}else
			{	reloadSaveParams();
			}
						
			SyncroAnimations.syncroAll();
			yield return new WaitForSeconds(1.5f);	
			Input.enable = true;
			Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(event_id);
			while(Singleton<StaticUI>.Instance.NaviChara.IsPlyaing)
			{	yield return null;
			}
	}
	
	private void TutorialMainMenuBtnActiveTouchAnim( Menu_Main.eBtn btn_id )
	{	Singleton<StaticUI>.Instance.MainMenu.setEnableButton( btn_id, true );
		GameObject btn_obj = Singleton<StaticUI>.Instance.MainMenu.getBtnObject(btn_id);
		if(btn_obj != null)
		{	GameObject touch_obj = Tutorial.TutorialManager.addTutorialMenu( Tutorial.eAnim.AnimTouch, btn_obj.transform );
		}
	}
	
	private void TutorialCardMenuPopupActiveBtn( StaticUI.ePopupBtn btn_id )
	{
		Tutorial.TutorialManager.clearTutorialMenu();
		Singleton<StaticUI>.Instance.MainMenu.setEnableButton(Menu_Main.eBtn.Card, false);
		// Disables every popup button whose enum value lies from Card_Powerup to
		// Card_BarracksExtend, plus Cancel, then enables only btn_id.
		for(int i = (int)StaticUI.ePopupBtn.Card_Powerup; i <= (int)StaticUI.ePopupBtn.Card_BarracksExtend; i++)
		{	Singleton<StaticUI>.Instance.setEnablePopupButton( (StaticUI.ePopupBtn)i , false);
		}
		Singleton<StaticUI>.Instance.setEnablePopupButton( StaticUI.ePopupBtn.Cancel, false );
		Singleton<StaticUI>.Instance.setEnablePopupButton( btn_id, true );
	}
	
	/// <summary>
	/// Lets quest events decide which event areas open. Each area whose type is not Normal gets its
	/// old state recorded (Hidden if it has no record), is hidden and is marked MAX. Every event
	/// whose start condition holds then runs. Any area still at MAX was opened by no event, so it
	/// goes back to Hidden and its played-effect record is cleared.
	/// </summary>
	private void checkAreaEvents()
	{	List<QuestMapArea> events_have_areas = new List<QuestMapArea>();
		foreach(QuestMapArea area in areas_)
		{	area.loadAreaData();
			if(area.AreaData == null){ continue;}
			Param.Common.eAreaType type = (Param.Common.eAreaType)area.AreaData.area_type;
			switch(type)
			{	case Param.Common.eAreaType.Normal: continue;
				default: break;
			}
			events_have_areas.Add(area);
		}
		
		Dictionary<int, ACSaveData.Area.eAreaState> old_states = new Dictionary<int, ACSaveData.Area.eAreaState>();
		foreach(QuestMapArea area in events_have_areas)
		{	ACSaveData.Area s_area = ACSaveDataUtil.getArea(area.ID);
			if(s_area == null)
			{	old_states.Add(area.ID, ACSaveData.Area.eAreaState.Hidden);
			}else
			{	old_states.Add(area.ID, (ACSaveData.Area.eAreaState)s_area.area_state);
			}
			area.setShow(false);
			ACSaveDataUtil.setAreaState(area.ID, ACSaveData.Area.eAreaState.MAX);
		}
		
		QuestEventData[] event_datas = GP.Instance.getQuestEventAll();
		if(event_datas != null)
		{	foreach(QuestEventData itr in event_datas)
			{	if(QuestEventSystem.isStartEvent(itr.event_id))
				{	QuestEventSystem.startEvent( itr.event_id );
				}
			}
		}
		
		foreach(QuestMapArea area in events_have_areas)
		{	ACSaveData.Area s_area = ACSaveDataUtil.getArea(area.ID);
			if(s_area == null){ continue;}
			// An area an event set to New keeps New only if its recorded old state had value 0;
			// otherwise the old state is restored, so the opening effect plays only for areas that
			// were not open before.
			switch((ACSaveData.Area.eAreaState)s_area.area_state)
			{	case ACSaveData.Area.eAreaState.New:
					ACSaveData.Area.eAreaState old_state = old_states[area.ID];
					if((int)old_state != 0)
					{	ACSaveDataUtil.setAreaState(area.ID, old_state);
					}
					break;
				case ACSaveData.Area.eAreaState.MAX:
					ACSaveDataUtil.removeOpenProductArea( area.ID );
					ACSaveDataUtil.setAreaState(area.ID, ACSaveData.Area.eAreaState.Hidden);
					break;
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the queue from save records in the New state whose effect has not been played.
	/// Duplicates, IDs with no area on the map and IDs without area data are skipped; queued areas
	/// are hidden until their effect runs.
	/// </summary>
	private void checkOpenProduct()
	{
		now_open_areas_ = new List<int>();
		List<ACSaveData.Area> save_areas = ACSaveDataUtil.getAreas();
		foreach(ACSaveData.Area s_area in save_areas)
		{	
			if((ACSaveData.Area.eAreaState)s_area.area_state != ACSaveData.Area.eAreaState.New){ continue;}
			int area_id = s_area.getAreaID();
            if (now_open_areas_.Contains(area_id) == false &&
                ACSaveDataUtil.isAlreadyOpenProductArea(area_id) == false)
            {
                QuestMapArea q_area = getArea(area_id);
                AreaData area_data;
                if (null != q_area &&
                    GP.Instance.getAreaData(area_id, out area_data) == true)
                {
                    q_area.setShow(false);
                    now_open_areas_.Add(area_id);
                }
            }
		}
	}
	
	/// <summary>
	/// Events and the raid boss area are applied before positions are saved and areas are set up;
	/// checkOpenProduct runs last so that areas waiting for their effect stay hidden.
	/// </summary>
	private void NormalSetup()
	{
        now_zoom_ = InitZoomFacter;
        zoom(0);
        checkAreaEvents();
        checkRaidBoss();
		
        saveAreaPositions();
        setupAreas();

        checkOpenProduct();
        if (IsSaveTRC == false)
        {
            IsSaveTRC = true;

            QuestMapArea area = getArea(ACSaveDataUtil.getLastPlayArea());
            if (area == null)
            {
                area = areas_[0];
            }
            StartCoroutine(focus(area_positions_[area.ID], true));
        }
        else
        {
            reloadSaveParams();
        }

        SyncroAnimations.syncroAll();

        IsMoveEnableD = true;
	}
	
	/// <summary>
	/// After the saved transforms are restored, zoom(0) rewrites the camera's local Y, Z and pitch
	/// from InitZoomFacter; only its other components keep the saved values.
	/// </summary>
	private void reloadSaveParams()
	{	locater_.position = SaveT;
		locater_.rotation = SaveR;
		locater_.localScale = SaveC;
		
		Transform cam_trans = QuestMapCamera.transform;
		cam_trans.position = SaveCamPos;
		cam_trans.rotation = SaveCamRot;
		
		now_zoom_ = InitZoomFacter;
		zoom(0);
        
	}
	
	/// <summary>
	/// Plays the opening effect for each area in order, with movement and input blocked and after
	/// any scene transition has finished. Each area is focused, revealed by its effect and recorded
	/// as played. Only the last area gets the panel animation, and the navi event gets that area's
	/// AreaData.area_id. Callers pass a non-empty list, since anim is set only inside the loop.
	/// </summary>
	private IEnumerator openAreaProducts( List<int> areas )
	{	
		IsMoveEnableD = false;
		
		Input.enable = false;
		while(SceneBase.IsTransitScene){ yield return 0;}
		
		GameObject panel = null;
		Animation anim = null;
		
		Object prefab_area_product = Resources.Load( "Prefabs/Scenes/Quest/area_open" );
		int cnt = areas.Count;
		int area_id = 0;
		
		for(int i = 0; i < cnt; i++)
		{	yield return null;
			
			area_id = areas[i];
			QuestMapArea area = getArea( area_id );
			Vector3 pos = area.transform.position;
			
			yield return StartCoroutine( focus( pos, false ) );
			
			Sound.Instance.playSE(Sound.eSERoot.SE018);
			
			GameObject area_product = Instantiate(prefab_area_product) as GameObject;
			AnimEventRecever cb = area_product.GetComponent<AnimEventRecever>();
			last_product_area_ = area;
			cb.OnEventCB = onOpenAreaProduct_ShowAreaTiming;
			Transform area_trans = area_product.transform;
			gameObject.transform.bindTransform( area_trans );
			area_trans.position = pos + area_trans.position;
			
			if(i == cnt - 1)
			{	Object prefab_panel = Resources.Load( "Prefabs/Scenes/Quest/Panel_area_open" );
				panel = Instantiate(prefab_panel) as GameObject;
				SceneBase.MenuRoot.bindTransform( panel.transform );
				area_id = area.AreaData.area_id;
				anim = panel.animation;
				anim.Play("FX_area_open_start");
			}
			while(area_product.animation.isPlaying){ yield return null;}
			Destroy(area_product);
			last_product_area_ = null;
			area.setShow(true);
			ACSaveDataUtil.addOpenProductArea(area_id);
			
		}
		// Saves once, after every area is recorded.
		GP.Instance.localSave();
		while(anim.isPlaying){ yield return null;}
		yield return new WaitForSeconds(2f);
		IsMoveEnableD = true;
		
		Input.enable = true;
		
		Singleton<StaticUI>.Instance.NaviCharaManager.setQuestAreaID(area_id);
		Singleton<StaticUI>.Instance.NaviCharaManager.playNaviCharaEvent(NaviCharaEventManager.eEventType.OpenNewArea);
		
		while(Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing){ yield return null;}
		anim.Play("FX_area_open_close");
		while(anim.isPlaying){ yield return null;}
		Destroy(panel);
		
	}

	QuestMapArea last_product_area_;
	/// <summary>
	/// Animation event callback that shows the area at the effect's timing; the string argument is
	/// ignored.
	/// </summary>
	private void onOpenAreaProduct_ShowAreaTiming(string s)
	{	last_product_area_.setShow(true);
	}

	/// <summary>
	/// Dictionary.Add throws if two areas share an ID.
	/// </summary>
	private void saveAreaPositions()
	{	area_positions_ = new Dictionary<int, Vector3>();
		foreach(QuestMapArea area in areas_)
		{	area_positions_.Add(area.ID, area.transform.position);
		}
	}

	
	/// <summary>
	/// Returns the ID of the first shown area in array order, or -1 when none is shown.
	/// </summary>
	public int getNowOpenAreaID()
	{	foreach(QuestMapArea area in areas_)
		{	if(area.IsShow)
			{	return area.ID;
			}
		}
		return -1;
	}
	public QuestMapArea getArea(int area_id)
	{	foreach(QuestMapArea area in areas_)
		{	if(area.ID == area_id)
			{	return area;
			}
		}
		return null;
	}
	/// <summary>
	/// Returns null without changes if no area has the ID. zoom gets now_zoom_ itself, so zoom
	/// rises by min(now_zoom_, ZoomSpeedMax) before the clamp to 1, and area scales are applied
	/// again.
	/// </summary>
	public QuestMapArea openArea( int area_id )
	{	foreach(QuestMapArea area in areas_)
		{	if(area.ID == area_id)
			{	openAreaInner(area);
				zoom(now_zoom_);
				return area;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Areas with no AreaData are skipped before loadAreaData runs. The others get the click
	/// handler and fresh data, are opened when is_first_open allows their faction, and are set up;
	/// scales are applied last.
	/// </summary>
	private void setupAreas()
	{	if(areas_ == null){ return;}
		foreach(QuestMapArea area in areas_)
		{	if(area.AreaData == null) 
			{	Debug.LogWarning("[warning! questmap]: not found area data : ID -- " + area.ID);
				continue;
			}
			area.OnClick = onClickArea;
			area.loadAreaData();
			if(area.AreaData != null && area.AreaData.is_first_open)
			{	openAreaInner(area);
			}
			area.setup();
		}
		applyZoomScales();
	}
	/// <summary>
	/// For Red, Green and Blue players, an area not marked open for that faction is left unchanged;
	/// any other faction value always shows it.
	/// </summary>
	private void openAreaInner(QuestMapArea area)
	{	int faction = GP.Instance.PlayerData.user_faction;
		if(faction == (int)Param.UserDefine.Faction.Red  && area.AreaData.is_open_r == false){ return;}
		if(faction == (int)Param.UserDefine.Faction.Green&& area.AreaData.is_open_g == false){ return;}
		if(faction == (int)Param.UserDefine.Faction.Blue && area.AreaData.is_open_b == false){ return;}
		area.showState();
	}
	
	private void onClickArea(int id)
	{	if(OnClick != null)
		{	OnClick(id);
		}
	}
	
	/// <summary>
	/// Changes zoom by a signed step whose size is capped at ZoomSpeedMax and keeps the result in
	/// 0..1. With 0.5, a step of 0.3 and a cap of 0.1, the result is 0.6. Camera local Y and Z and
	/// the X rotation then blend from far to near values, and zoom(0) just re-applies the current
	/// pose.
	/// </summary>
	public void zoom( float zoom)
	{	Transform cam_trans = QuestMapCamera.transform;
		now_zoom_ += Mathf.Min(Mathf.Abs(zoom), ZoomSpeedMax) * Mathf.Sign(zoom);
		now_zoom_ = Mathf.Clamp(now_zoom_, 0f, 1f);
		
		Vector3 pos = cam_trans.localPosition;
		pos.y = Mathf.Lerp( CamZoomFarY , CamZoomNearY , now_zoom_);
		pos.z = Mathf.Lerp( CamZoomFarZ , CamZoomNearZ , now_zoom_);
		
		cam_trans.localPosition = pos;
		
		Vector3 rot = cam_trans.rotation.eulerAngles;
		rot.x = Mathf.Lerp(CamZoomFarRotateX, CamZoomNearRotateX, now_zoom_);
		cam_trans.rotation = Quaternion.Euler(rot);
		
		applyZoomScales();
	}
	
	private void applyZoomScales()
	{
        Vector3 scale = new Vector3
        (AreaScaleFacterX * (1f - now_zoom_) + AreaScaleMin
        , AreaScaleFacterY * (1f - now_zoom_) + AreaScaleMin
        , 1f);
        foreach(QuestMapArea item in areas_)
        {   if(item == null) { continue; }
            if(item.Root != null)
			{	item.Root.transform.localScale = scale;
			}
       }
		
	}

	float prev_pinch_zoom_;
	float now_pinch_facter_ = 0f;
	bool Pinching;
	/// <summary>
	/// Ignored while movement is disabled. Started sets Pinching, records the baseline zoom and
	/// clears momentum; Updated zooms by the pinch delta and re-clamps the locater because the
	/// bounds depend on zoom. Pinching is cleared only by LateUpdate's resume countdown.
	/// </summary>
	void OnPinch(PinchGesture gesture)
    {
		if(IsMoveEnableD == false)
		{	return;
		}
		switch(gesture.Phase)
		{	case ContinuousGesturePhase.Started:
				Vector2 pos = Input.mousePosition;
				if(Input.touchCount >= 2)
				{	pos = gesture.Position;
				}
				Ray ray = QuestMapCamera.ScreenPointToRay(pos);
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit, 1000000, 1 << LayerMask.NameToLayer("RayRecever")))
				{
				}
				Pinching = true;
				prev_pinch_zoom_ = now_zoom_;
				now_pinch_facter_ = 0;
				resetMovePower();
			break;
			case ContinuousGesturePhase.Updated:
				Pinching = true;
				if(Pinching)
				{	zoom( gesture.Delta * PinchZoomSpeed );
					now_pinch_facter_ += now_zoom_ - prev_pinch_zoom_;
					prev_pinch_zoom_ = now_zoom_;
		        	bindPosition();
				}
		        break;
			default:
				break;
		}
    }

    public QuestMapArea RaidBossArea { get; private set; }

    /// <summary>
    /// RaidBossArea becomes null if no area on the map has this ID.
    /// </summary>
    public void openRaidBossArea(int area_id)
	{
        RaidBossArea = openArea(area_id);
	}

    /// <summary>
    /// Opens the area named in the raid boss info when a raid boss area exists.
    /// </summary>
    public void checkRaidBoss()
	{
        if (GP.Instance.IsExistsRaidBossArea)
        {
            openRaidBossArea(GP.Instance.RaidBossUserInfo.area_id);
        }
	}
}
