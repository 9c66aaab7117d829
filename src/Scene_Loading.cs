/*
 * Drives the loading scene. It waits for the network, gets an access token again when asked or
 * when the error code is 7, and stops at a repeating dialog when the error code is 70. It retries
 * tokens until they succeed, then fetches the changed file list. If files need downloading, it
 * shows estimated times, downloads with a progress bar and navigator lines, saves the resource
 * version and waits for a tap. It finally starts basic resource loading, fades out, shows a
 * connecting overlay until loading ends and moves to the Title scene, returning early on a network
 * error.
 */
using System.Collections;
using UnityEngine;
using System;

public class Scene_Loading : SceneBase {
	private Menu_Loading menu_;
	private int key_;

	public Scene_Loading () {
	}

	//アクセストークンを再取得する
	public static bool IsReloadAccessToken = false;

	protected override IEnumerator load() {
		// IsDoneNetworkなどによる詰みを防ぐ
		MessageSystem.Instance.unloadMessageAll();

		//ローディング待ちをやめる
		if (Singleton<StaticUI>.Instance != null) {
			//通信途中でもフェード済みのUIは何もしない
			if (!Main.IsDoneNetwork && Singleton<StaticUI>.Instance.getCommonDialog() != null) {
				Debug.Log("network wait!");
			} else {
				Singleton<StaticUI>.Instance.disableUI();
			}
		}
				
		// key_ keeps the loaded prefab so it can be released with clearLoadedObject once loading
		// is done.
		key_ = loadObject("Prefabs/NGUI/Panel/Loading/Panel_Loading", typeof(GameObject));
		GameObject panel_loading = instantiateObject(key_);
		menu_ = Libs.attachComponent<Menu_Loading>(panel_loading);
		menu_.update(0.0f, 0, 0);
		yield return null;
	}

	protected override IEnumerator end() {
		if (menu_ != null) {
			UnityEngine.Object.Destroy(menu_.gameObject);
		}
		menu_ = null;
		yield break;
	}

