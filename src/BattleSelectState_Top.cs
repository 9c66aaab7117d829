/*
 * Drives the battle-select top screen as a state. stateAction starts the Start routine, which sets
 * up the shared UI, shows the menu panel, builds the coliseum banner from its asset bundle (or a
 * maintenance banner) and routes menu clicks to onClick. routine_Wait polls the action_ field that
 * onClick writes, then starts the Coliseum or FreeBattle scene, or runs routine_Reward, which
 * opens the coliseum web page and comes back to Wait. endAction hides the menu and back panels. In
 * tutorial phase 7 a separate coroutine locks the screen and points the player at the Quest
 * button.
 */
using UnityEngine;
using System.Collections;

//=========================================================================================
//===
//=== BattleSelectState_Top(バトルセレクトスクリプト) 
//===
//=========================================================================================
public class BattleSelectState_Top : StateBase
{
	
	/// <summary>
	/// Members are handed to runRoutine by name through ToString, e.g. eRoutine.Wait gives "Wait",
	/// matching the routine_Start, routine_Wait and routine_Reward methods below.
	/// </summary>
	private enum eRoutine
	{
		Start = 0,
		Wait,
		Reward,
	}
	
	/// <summary>
	/// The player's pending choice; Idle means none yet, and routine_Wait keeps polling for as long
	/// as it stays Idle.
	/// </summary>
	private enum eAction
	{
		Idle = 0,
		Coliseum,
		ColiseumReward,
		ColiseumSP,
		ColiseumSPReward,
		FreeBattle,
	}
	
	/// <summary>
	/// Written by onClick and read by routine_Wait and routine_Reward; routine_Wait resets it to
	/// Idle each time it begins, so an earlier click never carries over.
	/// </summary>
	private eAction action_;
	
	/// <summary>
	/// 初期化.
	/// </summary>
	protected override System.Collections.IEnumerator stateAction()
	{
		// Only hands off to the Start routine; the state's own coroutine ends at once.
		runRoutine(eRoutine.Start.ToString());
		yield break;
	}
	
	/// <summary>
	/// 終了.
	/// </summary>
	protected override void endAction()
	{
		// The manager singleton may already be absent when the state ends, so the panels are
		// hidden only if it still exists.
		if(Singleton<BattleSelectManager>.Instance != null)
		{
			Singleton<BattleSelectManager>.Instance.setActivePanel( BattleSelectManager.ePanelType.Menu, false );
			Singleton<BattleSelectManager>.Instance.setActivePanel( BattleSelectManager.ePanelType.Back, false );
		}
	}
	
	public override void onRecvMessage( StateMessage msg )
	{
	}
	
	//=========================================================================================
	// Routine
	//=========================================================================================
	/// <summary>
	/// Routine 実行.
	/// </summary>
	private System.Collections.IEnumerator routine_Start()
	{
		// top表示時の設定にする
		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.BattleSelect);
		BattleSelectManager mng = Singleton<BattleSelectManager>.Instance;
		
		mng.setActivePanel( BattleSelectManager.ePanelType.Menu, true );

		// Only Leag_1 is listed, and createBanner attaches a banner only for that type.
		Param.Common.eColiseumType[] col_types = new Param.Common.eColiseumType[]{
			Param.Common.eColiseumType.Leag_1,
		};
		
