/*
 * Shows the detail page for FriendManager.LastSelectFriend. stateAction shows the UserInfo panel,
 * fetches that user's info over the network, fills the menu, fades in and starts routine_Idle.
 * routine_Idle waits for either Next on the main menu, which returns to the Top state, or the
 * friend button. The friend button runs routine_FriendOnOff, which removes the friend or sends a
 * request and then loops back to Idle. After each change, updateFriendBtnText refreshes the button
 * from the friend status and the friend cap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// フレンド画面挙動制御（ユーザー情報
public class FriendState_UserInfo : StateBase
{
	// 定数定義
	private enum eAction
	{
		Idle,		// なし
		OK,			// OK
		FriendOnOff,// フレンドオンオフ
	}

	// 定数定義
	private enum eRoutine
	{
		Idle,		// なし
		FriendOnOff,// フレンドオンオフ

		MAX
	};

	// メンバ変数定義
	private eAction			action_ = eAction.Idle;
	private	bool			bEndRoutine_ = false;	// ルーチンが終わったかどうか。
	Param.User.UserInfo		info_;					// ユーザー情報


	// ユーザー情報が返ってきたら
	private void onGetUserInfo( System.Object o )
	{
		// 文字列型してパース
		string json_str = ( o as string);
		Param.User.UserInfo[] outUsers = null;
		NetworkUtility.parceUserInfoData(json_str, ref outUsers);

		// Only the first parsed entry is kept, since the request is for a single user_id.
		info_ = outUsers[0];
	}


	// ↓ステートマシンルーチン記述-------------------------------------------
	// 初回
	protected override IEnumerator stateAction()
	{
		// 共有UIセットアップ
		Singleton<StaticUI>.Instance.Setup( StaticUI.Type.FriendInfo );
		// ボタン拘束
		Singleton<StaticUI>.Instance.MainMenu.OnClick += onClick;
		// フレンドパネルを表示
		Singleton<FriendManager>.Instance.setActivePanel(
				(int)(FriendManager.ePanel.UserInfo),
				true
		);

		// フレンド情報を取得
		Param.User.User user = Singleton<FriendManager>.Instance.LastSelectFriend.convertUser();
		// The callback fills info_, which the menu setup below receives.
		yield return StartCoroutine(NetworkUtility.getUserInfoData( user.user_id.ToString(), onGetUserInfo ));

		// フレンド画面を初期化
		Singleton<FriendManager>.Instance.Menu_UserInfo.OnClick = onMenuClick;
		Singleton<FriendManager>.Instance.Menu_UserInfo.setup( Menu_UserInfo_Top.eMode.Friend, user, info_ );
		// フレンドボタンのテキストを更新
		updateFriendBtnText();

		yield return null;

		// フェードイン
		yield return StartCoroutine( FadeSystem.Instance.fadeIn(FadeSystem.eType.Global) );

		// ルーチン開始
		runRoutine( eRoutine.Idle.ToString());

		// ルーチンが終わるまでまつ
		bEndRoutine_ = false;
		while( !bEndRoutine_ ){ yield return null;}

		yield break;
	}

	// 終了
	protected override void endAction()
	{
		// 終了時はボタン拘束を切る
		Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClick;
		// フレンドパネルを非表示
		Singleton<FriendManager>.Instance.setActivePanel(
				(int)FriendManager.ePanel.UserInfo,
				false
		);
	}

	// メッセージ受信
	public override void onRecvMessage(StateMessage msg)
	{
	}
	// ↑ここまでステートマシンルーチン------------------------------------












	// ↓ルーチンワーク記述-------------------------------------------------
	// なし
	private IEnumerator routine_Idle()
	{
		yield return null;

		// アクション待ち
		action_ = eAction.Idle;
		// Polls each frame until onClick or onMenuClick sets action_.
		while( action_ == eAction.Idle ){ yield return null;}

		// 行動分岐
		switch( action_ )
		{
		// Okボタンなら
		case eAction.OK:
			// フェードアウト
			yield return StartCoroutine( FadeSystem.Instance.fadeOut(FadeSystem.eType.Global) );

			// もどってきたよ
			Singleton<FriendManager>.Instance.IsTransUserInfoAfter = true;

			// 状態遷移
			Singleton<FriendManager>.Instance.changeState((int)(FriendManager.eState.Top));
			// FriendState_Top's routine_Idle fades in when IsTransUserInfoAfter is set and then
			// clears it, which pairs with the fade-out above.
			break;

		// フレンドオンオフボタンを押した
		case eAction.FriendOnOff:
			{
				runRoutine( eRoutine.FriendOnOff.ToString() );
			}
			break;
		}
	}

	// フレンドボタンを押したら
	private IEnumerator routine_FriendOnOff()
	{
		// 選択中のユーザーを取得
		Param.User.UserFriend friend = Singleton<FriendManager>.Instance.LastSelectFriend;
		
		// フレンドかどうかを判定する
		bool is_friend = friend.isFriend();
		// The name is read once and used for both the question dialog and the result dialog.
		string friend_name = friend.user_name;

		// フレンド削除の場合
		if( is_friend )
		{
			// %s さんのフレンドを解除しますか？
			UserCtrlCodeStore.Instance.setUserCtrlCode( 0, (friend_name) );
			yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
				StaticUI.eCommonDialogType.Choice,
				GP.getMsg(308),
				GP.getMsg(2900003),
				GP.getMsg(300),
				GP.getMsg(301)
			));

			// 結果チェック
			switch( Singleton<StaticUI>.Instance.DialogResult )
			{
			// フレンド削除
			case StaticUI.eDialogResultType.OK:
				{
					// 選択先がリストのどちらにあるかによって渡しを変える
					yield return StartCoroutine( Singleton<FriendManager>.Instance.removeFriend(
						friend,
						Singleton<FriendManager>.Instance.IsLastSelectFriend_OfSearchList
					));

					// フレンド申請解除しました
					UserCtrlCodeStore.Instance.setUserCtrlCode( 0, (friend_name));
					// The result dialog's outcome is ignored; afterwards the button text is
					// refreshed for the new status.
					yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
						StaticUI.eCommonDialogType.Check,
						GP.getMsg(308),
						GP.getMsg(2900014),
						GP.getMsg(300),
						GP.getMsg(301)
					));

					// ボタンテキストを更新
					updateFriendBtnText();
				}
				break;

			// キャンセル
			case StaticUI.eDialogResultType.NG:
				{
				}
				break;
			}
		}
		// フレンド申請の場合
		else
		{
			// フレンド申請する %s さんにフレンド申請しますか？
			UserCtrlCodeStore.Instance.setUserCtrlCode( 0, (friend_name) );
			yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
				StaticUI.eCommonDialogType.Choice,
				GP.getMsg(308),
				GP.getMsg(2900002),
				GP.getMsg(300),
				GP.getMsg(301)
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
					UserCtrlCodeStore.Instance.setUserCtrlCode( 0, (friend_name));
					yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
						StaticUI.eCommonDialogType.Check,
						GP.getMsg(308),
						GP.getMsg(2900004),
						GP.getMsg(300),
						GP.getMsg(301)
					));

					// ボタンテキストを更新
					updateFriendBtnText();
				}
				break;

			// キャンセル
			case StaticUI.eDialogResultType.NG:
				{
				}
				break;
			}
		}

		// アイドルに戻る
		runRoutine(eRoutine.Idle.ToString());
		yield break;
	}
	// ↑ここまでルーチン記述----------------------------------------------




	// フレンドボタンのテキストを更新する
	private void updateFriendBtnText()
	{
		// 現在のフレンド状態
		bool is_friend = Singleton<FriendManager>.Instance.LastSelectFriend.isFriend();

		// 上限かを調べる
		int now_friend_num = Singleton<FriendManager>.Instance.getNowFriendNum();

		// Adding is allowed only while the count is below the cap; for example, if FRIEND_NUM_MAX
		// were 30, then 30 friends gives false.
		bool is_enable_friend_add = ( AppliConstants.FRIEND_NUM_MAX > now_friend_num );

		// 上記の情報を元にボタンテキストを更新
		Singleton<FriendManager>.Instance.Menu_UserInfo.setFriendButtonMsg( is_friend, is_enable_friend_add );
	}



	// ↓コールバック記述----------------------------
	// メニューがクリックされた
	private void onMenuClick( int select)
	{
		Menu_UserInfo_Top.eBtn btn = (Menu_UserInfo_Top.eBtn)select;
		switch( btn )
		{
		case Menu_UserInfo_Top.eBtn.Friend:
			// Only the Friend button is handled; other menu buttons are ignored.
			action_ = eAction.FriendOnOff;
			break;

		default:
			break;
		}
	}
	// メインメニューがクリックされた
	private void onClick( int select)
	{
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
	// ↑ここまでコールバック記述-------------------
}