	protected override IEnumerator execute() {
		// 通信待機
		while (!Main.IsDoneNetwork && Singleton<StaticUI>.Instance.getCommonDialog() != null) {
			yield return null;
		}


		//フェードの接続画像は表示するが、通信完了してなければロード中表示がでてしまうので
		//ロードの処理画面表示が開始されてから「接続中」画像をフェードイン
		Input.resetEnable();
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
		FadeSystem.Instance.setFadeConnectingText(500); //通信中
		yield return null;


		//2.16 の バンクレートアップアプデ対応 で エポナがアペンドから通らなくなったので 
		//再認証からアペンドまで通信させる
		if (IsReloadAccessToken) {
			IsReloadAccessToken = false;
			yield return StartCoroutine(NetworkUtility.getAccessToken("test", "test"));
		}

		// ネットワークが通信の終了待ち
		while (!Main.IsDoneNetwork) {
			if( !FadeSystem.Instance.isFade(FadeSystem.eType.Connecting) ) {
				FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
				FadeSystem.Instance.setFadeConnectingText(500); //通信中
			}
			yield return null;
		}
		

		// 再ロードが必要なネットエラーは別処理にする
		while( Main.LastErrorCode == 7 ) {
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
			
			int key_maintenance = loadObject("Prefabs/NGUI/Panel/Common/Panel_dialog_maintenance", typeof(GameObject));
			
			GameObject o = instantiateObject(key_maintenance, false, true);
			Menu_Maintenance menu = Libs.attachComponent<Menu_Maintenance>(o);
			menu.setup(WWWManager.Instance.getDialogTitle(), WWWManager.Instance.getDialogMessage());
			
			while (!menu.isRetryOK())
			{
				yield return null;
			}

			clearLoadedObject(key_maintenance);
			UnityEngine.Object.Destroy (o);

			// 再ロードへ
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
			yield return StartCoroutine(NetworkUtility.getAccessToken("test", "test"));
			
			yield return null;
		}


		// ver更新の確認　「端末を受け取ったら更新して下さい」
		if( Main.LastErrorCode == 70 ) {
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);

			// This loop has no exit: the dialog reopens every 0.5 s after being confirmed, opening
			// the guide URL each time it is not empty.
			while (true) {
				yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
						StaticUI.eCommonDialogType.Check,
						GP.getMsg(510),									// のこしてあった、アイテムやルビーを
						GP.getMsg(511),									// きせかえプロダイスのかいおうに
						GP.getMsg(300),									// かくにん
						GP.getMsg(300)									// かくにん
						));
				if( WWWManager.guide_url != string.Empty ) {
					Application.OpenURL(WWWManager.guide_url);
				}
				yield return new WaitForSeconds(0.5f);
			}
		}


		//アクセストークンの確認
		while (!NetworkUtility.IsSuccessAccessToken) {
				if( !FadeSystem.Instance.isFade(FadeSystem.eType.Connecting) ) {
					FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
					FadeSystem.Instance.setFadeConnectingText(500); //通信中
				}
				yield return StartCoroutine(NetworkUtility.getAccessToken("test", "test"));
			yield return null;
		}


		if (!FadeSystem.Instance.isFade(FadeSystem.eType.Connecting)) {
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
			FadeSystem.Instance.setFadeConnectingText(500); //通信中
		}

		//ファイル更新分だけを落とす
		yield return StartCoroutine(ResourceManager.Instance.downloadFileList(true));
		

		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
		// Returns without changing scene when the file-list download reported a network error.
		if (Main.IsLastNetworkError) {
			//WWW通信のエラーがあった
			yield break;
		}

		int down_file_count = ResourceManager.NowDownloadTotalCount;
		if (down_file_count > 0) {
			menu_.startDownload();
			
			int all_filesize = (int)ResourceManager.NowDownloadAllByte;


			TimeSpan time_sec_wifi = ResourceManager.calcDownloadTimeWifi(all_filesize, down_file_count);
			TimeSpan time_sec_3g = ResourceManager.calcDownloadTime3G(all_filesize, down_file_count);

			// Slots 0, 1 and 2 hold the file count and the Wi-Fi and 3G minute estimates.
			UserCtrlCodeStore.Instance.setUserCtrlCode(0, down_file_count);

			int now_minute = 0;
			// Only the Hours and Minutes fields count, plus one: 2 h 5 min 30 s gives 126, and 40
			// s gives 1.
			now_minute = time_sec_wifi.Minutes + time_sec_wifi.Hours * 60 + 1;	// 切り上げ
			UserCtrlCodeStore.Instance.setUserCtrlCode(1, now_minute);
			now_minute = time_sec_3g.Minutes + time_sec_3g.Hours * 60 + 1;	// 切り上げ
			UserCtrlCodeStore.Instance.setUserCtrlCode(2, now_minute);


			yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
				StaticUI.eCommonDialogType.Check,
				GP.getMsg(502),								// びょういじょうのじかんがかかる可能性があります。
				GP.getMsg(503),								// いじょうちゅうは　アプリをりょうりょうしますと　はじめから
				GP.getMsg(509),								// きせかえプロダイスをはじめる
				GP.getMsg(301)								// キャンセル
				));


			//ゲームデータのダウンロード開始
			StartCoroutine(GP.Instance.downloadResources());
			yield return null;
			
			int draw_faction = 0;
			while (GP.Instance.IsNowLoading) {
				menu_.update(GP.Instance.GameLoadingProgress,
				             ResourceManager.NowDownloadCount,
				             ResourceManager.NowDownloadTotalCount);

				//ナビキャラのセリフ
				if (!Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing) {
					//重複抑制
					int next_faction = 0;
					// Range(1, 4) returns 1, 2 or 3, and the loop redraws until it differs from
					// the last one; the first draw always passes, since draw_faction starts at 0.
					do {
						next_faction = UnityEngine.Random.Range(1, 4);	
					} while (draw_faction == next_faction);
					draw_faction = next_faction;
					int event_id = Singleton<StaticUI>.Instance.NaviCharaManager.getNaviCharaEvent(draw_faction, NaviCharaEventManager.eEventType.UpdateConnect);
					StartCoroutine(Singleton<StaticUI>.Instance.playNaviCharaEvent(event_id));
				}

				yield return null;
			}
			
			//リソースバージョンの記録
			GP.Instance.localSaveData.prev_resource_version = WWWManager.data_version;
			GP.Instance.localSave();

			//100%で表示
			menu_.update(1.0f, ResourceManager.NowDownloadTotalCount, ResourceManager.NowDownloadTotalCount);
			
			yield return null;
			menu_.showNext();
			
			yield return null;
			//ｷﾀ－(゜Д゜)－!
			while (!Input.GetMouseButtonUp(0)) {
				yield return null;
			}
			
			menu_.hiddenNext();
			//ナビキャラ、ｷﾀ－(゜Д゜)－!
			Singleton<StaticUI>.Instance.NaviChara.stopNaviCharaEvent();
			yield return null;
		}
		
		
		//各シーンで使う画像を読み込む

		//ロード
		StartCoroutine(GP.Instance.loadAllBasicResources());

		// ナビキャラが終わるのを待つ
		while (Singleton<StaticUI>.Instance.NaviChara.IsPlyaing) {
			yield return null;
		}

		//フェードアウト
		yield return StartCoroutine(FadeSystem.Instance.fadeOut(FadeSystem.eType.Global));


		// リソースロード中
		if (menu_ != null) {
			UnityEngine.Object.Destroy(menu_.gameObject);
			menu_ = null;
		}
		// Released after the loading menu is destroyed, since nothing still uses the prefab.
		clearLoadedObject(key_);

		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
		FadeSystem.Instance.setFadeConnectingText(2); //ロード中
		yield return null;
		//ロード完了確認
		while (GP.Instance.IsNowLoading) {
			if (Main.IsLastNetworkError) {
				FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
				yield break;
			}
			yield return null;
		}
		
		
		//ロード完了やuserdatasave後の何か処理
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
		
		Singleton<StaticUI>.Instance.updateMainMenu();
		
		SceneBase.startNextScene(SceneBase.eScene.Title, SceneBase.eFadeType.All);
	}
	
	private void onClick(GameObject btn) {
	}
}