		// コロシアム
		foreach(Param.Common.eColiseumType coliseumType in col_types)
		{
			// When there is no coliseum data for the type, the maintenance banner is shown in its
			// place.
			Param.Coliseum.ColiseumData colData = GP.Instance.getColiseumData( coliseumType );
			GameObject obj = null;
			if( colData != null )
			{
				// アセットバンドルを指定
				StreamAsset assets = null;
				string col_asb_name = string.Empty;
				
				if( colData != null )
				{
					col_asb_name = ResourcesPath.ASB.ColiseumTopBanner( colData.sub_assetbundle_id );
					assets = GP.Instance.getStreamAsset( colData.assetbundle_id );
					// If the bundle or the banner asset inside it cannot be found, a warning is
					// logged and no banner at all is made for this type.
					if( assets == null || assets.get( col_asb_name ) == null )
					{
						Debug.LogWarning( "[error!] not found coliseum asb : " + colData.assetbundle_id );
						continue;
					}
				}
				
				if( assets != null )
				{
					// バナーの生成
					obj = assets.get( col_asb_name ) as GameObject;
					// The type id is stored on a ColiseumPartsRoot on the bundle prefab before
					// createBanner clones it, so the clone carries the same component and value.
					Libs.attachComponent<ColiseumPartsRoot>( obj ).ColiseumTypeID = (int)coliseumType;
					createBanner( coliseumType, obj );
				}
				else
				{
					createBanner( coliseumType, Resources.Load( "Prefabs/NGUI/Item/BattleSelect/BattleSelect_Maintenance" ) as GameObject );
				}
			}
			else
			{
				// アセットバンドルが未作成
				createBanner( coliseumType, Resources.Load( "Prefabs/NGUI/Item/BattleSelect/BattleSelect_Maintenance" ) as GameObject );
			}
		}
		

		mng.Menu_Top.setup( GP.Instance.DayData );

		// Top-menu buttons report back through onClick with their button id as an int.
		mng.Menu_Top.OnClickCB = new Libs.SelectCB( onClick );
		
		// Runs on CoroutinePlayer rather than on this state, so the tutorial sequence proceeds
		// alongside the Wait routine.
		if(Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase7) CoroutinePlayer.Instance.StartCoroutine(TutorialPhase7Setup());
		
		// From here the Wait routine blocks until a click sets action_.
		base.runRoutine(eRoutine.Wait.ToString());
		
