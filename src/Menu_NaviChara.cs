/*
 * Runs a navigation character's scripted dialogue on an NGUI panel. initialize loads the prefabs.
 * playNaviCharaEvent then builds or reuses the panel, gives the event's text to a MessageObject,
 * and waits until the text ends or stopNaviCharaEvent asks it to stop. Control codes in the text
 * call FaceChangeCB and CharaChangeCB, which swap face layers or redraw the character through
 * changeCharaFace and drawNaviChara. Taps on the panel's collider reach onClickNext, which
 * finishes or resumes the text and finally marks the event ended. Closing plays OUT and CLOSE
 * tweens, may destroy the whole panel, and records the event id as played.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ナビキャラ
/// </summary>
public class Menu_NaviChara : MonoBehaviour
{
    // ナビキャラ
    public enum eNaviChara
    {
        /// <summary>
        /// Values index navi_chara_prefab and MAX sizes it, so a new entry also needs its own
        /// Resources.Load in initialize.
        /// </summary>
        Base = 0,				// ベース
        CharaRed,				// きたかぜ空陸
        CharaBlue,				// みなみ空陸
        CharaGreen,             // あかぎ搭載機
        MAX,					// MAX
    }

    // 表情
    public enum eNaviCharaFace
    {
        /// <summary>
        /// Values index navi_chara_face and are cast straight from a FaceChange control code's
        /// value, so this order must match the numbers written in message text.
        /// </summary>
        Normal,					// ノーマル
        Happy,					// 喜ぶ
        Surprise,				// 驚く
        Serious,				// 真剣
        Sad,					// 悲しい
        MAX,					// MAX
    }

    private enum eNaviCharaAnim
    {
        /// <summary>
        /// Passed as an int index to NGUILibs.playTween on the character tweeners, so IN is 0 and
        /// OUT is 1.
        /// </summary>
        IN,
        OUT,
        MAX,
    }

    private enum eMessageWindowAnim
    {
        /// <summary>
        /// Passed the same way for the message window tweeners: OPEN is 0, CLOSE is 1.
        /// </summary>
        OPEN,
        CLOSE,
        MAX,
    }

    /// <summary>
    /// While true, stopNaviCharaEvent only raises a flag and leaves closing to the running
    /// playNaviCharaEvent.
    /// </summary>
    public bool IsPlyaing{ get; private set; }                          // ナビキャライベント再生中か
    public bool IsNotCloseChara { get; set; }                           // 終了時にキャラをクローズさせないか
    public bool IsNotInputWait { get; set; }                            // メッセージ送り待ちを止めるか
    public Libs.CB OnNavicharaDestroy { get; set; }                     // ナビキャラがDestroyされた時のコールバック
    
    private GameObject[]	            navi_chara_prefab;					// ナビキャラプレハブ
    private GameObject 	                navi_chara_base_;					// ナビキャラ土台
    private GameObject 	                navi_chara_;						// ナビキャラ
    private Transform	                navi_parent_transform;				// ナビキャラ親
    private GameObject[]	            navi_chara_face;					// ナビキャラ表情

    /// <summary>
    /// Rewired on every play so that a tap on it sends onClickNext to this object.
    /// </summary>
    private GameObject                  next_collider_obj;                  // ナビキャライベント会話を次に送る用コライダー
    private GameObject                  touch_icon_;                        // タッチアイコンイメージ
    private UILabel                     name_label;                         // ナビキャラ名
    private UILabel                     message_label;                      // ナビキャラメッセージ

    private	eNaviCharaFace	            prev_face_id;						// 前回の表情ID
    private	eNaviCharaFace	            now_face_id;						// 現在の表情ID
    /// <summary>
    /// Holds the int value of the faction last drawn. It is 0 after initialize or after the panel
    /// is destroyed, and drawNaviChara does nothing but resume the text when asked for the same
    /// value.
    /// </summary>
    private	int				            now_navi_chara;						// 現在ナビキャラ

    private	Param.NaviChara.NaviCharaEventData  naviCharaEventData;			// セーブに記録するイベントデータ
    private MessageObject               message_object;                     // メッセージオブジェクト
    private bool                        is_navi_event_end;                  // 会話終了フラグ
    private bool                        is_navi_event_stop;                 // 再生中に停止要求されたか
    /// <summary>
    /// Counts the FaceChange codes already applied, so each callback picks the next code in the
    /// text rather than the first one again.
    /// </summary>
    private int                         face_change_call_cnt;               // 表情変更メッセージ流れた回数
    /// <summary>
    /// Same counter for CharaChange codes.
    /// </summary>
    private int                         chara_change_call_cnt;              // キャラ変更メッセージ流れた回数
    private MessageSystem.MessageData   message_data;                       // 現在のメッセージデータ

    private UITweener[]                 charaTwenner;                       // キャラのUITweenアニメ
    private UITweener[]                 messageWindowTwenner;               // メッセージウィンドウのUITweenアニメ

    private NaviCharaEventManager.eEventType event_type;                    // 再生中のイベント種別
    private	int				            event_id_ = 0;						// イベントID
    /// <summary>
    /// Each flag is set only when its close tween is started. The panel is destroyed only when both
    /// are set, and playNaviCharaEvent clears them.
    /// </summary>
    private bool                        isCloseAnimCharaEnd;                // キャラの閉じるアニメーションが終わったか
    private bool                        isCloseAnimWindowEnd;               // メッセージウィンドウの閉じるアニメーションが終わったか


    //---------------------------------------------------
    // NaviCharaEvent設定
    //---------------------------------------------------
    public void setEnableNextCollider( bool is_enable )
    {
        // The collider is found only by playNaviCharaEvent, so a call before the first play does
        // nothing.
        if( next_collider_obj != null ) {
            next_collider_obj.collider.enabled = is_enable;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void initialize()
    {
        // ナビキャラプレハブ読み込み
        this.navi_chara_prefab = new GameObject[(int)eNaviChara.MAX];
        // initialize must run before playNaviCharaEvent or drawNaviChara, both of which
        // instantiate from this array.
        this.navi_chara_prefab[(int)eNaviChara.Base] = Resources.Load( "Prefabs/NGUI/Panel/navichara/Panel_navichara", typeof(GameObject) ) as GameObject;
        this.navi_chara_prefab[(int)eNaviChara.CharaRed] = Resources.Load( "Prefabs/NGUI/Panel/navichara/navichara_01", typeof(GameObject) ) as GameObject;
        this.navi_chara_prefab[(int)eNaviChara.CharaBlue] = Resources.Load( "Prefabs/NGUI/Panel/navichara/navichara_02", typeof(GameObject) ) as GameObject;
        this.navi_chara_prefab[(int)eNaviChara.CharaGreen] = Resources.Load( "Prefabs/NGUI/Panel/navichara/navichara_03", typeof(GameObject) ) as GameObject;

        now_navi_chara = 0;
    }

    // Update
    void Update ()
	{
    }
    //---------------------------------------------------
    // キャラ
    //---------------------------------------------------
    /// <summary>
    /// ナビキャライベント停止
    /// </summary>
    public void stopNaviCharaEvent()
    {
        // Setting the end flag also ends the wait loop of a running playNaviCharaEvent.
        this.is_navi_event_end = true;
        // 再生中はplayNaviCharaEvent側で強制クローズする
        if( this.IsPlyaing ) {
            // The running coroutine sees this flag, leaves its loop and performs a forced close
            // itself, so only one close sequence runs.
            this.is_navi_event_stop = true;
            return;
        }

        bool chara_anim_skip = false;
        bool window_anim_skip = false;
        // Passing true forces the character to close and the window to close unless the event is a
        // login bonus one; IsNotCloseChara still overrides both.
        this.closeCharaWindowCtrlFlg( ref chara_anim_skip, ref window_anim_skip, true );

        this.StartCoroutine( this.closeNaviCharaEvent( chara_anim_skip, window_anim_skip ) );
    }

    /// <summary>
    /// ナビキャライベント再生
    /// </summary>
    /// <returns></returns>
    public IEnumerator playNaviCharaEvent( int event_id )
    {
        // Per-event state is reset first, because the same component plays many events in turn.
        this.isCloseAnimCharaEnd = false;
        this.isCloseAnimWindowEnd = false;
        this.is_navi_event_stop = false;

        this.event_id_ = event_id;

        this.IsPlyaing = true;

        this.face_change_call_cnt = 0;
        this.chara_change_call_cnt = 0;

        // セーブに記録するイベントデータ読み込み
        naviCharaEventData = GP.Instance.getNavicharaEvent( this.event_id_ );
        // An unknown id clears IsPlyaing again and builds nothing.
        if( this.naviCharaEventData == null ) {
            this.IsPlyaing = false;
            Debug.LogWarning( "再生しようとしたID[" + this.event_id_ + "]は存在しません。" );
            yield break;
        }

        this.event_type = StaticUI.Instance.NaviCharaManager.getEventType( this.event_id_ );
    
        Debug.Log( "PlayNaviCharaEventID[" + this.event_id_ + "]" );

        //
        // ベース生成
        //
        if( navi_chara_base_ == null ) {
            // The panel is created once and reused by later events until closeNaviCharaEvent
            // destroys it.
            GameObject navi_base_obj = Instantiate( this.navi_chara_prefab[(int)eNaviChara.Base] ) as GameObject;
            SceneBase.bindMenuRoot( navi_base_obj );
            navi_chara_base_ = navi_base_obj;

            if( navi_parent_transform == null ) {
                GameObject parent = navi_base_obj.transform.getChildGameObject ( "navi" );
                navi_parent_transform = parent.transform;
            }

        }
   
        Transform root = navi_chara_base_.transform;

        // Button routing is redone on every play: UIForwardEvents targets the collider itself, and
        // UIButtonMessage calls onClickNext on this object.
        next_collider_obj = root.transform.getChildGameObject( "next_collider" ).gameObject;
        next_collider_obj.attachComponent<UIButtonMessage>();
        next_collider_obj.attachComponent<UIForwardEvents>();

        UIForwardEvents forward_event = root.getChildComponent<UIForwardEvents>( "next_collider" );
        forward_event.target = next_collider_obj;

        UIButtonMessage btn_message = root.getChildComponent<UIButtonMessage>( "next_collider" );
        btn_message.target = gameObject;
        btn_message.functionName = "onClickNext";

        touch_icon_ = root.getChildGameObject( "message/touch" );
        // The touch icon stays hidden until InputWaitCB shows it.
        Libs.SetActive( touch_icon_, false );

        name_label = root.getChildComponent<UILabel>( "message/name" );
        message_label = root.getChildComponent<UILabel>( "message/label" );

        message_label.gameObject.attachComponent<MessageObject>();
        // A previous event's MessageObject is stopped and given a frame before the label's
        // component is fetched again and its skip and pause flags are cleared.
        if( message_object ) {
            message_object.stop();
            yield return 0;
        }
        message_object = root.getChildComponent<MessageObject>( "message/label" );
        message_object.setSkipFlag( false );
        message_object.setPauseFlag( false );

        // メッセージ設定
        setMessage( this.naviCharaEventData.message );

        // These callbacks fire when playback reaches a face or character control code in the text.
        message_object.setFaceChangeCB( new MessageSystem.MessageCB( this.FaceChangeCB ) );
        message_object.setCharaChangeCB( new MessageSystem.MessageCB( this.CharaChangeCB ) );
        // With IsNotInputWait set, no input-wait or end callbacks are registered, so the text
        // never pauses for a tap and the touch icon never appears.
        if( this.IsNotInputWait == false ) {
            message_object.setInputWaitCB( new MessageSystem.MessageCB( this.InputWaitCB ) );
            message_object.setEndCB( new MessageSystem.MessageCB( this.InputWaitCB ) );
        }


        this.initCharaTween();
        this.initMessageTween();

        // Cleared just before playback starts. NextTap sets it once the text has finished, and
        // stopNaviCharaEvent sets it as well.
        this.is_navi_event_end = false;
        message_object.play( MessageSystem.eDrawMode.ADV );


        // Polls once per frame until the text ends or a stop is requested.
        while( this.is_navi_event_end == false && this.is_navi_event_stop == false ) {
            yield return null;
        }

        bool chara_anim_skip = false;
        bool window_anim_skip = false;
        // A close is forced only when a stop arrived during play; a normal end follows the rules
        // for the event type.
        this.closeCharaWindowCtrlFlg( ref chara_anim_skip, ref window_anim_skip, this.is_navi_event_stop );

        yield return this.StartCoroutine( this.closeNaviCharaEvent( chara_anim_skip, window_anim_skip ) );

        // IsPlyaing stays true until the whole close sequence, including any panel destruction,
        // has finished.
        this.IsPlyaing = false;
    }

    private void initCharaTween()
    {
        // Tweeners under "navi" are found once and cached until closeNaviCharaEvent clears them.
        // With no panel the cache stays null and tween playback does nothing.
        if( this.charaTwenner == null ) {
            if( this.navi_chara_base_ == null ) {
                return;
            }
            this.charaTwenner = this.navi_chara_base_.transform.getChildComponents<UITweener>( "navi" );
        }
    }
    private void initMessageTween()
    {
        if( this.messageWindowTwenner == null ) {
            if( this.navi_chara_base_ == null ) {
                return;
            }
            this.messageWindowTwenner = this.navi_chara_base_.transform.getChildComponents<UITweener>( "message" );
        }
    }

    /// <summary>
    /// Decides which close tweens to skip. A Default event skips both and keeps the panel, and a
    /// login bonus event skips only the character tween. A forced close always closes the character
    /// and also closes the window unless the event is a login bonus one. IsNotCloseChara overrides
    /// every case to skip both.
    /// </summary>
    private void closeCharaWindowCtrlFlg( ref bool chara_anim_skip, ref bool window_anim_skip, bool is_must_close_flg )
    {
        bool is_login_bonus = ( event_type == NaviCharaEventManager.eEventType.LoginBonusSheetChange ||
            event_type == NaviCharaEventManager.eEventType.LoginBonusGet ||
            event_type == NaviCharaEventManager.eEventType.LoginBonusComplete );
        if( this.event_type == NaviCharaEventManager.eEventType.Default ) {
            chara_anim_skip = true;
            window_anim_skip = true;
        } else if( is_login_bonus ) {
            chara_anim_skip = true;
        }
            
        // A forced close still keeps a login bonus event's window.
        if( is_must_close_flg ) {
            chara_anim_skip = false;
            window_anim_skip = is_login_bonus;
        }
        if( this.IsNotCloseChara ) {
            chara_anim_skip = true;
            window_anim_skip = true;
        }
    }

    /// <summary>
    /// Starts the close tweens that are not skipped, waits for them, and destroys the panel only
    /// when both were started. Either way it records the event as played.
    /// </summary>
    private IEnumerator closeNaviCharaEvent( bool chara_anim_skip, bool window_anim_skip )
    {
        if( chara_anim_skip == false ) {
            CoroutinePlayer.Instance.StartCoroutine( this.naviCharaPlayTween( eNaviCharaAnim.OUT ) );
            // The flag is set as soon as the OUT tween is started, not when it ends; the loops
            // below do the waiting.
            this.isCloseAnimCharaEnd = true;
        }
        if( window_anim_skip == false ) {
            CoroutinePlayer.Instance.StartCoroutine( this.messageWindowPlayTween( eMessageWindowAnim.CLOSE ) );
            this.isCloseAnimWindowEnd = true;
        }

        // Waits one frame so the started tweeners are enabled before the polling loops check them.
        yield return null;

        while( this.isNaviCharaPlayTween() ) {
            yield return null;
        }
        while( this.isMessageWindowPlayTween() ) {
            yield return null;
        }
        
        // Example: a login bonus event that is not forced skips the character tween, so
        // isCloseAnimCharaEnd stays false and the panel survives for the next event.
        if( this.isCloseAnimCharaEnd == true && this.isCloseAnimWindowEnd == true ) {

            DestroyImmediate( this.navi_chara_base_ );
            this.navi_chara_base_ = null;
            this.charaTwenner = null;
            this.messageWindowTwenner = null;
            // Reset because the character was a child of the destroyed panel, so the next
            // drawNaviChara must create it again even for the same faction.
            now_navi_chara = 0;

            if( OnNavicharaDestroy != null ) {
                OnNavicharaDestroy();
            }

            // Garbage collection runs only while nothing is downloading.
            if( GP.Instance.IsNowDownloading == false ) {
                yield return StartCoroutine( Libs.GC() );
            }
        }

        // Face and character callbacks that arrive after this find no data and just unpause.
        message_data = null;

        // 再生済みナビキャラ登録
        StaticUI.Instance.NaviCharaManager.updatePlayedNavicharaEventID( this.event_id_ );

        // The cached tweeners may have been cleared above, in which case this loop ends at once.
        while( isMessageWindowPlayTween() || isNaviCharaPlayTween() ) {
            yield return null;
        }
    }

    /// <summary>
    /// ナビキャラ生成
    /// </summary>
    private GameObject createNaviChara(Param.Common.eFaction faction)
    {
        GameObject navi_obj = null;

        // Only Red, Blue and Green have a prefab. Any other faction returns null before the face
        // table is touched, which makes drawNaviChara stop early.
        switch( faction ) {
        case Param.Common.eFaction.Red:
            navi_obj = Instantiate( this.navi_chara_prefab[(int)eNaviChara.CharaRed] ) as GameObject;
            break;
        case Param.Common.eFaction.Blue:
            navi_obj = Instantiate( this.navi_chara_prefab[(int)eNaviChara.CharaBlue] ) as GameObject;
            break;
        case Param.Common.eFaction.Green:
            navi_obj = Instantiate( this.navi_chara_prefab[(int)eNaviChara.CharaGreen] ) as GameObject;
            break;
        default:
            return null;
        }

        // Face layers are child objects of the instance found by name, with "base" as the Normal
        // layer.
        this.navi_chara_face = new GameObject[(int)eNaviCharaFace.MAX];
        this.navi_chara_face[(int)eNaviCharaFace.Normal]  = navi_obj.transform.getChildGameObject( "base" );
        this.navi_chara_face[(int)eNaviCharaFace.Happy]   = navi_obj.transform.getChildGameObject( "face01" );
        this.navi_chara_face[(int)eNaviCharaFace.Surprise]= navi_obj.transform.getChildGameObject( "face02" );
        this.navi_chara_face[(int)eNaviCharaFace.Serious] = navi_obj.transform.getChildGameObject( "face03" );
        this.navi_chara_face[(int)eNaviCharaFace.Sad]     = navi_obj.transform.getChildGameObject( "face04" );
        // Both ids are set to Normal, so a following changeCharaFace(Normal) returns at once and
        // hides nothing.
        this.prev_face_id = eNaviCharaFace.Normal;
        this.now_face_id = eNaviCharaFace.Normal;
        return navi_obj;
    }


    /// <summary>
    /// ナビキャラ描画
    /// </summary>
    public IEnumerator drawNaviChara( Param.Common.eFaction faction )
    {
        // Input stays disabled for the whole swap, and every exit path turns it back on.
        Input.enable = false;

        // 同じ場合は何もしない
        if( this.now_navi_chara == (int)faction ) {

            // For the same character only the text is resumed, which CharaChangeCB had paused.
            if( message_object != null ) {
                message_object.setPauseFlag( false );
            }

            Input.enable = true;
            yield break;
        }

        // The new faction is recorded before the old character leaves, so a repeated request
        // during the swap takes the early return above.
        this.now_navi_chara = (int)faction;

        bool is_chara_in = false;

        // 既に表示しているキャラをアウト
        if( this.navi_chara_ != null ) {

            // The current character plays its OUT tween and is destroyed before the new one is
            // built.
            yield return CoroutinePlayer.Instance.StartCoroutine( this.naviCharaPlayTween( eNaviCharaAnim.OUT ) );
            while( this.isNaviCharaPlayTween() ) {
                yield return null;
            }

            DestroyImmediate( this.navi_chara_ );
            this.navi_chara_ = null;
            // The IN tween later plays only when a character was replaced; a first appearance
            // shows without it.
            is_chara_in = true;

            yield return null;

            if( GP.Instance.IsNowDownloading == false ) {
                yield return StartCoroutine( Libs.GC() );
            }
        }

        // ナビキャラ本体生成
        GameObject navi_obj = createNaviChara( faction );
        // If creation fails, input is turned back on, the text stays paused, and no character is
        // shown.
        if( navi_obj == null ) {
            Input.enable = true;
            yield break;
        }
        this.navi_chara_ = navi_obj;

        // ナビキャラ親に設定
        this.navi_parent_transform.bindTransform( this.navi_chara_.transform );

        // キャラ名設定
        this.setCharaName( faction );

        // createNaviChara has just set the face to Normal, so this returns at once.
        yield return CoroutinePlayer.Instance.StartCoroutine( this.changeCharaFace( eNaviCharaFace.Normal ) );

        // Resumes the text that CharaChangeCB paused when the character change code was reached.
        if( message_object != null ) {
            message_object.setPauseFlag( false );
        }

        // インアニメ再生
        if( is_chara_in ) {

            CoroutinePlayer.Instance.StartCoroutine( this.naviCharaPlayTween( eNaviCharaAnim.IN ) );
            while( this.isNaviCharaPlayTween() ) {
                yield return null;
            }
        }

        Input.enable = true;
    }

    /// <summary>
    /// キャラ名設定
    /// </summary>
    public void setCharaName( Param.Common.eFaction faction )
    {
        // The label exists only after playNaviCharaEvent has found it.
        if( this.name_label == null ) {
            return;
        }

        switch( faction ) {
        case Param.Common.eFaction.Red:
            // Only the three factions set a name; any other value leaves the label unchanged.
            name_label.text = GP.getMsg( 323 );
            break;
        case Param.Common.eFaction.Blue:
            name_label.text = GP.getMsg( 324 );
            break;
        case Param.Common.eFaction.Green:
            name_label.text = GP.getMsg( 325 );
            break;
        }
    }



    /// <summary>
    /// 表情を変更する
    /// </summary>
    public IEnumerator changeCharaFace( eNaviCharaFace new_face_id )
    {
        // Asking for the face already shown does nothing, so no layer is hidden.
        if( this.now_face_id == new_face_id )	yield break;


        this.prev_face_id = this.now_face_id;
        this.now_face_id = new_face_id;
        // The new face is turned on first and the previous one is hidden a frame later, so no
        // frame shows the character without a face.
        this.navi_chara_face[(int)this.now_face_id].SetActive( true );

        yield return null;

        // 裏の表情を消す
        this.prevFaceDelete();
    }

    /// <summary>
    /// キャラトゥイーンアニメ再生
    /// </summary>
    private IEnumerator naviCharaPlayTween( eNaviCharaAnim anim )
    {
        // The tweeners are looked up lazily, so a panel rebuilt after destruction gets its
        // tweeners found again.
        this.initCharaTween();

        if( this.charaTwenner == null )    yield break;

        // playTween runs on CoroutinePlayer. After one frame this coroutine polls until all
        // Once-style character tweeners are disabled.
        CoroutinePlayer.Instance.StartCoroutine( NGUILibs.playTween( this.charaTwenner, (int)anim ) );

        yield return null;

        while( this.isNaviCharaPlayTween() ) {
            yield return null;
        }
    }

    /// <summary>
    /// メッセージウィンドウトゥイーンアニメ再生
    /// </summary>
    private IEnumerator messageWindowPlayTween( eMessageWindowAnim anim )
    {
        this.initMessageTween();

        if( this.charaTwenner == null )    yield break;

        // Plays the OPEN or CLOSE index on the message window tweeners and waits for them the same
        // way.
        CoroutinePlayer.Instance.StartCoroutine( NGUILibs.playTween( this.messageWindowTwenner, (int)anim ) );

        yield return null;

        while( this.isMessageWindowPlayTween() ) {
            yield return null;
        }
    }

     
    //---------------------------------------------------
    // トゥイーンアニメ
    //---------------------------------------------------
     
    /// <summary>
    /// よく使うのでキャラ用アニメーション再生中判定
    /// </summary>
    public bool isNaviCharaPlayTween()
    {
        // Only Once-style tweeners count as playing. A looping tweener stays enabled, so counting
        // it would keep every wait loop running forever.
        if( this.charaTwenner != null ) {
            foreach( var tw in this.charaTwenner ) {
                if( tw.style != UITweener.Style.Once )	continue;
                if( tw != null && tw.enabled ) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// よく使うのでメッセージウィンドウ用アニメーション再生中判定
    /// </summary>
    public bool isMessageWindowPlayTween()
    {
        // Same check for the window tweeners; with no cached tweeners it reports false.
        if( this.messageWindowTwenner != null ) {
            foreach( var tw in this.messageWindowTwenner ) {
                if( tw.style != UITweener.Style.Once )	continue;
                if( tw != null && tw.enabled ) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 前回の表情削除
    /// </summary>
    void prevFaceDelete()
    {
        // 前回の表情がノーマル以外は初回のNoneかもしれない
        if( prev_face_id == eNaviCharaFace.Normal )	return;
        // Normal is the base layer under the other faces and is never hidden. Example: Happy to
        // Sad hides Happy; Sad to Normal hides Sad; Normal to Happy hides nothing.
        if( navi_chara_face.Length <= (int)prev_face_id ||
            (int)prev_face_id < 0 )						return;
        if( navi_chara_face[(int)prev_face_id] == null )	return;

        navi_chara_face[(int)prev_face_id].SetActive( false );
    }


    //---------------------------------------------------
    // メッセージ
    //---------------------------------------------------
    /// <summary>
    /// メッセージ設定
    /// </summary>
    public void setMessage( string message )
    {
        // Does nothing until playNaviCharaEvent has found both the label and its MessageObject.
        if( this.message_label == null ) {
            return;
        }
        if( this.message_object == null ) {
            return;
        }

        // The object is reset before new data is decoded. The same data instance is kept in
        // message_data so the callbacks can scan its control codes.
        this.message_object.reset();
        this.message_data = new MessageSystem.MessageData();
        MessageSystem.Instance.messageDecode( ref message_data, ref message );
        MessageStore.updateUserCode(ref this.message_data);
        this.message_object.setMessageData( this.message_data );
    }

    /// <summary>
    /// Pauses playback while it finds the FaceChange code that was just reached, then resumes it on
    /// every path.
    /// </summary>
    private void FaceChangeCB( MessageObject endMsgObj )
    {
        this.message_object.setPauseFlag( true );

        if( message_data == null ) {
            this.message_object.setPauseFlag( false );
            return;
        }

        int cnt = 0;
        // Scans character positions in order and counts FaceChange codes until it reaches index
        // face_change_call_cnt. Example: with two face codes, the first callback applies code 0
        // and sets the counter to 1; the second callback passes code 0, counts it, and applies
        // code 1.
        for( int i=0; i < message_data.allCharaNum; i++ ) {
            MessageSystem.CtrlCodeObj code;
            if( message_data.ctrlCodeObjs.TryGetValue( i, out code ) ){
                if( code.type == MessageSystem.eCtrlCode.FaceChange ) {
                    if( cnt >= this.face_change_call_cnt ) {
                        CoroutinePlayer.Instance.StartCoroutine( this.changeCharaFace( (eNaviCharaFace)code.value ) );
                        this.face_change_call_cnt++;
                        this.message_object.setPauseFlag( false );
                        return;
                    } else {
                        // Jumps past the characters the code occupies; the loop's own i++ supplies
                        // the last step.
                        i += code.skipCharaNum-1;
                        cnt++;
                    }
                }
            }
        }
        this.message_object.setPauseFlag( false );
    }

    /// <summary>
    /// Works like FaceChangeCB but leaves playback paused; drawNaviChara resumes it once the new
    /// character is in place.
    /// </summary>
    private void CharaChangeCB( MessageObject endMsgObj )
    {
        this.message_object.setPauseFlag( true );

        if( message_data == null ) {
            this.message_object.setPauseFlag( false );
            return;
        }

        int cnt = 0;
        for( int i = 0; i < message_data.allCharaNum; i++ ) {
            MessageSystem.CtrlCodeObj code;
            if( message_data.ctrlCodeObjs.TryGetValue( i, out code ) ) {
                if( code.type == MessageSystem.eCtrlCode.CharaChange ) {
                    if( cnt >= this.chara_change_call_cnt ) {
                        // The code value is shifted by one to get the faction, so a value of 0
                        // selects faction 1.
                        CoroutinePlayer.Instance.StartCoroutine(this.drawNaviChara((Param.Common.eFaction)(int)(code.value + 1)));
                        this.chara_change_call_cnt++;
                        return;
                    } else {
                        i += code.skipCharaNum - 1;
                        cnt++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reports false before the first play, because no MessageObject exists yet.
    /// </summary>
    public bool isPlayingMessage()
    {
        if( this.message_object == null ) {
            return false;
        }

        return this.message_object.isPlay();
    }

    /// <summary>
    /// Registered for both input waits and the end of the text. It shows the touch icon and pauses
    /// until the next tap.
    /// </summary>
    private void InputWaitCB( MessageObject endMsgObj )
    {
        Libs.SetActive( this.touch_icon_, true );
        this.message_object.setPauseFlag( true );
    }

    // 次へ送る
    private void onClickNext( GameObject obj )
    {
        // The touch icon is hidden on every tap before the text is advanced.
        Libs.SetActive( this.touch_icon_, false );
        this.NextTap();
    }

    void NextTap()
    {
        // A tap while text is still drawing sets skip so the text completes at once. A tap while
        // paused for input clears skip and just resumes.
        if( this.message_object.getPause() == false ) {
            this.message_object.setSkipFlag( true );
        } else {
            this.message_object.setSkipFlag( false );
        }
        this.message_object.setPauseFlag( false );
        // A tap after the text has finished marks the event ended, which releases the wait loop in
        // playNaviCharaEvent.
        if( this.message_object.isPlay() == false ) {
            this.is_navi_event_end = true;
            this.message_object.setSkipFlag( false );
            return;
        }
    }



    /// <summary>
    /// Advances the text the same way as a tap, but leaves the touch icon unchanged.
    /// </summary>
    public void debugOnTap()
    {
        NextTap();
    }


}
