/*
 * Runs the quest scene. It reads a static setup parameter to pick world-map or area-map mode,
 * builds the shared quest map and one area object, and switches between the QuestMap and AreaMap
 * states. To move between the two views, it copies the current frame into a texture on a
 * cross-fade plane, rebuilds the scene behind it, then fades or zooms the plane away;
 * is_transit_state_ blocks the main-menu shortcut while this runs. setup must run first: it loads
 * assets, subscribes the main-menu handler that end removes, and creates QuestMap, which the
 * transitions and startQuest use. startQuest saves area progress, sends the start requests and
 * fills BattleManager's static setup before it loads the battle scene.
 */
using UnityEngine;
using System.Collections;

public class QuestManager : SceneManagerBase<QuestManager>
{
	/// <summary>
	/// Stored in SetupParam; setup reads it to decide which view to build.
	/// </summary>
	public enum eMode
	{
		World = 0,
		Area,
	}

	/// <summary>
	/// Indices registered with setStateType in Awake; MAX is passed to setupBase as the state
	/// count, so it must stay last.
	/// </summary>
	public enum eState
	{
		QuestMap,
		AreaMap,
		MAX,
	}

	/// <summary>
	/// Panel indices used by setActivePanel and attachPanelComponent; MAX is passed to setupBase as
	/// the panel count. The aliases come after MAX and reuse earlier values, so they add no panels.
	/// </summary>
	public enum ePanel
	{
		WorldHUD,
		AreaHUD,
		QuestInfo,
		LoginBonus,
		RaidbossQuestInfo,
		Raidboss_ItemDetail,
		Raidboss_CardDetail,
		Raidboss_Start,
		MAX,
		// Older names some callers still use for the values above.
		World = WorldHUD,
		Area = AreaHUD,
		Login = LoginBonus,
		RaidbossStart = Raidboss_Start,
		RaidbossItemDetail = Raidboss_ItemDetail,
		RaidbossCardDetail = Raidboss_CardDetail,
	}

	/// <summary>
	/// transArea and transQuestMap update the static NowSetupParam, so the next setup reopens the
	/// same view and area.
	/// </summary>
	public class SetupParam
	{
		public eMode mode;
		public int area_id;
	}

	public class TransitionParam
	{
		public SetupParam NowSetupParam;
		public int LastPointID;
		public bool IsRaidBoss = false;
	}

	public const int QUEST_ASSETS_ID = 20000;

	/// <summary>
	/// Static, so it outlives this manager; when it is null, setup replaces it with a World-mode
	/// parameter.
	/// </summary>
	public static SetupParam NowSetupParam = null;

	public static TransitionParam NowTransitionParam = null;

	public float PLANE_SIZE_W;
	public float PLANE_SIZE_H;

	public float CrossFadeZ = -50.0f;

	/// <summary>
	/// True while transQuestMap or transArea runs, so onClickMainMenu cannot start a second
	/// transition on top of the first; setup and both transitions clear it when they finish.
	/// </summary>
	bool is_transit_state_ = false;

	/// <summary>
	/// Screen capture made by generateCrossFadePlane; it is destroyed after each fade and again in
	/// end, in case a fade was cut short.
	/// </summary>
	Texture2D fade_tex_ = null;
	/// <summary>
	/// Static fields are set once, from the screen size at the time the class is first used; every
	/// capture uses this size.
	/// </summary>
	static int RENDER_TEX_W = Screen.width;
	static int RENDER_TEX_H = Screen.height;

	/// <summary>
	/// Static, so the asset load in setup runs only on the first setup; later scene entries skip
	/// it.
	/// </summary>
	static bool isLoadingStreamAssests_ = false;

	/// <summary>
	/// Filled by transArea just before its zoom, then read by onCrossFadeVal on every tween step:
	/// the area's screen position, and the plane's start position and scale.
	/// </summary>
	Vector3 last_crossfade_focus_pos_;
	Vector3 last_crossfade_focus_start_pos_;
	Vector3 last_crossfade_focus_start_scale_;

	/// <summary>
	/// showLoginBonus loops while this is true; the Close button in onClickLoginBonus clears it.
	/// </summary>
	bool isLoginBonus_ = false;

	// ログインボーナスを再生済みかどうか
	public static bool IsAlreadyPlayLoginBonus { get; set; }

	/// <summary>
	/// Static, so one map object is reused across scene entries; end only deactivates it.
	/// </summary>
	public static QuestMap QuestMap { get; private set; }

	/// <summary>
	/// The single live area; generateQuestArea destroys any previous one before it creates a new
	/// one.
	/// </summary>
	public QuestArea QuestArea { get; private set; }

	/// <summary>
	/// Assigned by attachPanelComponent when the base class attaches each panel; null until that
	/// happens.
	/// </summary>
	public Menu_QuestWorldHUD   Menu_WorldHUD  { get; private set; }
	public Menu_QuestAreaHUD    Menu_AreaHUD { get; private set; }
	public Menu_QuestQuestInfo  Menu_QuestInfo { get; private set; }
	public Menu_CardMiniDeck    Menu_MiniDeck { get; private set; }
	public Menu_QuestLoginBonus Menu_LoginBonus { get; private set; }
	public Menu_QuestAreaName   Menu_AreaName { get; private set; }