		yield break;
	}
	
	/// <summary>
	/// Clones the given prefab and, for Leag_1, puts the clone into the menu's Coliseum list slot;
	/// for any other type the clone is made but attached nowhere. Returns the clone.
	/// </summary>
	private GameObject createBanner( Param.Common.eColiseumType coliseumType, GameObject obj )
	{
		BattleSelectManager mng = Singleton<BattleSelectManager>.Instance;
		
		GameObject item_obj	= Object.Instantiate(obj) as GameObject;
		switch( coliseumType )
		{
			case Param.Common.eColiseumType.Leag_1:
				mng.Menu_Top.attachItem( Menu_BattleSelectTop.eListItem.Coliseum, item_obj );
				break;
		}
		
		return item_obj;
	}
	
	/// <summary>
	/// Routine 実行.
	/// </summary>
	private System.Collections.IEnumerator routine_Wait()
	{
		action_ = eAction.Idle;
		// Checked once per frame until onClick records a choice.
		while( action_ == eAction.Idle )
		{
			yield return null;
		}
		
		switch( action_ )
		{
			case eAction.Coliseum:
				{
					int col_type = (int)Param.Common.eColiseumType.Leag_1;
					// A fresh setup parameter is built for each visit, so nothing from an earlier
					// coliseum entry is reused.
					ColiseumManager.NowSetupParam = new ColiseumManager.SetupParam();
					ColiseumManager.NowSetupParam.ColiseumType = (Param.Common.eColiseumType)col_type;
					ColiseumManager.NowSetupParam.Mode = ColiseumManager.eMode.Normal;
					SceneBase.startNextScene( SceneBase.eScene.Coliseum, SceneBase.eFadeType.All );
				}
				break;
			case eAction.ColiseumSP:
				{
					int col_type = (int)Param.Common.eColiseumType.Leag_SP1;
					ColiseumManager.NowSetupParam = new ColiseumManager.SetupParam();
					ColiseumManager.NowSetupParam.ColiseumType = (Param.Common.eColiseumType)col_type;
					ColiseumManager.NowSetupParam.Mode = ColiseumManager.eMode.Normal;
					SceneBase.startNextScene( SceneBase.eScene.Coliseum, SceneBase.eFadeType.All );					
				}
				break;
			case eAction.FreeBattle:
				// Before free battle the card completion rate is recomputed and sent to the server
				// behind the connecting overlay.
				FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, true );
				GP.Instance.updateCardComplateRate();
				yield return StartCoroutine( NetworkUtility.sendCardCompleteRate( GP.Instance.PlayerData ) );
				// A "stay" network error re-enters Wait so the player can choose again; any other
				// error ends the routine without changing scene.
				if( Main.IsLastNetworkErrorStay )
				{
					runRoutine( eRoutine.Wait.ToString() );
					yield break;
				}
				if( Main.IsLastNetworkError )
				{
					yield break;
				}
				FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, false );
				FreeBattleManager.NowSetupParam = new FreeBattleManager.SetupParam();
				FreeBattleManager.NowSetupParam.Mode = FreeBattleManager.eMode.Normal;
				SceneBase.startNextScene( SceneBase.eScene.FreeBattle, SceneBase.eFadeType.All );
				break;
				
			case eAction.ColiseumReward:
				runRoutine( eRoutine.Reward.ToString() );
				break;
			
			case eAction.ColiseumSPReward:
				runRoutine( eRoutine.Reward.ToString() );
				break;
		}
		
		yield break;
	}
	
	/// <summary>
	/// Uses action_, which still holds the reward choice, then opens the coliseum web page and
	/// always returns to Wait afterwards.
	/// </summary>
	private System.Collections.IEnumerator routine_Reward()
	{
		// Without web info there is no reward page, and the routine goes back to waiting for clicks.
		if( GP.Instance.NowColiseumInfo.coliseum_web == null )
		{
			base.runRoutine(eRoutine.Wait.ToString());
			yield break;
		}
		
		string url = string.Empty;
		
		if( action_ == eAction.ColiseumReward )
		{
			url = GP.Instance.NowColiseumInfo.coliseum_web.url;
		}
		else
		{
			url = GP.Instance.NowColiseumInfo.coliseum_web.url;
		}
		
		// An empty or null URL skips the web view and goes straight back to waiting for clicks.
		if( string.IsNullOrEmpty( url ) )
		{
			base.runRoutine(eRoutine.Wait.ToString());
			yield break;
		}
		
		// Resumes only after the web view coroutine has finished.
		yield return StartCoroutine( Singleton<StaticUI>.Instance.openWebView( url ) );
		
		base.runRoutine(eRoutine.Wait.ToString());
	}
	
	/// <summary>
	/// Disables input and every button for 1.5 seconds, then restores raw input, plays navi event
	/// 7780 and waits until it stops. It then enables only the main menu's Quest button, adds a
	/// touch animation on it and sets tutorial sub-step 41. The battle-select menu buttons remain
	/// disabled.
	/// </summary>
	private System.Collections.IEnumerator TutorialPhase7Setup()
	{
		Input.enable = false;
		Singleton<StaticUI>.Instance.setEnableButtonAll(false);
		Singleton<BattleSelectManager>.Instance.Menu_Top.isAllBtnEnable(false);
		
		yield return new WaitForSeconds(1.5f);
		
		Input.enable = true;
		Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7780);
		while(Singleton<StaticUI>.Instance.NaviChara.IsPlyaing) yield return null;
		
		Singleton<StaticUI>.Instance.MainMenu.setEnableButton(Menu_Main.eBtn.Quest, true);
		GameObject btn = Singleton<StaticUI>.Instance.MainMenu.getBtnObject(Menu_Main.eBtn.Quest);
		if(btn != null) Tutorial.TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimTouch, btn.transform);
		
		Tutorial.TutorialManager.setSubStep(41);
	}
	
	/// <summary>
	/// クリック.
	/// </summary>
	private void onClick( int select )
	{
		// Buttons not handled here leave action_ unchanged, so the Wait routine keeps polling.
		switch( (Menu_BattleSelectTop.eBtn)select )
		{
			case Menu_BattleSelectTop.eBtn.Coliseum:
				action_ = eAction.Coliseum;
				break;
			
			case Menu_BattleSelectTop.eBtn.ColiseumReward:
				action_ = eAction.ColiseumReward;
				break;

			case Menu_BattleSelectTop.eBtn.FreeBattle:
				action_ = eAction.FreeBattle;
				break;
		}
	}
}
