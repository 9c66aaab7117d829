/*
 * Runs the crystal shop as a small state machine. ShopManager sizes its panel and state tables and
 * attaches a menu component to each shop panel. On setup it enters ShopState_Top. That state
 * chains named routines through runRoutine: each waiting routine resets action_ to Idle and polls
 * it every frame. The UI callbacks at the end write the user's choice into action_, storing the
 * chosen item or card first.
 */
using UnityEngine;
using System.Collections;

public class ShopManager : SceneManagerBase<ShopManager>
{
	public enum eState
	{
		Top,
		MAX,
	}

	public enum ePanel
	{
		Back,
		Crystal_Top,
		Crystal_CardDetail,
		Crystal_ItemDetail,
		MAX,
	};

	public Menu_ShopCrystalTop Menu_CrystalTop;
	public Menu_Shop_CrystalItemDetail Menu_ItemDetail;
	public Menu_Shop_CrystalCardDetail Menu_CardDetail;

	void Awake()
	{
		// Table sizes come from the MAX members, and only the Top state is mapped to a class.
		setupBase((int)ePanel.MAX, (int)eState.MAX);

		setStateType((int)eState.Top, typeof(ShopState_Top));
	}

	override public void end()
	{
		base.end();
	}

	public IEnumerator setup()
	{
		setActivePanel((int)ePanel.Back, true);

		changeState((int)eState.Top);
		yield break;
	}

	/// <summary>
	/// Fills the menu fields when panels are attached; Back has no case and gets no component.
	/// </summary>
	protected override void attachPanelComponent( int panel, bool isActive, GameObject panelObj )
	{
		switch ( (ePanel)panel )
		{
			case ePanel.Crystal_Top: Menu_CrystalTop = Libs.attachComponent<Menu_ShopCrystalTop>(panelObj); break;
			case ePanel.Crystal_CardDetail: Menu_CardDetail = Libs.attachComponent<Menu_Shop_CrystalCardDetail>(panelObj); break;
			case ePanel.Crystal_ItemDetail: Menu_ItemDetail= Libs.attachComponent<Menu_Shop_CrystalItemDetail>(panelObj); break;
			default: break;
		}
	}
}

public class ShopState_Top : StateBase
{
#region 説明
//ショップで使用する、このStateの対応表です。
//
/// <summary>
/// State,Routine,Coroutine  |  (Name/)FunctionName : 親State (優先度 - Create先)
/// ----------------------------------------------------------------------------
///    State : Top(ShopState_Top): ショップTOP [Create: ShopManager アプリケーション]
///      |-- Routine : Start/routine_Start : ショップTOP                       [メニュー設定、Wait]
///            |-- Routine : Wait/routine_Wait : ショップTOP          [ユーザ入力待ち、Select、Retern]
///            |     |-- Coroutine : Select/routine_Select : ショップTOP   [詳細を開く、Buy、Wait、CardBig]
///            |     |     |-- Routine : Buy/routine_Buy : ショップTOP       [Start]
///            |     |     |-- Coroutine : CardBig/routine_CardBig : ショップTOP        [Select]
/// </summary>
#endregion

	private enum eAction
	{
		Idle,
		Return,
		Select,
		CardBig
	};

	private enum eRoutine
	{
		Start,
		Wait,
		Select,
		Buy,
		CardBig
	};

	eAction action_;
	Param.Shop.CrystalShopItem LastSelectMenu;
	Param.User.UserCard selectCard_;

	protected override IEnumerator stateAction()
	{
		runRoutine( eRoutine.Start.ToString() );

		yield break;
	}

	protected override void endAction()
	{
		Singleton<ShopManager>.Instance.setActivePanel((int)ShopManager.ePanel.Crystal_Top, false);
	}

	public override void onRecvMessage( StateMessage msg )
	{
	}

	IEnumerator routine_Start()
	{
		// Until the one-shot crystal shop tutorial has been seen, input is off while the top menu
		// is built. It comes back on a second later, just before the tutorial event plays.
		if ( !GP.Instance.localSaveData.isAlreadyOneShotTutorial((int)Tutorial.eOneShot.CrystalShop) )
		{
			Input.enable = false;
		}

		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.CrystalShop);
		Singleton<ShopManager>.Instance.setActivePanel((int)ShopManager.ePanel.Crystal_Top, true);
		Singleton<ShopManager>.Instance.Menu_CrystalTop.setup(GP.Instance.CrystalShopItem, GP.Instance.PlayerData.crystal);
		
		if ( !GP.Instance.localSaveData.isAlreadyOneShotTutorial((int)Tutorial.eOneShot.CrystalShop) )
		{
			yield return new WaitForSeconds(1f);

			int play_event_id = Singleton<StaticUI>.Instance.NaviCharaManager.getTutorialFirstEventID(Tutorial.eOneShot.CrystalShop);
			Input.enable = true;
			yield return Singleton<StaticUI>.Instance.StartCoroutine(Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialFirstSceneEvent((int)play_event_id, Tutorial.eOneShot.CrystalShop));
		}

		// Item taps and main menu taps reach this state only from here on, after any tutorial.
		Singleton<ShopManager>.Instance.Menu_CrystalTop.OnClickItemCB = new Libs.GetCB(onClickPresentListItem);
		Singleton<StaticUI>.Instance.MainMenu.OnClick += new Libs.SelectCB(onClickMainMenu);

		runRoutine(eRoutine.Wait.ToString());