	public UITexture CrossFadePlane { get; private set; }

	public Menu_RaidBossQuestInfo Menu_RaidbossQuestInfo { get; private set; }

	public Menu_Raidboss_CardDetail Menu_RaidBoss_CardDetail { get; private set; }
	public Menu_Raidboss_ItemDetail Menu_RaidBoss_ItemDetail { get; private set; }

	public GameObject Panel_raidboss_start { get; private set; }

	/***********************************************************************/

	void Awake()
	{
		// 2:3の画面比率がデフォルトの平面サイズ
		float ratio = (float)Screen.width / (float)Screen.height;
		// The reference layout is 720x1080 (2:3). Narrower screens keep the width at 720 and grow
		// the height; for example, 9:16 (ratio 0.5625) gives H = 1080 * 0.6667 / 0.5625 = 1280.
		// Wider screens keep the height at 1080 and use W = 1080 * ratio, so 3:4 gives 810.
		float default_ratio = 2.0f / 3.0f;
		if (ratio < default_ratio)
		{
			PLANE_SIZE_W = 720.0f;
			PLANE_SIZE_H = 1080.0f * (default_ratio / ratio);
		}
		else
		{
			PLANE_SIZE_W = 1080.0f * ratio;
			PLANE_SIZE_H = 1080.0f;
		}
		
		// Floor plus one, so the plane is at least one unit larger than the computed size; 1280
		// becomes 1281.
		PLANE_SIZE_W = Mathf.FloorToInt(PLANE_SIZE_W)+1;
		PLANE_SIZE_H = Mathf.FloorToInt(PLANE_SIZE_H)+1;

		// The MAX entries give the panel and state counts; the two states are then bound to their
		// state classes.
		setupBase((int)ePanel.MAX, (int)eState.MAX);

		setStateType((int)eState.QuestMap, typeof(QuestState_QuestMap));
		setStateType((int)eState.AreaMap, typeof(QuestState_AreaMap));

		TopState = -1;

		MainMenuButton = Menu_Main.eBtn.MAX;

		QuestArea = null;

		{// クロスフェード用の平面を生成

			// One plane per manager, parented under the menu root and hidden until
			// generateCrossFadePlane shows a capture on it; end destroys it.
			GameObject go = new GameObject("CrossFadePlane");
			CrossFadePlane = go.attachComponent<UITexture>();
			Libs.bindTransform(SceneBase.MenuRoot.transform, go.transform);
			Libs.SetActive(CrossFadePlane.gameObject, false);
			CrossFadePlane.shader = Shader.Find("Custom/GUI/Blend");
		}
	}

	/***********************************************************************/

	public override void end()
	{
		base.end();

		// QuestMap is static and kept for the next entry, so it is only hidden, while the area
		// object is destroyed.
		if(QuestMap != null)
		{
			QuestMap.setActive(false);
		}

		if(QuestArea != null)
		{
			Destroy(QuestArea.gameObject);
			QuestArea = null;
		}

		// フェード用の画像を破棄(クロスフェードが中断されたとき対策)
		Destroy(fade_tex_);
		fade_tex_ = null;
		if(CrossFadePlane != null)
		{
			Destroy(CrossFadePlane.gameObject);
			CrossFadePlane = null;
		}

		// Removes the handler that setup added; without this, the main menu event would still call
		// this ended manager.
		Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClickMainMenu;
	}

	/***********************************************************************/

	public IEnumerator setup()
	{
		// マップ関連アセットを取得
		if (!isLoadingStreamAssests_)
		{
			// The flag is set only after the load coroutine finishes.
			yield return StartCoroutine(GP.Instance.loadingStreamAssets(QUEST_ASSETS_ID, typeof(GameObject)));
			isLoadingStreamAssests_ = true;
		}

		Singleton<StaticUI>.Instance.MainMenu.OnClick += onClickMainMenu;

		// クエストマップを生成
		yield return StartCoroutine(generateQuestMap());

		// 遷移パラメータがなければ
		if (NowSetupParam == null || Tutorial.TutorialManager.getNowMainPhase() != Tutorial.eMainPhase.End)
		{
			// Falls back to World when there is no stored parameter, and also whenever the
			// tutorial main phase is not End, so during the tutorial the scene always opens on the
			// world map.
			NowSetupParam = new SetupParam();
			NowSetupParam.mode = eMode.World;
		}

		// エリア遷移を行うならエリアが存在するか確認。
		if (NowSetupParam.mode == eMode.Area)
		{
			Param.Quest.AreaData area_data = null;
			// エリア情報が存在しない場合はワールドマップに戻る
			if (!GP.Instance.getAreaData(NowSetupParam.area_id, out area_data))
			{
				// An area id with no area data opens the world map instead.
				NowSetupParam.mode = eMode.World;
			}

			// エリア情報が取得できた
			if (area_data != null)
			{
				// レイドボスの情報が入っていて、レイドボスのエリアIDと遷移しようとしているエリアが異なる場合
				if (GP.Instance.RaidBossUserInfo != null && GP.Instance.RaidBossUserInfo.area_id != NowSetupParam.area_id)
				{
					// While a raid boss sits in another area, going back to an area whose saved
					// state is 0 falls back to the world map. For example, with a raid boss in
					// area 3 and area 5 saved with state 0, area 5 is not opened.
					ACSaveData.Area save_data = ACSaveDataUtil.getArea(NowSetupParam.area_id);
					// エリアの攻略状態が０の場合
					if (save_data.area_state == 0)
					{
						// ワールドマップに戻す
						NowSetupParam.mode = eMode.World;
					}
				}
			}
		}
		yield return null;

		// 静的UIのセットアップ開始。この関数の実装は別ファイル。
		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.Quest);

