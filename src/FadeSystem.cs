/*
 * Keeps one shared set of NGUI fade overlays, one per eType, created from prefabs the first time
 * the singleton is requested. Instance loads and instantiates the system prefab. Awake then
 * registers the first FadeSystem as the instance, instantiates every overlay prefab, hides it and
 * parents it under its default transform. Callers show, fade in, fade out or clear an overlay by
 * type. They can also bind extra transforms so an overlay takes the local position of the most
 * recently bound one. Fade coroutines run on this component, so its GameObject is switched on
 * before each one starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//------------------------------------------------------------------------------------------
/**
	@brief	フェードシステム
	NGUIのUIに対応
*/
public class FadeSystem : MonoBehaviour
{
    //-------------------------------------------------------------
    // プレハブパス
    static string FADE_SYSTEM_PREFAB_PATH = "Prefabs/NGUI/Item/Common/FadeSystem";
	/// <summary>
	/// Awake indexes this by (int)eType, so the order must match the enum. Entry 4
	/// (Global_NonStaticUI) loads the same prefab as entry 0 but gets its own separate overlay
	/// instance.
	/// </summary>
	static 	string[] FADE_PREFAB_PATH = {                                  
										"Prefabs/NGUI/Item/Common/Fade_Global",
										"Prefabs/NGUI/Item/Common/Fade_User",
										"Prefabs/NGUI/Item/Common/Fade_Connecting",
										"Prefabs/NGUI/Item/Common/Fade_User_NotCol",
										"Prefabs/NGUI/Item/Common/Fade_Global",
										"Prefabs/NGUI/Item/Common/Fade_BattleSkill",
                                    };

    //-------------------------------------------------------------
    public enum eType
    {
        /// <summary>
        /// Values are used directly as indices into FADE_PREFAB_PATH and fadeInfos. MAX is the
        /// count, not a usable type, and passing it to getFade or getFadeInfo throws
        /// IndexOutOfRangeException.
        /// </summary>
        Global = 0,
        User,       //<! ユーザーのUIに対して実行するフェード
		Connecting, //<！接続中フェード
        User_NotCol,        //<! 非アクティブでないユーザーに対して実行するフェード
        Global_NonStaticUI,	//<! 動的UIに対して実行するフェード
		BattleSkill,	//<! バトル中でのスキル用
        MAX,
    }

    /// <summary>
    /// Message ids for setFadeConnectingText. The id for a power-up is not named anywhere; it
    /// shows the plain "communicating" message.
    /// </summary>
    public static class eConnectingType
    {
        /// <summary>
        /// Resolved to text through GP.getMsg in setFadeConnectingText.
        /// </summary>
        public const int Evolution = 500;
    }

    //-------------------------------------------------------------
    /** 
        @brief  静的インスタンス
    */
    static FadeSystem Instance_ = null;
    /** 
        @brief  存在するかどうか
    */
    public static bool IsInstance
    {
        // True only after some FadeSystem has run Awake; reading it never creates one, unlike
        // Instance.
        get { return Instance_ != null; }
    }

    //-------------------------------------------------------------
    /** 
        @brief  フェードするタイプ
    */
    private enum eMode
    {
        FadeIn = 0,
        FadeOut,
    }
    //-------------------------------------------------------------
	/** 
	    @brief  フェードを管理するクラス
	*/
    [System.Serializable]
	public class FadeInfo
	{
		[HideInInspector]
		public	string	Name;

		[HideInInspector]
		public	Fade	fade;			//! フェード

		public Transform defaultBindTrans;
        /// <summary>
        /// Works as a stack of follow targets: the last element decides where the overlay sits.
        /// </summary>
        private List<Transform> fadeTrans_ = new List<Transform>();	//! 同じようなフェードを表示したい場面ができた場合使う

		//-------------------------------------------
		public void addFadeTrans( Transform trans, bool isSetParent, bool isSetLocalPosition )
		{
			// Duplicates are ignored, so binding the same transform again leaves it at its
			// original place in the order rather than making it the current target.
			if (!fadeTrans_.Contains( trans ))
			{
				fadeTrans_.Add( trans );
			}

			// 更新
			updateFadeTrans( isSetParent, isSetLocalPosition );
		}

		//-------------------------------------------
		public void removeFadeTrans( Transform trans )
		{
			if (fadeTrans_.Contains( trans ))
			{
				fadeTrans_.Remove( trans );
			}

			// 更新 取り除こうとしているところまで更新してからしよう
			if(updateFadeTrans( true, false ) == false)
			{
				// updateFadeTrans returns false when no bound transform remains (or no overlay
				// exists), so the default transform is pushed back and the overlay returns to
				// local position zero.
				addFadeTrans(defaultBindTrans, true, false);
			}
		}

