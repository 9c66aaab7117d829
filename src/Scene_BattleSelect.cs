/*
 * Loads the battle-select scene behind the connecting overlay: it fetches coliseum info, day
 * effects, the present-mission check and event banners. It then creates a BattleSelectManager on a
 * new object, loads its stream assets, registers the menu and back panels and runs its setup. A
 * network error after the coliseum, day-effect, banner or asset step stops loading early. end
 * reverses this by stopping the banners, releasing the bundles, and ending and destroying the
 * manager.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

//=========================================================================================
//===
//=== Scene_BattleSelect(バトルセレクトスクリプト) 
//===
//=========================================================================================
public class Scene_BattleSelect : SceneBase
{
	/// <summary>
	/// ロード
	/// </summary>
	protected override System.Collections.IEnumerator load()
	{
		FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, true );

		// コロシアム情報の取得
		yield return StartCoroutine( GP.Instance.checkColiseumInfo() );
		// The remaining steps are skipped when the coliseum info request failed.
		if( Main.IsLastNetworkError )
		{
			yield break;
		}

		// 日替わり
		yield return StartCoroutine( GP.Instance.checkDayEffect() );
		// The day-effect icon is refreshed only when the main menu exists.
		if(Singleton<StaticUI>.Instance != null && Singleton<StaticUI>.Instance.MainMenu != null)
		{
			Singleton<StaticUI>.Instance.MainMenu.updateDayEffectIcon();
		}

		// ここでエラーの時は表示ができなくなるのでエラー
		if( Main.IsLastNetworkError )
		{
			yield break;
		}

		// プレゼント送信確認	
		yield return StartCoroutine( NetworkUtility.checkSendPresentMission() );
		
		// The manager lives on its own GameObject, which end destroys.
		GameObject obj = new GameObject( "btl_select_mng" );
		BattleSelectManager mng = Libs.attachComponent<BattleSelectManager>( obj );

		// イベントバナー情報の取得
		yield return StartCoroutine( GP.Instance.checkEventBanner() );
		if( Main.IsLastNetworkError )
		{
			yield break;
		}

		// リソースの読み込み
		yield return StartCoroutine( mng.loadingStreamAssets() );
		if( Main.IsLastNetworkError )
		{
			yield break;
		}
		
		// プレファブのロード
		mng.setPanel(BattleSelectManager.ePanelType.Menu, 		Resources.Load( "Prefabs/NGUI/Panel/BattleSelect/Panel_BattleSelect_Top"	) as GameObject );
		mng.setPanel(BattleSelectManager.ePanelType.Back, 		Resources.Load( "Prefabs/NGUI/Panel/Common/Panel_Common_Back"		) as GameObject );
		
		// ページの生成
		yield return StartCoroutine( mng.setup() );
		Singleton<StaticUI>.Instance.startEventBanner();
		FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, false );
		yield break;
	}
	
	/// <summary>
	/// Banners are stopped first; bundle release and manager teardown run only if the manager was
	/// created.
	/// </summary>
	protected override System.Collections.IEnumerator end()
	{
		yield return StartCoroutine( Singleton<StaticUI>.Instance.endEventBanner() );
		
		/* 終了 */
		if( Singleton<BattleSelectManager>.Instance != null )
		{
			// アセットバンドルの開放
			yield return StartCoroutine( Singleton<BattleSelectManager>.Instance.clearStreamAssets() );
			// UIのスケジューラーを消す
			Singleton<BattleSelectManager>.Instance.end();
			// アタッチしているオブジェクトを消す
			Object.Destroy( Singleton<BattleSelectManager>.Instance.gameObject );
		}
		
		yield break;
	}
	
	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void start()
	{
	}
	
	/// <summary>
	/// 実行.
	/// </summary>
	protected override IEnumerator execute()
	{
		yield break;
	}
}