		// MainMenuを有効にする
		Singleton<StaticUI>.Instance.startEventBanner();

		// The Lobi button is hidden in area view; transArea hides it too and transQuestMap shows
		// it again.
		if(NowSetupParam.mode == eMode.Area)
		{
			Singleton<StaticUI>.Instance.setActiveLobiBtn(false);
		}
		yield return null;
		yield return null;
		yield return null;
		yield return null;

		// 遷移パラメータに従ってセット
		switch(NowSetupParam.mode)
		{
		case eMode.World:
			{
				// ワールドマップ時の表示物
				setActivePanel((int)ePanel.WorldHUD, true);
				QuestMap.setHUD(Menu_WorldHUD);

				// ワールドマップ用のStateに切り替え
				changeState((int)eState.QuestMap);

			}
			break;
		case eMode.Area:
			{
				// The area is built and set up before the map is hidden and the state changes, so
				// AreaMap starts with a ready area.
				yield return StartCoroutine(generateQuestArea(NowSetupParam.area_id));
				QuestMap.setActive(false);

				/// エリアマップ用のStateに切り替え
				changeState((int)eState.AreaMap);
			}
			break;
		}

		// setup is a transition too, so the menu shortcut is enabled only from here on.
		is_transit_state_ = false;

		yield break;
	}

	/***********************************************************************/

	public IEnumerator transQuestMap()
    {
		// The area panels are closed before the captured frame covers the screen.
		setActivePanel((int)ePanel.AreaHUD, false);
		setActivePanel((int)ePanel.QuestInfo, false);

		// Records World mode so a later setup reopens the world map.
		NowSetupParam.mode = eMode.World;

		// Map movement is off and the transition flag is set until the fade ends; both are
		// restored at the end of this method.
		QuestMap.IsMoveEnableD = false;
		is_transit_state_ = true;


		Singleton<StaticUI>.Instance.disableUI();
		// 画面をクロスフェードの平面に貼り付け
		yield return StartCoroutine(generateCrossFadePlane(Vector3.zero));


		// エリアを削除
		if(QuestArea != null)
		{
			// The area is removed behind the plane, which still shows the captured frame.
			Destroy(QuestArea.gameObject);
			QuestArea = null;
		}

		Singleton<QuestManager>.Instance.setActivePanel((int)QuestManager.ePanel.WorldHUD, true);
		Menu_WorldHUD.Sky.color = Color.white;
		QuestMap.setHUD(Menu_WorldHUD);
		QuestMap.setActive(true);
		
		QuestMap.checkOpenProducts();

		yield return null;

		// Fades the capture's alpha to 0 over CrossFadeTime, showing the world map underneath; the
		// loop polls until the tween component disables itself.
		TweenAlpha alpha = TweenAlpha.Begin(CrossFadePlane.gameObject, QuestMap.CrossFadeTime, 0.0f);
		while (alpha.enabled)
		{
			yield return null;
		}

		// Frees the capture and hides the plane so the next transition can reuse it.
		Destroy(fade_tex_);
		Libs.SetActive(CrossFadePlane.gameObject, false);

		Singleton<StaticUI>.Instance.enableUI(Menu_Main.eMode.Normal);
		Singleton<StaticUI>.Instance.setActiveLobiBtn(true);

		// ワールドマップ用のStateに切り替え
		changeState((int)eState.QuestMap);

		QuestMap.IsMoveEnableD = true;
		is_transit_state_ = false;
    }

	/***********************************************************************/

	public IEnumerator transArea(int area_id)
    {
		// Updating the static parameter means a later setup returns to this area.
		NowSetupParam.area_id = area_id;
		NowSetupParam.mode = eMode.Area;

		QuestMap.IsMoveEnableD = false;
		is_transit_state_ = true;


		Singleton<StaticUI>.Instance.disableUI();
		// 画面をクロスフェードの平面に貼り付け
		yield return StartCoroutine(generateCrossFadePlane(new Vector3(0,0,CrossFadeZ)));


		// エリアを生成
		yield return StartCoroutine(generateQuestArea(area_id));

		// エリアのポジションに合わせて
		last_crossfade_focus_pos_ = QuestMap.QuestMapCamera.WorldToScreenPoint(QuestMap.AreaPositions[area_id]);
		// Read after generateCrossFadePlane has placed the plane (position offset by -1.5, size
		// grown by 1.5); onCrossFadeVal zooms from these values.
		last_crossfade_focus_start_pos_ = CrossFadePlane.transform.localPosition;
		last_crossfade_focus_start_scale_ = CrossFadePlane.transform.localScale;

		// The world view is hidden behind the plane; what shows next is the new area.
		Singleton<QuestManager>.Instance.setActivePanel((int)QuestManager.ePanel.WorldHUD, false);
		QuestMap.setActive(false);
		yield return null;

		yield return StartCoroutine(SceneBase.playRootAnim(SceneBase.eRootAnim.Quest_prod_first));
		yield return null;
		yield return null;

		// Restores full opacity before the zoom starts.
		CrossFadePlane.color = Color.white;

		// エリア用シーンにクロスフェード
		StartCoroutine(TweenObject.tweenValueTo(CrossFadePlane.gameObject, onCrossFadeVal, onFinishCrossFade, QuestMap.CrossFadeTime));

		// The zoom tween lasts CrossFadeTime. The alpha fade starts halfway and lasts the other
		// half, so both end at about the same time.
		yield return new WaitForSeconds(QuestMap.CrossFadeTime * 0.5f);

		TweenAlpha alpha = TweenAlpha.Begin(CrossFadePlane.gameObject, QuestMap.CrossFadeTime * 0.5f, 0.0f);
		// Also waits while an iTween component is still on the plane, so the zoom finishes before
		// the plane is hidden.
		while (alpha.enabled || CrossFadePlane.gameObject.GetComponent<iTween>())
		{
			yield return null;
		}

		Destroy(fade_tex_);
		Libs.SetActive(CrossFadePlane.gameObject, false);

		// Puts back the base size after the zoom enlarged the plane.
		CrossFadePlane.transform.localScale = new Vector3(PLANE_SIZE_W, PLANE_SIZE_H, 1);


		// エリアマップ初回イベントを再生
		if (Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.End)
		{
			// The first-visit navigation event plays only after the tutorial; the UI stays
			// disabled until it finishes.
			yield return StartCoroutine(playAreaInNaviCharaEvent());
		}

		Singleton<StaticUI>.Instance.enableUI(Menu_Main.eMode.Normal);
		Singleton<StaticUI>.Instance.setActiveLobiBtn(false);

		// エリアマップ用のStateに切り替え
		changeState((int)eState.AreaMap);

		is_transit_state_ = false;
		QuestMap.IsMoveEnableD = true;
	}

	IEnumerator playAreaInNaviCharaEvent()
	{
		// Uses the QuestArea that generateQuestArea created, so it must run after that; it then
		// waits until the event stops playing.
		Singleton<StaticUI>.Instance.NaviCharaManager.setQuestAreaID(Singleton<QuestManager>.Instance.QuestArea.Data.area_id);
		Singleton<StaticUI>.Instance.NaviCharaManager.playNaviCharaEvent(NaviCharaEventManager.eEventType.FirstAreaMapIn);

		while (Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing)
		{
			yield return null;
		}
	}

	void onCrossFadeVal(float val)
	{
		// val is the tween progress, used as the lerp factor for both scale and position.
		Transform t = CrossFadePlane.transform;
		float size = QuestMap.CrossFadeProductScale;
		// Scale grows from the start scale to start * CrossFadeProductScale.
		Vector3 scale = MMath.lerpVector3(last_crossfade_focus_start_scale_, last_crossfade_focus_start_scale_ * size, val);
		t.localScale = scale;

		// Offset that moves the area's screen point toward the screen centre, scaled by the zoom
		// factor. Example: a 1080x1920 screen, start position (-1.5,-1.5), area at (800,600), size
		// 2 gives (-1.5+540-800, -1.5+960-600)*2 = (-523, 717).
		Vector3 diff_pos = (last_crossfade_focus_start_pos_ + new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0) - last_crossfade_focus_pos_) * size;
		diff_pos.z = 0;

		Vector3 start_pos = last_crossfade_focus_start_pos_;
		Vector3 target_pos = start_pos + diff_pos;
		Vector3 pos = MMath.lerpVector3(start_pos, target_pos, val);

		// Limits the shift to half the extra width (less 2), so the enlarged plane's edges stay
		// past the screen edges. Example: W 1081 and scale.x 2165 give padding (2165-1081)/2-2 =
		// 540, so x stays in [-540, 540].
		float padding_x = (scale.x - PLANE_SIZE_W) * 0.5f - 2.0f;
		float padding_y = (scale.y - PLANE_SIZE_H) * 0.5f - 2.0f;
		pos.x = Mathf.Clamp(pos.x, -padding_x, padding_x);
		pos.y = Mathf.Clamp(pos.y, -padding_y, padding_y);

		t.localPosition = pos;
	}

	/// <summary>
	/// Completion callback for tweenValueTo; it does nothing, because transArea detects the end of
	/// the zoom by polling the plane's components.
	/// </summary>
	void onFinishCrossFade()
    {
    }

	/***********************************************************************/
	IEnumerator generateCrossFadePlane(Vector3 pos)
	{
		// レンダリングが終わるのを待つ
		yield return new WaitForEndOfFrame();

		// Runs after WaitForEndOfFrame, so ReadPixels copies the fully rendered frame; each call
		// makes a new texture of the size fixed at class load.
		fade_tex_ = new Texture2D(RENDER_TEX_W, RENDER_TEX_H, TextureFormat.ARGB32, false);

		// Apply uploads the copied pixels so the UITexture can display them.
		fade_tex_.ReadPixels(new Rect(0, 0, RENDER_TEX_W, RENDER_TEX_H), 0, 0);
		fade_tex_.Apply();

		// The plane is shown at full opacity with the capture, so it hides whatever the caller
		// rebuilds next.
		Libs.SetActive(CrossFadePlane.gameObject, true);
		CrossFadePlane.mainTexture = fade_tex_;
		CrossFadePlane.color = Color.white;

		Vector3 scale = new Vector3(
			PLANE_SIZE_W,
			PLANE_SIZE_H, 1);
			
		// 画面ピッタリでは両サイド若干切れるので大きめにしておく(クロスフェード落下対策)
		pos.x -= 1.5f;
		pos.y -= 1.5f;
		scale.x += 1.5f;
		scale.y += 1.5f;

		CrossFadePlane.transform.localPosition = pos;
		CrossFadePlane.transform.localScale = scale;
		CrossFadePlane.Update();

		// Waits one frame so the plane is on screen before the caller changes the scene.
		yield return null;
	}

	/***********************************************************************/

	IEnumerator generateQuestMap()
    {
		// Creates the static map on the first entry and only reactivates it afterwards; an
		// exception here is logged as a warning and setup still runs.
		try
		{
			Tuning.Tuning_TimeBegin();
			if (QuestMap == null)
				QuestMap = QuestMap.create();
			else
				QuestMap.setActive(true);
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("[error]generate questmap : " + e);
		}
		Tuning.Tuning_TimeEnd("[gen map] : create");

		Tuning.Tuning_TimeBegin();
		// setup runs on every entry, even when the map was reused.
		yield return StartCoroutine(QuestMap.setup());
		Tuning.Tuning_TimeEnd("[gen map] : setup");
    }


	IEnumerator generateQuestArea(int id)
    {
        // Destroys any previous area so only one exists at a time.
        if (QuestArea != null)
        {
            Destroy(QuestArea.gameObject);
        }

        QuestArea = QuestArea.create(id);

		// The raid boss setup is used only when a raid boss area exists and its area id equals
		// this area's ID.
		if (GP.Instance.IsExistsRaidBossArea && GP.Instance.RaidBossUserInfo.area_id == QuestArea.ID)
			yield return StartCoroutine(QuestArea.setupRaidBoss());
		else
			yield return StartCoroutine(QuestArea.setup());
    }

	/***********************************************************************/

	void onClickMainMenu(int id)
	{
		// The Lobi button returns to the world map, unless a transition is running or the
		// world-map state is already active.
		if (!is_transit_state_ && id == (int)Menu_Main.eBtn.Lobi)
		{
			if (NowState != (int)eState.QuestMap)
			{
				StartCoroutine(transQuestMap());
			}
		}

	}

	/***********************************************************************/

	public IEnumerator startQuest(Param.Quest.QuestData quest)
    {

		// The Connecting overlay is hidden again on every exit from this method.
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);

		int area_id = QuestArea.ID;
		string bg_name = QuestArea.BG.name;
		// Cuts the background name at its first '.', so "bg_a.png" becomes "bg_a"; a name without
		// a dot is kept as it is.
		int idx = bg_name.IndexOf(".");
		if (0 <= idx)
		{
			bg_name = bg_name.Substring(0, idx);
		}

		//　エリア情報をセーブ
		ACSaveDataUtil.savePlayArea(area_id, bg_name);

		// クエスト開始時点でのセーブデータはもういらないので、消す。
		ACSaveDataUtil.saveQuest(null);

		// セーブデータのみ送信
		yield return StartCoroutine(NetworkUtility.sendSaveDataOnly());
		// On a network error, the scene is not left; the player stays on the area map.
		if (Main.IsLastNetworkError)
		{
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
			yield break;
		}

		// クエスト開始通信
		if (GP.Instance.IsExistsRaidBossArea && GP.Instance.RaidBossUserInfo.area_id == quest.area_id) // レイドボス通常クエスト			
			yield return StartCoroutine(NetworkUtility.sendRaidbossNormalQuestStart(quest.quest_id));
		else if (GP.Instance.RaidBossUserInfo != null && GP.Instance.NowRaidBossInfo != null && GP.Instance.NowRaidBossInfo.raid_boss_type == quest.quest_id) // レイドボスクエスト
			yield return StartCoroutine(NetworkUtility.sendRaidbossQuestStart(GP.Instance.NowRaidBossInfo.raid_boss_unique_id, GP.Instance.NowRaidBossInfo.raid_boss_type));
		else // その他
			yield return StartCoroutine(NetworkUtility.sendQuestStart(quest.quest_id, (int)Tutorial.TutorialManager.getNextMainPhase()));

		// クエスト開始通信チェック
		if (Main.IsLastNetworkError)
		{
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
			yield break;
		}

		// A lingering error state also aborts before any battle data is set.
		if (Main.IsLastNetworkErrorStay)
		{
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
			yield break;
		}

		// クエストスタートの通信結果からクエストのドロップアイテム情報をセットする
		if (GP.Instance.QuestStartData != null &&
				 GP.Instance.QuestStartData.quest_bonus_list != null) 
		{
			// Copies each bonus card_id into the battle drop list; if the response has no bonus
			// list, drop_list is left unchanged.
			int len = GP.Instance.QuestStartData.quest_bonus_list.Length;
			BattleManager.BattleSetupParam.drop_list = new int[len];
			for (int i = 0; i < len; i++)
				BattleManager.BattleSetupParam.drop_list[i] = GP.Instance.QuestStartData.quest_bonus_list[i].card_id;
		}


		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);

		// Battle data comes from the quest id, the current area and its background, so QuestArea
		// must still be valid here.
		BattleManager.BattleSetupParam.loadQuestData(quest.quest_id, area_id);				// 戦闘用のクエストデータ情報をセット
		BattleManager.BattleSetupParam.BG = QuestArea.BG;											// 戦闘用の背景情報をセット
		BattleManager.BattleSetupParam.user_deck_type = 1;

		// エリアを開くのを解禁
		if (!ACSaveDataUtil.isClearArea(area_id))
		{
			// クリアしてないならエリアの状態を解放状態にする
			ACSaveDataUtil.setAreaState(area_id, ACSaveData.Area.eAreaState.Show);
		}
		
		// 解禁情報のリストから外す
		GP.Instance.localSaveData.open_product_areas.Remove(area_id);
		// Resets the raid boss fields first, so values from an earlier raid battle don't carry
		// into a normal quest.
		BattleManager.IsLastBattleRaidboss = false;
		BattleManager.BattleSetupParam.raidboss_info = null;
		BattleManager.BattleSetupParam.last_combo_num = 0;

		// レイドボスクエストの場合
		if (GP.Instance.NowRaidBossInfo != null && GP.Instance.NowRaidBossInfo.raid_boss_type == quest.quest_id)
		{
			// Raid boss quests take the current boss info and its success combo count, and save a
			// raid boss record instead of a quest-start record.
			BattleManager.BattleSetupParam.raidboss_info = GP.Instance.NowRaidBossInfo;
			BattleManager.IsLastBattleRaidboss = true;
			BattleManager.BattleSetupParam.last_combo_num = GP.Instance.getNowSuccessComboNum(GP.Instance.NowRaidBossInfo.raid_boss_unique_id);
			BattleManager.BattleSetupParam.mode = BattleManager.eMode.Raidboss_Quest;

			BattleManager.saveBattleFastRaidboss(GP.Instance.PlayerData, GP.Instance.NowRaidBossInfo, BattleManager.calcBGName(QuestArea.BG.name));
		}
		else
		{
			// A normal quest saves its start data, including the drop list filled above.
			BattleManager.BattleSetupParam.mode = BattleManager.eMode.VS_Quest;
			// 現在のクエスト情報をセーブ
			ACSaveDataUtil.saveStartQuest(new BattleManager.QuestFirstSaveData(area_id, quest.quest_id, bg_name, BattleManager.BattleSetupParam.drop_list));
		}

		RaidBossManager.Mode = RaidBossManager.eMode.Quest;

		// バトルシーンに遷移
		SceneBase.startNextScene(SceneBase.eScene.Battle, SceneBase.eFadeType.All, true);
	}

	/***********************************************************************/

	public bool isShowLoginBonus()
    {
		// True only when no bonus has played yet (a static flag), a bonus list exists and its
		// api_result is 0.
		if (!IsAlreadyPlayLoginBonus && GP.Instance.LastLoginBonusList != null && GP.Instance.LastLoginBonusList.api_result == 0)
        {
			return true;
		}

		return false;
	}

	/***********************************************************************/

	public IEnumerator showLoginBonus()
	{
		bool is_show_loginbonus = isShowLoginBonus();

		if (is_show_loginbonus)
		{
			yield return new WaitForSeconds(0.5f);

			// With fewer than 7 items the method only logs and returns, and
			// IsAlreadyPlayLoginBonus stays false.
			if (GP.Instance.LastLoginBonusList.items.Length < 7)
			{
				Debug.LogWarning("[error!]not found [loginbonus item data]!!");
				yield break;
			}

			Singleton<QuestManager>.Instance.setActivePanel((int)QuestManager.ePanel.LoginBonus, true);

			Singleton<QuestManager>.Instance.Menu_LoginBonus.setup(GP.Instance.LastLoginBonusList);
			Singleton<QuestManager>.Instance.Menu_LoginBonus.OnClickCB = onClickLoginBonus;

			yield return StartCoroutine(Singleton<QuestManager>.Instance.Menu_LoginBonus.play());

			// Blocks until the Close button clears the flag; the Sheet button does not end the
			// wait.
			isLoginBonus_ = true;
			while (isLoginBonus_)
			{
				yield return 0;
			}
			Singleton<QuestManager>.Instance.setActivePanel((int)QuestManager.ePanel.LoginBonus, false);

			// Set only after a shown bonus is closed, which stops isShowLoginBonus from returning
			// true again.
			IsAlreadyPlayLoginBonus = true;
		}
	}

    private IEnumerator showLoginSheet()
    {
        // Without web data there is nothing to open.
        if (GP.Instance.LastLoginBonusList.web_data == null)
        {
            yield break;
        }

        string url = GP.Instance.LastLoginBonusList.web_data.url;
        if (url == string.Empty)
        {
            yield break;
        }

        // Waits for the web view coroutine to finish.
        yield return StartCoroutine(Singleton<StaticUI>.Instance.openWebView(url));
    }

	void onClickLoginBonus(int select_id)
	{

		// Close stops the navigation event and releases the wait in showLoginBonus; Sheet opens
		// the web view while the bonus panel stays up.
		switch ((Menu_QuestLoginBonus.eBtn)select_id)
		{
		case Menu_QuestLoginBonus.eBtn.Close:
			Singleton<StaticUI>.Instance.NaviChara.stopNaviCharaEvent();
			isLoginBonus_ = false;
			break;
			
		case Menu_QuestLoginBonus.eBtn.Sheet:
			StartCoroutine( showLoginSheet() );
			break;
		}


	}

	/***********************************************************************/
	protected override void attachPanelComponent(int panel, bool isActive, GameObject panelObj)
	{
		// Stores the menu component for each panel; Raidboss_Start keeps only the GameObject, and
		// unlisted values are ignored.
		switch((ePanel)panel)
		{
		case ePanel.WorldHUD:
			{
				Menu_WorldHUD = panelObj.attachComponent<Menu_QuestWorldHUD>();
			}
			break;
		case ePanel.AreaHUD:
			{
				Menu_AreaHUD = panelObj.attachComponent<Menu_QuestAreaHUD>();
			}
			break;
		case ePanel.QuestInfo:
			{
				Menu_QuestInfo = panelObj.attachComponent<Menu_QuestQuestInfo>();
			}
			break;
		case ePanel.LoginBonus:
			{
				Menu_LoginBonus = panelObj.attachComponent<Menu_QuestLoginBonus>();
			}
			break;
		case ePanel.RaidbossQuestInfo:
			{
				Menu_RaidbossQuestInfo = panelObj.attachComponent<Menu_RaidBossQuestInfo>();
			}
			break;
		case ePanel.Raidboss_ItemDetail:
			{
				Menu_RaidBoss_ItemDetail = panelObj.attachComponent<Menu_Raidboss_ItemDetail>();
			}
			break;
		case ePanel.Raidboss_CardDetail:
			{
				Menu_RaidBoss_CardDetail = panelObj.attachComponent<Menu_Raidboss_CardDetail>();
			}
			break;
		case ePanel.Raidboss_Start:
			{
				Panel_raidboss_start = panelObj;
			}
			break;
		}
	}

	/***********************************************************************/

	// レイドボス報酬を取得したか?
	public bool isPlayRaidbossBonusProd()
	{
		// True only when a reward array exists and is not empty.
		if (GP.Instance.LastRaidBossBonus != null)
			return GP.Instance.LastRaidBossBonus.Length > 0;
		else
			return false;
	}

	/// <summary>
	///  レイドボスの報酬を再生する
	/// </summary>
	public IEnumerator playRaidbossBonusProd()
	{
		// レイドボスボーナスの演出
		if (isPlayRaidbossBonusProd())
			yield return StartCoroutine(GP.Instance.playRaidbossBonusProduct(
				5006, GP.Instance.LastRaidBossBonus, onCreateRaidbossItemDetail, onDeleteRaidbossItemDetail));
	}

	/// <summary>
	/// レイドボス出現演出を再生する
	/// </summary>
	public void playRaidBossAppearance()
	{
		// Showing the Raidboss_Start panel is all this does.
		Singleton<QuestManager>.Instance.setActivePanel((int)ePanel.Raidboss_Start, true);
	}

	/***********************************************************************/
	// レイドボスプロダクションバナー、アイテム詳細枠
	Menu_Shop_CrystalItemDetail onCreateRaidbossItemDetail(int code)
	{
		// Code 0 opens the item detail panel and code 1 the card detail panel; any other code
		// returns null. Both panels are returned as Menu_Shop_CrystalItemDetail.
		Menu_Shop_CrystalItemDetail item = null;

		switch (code)
		{
			case 0:
				{	// アイテム
					QuestManager.Instance.setActivePanel((int)QuestManager.ePanel.Raidboss_ItemDetail, true);
					item = QuestManager.Instance.Menu_RaidBoss_ItemDetail;
				}
				break;

			case 1:
			{	// カード
					QuestManager.Instance.setActivePanel((int)QuestManager.ePanel.Raidboss_CardDetail, true);
					item = QuestManager.Instance.Menu_RaidBoss_CardDetail;
			}
				break;
		}

		return item;
	}
	void onDeleteRaidbossItemDetail()
	{
		// Closes both panels, whichever one was opened.
		QuestManager.Instance.setActivePanel((int)QuestManager.ePanel.Raidboss_ItemDetail, false);
		QuestManager.Instance.setActivePanel((int)QuestManager.ePanel.Raidboss_CardDetail, false);
	}

	/*********************************************************************/
	// 静的UIのセットアップ
	public void setupStaticUI()
	{
		// Acts only when the main menu is in raid boss area mode: it switches to Normal, and
		// restarts the event banner if the mode really changed.
		Menu_Main.eMode mode = Singleton<StaticUI>.Instance.MainMenu.NowMode;
		if (mode == Menu_Main.eMode.RaidBoss_Area)
		{
			Singleton<StaticUI>.Instance.enableUI(Menu_Main.eMode.Normal);

			// ButtonModeを変更しても更新がかからず「レイドボス」のまま表示されていた不具合対応
			if (mode != Singleton<StaticUI>.Instance.MainMenu.NowMode)
			{
				Singleton<StaticUI>.Instance.startEventBanner();
			}
		}
	}

	/*********************************************************************/

	public static bool isStartProduct()
	{
		// True when any of three sequences is due: the login bonus, the first world-map visit, or
		// a map product opening.
		bool is_loginbonus = Singleton<QuestManager>.Instance.isShowLoginBonus();
		bool is_firstwm = isFirstWorldMapCheck(is_loginbonus);
		bool is_questmap = QuestMap != null ? QuestMap.isOpenProduct() : false;

		return (is_loginbonus || is_firstwm || is_questmap);
	}

	public static bool isFirstWorldMapCheck(bool is_get_loginbonus)
	{
		// True only when the first-world-map flag is unset and no login bonus is pending or
		// already played.
		if (!GP.isFirstWorldMapFlg &&
			!is_get_loginbonus &&
			!QuestManager.IsAlreadyPlayLoginBonus)
		{
			return true;
		}
		return false;
	}

	/// <summary>レイドボス救出</summary>
	public IEnumerator playRaidbossRescue()
	{
		// A missing saved list is treated as empty.
		if (GP.Instance.localSaveData.raid_rescue_boss_ids == null)
			GP.Instance.localSaveData.raid_rescue_boss_ids = new System.Collections.Generic.List<int>();

		System.Collections.Generic.List<int> raid_rescue_ids = GP.Instance.localSaveData.raid_rescue_boss_ids;

		bool is_play_prod = false;
		// The event plays if any rescued boss id is not in the saved list and is not the current
		// raid boss. Example: saved [10], server [10, 12]; the event plays unless the current boss
		// is 12.
		if (GP.Instance.NowRaidResceIDList != null)
		{
			foreach (Param.RaidBoss.RaidBossRescueIDList itr in GP.Instance.NowRaidResceIDList)
			{
				if (!raid_rescue_ids.Contains(itr.raid_boss_unique_id))
				{
					if (GP.Instance.NowRaidBossInfo != null && GP.Instance.NowRaidBossInfo.raid_boss_unique_id == itr.raid_boss_unique_id)
					{
						continue;
					}
					is_play_prod = true;
					break;
				}
			}
		}

		// 救出できている
		if (is_play_prod)
		{
			// The event id is the faction's base event id plus 5004.
			int base_id = Singleton<StaticUI>.Instance.NaviCharaManager.baseFactionEventID((Param.Common.eFaction)GP.Instance.PlayerData.user_faction);
			CoroutinePlayer.Instance.StartCoroutine(Singleton<StaticUI>.Instance.playNaviCharaEvent
				(base_id + 5004/* レイドボス救出*/));

			// The event runs on CoroutinePlayer; this loop waits for it to finish.
			while (Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing)
			{
				yield return null;
			}
		}

		// The saved list is replaced with every current server id, whether or not the event
		// played, so each id can set off the event at most once, including ids skipped because
		// they were the current boss.
		raid_rescue_ids = new System.Collections.Generic.List<int>();
		if (GP.Instance.NowRaidResceIDList != null)
		{
			foreach (Param.RaidBoss.RaidBossRescueIDList itr in GP.Instance.NowRaidResceIDList)
			{
				raid_rescue_ids.Add(itr.raid_boss_unique_id);
			}
		}
		GP.Instance.localSaveData.raid_rescue_boss_ids = raid_rescue_ids;
		GP.Instance.localSave();

		yield break;
	}
}