		//-------------------------------------------
		private Transform getLastFadeTrans()
		{
			// An empty list gives null, which updateFadeTrans treats as nothing to follow.
			if(fadeTrans_.Count > 0)
			{
				return fadeTrans_[fadeTrans_.Count - 1];
			}

			return null;
		}

		//-------------------------------------------
		private bool updateFadeTrans( bool isSetParent = true, bool isSetLocalPosition = false )
		{
			// Only the local position is copied; the overlay is not reparented here. Returns true
			// once the overlay is placed, and false with no overlay or no bound transform.
			if( fade != null && fade.gameObject != null )
			{
				Transform tr = getLastFadeTrans();
				// Unity's bool conversion also treats a destroyed transform as missing.
				if (tr)
				{
					bool isOldActive = false;
					if( tr != null )
					{
						// An inactive target is switched on for the copy and switched back off
						// afterwards, so its active state is unchanged when this returns.
						isOldActive = Libs.GetActive( tr.gameObject );
						if( isOldActive == false )
						{
							Libs.SetActive( tr.gameObject, true );
						}
					}

					Transform ftr = fade.transform;
					// Example: a bound transform at local (0, 120, 0) moves the overlay to (0,
					// 120, 0), while the default transform always gives (0, 0, 0).
					if( tr == defaultBindTrans )
					{
						ftr.localPosition = Vector3.zero;
					}
					else
					{
						ftr.localPosition = tr.localPosition;
					}

					if( tr != null && isOldActive == false )
					{
						Libs.SetActive( tr.gameObject, false );
					}

					NGUILibs.updateAllWidgetNGUI( tr );
					
					return true;
				}
			}

			return false;
		}
	}

    //-------------------------------------------------------------
    /// フェードの情報
    public FadeInfo[] fadeInfos = new FadeInfo[(int)eType.MAX];

    //-------------------------------------------------------------
    /** 
        @brief  静的インスタンス
    */
    public static FadeSystem Instance
    {
        get
        {
            // Instance_ is set by Awake, which Unity runs during Instantiate when the copy is
            // active and carries this component. If it does not, or the prefab fails to load, null
            // is returned and the next access tries again.
            if (Instance_ == null)
            {
                // 初回のロード時インスタンスがなければ生成
                GameObject tmp = Resources.Load(FADE_SYSTEM_PREFAB_PATH, typeof(GameObject)) as GameObject;
                if (tmp)
                {
                    // 静的なインスタンスを作成
                    GameObject obj = Instantiate(tmp) as GameObject;

                    // フェードを作る
                    obj.AddComponent<Fade>();
                }
                else
                {
                    Debug.LogWarning("Not Found " + FADE_SYSTEM_PREFAB_PATH);
                }
            }

            return Instance_;
        }
    }

	//-------------------------------------------------------------
	/** 
	    @brief  勝手に起動するメソッド
	*/
	void Awake()
	{
		// Only the first FadeSystem becomes the instance. A later copy still builds its own
		// overlays in the loop below but cannot be reached through Instance.
		if (Instance_ == null)
		{
			Instance_ = this;
		}

		// Assumes fadeInfos holds a non-null entry for each of the eType.MAX types.
		for( int i = 0; i < (int)eType.MAX; ++i )
		{
			GameObject tmp = Resources.Load(FADE_PREFAB_PATH[i], typeof(GameObject)) as GameObject;
			if (tmp)
			{
				// フェード作成
				GameObject obj = Instantiate( tmp ) as GameObject;

				fadeInfos[i].fade = Libs.attachComponent<Fade>( obj );
			}
			else
			{
				Debug.LogWarning("Not Found " + FADE_PREFAB_PATH[i]);
			}

			if( fadeInfos[i].fade != null && fadeInfos[i].fade.gameObject != null )
			{
				// Every overlay starts hidden until setShow turns it on.
				Libs.SetActive( fadeInfos[i].fade.gameObject, false);
			}

			// An entry with no default transform is parented under the FadeSystem object itself.
			if( fadeInfos[i].defaultBindTrans == null )
			{
				Libs.bindTransform( transform, fadeInfos[i].fade.transform );
			}
			else
			{
				Libs.bindTransform( fadeInfos[i].defaultBindTrans, fadeInfos[i].fade.transform );
			}
		}

		// 接続中テキストを取ってくる
		if (fadeInfos[(int)eType.Connecting].fade != null)
		{
			// Looks for a child named Text under the Connecting overlay. If none is found the
			// label stays null and setFadeConnectingText does nothing.
			fade_connecting_text_ = Libs.getChildComponent<UILabel>( fadeInfos[(int)eType.Connecting].fade.transform, "Text");
		}
	}

