/*
 * Boots the application and owns the shared network-error state. Start registers chat-plugin
 * observers, sets up StaticUI prefab paths, hooks WWWManager's start, done and timeout callbacks,
 * loads local message and error tables, and then forces the Logo scene. Those callbacks write
 * static flags such as IsDoneNetwork, IsLastNetworkError and LastErrorCode, which other code
 * polls. On failure, a dialog coroutine run on CoroutinePlayer decides between a retry, a stay, or
 * a jump to ErrorNextScene. Each frame, Update interpolates the player's MP from the snapshot
 * stored by updateUserData and refreshes the menu; once IsTouchOK is set, it also handles Escape
 * and touch effects.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Main : Singleton<Main>
{
	/// <summary>
	/// Invoked after an error or timeout dialog finishes. The first argument receives the error id
	/// (0 for timeouts) and the second the error type taken from the table.
	/// </summary>
	public delegate void ErrorNetworkCB(int error_type, int error_code);
	public ErrorNetworkCB OnNetworkErrorCB;

	public bool DebugGC		= false;

	public enum eAction
	{
		None = 0,
		OK,
		NG,
	}

	/// <summary>
	/// Set by doneNetworkCB and the error dialogs, and cleared by startConnectCB when a request
	/// begins.
	/// </summary>
	public static bool IsLastNetworkError		{ get; private set; }
	/// <summary>
	/// False while a request or retry is pending; true after success or once an error dialog
	/// settles without retrying.
	/// </summary>
	public static bool IsDoneNetwork			{ get; private set; }
	public static bool IsLastNetworkErrorStay	{ get; private set; }
	public static int LastErrorCode				{ get; private set; }
	public static Param.Common.eNetworkErrorType LastErrorType { get; private set;}
	/// <summary>
	/// Awake sets this false; Update ignores Escape and touch effects until other code sets it
	/// true.
	/// </summary>
	public static bool IsTouchOK				{ get; set; }
	/// <summary>
	/// Guards openLobiChatWindow against opening the chat view twice; OnCloseLobi clears it.
	/// </summary>
	public static bool IsOpenLobi				{ get; private set; }
	public static bool IsNonRetry { get; set; }
	/// <summary>
	/// Reset to None at the start of playMPRecovery and playBuyJewel, and set to OK or NG as they
	/// finish.
	/// </summary>
	public eAction LastAction					{ get; private set; }
	public bool IsUseURLSelecter = true;
	/// <summary>
	/// 通常時は、ここの値がNext(loading)になる
	/// error時だけ、ここの値が使われ、デフォルトはタイトルに行くが、クエストに行くようにもできる。　
	/// </summary>
	private static SceneBase.eScene ErrorNextScene = SceneBase.eScene.Loading;
	public SceneBase.eScene LoadedSceneDefault = SceneBase.eScene.Quest;

	/// <summary>
	/// Loaded in Start and instantiated by playTouchEffect for each click or tap.
	/// </summary>
	UnityEngine.Object touch_prefab_;

	void Awake()
	{
		IsTouchOK = false;
		UtilityPlugin.initialize();
		UtilityPlugin.createDocumentFile();
	}

	protected override void OnDestroy()
	{
		Time.timeScale = 1;
		base.OnDestroy();
	}

	// Use this for initialization
	IEnumerator Start()
	{
		// Chat observers are registered first; setupLobi swallows its own exceptions, so a plugin
		// failure does not stop startup.
		setupLobi();
		yield return null;
		StateSystem.createInstance();
		LabelFontRebinder.FontPrefab = (Resources.Load( ResourcesPath.Font.FontPrefab(),typeof(GameObject)) as GameObject).GetComponent<UIFont>();

		MessageSystem.MessageSystemPath = "Prefabs/Scenes/Common/MessageSystem";
		Application.targetFrameRate = 30;

		// StaticUI is attached to the menu root's StaticUI child, and every prefab path below must
		// be set before initialize is called.
		Libs.attachComponent<StaticUI>(Libs.getChildGameObject(SceneBase.MenuRoot,"StaticUI"));
		Input.multiTouchEnabled = false;
		Singleton<StaticUI>.Instance.setStaticUIPath(StaticUI.eStaticUI.MenuBar, "Prefabs/NGUI/Panel/Common/Panel_menubar");
		Singleton<StaticUI>.Instance.setStaticUIPath(StaticUI.eStaticUI.TopFrame, "Prefabs/NGUI/Panel/Common/Panel_topframe");
		Singleton<StaticUI>.Instance.setStaticUIPath(StaticUI.eStaticUI.TitleBar, "Prefabs/NGUI/Panel/Common/Panel_static_title");
		Singleton<StaticUI>.Instance.setStaticUIPath(StaticUI.eStaticUI.StaticBottomMenu, "Prefabs/NGUI/Panel/Common/Panel_static_Bottom_Menu");
		Singleton<StaticUI>.Instance.setStaticUIPath(StaticUI.eStaticUI.Skip, "Prefabs/Scenes/Common/Panel_skip");
		Singleton<StaticUI>.Instance.setStaticUIPath(StaticUI.eStaticUI.RaidBoss_Top, "Prefabs/NGUI/Panel/raidboss/Panel_raidboss");

		Singleton<StaticUI>.Instance.initialize();
		Message.GetMessageResourceFuncCB = GP.Instance.getMessageResource;
		WWWManager.NowLoadingCB = GP.Instance.setNowLoadingNetworkConnect;
		WWWManager.Instance.DoneCB		 += doneNetworkCB;
		WWWManager.Instance.TimeOutCB	 += timeoutNetworkCB;
		WWWManager.Instance.StartCB	 += startConnectCB;
		SceneBase.NowLoadingCB = GP.Instance.setNowLoadingTransitScene;

		GP.Instance.loadingLocalMessageResource();
		GP.Instance.loadingLocalErrorTable();
		GP.Instance.loadingLocalNaviCharaEvent();

		// エフェクト
		touch_prefab_ = Resources.Load( "Prefabs/Scenes/Common/toucheffect" );
		yield return null;

		// The Logo scene is forced only after all callbacks and local tables above are in place.
		yield return StartCoroutine( SceneBase.startNextSceneForce(SceneBase.eScene.Logo,SceneBase.eFadeType.All));

		yield return null;
	}

	public static string getDeviceID()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	/// <summary>
	/// Input here is the project's own class, not UnityEngine.Input, and it is advanced on the
	/// fixed timestep.
	/// </summary>
	void FixedUpdate()
	{
		Input.Update();
	}

	bool now_gc_ = false;
	IEnumerator debugGC()
	{
		now_gc_ = true;
		yield return StartCoroutine(Libs.GC());
		now_gc_ = false;
	}

	// Update is called once per frame
	void Update()
	{
		if(DebugGC && now_gc_ == false)
		{
			StartCoroutine(debugGC());
			DebugGC = false;
		}

		// Runs before the IsTouchOK check, so MP and the clock refresh even while input is
		// blocked.
		UpdateMainUI();

		if(IsTouchOK == false)
			return;

		if (UnityEngine.Input.GetKeyDown(KeyCode.Escape))
		{
			StartCoroutine(openQuitDialog());
		}

		if(DebugMenu.Instance == null && UnityEngine.Input.GetMouseButtonDown(0))
		{
			StartCoroutine(playTouchEffect(UnityEngine.Input.mousePosition));
		}
	}

	IEnumerator openQuitDialog()
	{
		if (Singleton<StaticUI>.Instance == null){
			yield break;
		}
		if (Singleton<StaticUI>.Instance.isOpenWebView()){
			yield break;//ブラウザ出してる時は何もしない
		}
		// forceEnable returns a count that revertForceEnable restores; when the user confirms, the
		// application ends without reverting.
		int count = Input.forceEnable();
		yield return StartCoroutine(Singleton<StaticUI>.Instance.openQuitDialog());
		if(Singleton<StaticUI>.Instance.QuitDialogResult == StaticUI.eDialogResultType.OK)
		{
			NativePlugin.endApplication();
			yield break;
		}
		Input.revertForceEnable(count);
	}

	/// <summary>
	/// Players the MP recovery.
	/// </summary>
	/// <returns>The MP recovery.</returns>
	public IEnumerator playMPRecovery()
	{
		// With jewels above zero, it sends the recovery request under the connecting overlay and
		// reads success from IsLastNetworkError, which doneNetworkCB set. Otherwise it offers a
		// purchase and recurses only on OK. Because buyJewelRoutine reports OK only for a positive
		// balance, the recursive call takes the send branch. Example: 0 jewels, the user buys 5,
		// the shop closes, OK, and the request is sent.
		LastAction = eAction.None;

		// 徳を持っているかチェック
		if(GP.Instance.PlayerData.jewel > 0){
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
			yield return StartCoroutine(NetworkUtility.sendMPRecover());
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
			if(IsLastNetworkError == true){
				LastAction = eAction.NG;
			} else {
				LastAction = eAction.OK;
			}
		} else {

			// 購入ダイアログを開く
			yield return StartCoroutine(playBuyJewel(true));
			if(LastAction == eAction.OK){
				yield return StartCoroutine(playMPRecovery());
			}
		}
	}

	public IEnumerator playBuyJewel(bool is_open_check_dialog)
	{
		// With is_open_check_dialog false the shop opens directly; with the dialog, any result
		// other than OK, NG or NG2 leaves LastAction at None.
		LastAction = eAction.None;

		if(is_open_check_dialog == true)
		{
			// 購入ダイアログを開く
			yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Choice, GP.getMsg(308), GP.getMsg(1200007), GP.getMsg(300), GP.getMsg(301)));
			switch (Singleton<StaticUI>.Instance.DialogResult)
			{
			case StaticUI.eDialogResultType.OK:
				yield return StartCoroutine(buyJewelRoutine());
				break;
			case StaticUI.eDialogResultType.NG:
			case StaticUI.eDialogResultType.NG2:
				LastAction = eAction.NG;
				break;
			}
		}
		else
		{
			yield return StartCoroutine(buyJewelRoutine());
		}
	}
	/// <summary>
	/// ジェム購入ルーチン
	/// </summary>
	/// <returns></returns>
	IEnumerator buyJewelRoutine()
	{
		// Polls once per frame until the shop closes, then judges success by the balance alone, so
		// a player who already held jewels also gets OK.
		Singleton<StaticUI>.Instance.createJewelShop();
		while(Singleton<StaticUI>.Instance.isOpenJewelShop() == true)
		{
			yield return 0;
		}
		
		if(GP.Instance.PlayerData.jewel > 0){
			LastAction = eAction.OK;
		}else{
			LastAction = eAction.NG;
		}
		
	}

	public void startGetURL()
	{
		IsDoneNetwork = false;
	}
	//
	public void endGetURL()
	{
		IsDoneNetwork = true;
	}
	/// <summary>
	/// Simulates a failed server-URL fetch. Status 300 alone is not an error, but GET_SERVER_URL
	/// with an empty body forces is_error, so the error dialog opens even when getError returns 0.
	/// </summary>
	public void forceErrorGetURL()
	{
		IsDoneNetwork = false;
		doneNetworkCB(URL.GET_SERVER_URL,300, string.Empty);
	}
	
	IEnumerator playTouchEffect(Vector3 pos)
	{
		// Plays the tap sound and places the prefab at the click's world position under the menu
		// root. It then waits for each child Animation to stop in turn before destroying the
		// object.
		Sound.Instance.playSE(Sound.eSERoot.SE001);
		pos = Camera.main.ScreenToWorldPoint(pos);
		GameObject obj = Instantiate(touch_prefab_) as GameObject;
		SceneBase.bindMenuRoot(obj);
		obj.transform.position = pos;

		Animation[] anims = obj.GetComponentsInChildren<Animation>();
		
		foreach(Animation itr in anims)
		{
			while(itr.isPlaying){
				yield return null;
			}
		}

		Destroy(obj);
	}




	public static void startConnectCB()
	{
		IsDoneNetwork = false;
		IsLastNetworkError = false;
		IsLastNetworkErrorStay = false;
	}

	public static void doneNetworkCB(string url,int http_status,string response_body)
	{
		// エラー処理
		int error_id = WWWManager.Instance.getError();

		//強制アップデートかどうか判定
		if(WWWManager.appli_versions != null)
		{
			//アプリケーションのバージョン確認
			int empty_version_count = 0;
			foreach(string itr in WWWManager.appli_versions){
				if(string.IsNullOrEmpty(itr) == true){
					empty_version_count++;
				}
			}

			//判定に使うべきバージョンが入っている
			if(empty_version_count !=WWWManager.appli_versions.Length)
			{
				bool is_exists_current_version = false;
				foreach(string itr in WWWManager.appli_versions)
				{
					if(AppliConstants.VERSION == itr)
					{
						is_exists_current_version = true;
						break;
					}
				}

				if(is_exists_current_version == false){
					error_id = 70; // 強制アップデートがきていればそれ
				}
			}
		}
		
		// For receipt sends, an error id that Billing treats as an already-sent receipt clears the
		// native receipt and the local receipt limit, then saves locally.
		if(url.Contains(URL.SEND_RECEIPT) == true)
		{
			// 送信済みのレシートとして扱うもの
			if(Billing.isDeleteReceiptData(error_id.ToString()) == true)
			{
				NativePlugin.resetReceiptData();
				GP.Instance.localSaveData.clearLocalReceiptLimit();
				GP.Instance.localSave();
			}
		}

		LastErrorCode = error_id;
		LastErrorType = Param.Common.eNetworkErrorType.Invalid;
		// For example, status 404 with error 0 is an error, while status 300 with error 0 is not,
		// unless the empty-body case below applies.
		bool is_error = error_id != 0 || http_status >= 400;
		if(url == URL.GET_SERVER_URL && response_body == string.Empty)
		{
			is_error = true;
		}

		// While the next scene is unset (0) or Loading, errors 7 and 70 from the access-token
		// request raise no dialog, and LastErrorCode still holds them for the caller.
		if((int)SceneBase.Next == 0 || SceneBase.Next == SceneBase.eScene.Loading){
			if(error_id == 7 || error_id == 70){
				if(url.Contains(URL.ACCESS_TOKEN) == true){
					is_error = false;
				}
			}
		}

		if(is_error == true)
		{
			// The dialog runs on CoroutinePlayer because this method is static. IsLastNetworkError
			// is set at once, while IsDoneNetwork stays as startConnectCB left it until the dialog
			// settles.
			CoroutinePlayer.Instance.StartCoroutine(openNetworkError(error_id,http_status));
			IsLastNetworkError = true;
		}
		else
		{
			IsDoneNetwork = true;
			IsLastNetworkError = false;
		}
	}
	
	public static void timeoutNetworkCB(string url, Dictionary<string,string> post_params)
	{
		Debug.Log(url);
		string a = url;
		// Removes the HTTP and HTTPS parts so the remaining text can be compared with api_name in
		// the timeout table.
		a = a.Replace(URL.HTTP,	string.Empty);
		a = a.Replace(URL.HTTPS,string.Empty);

		CoroutinePlayer.Instance.StartCoroutine(openTimeoutError(a,post_params));
	}






	private static IEnumerator openNetworkError(int error_id,int http_status)
	{
		// Negative ids map to 9999. An id missing from the error table falls back to type 4,
		// message 4 and button 300, leaving btn2_msg_id at its default.
		error_id = error_id < 0 ? 9999 : error_id;
		Param.Common.NetworkErrorData network_data = null;
		if(GP.Instance.getNetworkErrorData(error_id, out network_data) == false){
			Debug.LogWarning("[error!!] not found network error data : error_id -- " + error_id);
			network_data = new Param.Common.NetworkErrorData();
			network_data.error_type		= 4;
			network_data.msg_id			= 4;
			network_data.btn1_msg_id	= 300;
		}

		Debug.LogWarning("[NetworkError!]error_id=" + error_id + ",http_status=" + http_status + "," + (Param.Common.eNetworkErrorType)network_data.error_type);
		yield return CoroutinePlayer.Instance.StartCoroutine( openNetworkErrorBase(GP.getMsg(network_data.msg_id),GP.getMsg(network_data.btn1_msg_id),GP.getMsg(network_data.btn2_msg_id),network_data.error_type) );

		if(Singleton<Main>.Instance != null && Singleton<Main>.Instance.OnNetworkErrorCB != null){
			Singleton<Main>.Instance.OnNetworkErrorCB( error_id, network_data.error_type);
		}
	}
	
	private static IEnumerator openTimeoutError(string api_name, Dictionary<string,string> post)
	{
		// Lookup order: first, the entry for this scene and API whose post key is empty or present
		// in the request's parameters; next, the first entry with scene_id -1; last, a default.
		int now_scene = (int)SceneBase.Next;

		Param.Common.NetworkTimeoutData now_timeout_data = null;
		List<Param.Common.NetworkTimeoutData> dats = GP.Instance.getNowSceneTimeoutList(now_scene);
		string now_post = string.Empty;

		foreach(Param.Common.NetworkTimeoutData itr in dats)
		{
			if(itr.scene_id == now_scene && itr.api_name == api_name)
			{
				if(itr.post != string.Empty && post.ContainsKey(itr.post) == false){
					continue;
				}
				
				now_post = itr.post;
				now_timeout_data = itr;
				break;
			}
		}

		if(now_timeout_data == null)
		{
			Debug.LogWarning("[error!!] not found timeout error pattern : "
			                 + (SceneBase.eScene)now_scene + " , " + api_name + " , " + now_post);

			//全体で使うやつ
			foreach(Param.Common.NetworkTimeoutData itr in dats)
			{
				if(itr.scene_id == -1){
					now_timeout_data = itr;
					break;
				}
			}
		}

		if(now_timeout_data == null)
		{
			// Works on a copy so the overrides below do not write into the object
			// getDefaultTimeoutData returns.
			now_timeout_data = MemoryUtil.DeepCopy(GP.Instance.getDefaultTimeoutData());
			now_timeout_data.error_type = 4;
			now_timeout_data.msg_id		= 4;
			now_timeout_data.btn1_msg_id= 300;
		}

		yield return CoroutinePlayer.Instance.StartCoroutine( openNetworkErrorBase(GP.getMsg(now_timeout_data.msg_id), GP.getMsg(now_timeout_data.btn1_msg_id), GP.getMsg(now_timeout_data.btn2_msg_id), now_timeout_data.error_type) );

		if(Singleton<Main>.Instance != null && Singleton<Main>.Instance.OnNetworkErrorCB != null){
			Singleton<Main>.Instance.OnNetworkErrorCB( 0, now_timeout_data.error_type);
		}
	}

	private static IEnumerator openNetworkErrorBase(string msg,string btn1,string btn2,int type)
	{
		LastErrorType = (Param.Common.eNetworkErrorType)type;
		IsLastNetworkErrorStay = false;

		int count = Input.forceEnable();

		Param.Common.eNetworkErrorType errorType = (Param.Common.eNetworkErrorType)type;
		// During the tutorial a stay-type error becomes a forced retry, so the dialog offers no
		// way to skip the request.
		if(errorType == Param.Common.eNetworkErrorType.CancelOK_Stay){
			if(Tutorial.TutorialManager.isEnd() == false){		//チュートリアル中はネットワーク待ち受けに行かない
				errorType = Param.Common.eNetworkErrorType.CancelNG_ForceRetry;
			}
		}

		// The connecting overlay is hidden during the dialog and shown again only on a retry when
		// it was visible before.
		bool is_prev_show_connect = false;
		if(FadeSystem.Instance != null){
			is_prev_show_connect = FadeSystem.Instance.isShow(FadeSystem.eType.Connecting);
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
		}

		switch(errorType)
		{
		case Param.Common.eNetworkErrorType.CancelOK_Stay:
			yield return CoroutinePlayer.Instance.StartCoroutine( Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Choice, GP.getMsg(309), msg,btn1,btn2) );
			switch(Singleton<StaticUI>.Instance.DialogResult)
			{
			// Retry clears IsDoneNetwork so pollers keep waiting; declining marks the request done
			// and sets the stay flag.
			case StaticUI.eDialogResultType.OK:
				IsDoneNetwork = false;
				WWWManager.Instance.retrySendRequestUser();
				if(FadeSystem.Instance != null && is_prev_show_connect == true){
					FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
				}
				break;
			case StaticUI.eDialogResultType.NG:
				IsLastNetworkErrorStay = true;
				IsDoneNetwork = true;
				break;
			}
			break;
		case Param.Common.eNetworkErrorType.CancelOK_GotoTitle:
			yield return CoroutinePlayer.Instance.StartCoroutine( Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Choice, GP.getMsg(309), msg,btn1,btn2) );
			switch(Singleton<StaticUI>.Instance.DialogResult)
			{
			case StaticUI.eDialogResultType.OK:
				WWWManager.Instance.retrySendRequestUser();
				if(FadeSystem.Instance != null && is_prev_show_connect == true){
					FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
				}
				break;
			// Declining abandons the request: the UI is disabled, the access token is marked for
			// reload, and ErrorNextScene (Loading unless changed) is started.
			case StaticUI.eDialogResultType.NG:
				IsLastNetworkError = true;
				IsDoneNetwork = true;
				
				Singleton<StaticUI>.Instance.disableUI();
				Scene_Loading.IsReloadAccessToken = true;
				CoroutinePlayer.Instance.StartCoroutine(SceneBase.startNextSceneForce(ErrorNextScene,SceneBase.eFadeType.All));			
				break;
			}
			break;
		case Param.Common.eNetworkErrorType.CancelNG_GotoTitle:
			// No choice here: after acknowledgement, the same abandon path as the NG branch above
			// always runs.
			yield return CoroutinePlayer.Instance.StartCoroutine( Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Check, GP.getMsg(309), msg,btn1,btn2) );
			IsLastNetworkError = true;
			IsDoneNetwork = true;
			
			Singleton<StaticUI>.Instance.disableUI();
			Scene_Loading.IsReloadAccessToken = true;

			CoroutinePlayer.Instance.StartCoroutine(SceneBase.startNextSceneForce(ErrorNextScene,SceneBase.eFadeType.All));			
			break;
		case Param.Common.eNetworkErrorType.CancelNG_ForceRetry:
			yield return CoroutinePlayer.Instance.StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Check, GP.getMsg(309), msg,btn1,btn2) );
			WWWManager.Instance.retrySendRequestUser();
			IsDoneNetwork = false;
			if(FadeSystem.Instance != null && is_prev_show_connect == true){
				FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
			}
			break;
		case Param.Common.eNetworkErrorType.SimpleDialog:
			yield return CoroutinePlayer.Instance.StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Check, GP.getMsg(309), msg,btn1,btn2) );
			IsLastNetworkErrorStay = false;
			IsDoneNetwork = true;
			break;
		// SP opens no dialog and only sets the flags; error types outside these cases change
		// nothing but restore input.
		case Param.Common.eNetworkErrorType.SP:
			IsLastNetworkError = true;
			IsLastNetworkErrorStay = false;
			IsDoneNetwork = true;
			break;
		}
		Input.revertForceEnable(count);
	}

	double local_expend_time_ = 0;						//経過時間
	long prev_sec_ = 0;									//前回の秒対応
	long end_heal_sec_ = 0;								//体力回復完了時間
	/// <summary>
	/// Snapshots the player's MP and the time of the last server response, then sets end_heal_sec_
	/// as seconds after that response. Example: response 10 s ago, max_mp 100, user_mp 40 and
	/// RECOVERY_TIME r give last_rest_mp_ 60 and end_heal_sec_ 10 + 60r. If PlayerData is null, the
	/// previous MP snapshot is reused.
	/// </summary>
	public void updateUserData()
	{
		Param.User.User ud = GP.Instance.PlayerData;
		if(ud != null)
		{
			last_rest_mp_ = (ud.max_mp - ud.user_mp);				//残り必要回復値
			last_start_mp_ = ud.user_mp;
		}

		last_update_user_time_ = WWWManager.lastMachineTime;	//サーバー時間取ったタイミング
		local_expend_time_ = (DateTime.Now - last_update_user_time_).TotalSeconds;				//そこから現在までの経過時間を検出

		end_heal_sec_ = (long)local_expend_time_;				//サーバー時間から現在までの経過時間
		end_heal_sec_ += ((last_rest_mp_) * AppliConstants.RECOVERY_TIME);	//残り日数分のみ継続回復
		updateRecoveryTime(true);
	}




	long last_rest_mp_ = 0;	// 最後に保持していた減少値
	long last_start_mp_ = 0;	// 最後に回復をしていた値

	/// <summary>
	/// Updates the recovery time.
	/// </summary>
	/// <param name="is_force">If set to <c>true</c> is force.</param>
	long updateRecoveryTime(bool is_force)
	{
		// Returns the seconds left until MP is full. It pushes the value to StaticUI only when it
		// changed since the last push, unless is_force; both shown callers pass true.
		long wait_time = end_heal_sec_ - (long)local_expend_time_;
		if(prev_sec_ != wait_time || is_force)
		{
			if(Singleton<StaticUI>.Instance != null){
				Singleton<StaticUI>.Instance.setRecoveryTime( wait_time );
			}
			prev_sec_ = wait_time;
		}

		return wait_time;
	}
	DateTime last_update_user_time_;	//ユーザーデータ更新時間

	/// <summary>
	/// Runs every frame and overwrites PlayerData.user_mp with the interpolated value, so server MP
	/// takes effect only through updateUserData's snapshot.
	/// </summary>
	private void UpdateMainUI()
	{
		local_expend_time_ = (DateTime.Now - last_update_user_time_).TotalSeconds;	//そこから現在までの経過時間を検出
		float time = MMath.facter(0,end_heal_sec_,(float)local_expend_time_);

		Param.User.User ud = GP.Instance.PlayerData;

		if(ud != null)
		{
			// The lerp target is max_mp, so with last_start_mp_ 40, max_mp 100 and time
			// 0.5 this gives 70; time runs from 0 to 1 over end_heal_sec_ seconds.
			ud.user_mp = Mathf.FloorToInt( Mathf.Lerp(last_start_mp_,ud.max_mp,time) );
			// Below max the countdown is refreshed; at max the menu shows full MP instead and the
			// countdown is left as is.
			if(ud.user_mp < ud.max_mp)
			{
				if(Singleton<StaticUI>.Instance != null){
					Singleton<StaticUI>.Instance.updateMainMenu();
					updateRecoveryTime(true);
				}
			}
			else
			{
				if(Singleton<StaticUI>.Instance != null){
					Singleton<StaticUI>.Instance.updateMainMenu();
					Singleton<StaticUI>.Instance.MainMenu.fullHealMP();
				}
			}
		}

		if(Singleton<StaticUI>.Instance != null)
		{
			DateTime o = DateTime.Now;
			Singleton<StaticUI>.Instance.MainMenu.updateGameTime(o.Hour, o.Minute);
		}
	}

	public void openLobiChatWindow()
	{
		if(IsOpenLobi == true)
			return;
		IsOpenLobi = true;
		NakamapUnity.NakamapChatView();
	}

	
	/// <summary>
	/// Registers the chat plugin's observers under this GameObject's name. The callback names must
	/// match the methods below, and any exception is only logged.
	/// </summary>
	void setupLobi()
	{
		try
		{
			// ユーザー名を指定
			NakamapUnity.NakamapSetAccountBaseName("player");
			if(NakamapUnity.NakamapIsReady() == true)
			{
				NakamapUnity.NakamapRegisterUnreadObserver(name, "NakamapRegisterUnreadObserverCallback", false);
			}
			NakamapUnity.NakamapRegisterChatViewCloseObserver(name, "OnCloseLobi");

			//Jump設定
			NakamapUnity.NakamapRegisterJumpObserver(name, "NakamapRegisterJumpObserverCallback");
			NakamapUnity.NakamapGetJumpObserverMessage();
		}
		catch(Exception e)
		{
			Debug.LogWarning(e);
		}
	}

	void NakamapRegisterJumpObserverCallback(string message){
		Debug.Log("NakamapRegisterJumpObserverCallback : " + message);
	}

	void NakamapRegisterUnreadObserverCallback( string message )
	{
		Debug.Log("NakamapRegisterUnreadObserverCallback : " + message);
	}
	void OnCloseLobi(string message)
	{
		IsOpenLobi = false;
		Debug.Log(message);
	}


}
