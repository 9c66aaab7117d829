/*
 * Drives scene changes through static state shared by every scene. startNextScene and
 * startNextSceneForce start nextScene on CoroutinePlayer. nextScene creates a GameObject named
 * "Scene_" plus the enum name and adds the component of that name. It then fades out, ends and
 * destroys the old scene, loads the new one, optionally collects garbage, fades back in, and only
 * then calls start and execute. Scene roots and cameras are found by tag and cached on first use.
 * Root animations play named clips on the Animation component of MenuRoot3D's parent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class SceneBase : LoadObjectsHolder
{
	private const float FadeTime = 0.15f;
	#region パラメータ
	public enum eScene
	{
		Logo,
		Loading,
		Title,
		Battle,
		BattleResult,
		Quest,
		Card,
		Summons,
		BattleSelect,
		Coliseum,
		FreeBattle,
		CardList,
		Mission,
		PresentBox,
		Credit,
		Option,
		UserInfo,
		Friend,
		FriendBattle,
		Help,
		Shop,
		UserEntry,
		ExCode,
		BattleTest,
		RaidBoss,
		
		MAX,
		// No scene chosen yet: next_ starts at MAX.
		None = MAX,
	}
	
	public enum eRootAnim
	{
		Battle_start,
		Battle_end,
		Battle_battle_attack_start,
		Battle_battle_attack_enemy_start,
		Battle_battle_attack_enemy_end,
		Battle_battle_damage_playerS,
		Battle_battle_damage_playerM,
		Battle_battle_damage_playerL,
		Battle_battle_enemyskilldamageS,
		Battle_battle_enemyskilldamageM,
		Battle_battle_enemyskilldamageL,
		Battle_battle_prod_first,
		Quest_prod_first,
		MAX,
		// The player-damage shakes as Menu_BattleMain names them: skill damage, and the plain ones (_Dim).
		Battle_damage_s = Battle_battle_enemyskilldamageS,
		Battle_damage_m = Battle_battle_enemyskilldamageM,
		Battle_damage_l = Battle_battle_enemyskilldamageL,
		Battle_damage_s_Dim = Battle_battle_damage_playerS,
		Battle_damage_m__Dim = Battle_battle_damage_playerM,
		Battle_damage_l_Dim = Battle_battle_damage_playerL,
	}
	
	public enum WinAnimType
	{
		L_IN,
		R_IN,
		L_OUT,
		R_OUT,
		MAX,	
	}
	
	public enum eFadeType
	{
		Non,
		All,
		NonStaticUI,	//常に表示されているものを白くしないフェード
	}
	#endregion
	
	/// <summary>
	/// Holds the enum name of the most recent target, set in nextScene and used to build "Scene_"
	/// plus that name.
	/// </summary>
	private static string nextName_ = " ";
	private	static eScene prev_ = eScene.MAX;
	private	static eScene next_ = eScene.MAX;

	#region 標準処理
	/*開始*/
	protected virtual void start()
	{ 
	}
	/*更新*/
	protected virtual IEnumerator execute()
	{ 
		yield break; 
	}
	/*ロード*/
	protected abstract IEnumerator load();
	/*終了*/
	protected abstract IEnumerator end();
	#endregion

	#region 静的プロパティ
	private static Transform menuRoot_; //メニュールート
	private static Transform menuRoot3D_; //メニュールート3D
	private static Camera cam_menu_3d_; //メニューカメラ3D
	private static Camera cam_menu_2d_; //メニューカメラ2D
	private static Transform fadeRoot_;
	/// <summary>
	/// Set only for All and NonStaticUI. With Non it keeps the last value, but every fade step is
	/// then skipped.
	/// </summary>
	private static FadeSystem.eType fadeType_;

	/// <summary>
	/// Set when a transition starts and cleared in nextScene after the fade-in, before start and
	/// execute run. While it is true, startNextScene refuses new requests.
	/// </summary>
	private static bool isTransitScene_ = false;
	private static SceneBase prev_scene_ = null; //前のシーンの実体
	/// <summary>
	/// Kept so startNextSceneForce can stop a transition that is still running.
	/// </summary>
	private static IEnumerator transit_ = null; //実行中の遷移処理
	
	//ロード中コールバック
	public static Libs.SetBoolCB NowLoadingCB = null;


	/*メニュールート*/
	public static Transform MenuRoot {
		get {
			// Cached only after a successful lookup, so a missing tag returns null and is searched
			// for again on the next call. MenuRoot3D and MenuCamera3D work the same way.
			if(menuRoot_ == null) {
				GameObject tmp_obj = GameObject.FindGameObjectWithTag("MenuRoot");
				if(tmp_obj != null) {
					menuRoot_ = tmp_obj.transform;
				}
			}
			
			return menuRoot_;
		}
	}
	/*メニュールート3D*/
	public static Transform MenuRoot3D {
		get {
			if(menuRoot3D_ == null) {
				GameObject tmp_obj = GameObject.FindGameObjectWithTag("MenuRoot3D");
				if(tmp_obj != null) {
					menuRoot3D_ = tmp_obj.transform;
				}
			}
			
			return menuRoot3D_;
		}
	}
	/*メニューカメラ3D*/
	public static Camera MenuCamera3D {
		get {
			if(cam_menu_3d_ == null) {
				GameObject tmp_obj = GameObject.FindGameObjectWithTag("Camera3D");
				if(tmp_obj != null) {
					cam_menu_3d_ = tmp_obj.GetComponent<Camera>();
				}
			}
			
			return cam_menu_3d_;
		}
	}
	/*メニューカメラ2D*/
	public static Camera MenuCamera {
		get {
			if(cam_menu_2d_ == null) {
				//タグから引っ張りたくないが、カメラが二つあるので出来ない
				cam_menu_2d_ = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
			}
			
			return cam_menu_2d_;
		}
	}
	public static Transform FadeRoot {
		get {
			if(fadeRoot_ == null) {
				// Looked up as a child of MenuRoot, so MenuRoot must exist before the first fade.
				fadeRoot_ = SceneBase.MenuRoot.FindChild("Global_FadePos");
			}
			
			return fadeRoot_;
		}
	}
	
	/*前のシーンを取得*/
	public static eScene Prev {
		get { return prev_; }
	}
	
	/*次のシーンを取得*/
	public static eScene Next {
		get { return next_; }
	}

	/*遷移中かどうか*/
	public static bool IsTransitScene {
        get { return isTransitScene_; }
	}

	/*現在のシーン*/
	public static SceneBase NowScene { get; private set; }
    
    #endregion
    
    #region static

	/// <summary>
    /// シーン遷移
    /// </summary>
    /// <param name="scene">遷移する次のシーン</param>
    /// <param name="fade_type">シーン遷移時のフェードタイプ</param>
    /// <returns>遷移可能ならtrue</returns>
    public static bool startNextScene(eScene scene, eFadeType fade_type)
    {
		return startNextScene(scene, fade_type, true);
    }       
    public static bool startNextScene(eScene scene, eFadeType fade_type, bool isGC)
    {
    	// Next still names the current scene after a transition ends, so asking for the scene
    	// already shown returns false. For example, calling startNextScene(Title) while on Title
    	// does nothing.
    	if(IsTransitScene == false && Next != scene) {
			isTransitScene_ = true;
			transit_ = nextScene(scene, fade_type, isGC);
			CoroutinePlayer.Instance.StartCoroutine(transit_);
			return true;
		}
		
		return false;
    }
	/// <summary>
    /// シーンの強制遷移
    /// </summary>
    /// <param name="scene">遷移する次のシーン</param>
    /// <param name="fade_type">シーン遷移時のフェードタイプ</param>
    public static IEnumerator startNextSceneForce(eScene scene, eFadeType fade_type)
    {
        yield return CoroutinePlayer.Instance.StartCoroutine(startNextSceneForce(scene, fade_type, true, true));
    }
    public static IEnumerator startNextSceneForce(eScene scene, eFadeType fade_type, bool isStopBGM)
    {
        yield return CoroutinePlayer.Instance.StartCoroutine(startNextSceneForce(scene, fade_type, isStopBGM, true));
    }
    public static IEnumerator startNextSceneForce(eScene scene, eFadeType fade_type, bool isStopBGM, bool isGC)
    {
    	// Stops every state, cancels any running transition, and, when it cuts into one, runs the
    	// old scene's end and destroys it. It then starts a new transition without the Next check,
    	// and it returns once that transition is started, not once it is finished.
    	StateSystem.Instance.stopStateAll();
    	
        if(IsTransitScene && transit_ != null) {
            CoroutinePlayer.Instance.StopCoroutine(transit_);
        }
        if(IsTransitScene && prev_scene_ != null) { //遷移中に割り込んできたら
            yield return CoroutinePlayer.Instance.StartCoroutine(prev_scene_.end());
            GameObject.Destroy(prev_scene_.gameObject);
        }

        if(Sound.Instance != null) {
			if(isStopBGM) {
				Sound.Instance.stopBGM();
			}
		}


        //ここから先はstartNextSceneと同じ流れーーーーーーー
        isTransitScene_ = true;
        transit_ = nextScene(scene, fade_type, isGC);
        CoroutinePlayer.Instance.StartCoroutine(transit_);
    }
	
	//シーンを次に移す処理
	private static IEnumerator nextScene(eScene scene, eFadeType fade_type, bool isGC) 
	{	
		Debug.Log("[scene]" + next_ + " -> " + scene);
		if (fade_type == eFadeType.All)
		{
			fadeType_ = FadeSystem.eType.Global;
		}
		else if (fade_type == eFadeType.NonStaticUI)
		{
			fadeType_ = FadeSystem.eType.Global_NonStaticUI;
		}
		
		isTransitScene_ = true;
		nextName_ = scene.ToString();
		
		//前と次のシーンを保存しておく
		prev_ = next_;
		next_ = scene;
		SceneBase prev_scene = NowScene;
		prev_scene_ = prev_scene;
		
		//ロードを開始、ロードの終了待ちが入ると一発ギャグ側からシーン遷移した時に固まってしまう不具合。アニメーションの最後に遷移すると起きる。
		string now_scene_name = "Scene_" + nextName_;
		// The new scene object is created right away, before the fade-out and before the old scene
		// ends, so both exist for a while. NowScene already points to the new one during that
		// time.
		SceneBase next_scene = SceneBase.runScene(now_scene_name);
		NowScene = next_scene;
		
		if (fade_type != eFadeType.Non)
		{
			//一度globalImageを消して、新しい親を設定する
			//唯一の例外としてシーン遷移前からフェードアウト処理が呼ばれていた場合は、そのままフェードアウト処理を継続させる
			FadeSystem.Instance.setShow(FadeSystem.eType.User, false);
			FadeSystem.Instance.setShow(FadeSystem.eType.User_NotCol, false);

			FadeSystem.Instance.bindTrans(fadeType_, SceneBase.FadeRoot);
			
			
			// When a fade-out is already running for this fade type, it continues instead of being
			// started again.
			if (FadeSystem.Instance.getFade(fadeType_).State != Fade.eState.FadeOut)
			{
            	yield return CoroutinePlayer.Instance.StartCoroutine(FadeSystem.Instance.fadeOut(fadeType_));
			}
		}
		//---ロード中表示開始
		if(NowLoadingCB != null) {
			NowLoadingCB(true);
		}
				
		yield return null; //既に遷移先のシーンが同じだった場合、2回目以降の遷移が終了する前に引っかかってしまうためダミーフレームを挟む

		//前のシーンを終了
		if(prev_scene != null) {
			// Clears the old scene's loaded objects before its end coroutine runs.
			prev_scene.clearLoadedObjects();
			yield return prev_scene.StartCoroutine(prev_scene.end());
			
			if(prev_scene != null) { //endの中で破棄するかもしれないので
				GameObject.Destroy(prev_scene.gameObject);
			}
		}
		
		//ダイナミックテクスチャでは、Huawei端末でスマホを本体を
		//閉じる・開くを繰り返すとノイズがひどくて操作不能になるため、
		//素材のテクスチャ参照を変更してシーン終了時に強制解放する
		if (UIAtlas.DynamicTextureAtlass != null)
		{
			foreach(UIAtlas itr in UIAtlas.DynamicTextureAtlass)
			{
				itr.spriteMaterial.mainTexture = null;
			}
			
			UIAtlas.DynamicTextureAtlass.Clear();
		}

		//次のシーンにロード処理をさせる
		if(next_scene != null) {
			// A null next_scene, meaning no component matched the name, skips loading, start and
			// execute, but the rest of the transition still runs.
			yield return next_scene.StartCoroutine(next_scene.load());
		}
		
		//GC実行
		if(isGC) {
			yield return CoroutinePlayer.Instance.StartCoroutine(Libs.GC());
		}

		//---ロード中表示終了
		if(NowLoadingCB != null) {
			NowLoadingCB(false);
		}
		
		if (fade_type != eFadeType.Non)
		{
			yield return CoroutinePlayer.Instance.StartCoroutine(FadeSystem.Instance.fadeIn(fadeType_));
			//シーン移動完了後にフェードのRootを戻す
			FadeSystem.Instance.unBindTrans(fadeType_, SceneBase.FadeRoot);
		}
		
		// Cleared before start and execute, so the new scene can request the next transition from
		// start.
		isTransitScene_ = false;
		
		if(next_scene != null) {
			//シーンに固有の処理
			next_scene.start();
			next_scene.StartCoroutine(next_scene.execute());
		}
	}
	private static SceneBase runScene(string scene_name)
	{
		SceneBase ret = null;
		
		//スクリプトを直接指定してインスタンスを生成する
		GameObject tmp_obj = new GameObject(scene_name);
		tmp_obj.transform.parent = SceneBase.MenuRoot;
		Libs.clearLocalTransform(tmp_obj.transform);
		// The component type is chosen by name, so each eScene value needs a SceneBase subclass
		// named "Scene_" plus that value. If there is none, the cast gives null.
		ret = tmp_obj.AddComponent(scene_name) as SceneBase;

		return ret;
	}
	#endregion

	#region アニメーション
	/*指定したルートをメニュールートにバインド*/
	public static void bindMenuRoot(GameObject obj)
	{
		// A name that contains "_3D" anywhere except at position 0 goes under MenuRoot3D, and
		// every other name goes under MenuRoot.
		if(obj.name.IndexOf("_3D") > 0) {
			SceneBase.bindMenuRoot3D(obj);
		}
		else {
			SceneBase.bindMenuRoot2D(obj);
		}
	}

	public static void bindMenuRoot3D(GameObject obj)
	{
		Transform obj_tr = obj.transform;
		
		Libs.clearCloneName(obj_tr);
		Libs.bindTransform(SceneBase.MenuRoot3D, obj_tr);
	}

	public static void bindMenuRoot2D(GameObject obj)
	{
		Transform obj_tr = obj.transform;

		Libs.clearCloneName(obj_tr);
		Libs.bindTransform(SceneBase.MenuRoot, obj_tr);
	}

	//ルートのアニメーション再生（終わるまで待つコルーチン）	
	public static IEnumerator playRootAnim(eRootAnim id)
	{
		string clip_name = string.Empty;
		Animation anim = SceneBase.getAnimInfo(id, out clip_name);
		if(anim == null) {
			yield break;
		}
		
		if(animations_ == null) {
			// The cache has one slot per distinct clip, sized MAX. The Battle_damage aliases share
			// the slots of the values they equal.
			animations_ = new AnimationClip[(int)eRootAnim.MAX];
		}
		
		//アニメーションのロード
		if(animations_[(int)id] == null) {
			animations_[(int)id] = Resources.Load("GUI/motions/"+clip_name, typeof(AnimationClip)) as AnimationClip;
		}
		if(animations_[(int)id] == null) {
			yield break;
		}
		
		//アニメーションを再生して終わるまで待つ
		anim.Stop();
		
		// The clip is added for this play and removed afterwards, while the loaded clip stays
		// cached in animations_ for later calls.
		if(anim.GetClip(clip_name) == null) {
            anim.AddClip(animations_[(int)id], clip_name);
		}
		
		anim.Play(clip_name);
		while(anim.IsPlaying(clip_name)) {
			yield return null;
		}
		
		//アニメーションすぐに戻ってなかったりする? 一応余分に待ってみる
		yield return null;
		
		if(anim.GetClip(clip_name) != null) {
        	anim.RemoveClip(animations_[(int)id]);
        }
	}
	
	//ルートのアニメーション再生中かどうか確認
	public static bool isPlayingRootAnim(eRootAnim id)
	{
		string clip_name = string.Empty;
		Animation anim = SceneBase.getAnimInfo(id, out clip_name);
		if(anim == null) {
			return false;
		}

		return anim.IsPlaying(clip_name);
	}

	private static AnimationClip[] animations_ = null;
	
	//アニメーションのID/クリップ名/リソース名の変換
	private static Animation getAnimInfo(eRootAnim id, out string clip_name)
	{
		//アニメーション名を決める
		clip_name = string.Empty;
		Animation anim = null;
		
		// Every id plays on this one Animation component. An id with no case here, such as MAX,
		// gets an empty clip name.
		anim = SceneBase.MenuRoot3D.parent.animation;
		
		switch(id)
		{
		//バトル
		case eRootAnim.Battle_start:
			clip_name = "prod_battle_start";
			break;
		case eRootAnim.Battle_battle_attack_start:
			clip_name = "prod_battle_attack_start";
			break;
		case eRootAnim.Battle_end:
			clip_name = "prod_battle_end";
			break;
		case eRootAnim.Battle_battle_attack_enemy_start:
			clip_name = "prod_battle_enemystart";
			break;
		case eRootAnim.Battle_battle_attack_enemy_end:
			clip_name = "prod_battle_enemyend";
			break;
		case eRootAnim.Battle_battle_damage_playerS:
			clip_name = "prod_battle_enemydamage";
			break;
		case eRootAnim.Battle_battle_damage_playerM:
			clip_name = "prod_battle_enemydamage_1";
			break;
		case eRootAnim.Battle_battle_damage_playerL:
			clip_name = "prod_battle_enemydamage_2";
			break;
		case eRootAnim.Battle_battle_enemyskilldamageS:
			clip_name = "prod_battle_enemyskilldamage";
			break;
		case eRootAnim.Battle_battle_enemyskilldamageM:
			clip_name = "prod_battle_enemyskilldamage_1";
			break;
		case eRootAnim.Battle_battle_enemyskilldamageL:
			clip_name = "prod_battle_enemyskilldamage_2";
			break;
		case eRootAnim.Battle_battle_prod_first:
			clip_name = "prod_battle_first";
			break;
			
		//クエスト
		case eRootAnim.Quest_prod_first:
			clip_name = "prod_quest_cameraset";
			break;
			
		}
		
		return anim;
	}
	 
	#endregion
	
}