	//-------------------------------------------------------------
    /// 
    /// @brief  トランスフォームをバインドしユーザーやガチャEffectを追加して動かせるようにする関数
    /// @param  trans   ユーザーのオーディオトランスフォームなど

	public void bindTrans( eType type, Transform trans )
	{
		// Makes trans the overlay's current follow target and moves the overlay to its local
		// position. unBindTrans later falls back to the previous target or to the default.
		FadeInfo info = getFadeInfo( type );
		if( info != null )
		{
			info.addFadeTrans( trans, true, false );
		}
	}
	/// <summary>
	/// Same as bindTrans except for the flags handed to addFadeTrans; the transform still becomes
	/// the last one followed.
	/// </summary>
	public void bindTransNotParentSetting( eType type, Transform trans, bool isSetLocalPosition )
	{
		FadeInfo info = getFadeInfo( type );
		if( info != null )
		{
			info.addFadeTrans( trans, false, isSetLocalPosition );
		}
	}
	public void unBindTrans( eType type, Transform trans )
	{
		FadeInfo info = getFadeInfo( type );
		if( info != null )
		{
			info.removeFadeTrans( trans );
		}
	}

	//-------------------------------------------------------------
	/// フェード表示
	public void setShow( eType type, bool isShow )
	{
		Fade tmp_fade = getFade( type );
		if( tmp_fade )
		{
			Libs.SetActive( tmp_fade.gameObject, isShow );
		}

		// Runs on every call, for any type and for both show and hide, resetting the connecting
		// label to message id 2.
		setFadeConnectingText( 2 );		// 初期化も兼ねて
	}
	public bool isShow( eType type )
	{
		Fade tmp_fade = getFade( type );
		if( tmp_fade )
		{
			// Reads the overlay's own active flag, so this can be true while a parent object is
			// inactive.
			return tmp_fade.gameObject.activeSelf;
		}

		return false;
	}

	// 接続中フェードに文字をセットする
	public void setFadeConnectingText(int message_id)
	{
		if(fade_connecting_text_)
		{
			// The id is turned into text by GP.getMsg, for example eConnectingType.Evolution
			// (500).
			fade_connecting_text_.text = GP.getMsg( message_id );
		}
	}
	private UILabel fade_connecting_text_ = null;		//!< 接続中表示文字を表示するとこ
	//-------------------------------------------------------------
	/// 黒フェードする
	public void faded( eType type )
	{
		Fade tmp_fade = getFade( type );
		if( tmp_fade )
		{
			tmp_fade.fadedFade();
		}
	}

	// フェードをクリアする
	public void clear( eType type )
	{
		Fade tmp_fade = getFade( type );
		if( tmp_fade )
		{
			tmp_fade.clearFade();
		}
	}

	public Fade.eState getFadeState( eType type )
	{
		// Unlike the other accessors there is no null check, so a type whose prefab failed to load
		// throws NullReferenceException here.
		return getFade( type ).State;
	}

	//-------------------------------------------------------------
	/// フェードインコルーチン
	public IEnumerator fadeIn( eType type )
	{
		Fade tmp_fade = getFade( type );
		if( tmp_fade )
		{
			// Unity cannot start a coroutine on an inactive GameObject, so the system object is
			// switched on first; it is not switched off again afterwards.
			if( Libs.GetActive( this.gameObject ) == false)
			{
				Libs.SetActive( this.gameObject, true );
			}

			// Finishes when the overlay's own fade-in coroutine finishes. A type with no overlay
			// ends immediately.
			yield return StartCoroutine( tmp_fade.startFadeIn() );
		}

		yield break;
	}

	//-------------------------------------------------------------
	/// フェードアウトコルーチン
	public IEnumerator fadeOut( eType type )
	{
		// Mirrors fadeIn but runs the overlay's fade-out.
		Fade tmp_fade = getFade( type );
		if( tmp_fade )
		{
			if( Libs.GetActive( this.gameObject ) == false)
			{
				Libs.SetActive( this.gameObject, true );
			}

			yield return StartCoroutine(tmp_fade.startFadeOut() );
		}

		yield break;
	}

	//-------------------------------------------------------------
	// フェード中かどうか
	public bool isFade( eType type )
	{
		Fade tmp_fade = getFade( type );
		if( tmp_fade )
		{
			return tmp_fade.isFade();
		}

		return false;
	}

	//-------------------------------------------------------------
	// フェードインフォを取得
	public FadeInfo getFadeInfo( eType type )
	{
		// No bounds or null check: the type is used directly as the array index.
		return fadeInfos[(int)type];
	}

	//-------------------------------------------------------------
	// フェードを取得
	public Fade getFade( eType type )
	{
		return fadeInfos[(int)type].fade;
	}

}