		yield break;
	}

	IEnumerator routine_Wait()
	{
		// Reset to Idle before polling, so an earlier choice does not end the wait at once.
		action_ = eAction.Idle;
		while (action_ == eAction.Idle) yield return null;

		switch (action_)
		{
			case eAction.Return:
				SceneBase.startNextScene(SceneBase.eScene.Quest, SceneBase.eFadeType.All);
				break;
			case eAction.Select:
				runRoutine(eRoutine.Select.ToString());
				break;
			default: break;
		}
		yield break;
	}

	IEnumerator routine_Select()
	{
		// Card items open the card detail panel, which also offers an enlarged card view. Every
		// other present type opens the item detail panel.
		switch ( (Param.Common.ePresentPrizeType)LastSelectMenu.present_type )
		{
			case Param.Common.ePresentPrizeType.Card:
			{
				Singleton<ShopManager>.Instance.setActivePanel( (int)ShopManager.ePanel.Crystal_CardDetail, true );
				Singleton<ShopManager>.Instance.Menu_CardDetail.setup( LastSelectMenu, GP.Instance.PlayerData.crystal );
				Singleton<ShopManager>.Instance.Menu_CardDetail.OnClick = new Libs.SelectCB(onClickDetail);
				Singleton<ShopManager>.Instance.Menu_CardDetail.OnClickCard = new Libs.GetCB(onClickCardBig);
			}
			break;
			default:
			{
				Singleton<ShopManager>.Instance.setActivePanel( (int)ShopManager.ePanel.Crystal_ItemDetail, true );
				Singleton<ShopManager>.Instance.Menu_ItemDetail.setup(LastSelectMenu, GP.Instance.PlayerData.crystal);
				Singleton<ShopManager>.Instance.Menu_ItemDetail.OnClick = new Libs.SelectCB(onClickDetail);
			}
			break;
		}

		action_ = eAction.Idle;
		while (action_ == eAction.Idle) yield return null;

		// Each detail panel is turned off only if its menu component exists, which is the case
		// once that panel has been attached.
		if (Singleton<ShopManager>.Instance.Menu_ItemDetail != null) Singleton<ShopManager>.Instance.setActivePanel( (int)ShopManager.ePanel.Crystal_ItemDetail, false );
		if (Singleton<ShopManager>.Instance.Menu_CardDetail != null) Singleton<ShopManager>.Instance.setActivePanel( (int)ShopManager.ePanel.Crystal_CardDetail, false );

		// Confirm goes to Buy, close goes back to Wait, and a card tap goes to the enlarged view.
		switch (action_)
		{
			case eAction.Select:
				runRoutine(eRoutine.Buy.ToString());
				break;
			case eAction.Return:
				runRoutine(eRoutine.Wait.ToString());
				break;
			case eAction.CardBig:
				runRoutine(eRoutine.CardBig.ToString());
				break;
			default: break;
		}

		yield break;
	}

	IEnumerator routine_Buy()
	{
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
		yield return StartCoroutine( NetworkUtility.buyCrystalShop( LastSelectMenu.shop_list_id ) );
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);

		// After a network error the state stops here. With IsLastNetworkErrorStay it restarts at
		// Start without the success dialog.
		if (Main.IsLastNetworkError == true)
		{
			yield break;
		}

		if (Main.IsLastNetworkErrorStay == true)
		{
			runRoutine( eRoutine.Start.ToString() );
			yield break;
		}


		// 購入完了ビュー
		yield return StartCoroutine (
			Singleton<StaticUI>.Instance.openCommonDialog (
				StaticUI.eCommonDialogType.Check,
				GP.getMsg (3201005),GP.getMsg (3201004),
				GP.getMsg (300), GP.getMsg (301)
				)
			);
		// Restarting at Start rebuilds the list with the player's crystal count read again.
		runRoutine( eRoutine.Start.ToString() );
		yield break;
	}

	IEnumerator routine_CardBig()
	{
		// The card detail panel is hidden while the enlarged card plays, and Select reopens it
		// afterward.
		Singleton<ShopManager>.Instance.setActivePanel((int)ShopManager.ePanel.Crystal_CardDetail, false);
		Singleton<StaticUI>.Instance.openCardBigMenu();
		yield return StartCoroutine(Singleton<StaticUI>.Instance.CardBig.play_pattern1(selectCard_));
		Singleton<StaticUI>.Instance.closeCardBigMenu();

		runRoutine(eRoutine.Select.ToString());
		selectCard_ = null;
		yield break;
	}

	void onClickDetail( int select )
	{
		// Both detail menus are read using the item detail's button values.
		switch ((Menu_Shop_CrystalItemDetail.eBtn)select)
		{
			case Menu_Shop_CrystalItemDetail.eBtn.close: action_ = eAction.Return; break;
			case Menu_Shop_CrystalItemDetail.eBtn.swap: action_ = eAction.Select; break;
			default: break;
		}
	}

	void onClickPresentListItem( object o )
	{
		// The item is stored before action_ changes, so routine_Select finds it set.
		LastSelectMenu = o as Param.Shop.CrystalShopItem;
		action_ = eAction.Select;
	}

	void onClickMainMenu( int select )
	{
		switch( (Menu_Main.eBtn)select )
		{
			// Only Next is handled; other main menu buttons leave action_ unchanged.
			case Menu_Main.eBtn.Next: action_ = eAction.Return; break;
		}
	}

	void onClickCardBig( object user_card )
	{
		// The card is stored before action_ changes, so routine_CardBig finds it set.
		selectCard_ = (Param.User.UserCard)user_card;

		action_ = eAction.CardBig;
	}
}
