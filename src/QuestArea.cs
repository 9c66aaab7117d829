/*
 * Wraps one quest area map. create instantiates the area prefab for an id and records its start
 * position. setup loads the area data, gathers the QuestPoint children under "points" and prepares
 * each one, and setMode switches between the map, battle background and hidden views. Point clicks
 * go through onClickPoint to OnClickPoint. The raid boss part asks the server about the boss, then
 * either shows the boss point at once or reserves a reveal that showRaidbossProduct plays later.
 * isClear and Checker judge whether an area is cleared from save data and the area's clear rule.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestArea : MonoBehaviour {


	public enum eMode {
		Normal = 0,
		BattleBack,
		Invisible,
		MAX,
	}

	public eMode NowMode {
		get; private set;
	}



	private Texture bg_tex_ = null;
	public Texture BG { get; private set; } // createの前に参照された場合、とれない


	/// <summary>
	/// Called with a point id whenever a point is clicked; while it is null, clicks are ignored.
	/// </summary>
	public Libs.SelectCB OnClickPoint = null;


	/// <summary>
	/// エリアID
	/// </summary>
	public int ID { get; private set; }

	/// <summary>
	/// 一旦クエストから戻った場合に一瞬新しくクリアになったポイントが見えるのを防止する
	/// </summary>
	[HideInInspector]
	public int LastTryPointID = 0;


	/// <summary>
	/// Set by setup from GP area data, and null until setup has run.
	/// </summary>
	public Param.Quest.AreaData Data { get; private set; }

	/// <summary>
	/// World position saved at creation; setMode moves the map back to it on every call.
	/// </summary>
	Vector3 first_position_;

	Transform points_root_ = null;
	/// <summary>
	/// Filled by setup from the points child, inactive points included. getPoint, restart and the
	/// mode switches walk this array, so they need setup to have run first.
	/// </summary>
	QuestPoint[] points_;
	public QuestPoint[] Points{ get { return points_; } }

	UnityEngine.Object point_prefab_ = null;

	/// <summary>
	/// Set when the raid boss point has to wait for its reveal effect; cleared at the end of
	/// showRaidbossProduct.
	/// </summary>
	bool is_reserve_product_raidboss_ = false;

	void OnDestroy() {
		bg_tex_ = null;
	}
	/// <summary>
	/// Linear search by point ID; returns null when no point has that id.
	/// </summary>
	public QuestPoint getPoint( int point_id ) {
		foreach(QuestPoint itr in points_) {
			if(itr.ID == point_id) {
				return itr;
			}
		}
		return null;
	}

	//生成まわり

	public static QuestArea create(int id) {

		// Returns null with a warning when the prefab is missing, so callers must check the
		// result. The root is bound under the 2D menu root before its position is saved.
		GameObject root_obj = GP.Instance.getStreamAsset(20000).inst( ResourcesPath.ASB.AreaMap(id) );
		if(root_obj==null){
			Debug.LogWarning("[Error!] not found area prefab!  ID : " + id);
			return null;
		}

		SceneBase.bindMenuRoot2D( root_obj );
		QuestArea ret = Libs.attachComponent<QuestArea>( root_obj );
		ret.ID = id;

		ret.first_position_ = root_obj.transform.position;

		return ret;
	}


	/// <summary>
	/// Finds the first child UITexture, inactive ones included, whose name contains "areamap_". It
	/// then waits frame by frame until that texture is loaded before publishing it as BG. If there
	/// is no such child, BG stays null.
	/// </summary>
	IEnumerator Start() {

		UITexture[] texs = GetComponentsInChildren<UITexture>(true);
		UITexture tex = null;
		foreach(UITexture itr in texs) {
			if( itr.name.Contains("areamap_")) {
				tex = itr; break;
			}
		}

		if(tex != null) {
			while(tex.mainTexture == null) {
				yield return null;
			}
			BG = tex.mainTexture;
		}

		yield break;
	}

	/// <summary>
	/// Normal shows the map and its points, and BattleBack shows the map with every point hidden.
	/// Invisible deactivates the whole object and leaves the points alone. Every mode also resets
	/// the position to first_position_.
	/// </summary>
	public void setMode(eMode mode) {
		NowMode = mode;
		switch(mode) {
		case eMode.Normal:
			Libs.SetActive (gameObject, true);
			setActivePoints(true);
			break;
		case eMode.BattleBack:
			Libs.SetActive (gameObject, true);
			setActivePoints(false);
			break;
		case eMode.Invisible:
			Libs.SetActive (gameObject, false);
			break;
		}

		transform.position = first_position_;
	}

    //勝利ダイアログの表示中は押せないようにする
    public void setEnablePointAll(bool is_enable)
    {
        // Applies to every point, so setup and restart leave all points unclickable until a caller
        // enables them again.
        foreach (QuestPoint itr in points_)
        {
            itr.setEnable(is_enable);
        }
    }


	//セットアップ

	public IEnumerator setup() {

		//クエストクリアの判定に使うパラメーターをを先に見る必要があったので。。
		Param.Quest.AreaData area = null;
		GP.Instance.getAreaData( ID, out area);
		Data = area;

		point_prefab_ = Resources.Load("Prefabs/Scenes/Quest/QuestPoint");
		
		Transform root = transform;
		// The prefab needs a child named "points"; without it points_root_ is null and the next
		// line throws.
		points_root_ = root.FindChild("points");
		points_ = points_root_.GetComponentsInChildren<QuestPoint>(true);
		
		List<int> point_ids = new List<int>();
		foreach(QuestPoint itr in points_) {
			point_ids.Add(itr.ID);
		}
		
		// When the save's area_state is 1, the area's save data is reset for every point id
		// gathered above before the points read it.
		ACSaveData.Area save = ACSaveDataUtil.getArea(ID);
		if(save.area_state == 1) {//開放されたエリア
			GP.Instance.resetAreaSaveData(ID, point_ids);
		}
		
		//設置
		setupPoints();
		
		//見た目だけの切り替え。
		setMode(eMode.Normal);
		// Points end up shown but disabled, waiting for a caller to enable them.
		setEnablePointAll(false);

        yield return null;

		yield break;
	}

	//リスタート時はポイントの再構築のみ行う
	public IEnumerator restart() {
        // Only reruns each point's setup with the current LastTryPointID. No prefab is loaded and
        // no save data is reset.
        foreach (QuestPoint itr in points_)
        {
            itr.setup(ID, LastTryPointID, false);
        }


        setMode(eMode.Normal);
        setEnablePointAll(false);

		yield break;
	}

	//指定したポイントを強制表示
	public void setShowForce( int point_idx ) {
		// point_idx is an index into Points, not the point ID that getPoint takes; an index out of
		// range throws.
		Points[point_idx].setShow(true);
	}
	

	/// <summary>
	/// Prepares every point, then syncs all animations once at the end.
	/// </summary>
	private void setupPoints() {
		foreach(QuestPoint itr in points_) {
			showPoint( itr );
		}
		SyncroAnimations.syncroAll();
	}

	private QuestPoint showPoint(int point_id) {
		return showPoint( getPoint( point_id ) );
	}
	private QuestPoint showPoint(QuestPoint itr) {
		
		setupPointInner( itr );
		itr.setup(ID, LastTryPointID, false);

		return itr;
	}
	private void setupPointInner(QuestPoint itr) {
		
		itr.OnClick = onClickPoint;

		// The visual prefab is instantiated only when the point has no Root yet, so running setup
		// again does not add a second copy.
		if(itr.Root == null) {
			GameObject obj = Instantiate(point_prefab_) as GameObject;
			itr.attach(obj);
		}		
	}

	private void setActivePoints(bool is_enable) {

		// Hiding deactivates the whole points root. Showing reactivates it and shows each point
		// only if isOpenOK.
		if( is_enable == false ) {
			Libs.SetActive(points_root_.gameObject, false);
		}
		else {

			Libs.SetActive(points_root_.gameObject, true);

			foreach(QuestPoint itr in points_) {
				itr.setShow ( itr.isOpenOK() );
			}
		}

		SyncroAnimations.syncroAll();
	}

	private void onClickPoint( int id ) {
		if(OnClickPoint == null) {
			return;
		}

		OnClickPoint( id );
	}



	//エリアごとのクリア判定
	public static bool isClear(int area_id){

		Param.Quest.AreaData area = null;
		// An unknown area id counts as not cleared.
		if(GP.Instance.getAreaData(area_id, out area) == false) { return false; }
		return Checker.isClear(area);
	}

	private class Checker {
		public static bool isClear(Param.Quest.AreaData dat) {
			ACSaveData.Area save_data = ACSaveDataUtil.getArea( dat.area_id );
			// A missing save, or area_state 0 or 1, gives false. State 3 gives true before the
			// clear rule is read.
			if(save_data == null || save_data.area_state == 1 || save_data.area_state == 0 ) { return false; }

			if(save_data != null && save_data.area_state == 3 ) {//クリア済みだったら、勝手にクリア
				return true;
			}

            // An area_clear of zero or less counts as cleared once the state passes the checks
            // above; for example, state 2 with area_clear 0 gives true.
            if (dat.area_clear <= 0)
                return true;

			// Libs.invokeSimpleMethod gets the Checker type, the check_ prefix, area_clear and the
			// param array with the area id, and its result is cast to bool. check_0001 below has
			// the matching signature.
			return (bool)Libs.invokeSimpleMethod( typeof(Checker), "check_", dat.area_clear
			                                      , new object[]{ dat.array_area_clear_param, dat.area_id }, 4 );
		}
		
		//全ポイントクリア
		public static bool check_0001(int[] arg, int area_id) {
			// True only when every point of the area is cleared in the save data.
			return ACSaveDataUtil.isClearPointAll(area_id);
		}
	}



	//レイドボスまわり

	//このエリアに出現するレイドボスのポイント表示
	private QuestPoint showRaidbossPoint(QuestPoint itr, int raidboss_id) {

		setupPointInner( itr );
		// Same preparation as a normal point, but the point is set up for the boss id instead of
		// its usual quest data.
		itr.setupRaidboss(raidboss_id);

		return itr;
	}



	//産物演出待ちが必要
	public bool isProductRaidboss() {
		// True while a reveal is reserved here, or while QuestManager still has its bonus effect
		// to play.
		return is_reserve_product_raidboss_ || Singleton<QuestManager>.Instance.isPlayRaidbossBonusProd();
	}

	/// <summary>
	/// レイドボスエリアなら
	/// </summary>
	public static bool isThisRaidbossArea() {
		// Returns false when the manager, its area or the raid boss user info is missing.
		if(Singleton<QuestManager>.Instance == null) { return false; }
		if(Singleton<QuestManager>.Instance.QuestArea == null) { return false; }
		if(GP.Instance.RaidBossUserInfo == null) { return false; }

		return Singleton<QuestManager>.Instance.QuestArea.ID == GP.Instance.RaidBossUserInfo.area_id;
	}


	//生成して、レイドボスがいる場合は表示
	public IEnumerator setupRaidBoss() {

		// Builds the normal area first, then asks the server for the raid boss user info.
		yield return StartCoroutine(setup());

        yield return StartCoroutine(NetworkUtility.checkGetRaidbossUserInfo());

		//開催中のレイドボスエリアなし、ゲームバージョン古い
		if( GP.Instance.IsExistsRaidBossArea == false
		   || Main.IsLastNetworkErrorStay == true
		   || Main.IsLastNetworkError == true) {

			// The dialog appears only when no raid boss area exists. On a network error the
			// routine goes straight on to the world map.
			if( GP.Instance.IsExistsRaidBossArea == false) {
				yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(	StaticUI.eCommonDialogType.Check
				                                                                          , GP.getMsg(309)
				                                                                          , GP.getMsg(208000)
				                                                                          , GP.getMsg(300)
				                                                                          , string.Empty ));
			}

			yield return null;
			// The jump to the world map runs on CoroutinePlayer rather than on this object, and
			// this coroutine then never finishes, so anything awaiting setupRaidBoss stays
			// waiting.
			CoroutinePlayer.Instance.StartCoroutine( Singleton<StaticUI>.Instance.gotoWorldMapForce(false) );
			while(true) { yield return null; } //待ちすぎだと処理抜けが発生するので、ここでストップ
		}
		
		
		// boss_state 0 is the only case that shows a boss or reserves its reveal. Any other state,
		// or missing info, hides the raid boss in the save data.
		if(GP.Instance.NowRaidBossInfo != null
		   && GP.Instance.NowRaidBossInfo.boss_state == 0/*起動*/) {
			
			int quest_id = GP.Instance.NowRaidBossInfo.raid_boss_type;
			Param.RaidBoss.RaidBossData dat = null;
			if(GP.Instance.getRaidBossData(quest_id, out dat) == false) {
				Debug.LogWarning("[unkwnon raidboss!] ID = " + quest_id);
				yield break;
			}
			//すでにセーブされているか、セーブスキップ直後のレイドボスならセーブをスキップして表示。（保存意味ないので）
			if( ACSaveDataUtil.getLastProductRaidbossID() == quest_id ) {
				// When the last revealed boss id matches, the quest is saved for the boss point
				// and the point is shown at once. Otherwise the reveal is deferred to
				// showRaidbossProduct.
				ACSaveDataUtil.setQuest( GP.Instance.RaidBossUserInfo.area_id, dat.point_id, quest_id );
				showRaidbossPoint( getPoint( dat.point_id ), quest_id );
			}
			else {//産物演出待ち
				is_reserve_product_raidboss_ = true;
			}
		}
		else {
          	ACSaveDataUtil.hiddenRaidboss();
		}

		yield return null;
	}

	//遅延した産物演出を表示
	public IEnumerator showRaidbossProduct() {//QuestManager.beginQuetPlay 直後に１度きり

		// Plays the reveal only when setupRaidBoss reserved it. The bonus effect below and the
		// flag reset run in every case.
		if(is_reserve_product_raidboss_) {
			int raidboss_id = GP.Instance.NowRaidBossInfo.raid_boss_type;
			Param.RaidBoss.RaidBossData dat = null;
			GP.Instance.getRaidBossData(raidboss_id, out dat);
			
			//演出
			QuestPoint point = showRaidbossPoint( getPoint( dat.point_id ), raidboss_id );
			Transform point_t = point.transform;
			Vector3 pos = point_t.position;

			GameObject prod_o = Instantiate( Resources.Load("Prefabs/Scenes/raidboss/RaidBoss_OpenFX") ) as GameObject;
			// The point is reparented under the effect's locator child so that it follows the
			// animation. Afterwards it goes back under its old parent at its old world position.
			Transform prev_parent = point_t.parent;
			Libs.bindTransform( prev_parent, prod_o.transform );
			prod_o.transform.position = pos;
			Libs.bindTransform( prod_o.transform.FindChild("locator"), point_t );
			point_t.localPosition = Vector3.zero;
			
			Sound.Instance.playSE (Sound.eSERoot.SE041);
			Animation anim = prod_o.animation;
			
			while(anim.isPlaying) { yield return null; }
			
			Libs.bindTransform( prev_parent, point_t );
			Destroy( prod_o );
			point_t.position = pos;


			ACSaveDataUtil.showRaidboss( raidboss_id );


			// The navi event id is the faction's base id plus the boss data's show_event_id; for
			// example, base 100 with offset 5 plays event 105. The loop then waits until the event
			// stops.
			int base_id = (int)Singleton<StaticUI>.Instance.NaviCharaManager.baseFactionEventID( (Param.Common.eFaction)GP.Instance.PlayerData.user_faction );
			StartCoroutine( Singleton<StaticUI>.Instance.playNaviCharaEvent( base_id + dat.show_event_id ) );
			while(Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing) {
				yield return null;
			}
		}

		yield return StartCoroutine( Singleton<QuestManager>.Instance.playRaidbossBonusProd() );
		is_reserve_product_raidboss_ = false;

		yield break;
	}
}
