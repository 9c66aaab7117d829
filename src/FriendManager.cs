/*
 * Runs the friend scene: it registers the Top and UserInfo states, attaches the panel components,
 * and caches two friend lists. LastBaseFriendDatas holds the player's own list and is fetched only
 * when empty. LastSearchFriendDatas holds the last search result. addFriend and removeFriend send
 * the request, clear and refetch the base list, update the status of the passed friend, and redraw
 * Menu_Top with whichever list the caller was showing. A base refetch also replaces search entries
 * that have the same user_id with the new base objects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Param.Common;

/// <summary>
/// Friendマネージャ.
/// </summary>
public class FriendManager : SceneManagerBase<FriendManager>
{
	/// <summary>
	/// パネル.
	/// </summary>
	public enum ePanel
	{
		Top,
		Back,
		UserInfo,// = 2
		MAX
	}

	/// <summary>
	/// ステート.
	/// </summary>
	public enum eState
	{
		Top,	// ホーム
		UserInfo,
		MAX
	}

	/// <summary>
	/// ページ.
	/// </summary>
	public enum ePage
	{
		Base,
		SearchTop,
		SearchAuto,
		SearchLv,
		SearchName,
		FollowerTop
	}

	/// <summary>
	/// 起動時の外部パラメータ.
	/// </summary>
	public class SetupParam
	{
		// どのモードか
		public eMode Mode;

		/// <summary>
		/// LastGetMP and IsLastBattleOfAlrady are plain data carried in the setup parameters.
		/// </summary>
		public int LastGetMP;	// 対人バトルでもらった最後のMP数値
		public bool IsLastBattleOfAlrady;	// 最後のバトルで最後にやった人かどうか
	}

	// どのモードで起動したか
	public enum eMode
	{
		Normal,			// ふつう。ほかのシーンから起動。
		BattleAfter,	// バトル後
	}

	//================================================================================
	// メンバ関数
	//================================================================================

	// パネルコンポーネント
	public Menu_FriendTop Menu_Top { get; private set; }
	public Menu_UserInfo_Top Menu_UserInfo{ get; private set; }

	/// <summary>
	/// Static, so it keeps its value across scene loads and is set before this manager starts.
	/// </summary>
	public static SetupParam NowSetupParam;	// 今回の起動パラメータ

	public Param.User.UserFriend LastSelectFriend;
	public bool IsLastSelectFriend_OfSearchList;	// フレンド検索リストかどうか
	public bool IsTransUserInfoAfter;				// ユーザー情報画面に行くか

	/// <summary>
	/// Cache filled by getBaseFriendData. null means it has not been loaded, and getNowFriendNum
	/// then reports 0.
	/// </summary>
	public Param.User.UserFriend[] LastBaseFriendDatas { get; private set; }
	public Param.User.UserFriend[] LastSearchFriendDatas { get; private set; }

	/// <summary>
	/// Name pool used by createDummyFriends.
	/// </summary>
	static string[] dummy_name = new string[]{ "Dummy1", "Dummy2", "Dummy3", "Dummy4", "Dummy5" };

	public ePage LastPage;
	public Menu_FriendTop.eMode RootMode;
	//================================================================================
	/// <summary>
	/// 開始処理
	/// </summary>
	private void Awake()
	{
		// 各種設定
		setupBase( (int)ePanel.MAX, (int)eState.MAX );

		// ステート設定
		setStateType( (int)eState.Top, typeof( FriendState_Top ) );
		setStateType( (int)eState.UserInfo, typeof( FriendState_UserInfo ) );
	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	public override void end()
	{
		Singleton<FriendManager>.Instance.setActivePanel( (int)ePanel.Back, false );

		base.end();
	}

	/// <summary>
	/// 開始する.
	/// </summary>
	public System.Collections.IEnumerator setup()
	{
		// 普通
		LastPage = ePage.Base;
		Singleton<FriendManager>.Instance.setActivePanel( (int)ePanel.Back, true );
		changeState( (int)eState.Top );

		yield break;
	}	// setup

	/// <summary>
	/// パネル.
	/// </summary>
	/// <param name="panel">Panel.</param>
	/// <param name="is_active">If set to <c>true</c> is_active.</param>
	/// <param name="panelObj">Panel object.</param>
	protected override void attachPanelComponent( int panel, bool isActive, GameObject panelObj )
	{
		// ここでアタッチ
		switch ( (ePanel)panel )
		{
		// Panels without a menu component, such as Back, get nothing attached.
		default:
			break;

		case ePanel.Top:
			Menu_Top = panelObj.attachComponent<Menu_FriendTop>();
			break;

		case ePanel.UserInfo:
			Menu_UserInfo = panelObj.attachComponent<Menu_UserInfo_Top>();
			break;
		}
	}

	/// <summary>
	/// 今のフレンドリストをクリアする.
	/// </summary>
	public void clearBaseFriend()
	{
		LastBaseFriendDatas = null;
	}

	/// <summary>
	/// 今のフレンドリストを取得する.
	/// </summary>
	/// <returns>The base friend data.</returns>
	public System.Collections.IEnumerator getBaseFriendData()
	{
		// Uses the cache when it is present. Call clearBaseFriend first to force a new fetch.
		if ( LastBaseFriendDatas == null )
		{
			FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, true );
			// Asks for entries from offset 0 up to GET_FRIEND_NUM_ONE.
			yield return StartCoroutine(NetworkUtility.sendGetFriendList( 0, AppliConstants.GET_FRIEND_NUM_ONE ));
			if ( Main.IsLastNetworkError )
			{
				// 固まるでーす。
				while ( true )
				{
					yield return null;
				}
			}

			LastBaseFriendDatas = GP.Instance.LastFriendList;

			// 検索リストにいたら、検索リストの状態も変えておく
			if ( LastSearchFriendDatas != null && LastBaseFriendDatas != null )
			{
				// Matches by user_id in a nested loop, so that search rows show the fresh status.
				// For example, a search entry with user_id 7 becomes the base object with user_id
				// 7.
				for ( int i = 0; i < LastBaseFriendDatas.Length; i++ )
				{
					for ( int j = 0; j < LastSearchFriendDatas.Length; j++ )
					{
						if ( LastSearchFriendDatas[j].user_id == LastBaseFriendDatas[i].user_id )
						{
							LastSearchFriendDatas[j] = LastBaseFriendDatas[i];
						}
					}
				}
			}

			FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, false );
		}

		yield return null;
	}

	/// <summary>
	/// 検索したフレンドリストを取得する.
	/// </summary>
	/// <returns>The search friend datas.</returns>
	public System.Collections.IEnumerator getSearchFriendData( eFriendSearchType search, string data, bool is_follower )
	{
		FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, true );

		switch ( search )
		{
		// Sends the player's own level, and the server searches around it.
		case eFriendSearchType.Auto:	// レベルの上下5で探す
			yield return StartCoroutine( NetworkUtility.sendSearchFriendAuto( GP.Instance.PlayerData.user_level, is_follower ) );
			break;

		case eFriendSearchType.Lv:
			int lv = 0;
			// Text that is not a number ends the search with the overlay hidden and
			// LastSearchFriendDatas unchanged.
			if ( !int.TryParse( data, out lv ) )
			{
				FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, false );
				yield break;
			}
			// The range is lv ± 5, clamped to 1 to 999. For lv = 3 it is 1 to 8; for lv = 997 it
			// is 992 to 999.
			yield return StartCoroutine( NetworkUtility.sendSearchFriendLv( UnityEngine.Mathf.Clamp( lv - 5, 1, 999 ), UnityEngine.Mathf.Clamp( lv + 5, 1, 999 ), is_follower ) );
			break;

		case eFriendSearchType.UserName:
			yield return StartCoroutine( NetworkUtility.sendSearchFriendName( data, is_follower ) );
			break;
		}

		if ( Main.IsLastNetworkError )
		{
			// 固まるでーす。
			while ( true )
			{
				yield return null;
			}
		}

		LastSearchFriendDatas = GP.Instance.LastFriendList;

		FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, false );

		yield return null;
	}

	/// <summary>
	/// 選択したフレンドを追加する.
	/// </summary>
	/// <param name="friend">Friend.</param>
	public System.Collections.IEnumerator addFriend( Param.User.UserFriend friend, bool is_search_list )
	{
		FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, true );
		yield return StartCoroutine( NetworkUtility.sendAddFriend( friend.user_id ) );
		while ( Main.IsLastNetworkError )
		{
			yield return null;
		}

		// フレンドを再取得
		clearBaseFriend();
		yield return StartCoroutine( getBaseFriendData() );

		// 検索リストにいたら、検索リストの状態も変えておく
		if ( is_search_list )
		{
			// Follower becomes Mutual, and any other status becomes Following. The passed object
			// is changed in place before the list is redrawn.
			friend.status = ( friend.status == (int)eFriendStatus.Follower ? (int)eFriendStatus.Mutual : (int)eFriendStatus.Following );

			if ( Menu_Top != null )
			{
				Menu_Top.setup( LastSearchFriendDatas, getNowFriendNum() );
			}
		}
		else
		{
			friend.status = ( friend.status == (int)eFriendStatus.Follower ? (int)eFriendStatus.Mutual : (int)eFriendStatus.Following );

			if ( Menu_Top != null )
			{
				Menu_Top.setup( LastBaseFriendDatas, getNowFriendNum() );
			}
		}

		FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, false );
	}

	/// <summary>
	/// 選択したフレンドを除外する.
	/// </summary>
	/// <param name="friend">Friend.</param>
	public System.Collections.IEnumerator removeFriend( Param.User.UserFriend friend, bool is_search_list )
	{
		FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, true );
		yield return StartCoroutine( NetworkUtility.sendRemoveFriend( friend.user_id ) );
		while ( Main.IsLastNetworkError )
		{
			yield return null;
		}

		// フレンドを再取得
		clearBaseFriend();
		yield return StartCoroutine( getBaseFriendData() );

		// 除外したのを変えておのｋ
		Param.User.UserFriend target = friend;
		// Removing a Mutual friend leaves them following you (Follower). Any other status drops to
		// None.
		if ( target.status == (int)Param.Common.eFriendStatus.Mutual )
		{
			target.status = (int)Param.Common.eFriendStatus.Follower;
		}
		else
		{
			target.status = (int)Param.Common.eFriendStatus.None;
		}

		if ( Menu_Top != null )
		{
			if ( is_search_list )
			{
				Menu_Top.setup( LastSearchFriendDatas, getNowFriendNum() );
			}
			else
			{
				Menu_Top.setup( LastBaseFriendDatas, getNowFriendNum() );
			}
		}

		FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, false );
	}

	/// <summary>
	/// 今のフレンドリストを取得する.
	/// </summary>
	/// <returns>The base friend data.</returns>
	public Param.User.UserFriend getBaseFriend( int idx )
	{
		// Returns null when the list is not loaded or idx is out of range, so callers must check
		// for null.
		if ( LastBaseFriendDatas == null )
		{
			return null;
		}
		if ( idx >= LastBaseFriendDatas.Length
			|| idx < 0 )
		{
			return null;
		}

		return LastBaseFriendDatas[idx];
	}

	/// <summary>
	/// 検索したフレンドリストを取得する.
	/// </summary>
	/// <returns>The search friend datas.</returns>
	public Param.User.UserFriend getSearchFriend( int idx )
	{
		if ( LastSearchFriendDatas == null )
		{
			return null;
		}
		if ( idx >= LastSearchFriendDatas.Length
			|| idx < 0 )
		{
			return null;
		}

		return LastSearchFriendDatas[idx];
	}

	/// <summary>
	/// フレンドの数を取得する.
	/// </summary>
	/// <returns>The now friend number.</returns>
	public int getNowFriendNum()
	{
		if ( LastBaseFriendDatas == null )
		{
			return 0;
		}

		return LastBaseFriendDatas.Length;
	}

	/// <summary>
	/// ダミーのフレンドを作る.
	/// </summary>
	/// <returns>The dummy friends.</returns>
	Param.User.UserFriend[] createDummyFriends()
	{
		// Builds 10 random entries: status 1 to 3, is_already_battle 0 or 1, one card with card_id
		// 1 to 24, and one deck whose leader card is user card 1.
		Param.User.UserFriend[] dummy = new Param.User.UserFriend[10];

		for ( int i = 0; i < dummy.Length; i++ )
		{
			dummy[i] = new Param.User.UserFriend();
			dummy[i].status = UnityEngine.Random.Range( 1, 4 );
			dummy[i].user_name = dummy_name[UnityEngine.Random.Range( 0, dummy_name.Length )];
			dummy[i].is_already_battle = UnityEngine.Random.Range( 0, 2 );

			dummy[i].user_card = new Param.User.UserCard[1];
			dummy[i].user_card[0] = new Param.User.UserCard();
			dummy[i].user_card[0].user_card_id = 1;
			dummy[i].user_card[0].card_id = UnityEngine.Random.Range( 1, 25 );

			dummy[i].user_deck = new Param.User.UserDeck[1];
			dummy[i].user_deck[0] = new Param.User.UserDeck();
			dummy[i].user_deck[0].user_deck_leader_card_id = 1;
		}

		return dummy;
	}
}
