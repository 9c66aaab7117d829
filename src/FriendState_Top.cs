/*
 * Runs the friend list screen as a chain of coroutine routines. routine_Start hooks the main menu
 * and list callbacks, then jumps to the routine that matches FriendManager.LastPage. The loading
 * routines fill or refresh a list and hand off to routine_Idle, whose idleBase waits for a
 * callback to set action_ and then branches. Callbacks only record action_, the pressed button and
 * the tapped index; all work happens in the routines. Tapping a friend button leads to
 * routine_Friend, which offers a PvP or NPC battle to friends and a friend request to others,
 * filling the shared setup params before changing scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// フレンド画面挙動制御（トップ
public class FriendState_Top : StateBase
{
	// 定数定義
	private enum eAction
	{
		Idle,		// なし
		OK,			// OK
		UserInfo,	// ユーザー情報
		Friend,		// フレンドリスト
		Buttons,	// メイン下のボタン群
	}

	// 定数定義
	private enum eRoutine
	{
		Start,
		Base,		// ベース情報
		SearchTop,	// 検索ＴＯＰ
		FollowerTop,// フォロワーＴＯＰ
		BattleAfter,// 対戦後ルーチン
		Idle,		// なし
		Search,		// 検索
		Friend,		// 選択フレンド
		Follower,	// フォロワー

		MAX
	};

	// メンバ変数定義
	private Param.User.UserFriend[] now_friends_ = null;
	/// <summary>
	/// Written by the callbacks and polled by idleBase; Idle means no input has arrived yet.
	/// </summary>
	private eAction	action_ = eAction.Idle;
	private bool	bEndRoutine_ = false;
	/// <summary>
	/// Raw value passed to onClickTop, cast to Menu_FriendTop.eBtn in idleBase.
	/// </summary>
	private int		last_input_btn_ = 0;
	/// <summary>
	/// Index from the last list-item or friend-button tap; used to look up the selected friend in
	/// the base or search list.
	/// </summary>
	private int		last_select_idx_ = 0;



	// ↓ステートマシンルーチン記述-------------------------------------------
	// 初回
	protected override IEnumerator stateAction()
	{
		// Routines are named by the eRoutine member's string, so renaming a member changes the
		// name passed to runRoutine.
		runRoutine( eRoutine.Start.ToString() );
		yield break;
	}

	// 終了
	protected override void endAction()
	{
		// 終了時はボタン拘束を切る
		Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClick;
		// フレンドパネルを非表示
		Singleton<FriendManager>.Instance.setActivePanel(
			(int)FriendManager.ePanel.Top,
			false
		);
	}

	// メッセージ受信
	public override void onRecvMessage(StateMessage msg)
	{
	}
	// ↑ここまでステートマシンルーチン------------------------------------





	// ↓アクション毎処理記述----------------------------------------------
	private IEnumerator idleBase()
	{
		// 少し待たないと古いやつが入る。。
		yield return null;

		// Reset before waiting, so an index from an earlier pass cannot carry into this one; a tap
		// overwrites it.
		last_select_idx_ = 0;	// これが必ず一つはあるはず
		last_input_btn_ = 0;	// 同様

		// アクション待ち
		action_ = eAction.Idle;
		// Polls once per frame until onClick, onClickTop, onClickListItem or onClickFriendBtn
		// changes action_.
		while( action_ == eAction.Idle ){ yield return null;}

		// 選択フレンドを記録
		Menu_FriendTop.eMode mode = Singleton<FriendManager>.Instance.Menu_Top.NowMode;

		// メニューのモードにより
		// リストのみが更新されているか
		switch( mode )
		{
		// The selection is recorded for every action, so a menu button press also stores the entry
		// at index 0. In BaseTop mode the index refers to the base list.
		case Menu_FriendTop.eMode.BaseTop:
			{
				// If the list was never loaded (null), LastSelectFriend keeps its previous value.
				if( Singleton<FriendManager>.Instance.LastBaseFriendDatas != null )
				{
					Singleton<FriendManager>.Instance.LastSelectFriend = Singleton<FriendManager>.Instance.getBaseFriend(last_select_idx_);
					Singleton<FriendManager>.Instance.IsLastSelectFriend_OfSearchList = false;
				}
			}
			break;

		// Every non-base mode reads the search list. The flag set below later tells addFriend and
		// removeFriend which list the friend came from.
		default:
			{
				if( Singleton<FriendManager>.Instance.LastSearchFriendDatas != null )
				{
					Singleton<FriendManager>.Instance.LastSelectFriend = Singleton<FriendManager>.Instance.getSearchFriend(last_select_idx_);
					Singleton<FriendManager>.Instance.IsLastSelectFriend_OfSearchList = true;
				}
			}
			break;
		}

		// 行動分岐
		switch( action_ )
		{
		// Okボタンなら
		case eAction.OK:
			// Next on the main menu leaves for the Quest scene, and nothing further runs in this
			// state.
			SceneBase.startNextScene(
				SceneBase.eScene.Quest,
				SceneBase.eFadeType.All
			);
			yield break;

		// ユーザー情報へ行くなら
		case eAction.UserInfo:
			// フェードアウト
			yield return StartCoroutine( FadeSystem.Instance.fadeOut(FadeSystem.eType.Global) );

			// 状態遷移
			Singleton<FriendManager>.Instance.changeState((int)(FriendManager.eState.UserInfo));
			// The screen stays faded out across the state change; FriendState_UserInfo fades back
			// in after loading the user's data.
			yield break;

		// フレンドボタン押されたら
		case eAction.Friend:
			// routine_Friend works on the LastSelectFriend that was recorded just above.
			runRoutine(eRoutine.Friend.ToString());
			yield break;

		// メニューの各ボタン
		case eAction.Buttons:
			{
				Menu_FriendTop.eBtn btn = (Menu_FriendTop.eBtn)last_input_btn_;
				switch( btn )
				{
				case Menu_FriendTop.eBtn.base_top:
					{
						// LastPage is stored so that routine_Start reopens this tab when the
						// screen is entered again.
						Singleton<FriendManager>.Instance.LastPage = FriendManager.ePage.Base;
						runRoutine(eRoutine.Base.ToString());
					}
					yield break;

				case Menu_FriendTop.eBtn.search_top:
					{
						Singleton<FriendManager>.Instance.LastPage = FriendManager.ePage.SearchTop;
						runRoutine(eRoutine.SearchTop.ToString());
					}
					yield break;

				case Menu_FriendTop.eBtn.follower_top:
					{
						Singleton<FriendManager>.Instance.LastPage = FriendManager.ePage.FollowerTop;
						runRoutine(eRoutine.FollowerTop.ToString());
					}
					yield break;

				// The level and name modes only switch the menu and wait in Idle; the request is
				// sent when run_search is pressed.
				case Menu_FriendTop.eBtn.lv:
					{
						Singleton<FriendManager>.Instance.Menu_Top.setMode(
							Menu_FriendTop.eMode.Search_LV
						);
						Singleton<FriendManager>.Instance.LastPage = FriendManager.ePage.SearchLv;

						runRoutine(eRoutine.Idle.ToString());
					}
					yield break;

				case Menu_FriendTop.eBtn.name:
					{
						Singleton<FriendManager>.Instance.Menu_Top.setMode(
							Menu_FriendTop.eMode.Search_Name
						);
						Singleton<FriendManager>.Instance.LastPage = FriendManager.ePage.SearchName;

						runRoutine(eRoutine.Idle.ToString());
					}
					yield break;

				// Auto pick goes straight to routine_Search with no input step.
				case Menu_FriendTop.eBtn.pick:
					{
						Singleton<FriendManager>.Instance.Menu_Top.setMode(
							Menu_FriendTop.eMode.Search_Pick
						);
						Singleton<FriendManager>.Instance.LastPage = FriendManager.ePage.SearchAuto;

						runRoutine(eRoutine.Search.ToString());
					}
					yield break;

				// 決定ボタンの場合は検索して欲しい
				case Menu_FriendTop.eBtn.run_search:
					{
						// The search uses whatever search mode Menu_Top is in now, together with
						// its LastInputString.
						runRoutine(eRoutine.Search.ToString());
					}
					break;
				}
			}
			break;
		}
	}
	// ↑ここまでアクション毎処理---------------------------------------------


	// ↓ルーチンワーク記述-------------------------------------------------
	// スタート
	private IEnumerator routine_Start()
	{
		// 共有UIセットアップ
		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.FriendList);
		// ボタン拘束
		Singleton<StaticUI>.Instance.MainMenu.OnClick += onClick;
		// フレンドパネルを表示
		Singleton<FriendManager>.Instance.setActivePanel(
			(int)(FriendManager.ePanel.Top),
			true
		);
		// メニューコールバックセット
		Singleton<FriendManager>.Instance.Menu_Top.OnClickCB = onClickTop;
		// Separate callbacks let idleBase tell a friend-button tap (friend actions) from a
		// list-item tap (user info) and from the top menu buttons.
		Singleton<FriendManager>.Instance.Menu_Top.OnSelectFriendCB = onClickFriendBtn;
		Singleton<FriendManager>.Instance.Menu_Top.OnSelectUser = onClickListItem;

		// 最終ページが有効な場合は、指定してあげる
		switch( Singleton<FriendManager>.Instance.LastPage )
		{
		// Restoring a search or follower tab refills the menu from the cached
		// LastSearchFriendDatas without sending a new request.
		case FriendManager.ePage.SearchTop:
			{
				Singleton<FriendManager>.Instance.Menu_Top.setMode( Menu_FriendTop.eMode.Search_Top );
				Singleton<FriendManager>.Instance.Menu_Top.setup( Singleton<FriendManager>.Instance.LastSearchFriendDatas, (Singleton<FriendManager>.Instance.getNowFriendNum()) );
				runRoutine(eRoutine.SearchTop.ToString());
			}
			break;

		case FriendManager.ePage.FollowerTop:
			{
				Singleton<FriendManager>.Instance.Menu_Top.setMode( Menu_FriendTop.eMode.Follower_Top );
				Singleton<FriendManager>.Instance.Menu_Top.setup( Singleton<FriendManager>.Instance.LastSearchFriendDatas, (Singleton<FriendManager>.Instance.getNowFriendNum()) );
				runRoutine(eRoutine.FollowerTop.ToString());
			}
			break;

		// The three search modes only redisplay the cached results and wait in Idle; they do not
		// search again.
		case FriendManager.ePage.SearchAuto:
			{
				Singleton<FriendManager>.Instance.Menu_Top.setMode( Menu_FriendTop.eMode.Search_Pick );
				Singleton<FriendManager>.Instance.Menu_Top.setup( Singleton<FriendManager>.Instance.LastSearchFriendDatas, (Singleton<FriendManager>.Instance.getNowFriendNum()) );
				runRoutine(eRoutine.Idle.ToString());
			}
			break;

		case FriendManager.ePage.SearchLv:
			{
				Singleton<FriendManager>.Instance.Menu_Top.setMode( Menu_FriendTop.eMode.Search_LV );
				Singleton<FriendManager>.Instance.Menu_Top.setup( Singleton<FriendManager>.Instance.LastSearchFriendDatas, (Singleton<FriendManager>.Instance.getNowFriendNum()) );
				runRoutine(eRoutine.Idle.ToString());
			}
			break;

		case FriendManager.ePage.SearchName:
			{
				Singleton<FriendManager>.Instance.Menu_Top.setMode( Menu_FriendTop.eMode.Search_Name );
				Singleton<FriendManager>.Instance.Menu_Top.setup( Singleton<FriendManager>.Instance.LastSearchFriendDatas, (Singleton<FriendManager>.Instance.getNowFriendNum()) );
				runRoutine(eRoutine.Idle.ToString());
			}
			break;

		// Base, and any page not listed above, reloads the base friends through routine_Base.
		case FriendManager.ePage.Base:
		default:
			{
				Singleton<FriendManager>.Instance.Menu_Top.setMode( Menu_FriendTop.eMode.BaseTop );
				runRoutine(eRoutine.Base.ToString());
			}
			break;
		}

		yield break;
	}

	// 対戦後ルーチン
	private IEnumerator routine_BattleAfter()
	{
		// マジック取得による
		if( false == FriendManager.NowSetupParam.IsLastBattleOfAlrady )
		{
			// ダイアログ内にマジックを含める
			UserCtrlCodeStore.Instance.setUserCtrlCode( 0, FriendManager.NowSetupParam.LastGetMP );
			// The coroutine waits here until the dialog closes; the flag set afterwards makes
			// later passes through this routine skip the dialog.
			yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
				StaticUI.eCommonDialogType.Check,
				GP.getMsg(308),
				GP.getMsg(2900010),
				GP.getMsg(300),
				GP.getMsg(301)
			));

			// これ以上表示しない
			FriendManager.NowSetupParam.IsLastBattleOfAlrady = true;
		}

		// This routine ends in Idle whether or not the dialog was shown.
		runRoutine(eRoutine.Idle.ToString());
		yield break;
	}

	// ベース情報取得
	private IEnumerator routine_Base()
	{
		// 最初だけ入力を受け付けない。
		if( false == GP.Instance.localSaveData.isAlreadyOneShotTutorial((int)Tutorial.eOneShot.Friend) )
		{
			// Input is disabled only on the first visit, and the tutorial block below turns it
			// back on.
			Input.enable = false;
		}
		// ベースフレンドページに
		Singleton<FriendManager>.Instance.Menu_Top.setMode( Menu_FriendTop.eMode.BaseTop );

		// ベースフレンドを取得
		yield return StartCoroutine( Singleton<FriendManager>.Instance.getBaseFriendData() );
		// getBaseFriendData has finished by this point, so LastBaseFriendDatas holds the fetched
		// list.
		Singleton<FriendManager>.Instance.Menu_Top.setup( Singleton<FriendManager>.Instance.LastBaseFriendDatas, (Singleton<FriendManager>.Instance.getNowFriendNum()) );

		// 準備が出来ていなければ作成
		if( null == FriendManager.NowSetupParam )
		{
			// 対戦後では無いので通常に
			FriendManager.NowSetupParam = new FriendManager.SetupParam();
			// With no prior param, the mode defaults to Normal, which leads to Idle below.
			FriendManager.NowSetupParam.Mode = FriendManager.eMode.Normal;
		}

		// チュートリアルの再生が終わっていない場合、再生する
		if( false == GP.Instance.localSaveData.isAlreadyOneShotTutorial((int)Tutorial.eOneShot.Friend) )
		{
			// ナビキャラのセリフ追加される前に表示すると、
			// 何故か表示されないので、少し時間をおく
			yield return new WaitForSeconds(1.0f);

			// 再生イベント特定
			int play_event_id = Singleton<StaticUI>.Instance.NaviCharaManager.getTutorialFirstEventID( Tutorial.eOneShot.Friend );

			// 入力受け付け有効。シーン切り替え時にも有効にしておく事
			Input.enable = true;
			// フレンド一回目イベントを再生する。
			yield return Singleton<StaticUI>.Instance.StartCoroutine(Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialFirstSceneEvent( play_event_id, Tutorial.eOneShot.Friend ));
		}

		// 対戦後により派生
		switch( FriendManager.NowSetupParam.Mode )
		{
		// 対戦後
		case FriendManager.eMode.BattleAfter:
			{
				// BattleAfter mode shows the post-battle reward dialog before going to Idle.
				runRoutine(eRoutine.BattleAfter.ToString());
			}
			break;

		// 通常
		case FriendManager.eMode.Normal:
		default:
			{
				runRoutine(eRoutine.Idle.ToString());
			}
			break;
		}
	}

	// 検索情報取得
	private IEnumerator routine_SearchTop()
	{
		// 検索
		Singleton<FriendManager>.Instance.Menu_Top.setMode( Menu_FriendTop.eMode.Search_Top );

		// One frame passes after setMode before Idle starts waiting for input.
		yield return null;

		runRoutine(eRoutine.Idle.ToString());
	}

	// フォロワー情報取得
	private IEnumerator routine_FollowerTop()
	{
		// フォロワー
		Singleton<FriendManager>.Instance.Menu_Top.setMode( Menu_FriendTop.eMode.Follower_Top );

		yield return null;

		runRoutine(eRoutine.Idle.ToString());
	}


	// なし
	private IEnumerator routine_Idle()
	{
		// ユーザー情報から戻ってきたならフェードイン
		if( Singleton<FriendManager>.Instance.IsTransUserInfoAfter )
		{
			// フェードイン
			yield return StartCoroutine( FadeSystem.Instance.fadeIn(FadeSystem.eType.Global) );

			// もう戻った
			Singleton<FriendManager>.Instance.IsTransUserInfoAfter = false;
		}

		// idleBase runs as a nested coroutine, so the fade-in above finishes before input is
		// polled.
		yield return StartCoroutine(idleBase());
	}

	// 検索
	private IEnumerator routine_Search()
	{
		// フォロワーかをチェック
		bool is_base = false;
		// Whether this is a follower search comes from RootMode, because NowMode holds the search
		// sub-mode checked below.
		bool is_follower = ( Singleton<FriendManager>.Instance.RootMode == Menu_FriendTop.eMode.Follower_Top );

		// Modes other than the three search modes send no request and just redisplay the cached
		// list.
		switch( Singleton<FriendManager>.Instance.Menu_Top.NowMode )
		{
		// レベルで決定
		case Menu_FriendTop.eMode.Search_LV:
			{
				yield return StartCoroutine( Singleton<FriendManager>.Instance.getSearchFriendData(
					Param.Common.eFriendSearchType.Lv,
					Singleton<FriendManager>.Instance.Menu_Top.LastInputString,
					is_follower
				));
			}
			break;

		// ユーザー名で検索
		case Menu_FriendTop.eMode.Search_Name:
			{
				yield return StartCoroutine( Singleton<FriendManager>.Instance.getSearchFriendData(
					Param.Common.eFriendSearchType.UserName,
					Singleton<FriendManager>.Instance.Menu_Top.LastInputString,
					is_follower
				));
			}
			break;

		// 自動検索
		case Menu_FriendTop.eMode.Search_Pick:
			{
				yield return StartCoroutine( Singleton<FriendManager>.Instance.getSearchFriendData(
					Param.Common.eFriendSearchType.Auto,
					Singleton<FriendManager>.Instance.Menu_Top.LastInputString,
					is_follower
				));
			}
			break;
		}

		int friend_num = Singleton<FriendManager>.Instance.getNowFriendNum();
		if( is_base )
		{
			Singleton<FriendManager>.Instance.Menu_Top.setup( Singleton<FriendManager>.Instance.LastBaseFriendDatas, friend_num );
		}
		else
		{
			Singleton<FriendManager>.Instance.Menu_Top.setup( Singleton<FriendManager>.Instance.LastSearchFriendDatas, friend_num );
		}

		runRoutine(eRoutine.Idle.ToString());
	}

	// フレンドがクリックされたら
	private IEnumerator routine_Friend()
	{
		// 選択中のユーザーを取得
		Param.User.UserFriend friend = Singleton<FriendManager>.Instance.LastSelectFriend;
		// フレンドかどうかを判定する
		bool is_friend = friend.isFriend();
		// すでに対戦していないか
		bool is_already_battle = (friend.is_already_battle == 1);
		// フレンド名
		string user_name = friend.user_name;

		// ボタンはフレンド削除とフレンドバトルなので
		if( is_friend )
		{
			// 相互かどうか
			bool is_mutual = (friend.status == (int)Param.Common.eFriendStatus.Mutual);
			// A new FriendBattleManager param is created for every friend, mutual or not.
			FriendBattleManager.NowSetupParam = new FriendBattleManager.SetupParam();
			FriendBattleManager.NowSetupParam.friend = friend;	// フレンドを複製しておく
			// ＰｖＰ試合
			if( is_mutual )
			{
				// 相互フレンドなら、本人（ネットワーク）と、巡回先のフレンドを選択する

				FriendManager.NowSetupParam = new FriendManager.SetupParam();
				// The reward is 10 for a mutual friend and 5 for a one-sided one;
				// routine_BattleAfter shows this amount after the battle.
				FriendManager.NowSetupParam.LastGetMP = 10;
				UserCtrlCodeStore.Instance.setUserCtrlCode( 0, user_name );

				string msg = GP.getMsg(2900005);
				// The reward note is appended only when is_already_battle is not 1.
				if( !is_already_battle )
				{
					// はじめての場合はマジック表記を追加する
					UserCtrlCodeStore.Instance.setUserCtrlCode( 0, FriendManager.NowSetupParam.LastGetMP );
					msg += GP.getMsg(2900011);
				}

				// Three choices: OK starts the player-versus-player battle, NG the NPC battle, and
				// NG2 cancels.
				yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
					StaticUI.eCommonDialogType.Choice3Btn,
					GP.getMsg(308),
					msg,
					GP.getMsg(2900008),	// 対人戦
					GP.getMsg(2900009)	// ＮＰＣ戦
				));

				// 結果チェック
				switch( Singleton<StaticUI>.Instance.DialogResult )
				{
				// ネットワーク対戦
				case StaticUI.eDialogResultType.OK:
					{
						// 牌レートを更新しておく
						FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
						// The completion rate is recomputed and sent while the connecting overlay
						// is shown.
						GP.Instance.updateCardComplateRate();
						yield return StartCoroutine( NetworkUtility.sendCardCompleteRate(GP.Instance.PlayerData) );
						FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
						
						// ネットワーク通信が終わるまでウェイト
						while( !Main.IsDoneNetwork ){ yield return 0;}

						// 失敗していれば何もしない
						if( Main.IsLastNetworkError || Main.IsLastNetworkErrorStay )
						{
							// On a network error, the coroutine stops here with no scene change.
							yield break;	// カバーをかけられているのでこのままでいい
						}
						
						// VS_PvP is set only after the send has succeeded.
						FriendBattleManager.NowSetupParam.Mode = FriendBattleManager.eMode.VS_PvP;
						FriendManager.NowSetupParam.IsLastBattleOfAlrady = (friend.is_already_battle == 1);

						// フェードアウト
						yield return StartCoroutine( FadeSystem.Instance.fadeOut(FadeSystem.eType.Global) );

						SceneBase.startNextScene(
							SceneBase.eScene.FriendBattle,
							SceneBase.eFadeType.All
						);
					}
					yield break;

				// ＮＰＣ
				case StaticUI.eDialogResultType.NG:
					{
						// The NPC branch needs no network round trip and goes straight to the
						// Battle scene.
						FriendManager.NowSetupParam.IsLastBattleOfAlrady = (friend.is_already_battle == 1);

						// ＮＰＣは何時でも出来る。
						FriendBattleManager.setupNPCFriendBattle(
							friend
						);

						// フェードアウトして
						yield return StartCoroutine( FadeSystem.Instance.fadeOut(FadeSystem.eType.Global) );

						// 対戦
						SceneBase.startNextScene(
							SceneBase.eScene.Battle,
							SceneBase.eFadeType.All
						);
					}
					yield break;

				// キャンセル
				case StaticUI.eDialogResultType.NG2:
					{
					}
					// Cancel falls out of the switch and returns to Idle at the end of the
					// routine.
					break;
				}
			}
			else
			{

				// A one-sided friend gets a fresh param with reward 5 and only a yes/no choice for
				// an NPC battle.
				FriendManager.NowSetupParam = new FriendManager.SetupParam();
				FriendManager.NowSetupParam.LastGetMP = 5;
				FriendManager.NowSetupParam.IsLastBattleOfAlrady = (friend.is_already_battle == 1);
				// 相互ではないなら、とりあえずＮＰＣと対戦する以外無い
				UserCtrlCodeStore.Instance.setUserCtrlCode( 0, (user_name) );

				string msg = GP.getMsg(2900006);
				if( !is_already_battle )
				{
					// はじめての場合はマジック表記を追加する
					UserCtrlCodeStore.Instance.setUserCtrlCode( 0, FriendManager.NowSetupParam.LastGetMP );
					msg += GP.getMsg(2900011);
				}

				yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
					StaticUI.eCommonDialogType.Choice,
					GP.getMsg(308),
					msg,
					GP.getMsg(300),
					GP.getMsg(301)
				));

				// 結果チェック
				switch( Singleton<StaticUI>.Instance.DialogResult )
				{
				// はいなら
				case StaticUI.eDialogResultType.OK:
					{
						// ＮＰＣ戦をセットアップ
						FriendBattleManager.setupNPCFriendBattle(
							friend
						);

						// フェードアウト
						yield return StartCoroutine( FadeSystem.Instance.fadeOut(FadeSystem.eType.Global) );

						// 対戦
						SceneBase.startNextScene(
							SceneBase.eScene.Battle,
							SceneBase.eFadeType.All
						);
					}
					yield break;

				// いいえ
				case StaticUI.eDialogResultType.NG2:
					{
					}
					break;
				}
			}
		}
		// フレンドじゃない
		else
		{
			// フレンド申請する %s さんにフレンド申請しますか？
			UserCtrlCodeStore.Instance.setUserCtrlCode( 0, (user_name) );
			yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
				StaticUI.eCommonDialogType.Choice,
				GP.getMsg(308),
				GP.getMsg(2900002),
				GP.getMsg(300),
				GP.getMsg(302)
			));

			// 結果チェック
			switch( Singleton<StaticUI>.Instance.DialogResult )
			{
			// フレンド申請
			case StaticUI.eDialogResultType.OK:
				{
					// 選択先がリストのどちらにあるかによって渡しを変える
					yield return StartCoroutine( Singleton<FriendManager>.Instance.addFriend(
						friend,
						Singleton<FriendManager>.Instance.IsLastSelectFriend_OfSearchList
					));

					// フレンド申請追加しました
					UserCtrlCodeStore.Instance.setUserCtrlCode( 0, (user_name));
					// This second dialog confirms the request was sent; its result is not checked.
					yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
						StaticUI.eCommonDialogType.Check,
						GP.getMsg(308),
						GP.getMsg(2900004),
						GP.getMsg(300),
						GP.getMsg(302)
					));
				}
				break;

			// キャンセル
			case StaticUI.eDialogResultType.NG:
				{
				}
				break;
			}
		}

		// Every path that neither changes scene nor stops on a network error comes back here to
		// wait for input again.
		runRoutine(eRoutine.Idle.ToString());
	}
	// ↑ここまでルーチン記述----------------------------------------------












	// ↓コールバック記述----------------------------
	private void onClickListItem( int select)
	{
		// A list-item tap opens user info; idleBase uses the index to pick the friend first.
		action_ = eAction.UserInfo;
		last_select_idx_ = select;
	}
	private void onClickFriendBtn( int select )
	{
		action_ = eAction.Friend;
		last_select_idx_ = select;
	}
	private void onClick( int select)
	{
		// Only Next on the main menu is handled; other buttons leave action_ unchanged.
		Menu_Main.eBtn btn = (Menu_Main.eBtn)select;
		switch( btn )
		{
		case Menu_Main.eBtn.Next:
			action_ = eAction.OK;
			break;

		default:
			break;
		}
	}
	// メニューガタップされた
	private void onClickTop( int select )
	{
		last_input_btn_ = select;
		action_ = eAction.Buttons;
	}
	// ↑ここまでコールバック記述-------------------
}
