/*
 * Runs the card scene as a SceneManagerBase subclass. Awake binds one state class to each eState,
 * and setup chooses the first state from the static NowSetupParam.mode, which callers fill in
 * before the scene loads. attachPanelComponent keeps a reference to each menu component as its
 * panel is attached. The remaining helpers send power-up and favorite data to the server, check
 * cards before a sale, and switch states behind a global fade. changeStateFade sets is_fadeout_ so
 * that startState fades back in only after a faded change, and backScene returns to the recorded
 * previous scene or to Quest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//=========================================================================================
//===
//=== CardManager(カード管理スクリプト) 
//===
//=========================================================================================
public partial class CardManager : SceneManagerBase<CardManager>
{
	/// <summary>
	/// prev_scene defaults to MAX, meaning no previous scene is recorded; backScene then falls back
	/// to Quest.
	/// </summary>
	public class SetupParam
	{
		public eMode 					mode;							/// モード
		public Param.Common.eDeckType	deck;							/// デッキ
		public SceneBase.eScene			prev_scene = SceneBase.eScene.MAX;
	}
	/// <summary>
	/// setup reads mode from this without a null check, so it has to be assigned before setup runs.
	/// </summary>
	public static CardManager.SetupParam	NowSetupParam;				/// 自身に渡すパラメータ
	public static object					QuestParam;					/// クエストへ戻る時の

	//---------------------------------------------------------------------------------
	//--- Panels
	public enum ePanel
	{
		//--- 汎用パネル
		Back = 0,		// 背景
		LevelUPProduct,	// レベルアップ演出
		Copy,			//コピー確認ダイアログ
		
		//--- 本体パネル
		DeckTop,		// 上部
		EditDeck,		// デッキ編集
		SameCardChange,	// 同じユニットを変更
		CardDetail,		// カード詳細
		PowerUP,		// パワーアップ
		SkillOverWrite, // スキル上書き
		SaleMain,		// 売却
		CombineMain,	// 合成
		Combine_Prod,	// 合成演出
		Instruction,	// スキル上書き
		Instruction_Prod,	// スキル上書き
		
		/// <summary>
		/// MAX is the panel count passed to setupBase, so any new panel must be placed above it.
		/// </summary>
		MAX,			// 最大数
	}
	
	// status
	public enum eState
	{	
		Top = 0,
		EditDeck,
		Copy,
		PowerUP,
		Sale,
		Combine,
		Instruction,
		
		/// <summary>
		/// The numeric values are the state indices changeState receives; transitonUnitPopup uses
		/// them as raw ints, e.g. 4 is Sale.
		/// </summary>
		MAX,
	}
		
	/// <summary>
	/// These are filled by attachPanelComponent and remain null until the matching panel has been
	/// attached.
	/// </summary>
	public Menu_CardDeckTop 			Menu_DeckTop			{ get; private set; }
	public Menu_CardEditDeck			Menu_EditDeck			{ get; private set; }
	public Menu_CardSameChange 			Menu_SameCardChange		{ get; private set; }
	public Menu_CardDetail				Menu_CardDetail			{ get; private set; }
	public Menu_CardPowerUPMain			Menu_PowerUP			{ get; private set; }
	public Menu_CardSaleMain			Menu_CardSale			{ get; private set; }
	public Menu_CardCombineMain			Menu_CardCombine		{ get; private set; }
	public Menu_CardCopyDialog			Menu_CopyDialog			{ get; private set; }
	public Menu_CardInstruction			Menu_CardInstruction	{ get; private set; }
	public Menu_CardInstructionProduct	Menu_CardInstructionProd{ get; private set; }
	public Menu_CardSkillOverWrite		Menu_CardSkillOverWrite	{ get; private set; }
	public Menu_CardCombineProduct		Menu_CombineProduct		{ get; private set; }
	
	
	/// <summary>
	/// While true, setup does not finish.
	/// </summary>
	public bool IsDelayFadeOn	= false;
		
	public Param.Common.eDeckType LastSelectDeck;
	
	public Param.Common.eDeckType LastCopyDeck;

	/// <summary>
	/// Set by changeStateFade just before fading out and reset in setup; startState reads it to
	/// decide whether a fade-in is needed.
	/// </summary>
	private bool is_fadeout_;
	
	private enum eAct
	{
		Idle = 0,
		OK,
		Cancel,
		
		MAX,
	}
	
	public enum eMode
	{
		EditCard,			// カード編集
		PowerUP,			// パワーアップ
		SellCard,			// カードの売却
		Combine,			// カードの合成
		Instruction,		// スキル上書き
	}
	
	// ページ用スクリプト適応
	private void	Awake()
	{
		// ページの設定
		setupBase( (int)ePanel.MAX, (int)eState.MAX );
		
		// 各ステートの指定
		setStateType( (int)eState.Top,				typeof( CardState_Top ) );
		// Each eState value is bound to its state class here; a state missing from this list
		// cannot be entered with changeState.
		setStateType( (int)eState.EditDeck,			typeof( CardState_EditDeck ) );
		setStateType( (int)eState.Copy,				typeof( CardState_Copy) );
		setStateType( (int)eState.PowerUP,			typeof( CardState_PowerUP ) );
		setStateType( (int)eState.Sale,				typeof( CardState_Sale ) );
		setStateType( (int)eState.Combine,			typeof( CardState_Combine ) );
		setStateType( (int)eState.Instruction,		typeof( CardState_Instruction ) );
	}
		
	public override void end()
	{
		// NowSetupParam is static and outlives the scene, so prev_scene is cleared here; otherwise
		// a later visit that sets no prev_scene would return to a stale scene.
		if( NowSetupParam != null )
		{
			NowSetupParam.prev_scene = SceneBase.eScene.MAX;
		}
		base.end();
	}

	// 初期化
	public IEnumerator setup()
	{
		is_fadeout_ = false; 
		// Panel 0 is ePanel.Back.
		setActivePanel( 0, true );
		// モード別ステート設定
		switch( NowSetupParam.mode )
		{
			// EditCard opens Top, not EditDeck; the EditDeck and Copy states are reached only from
			// within the scene.
			case eMode.EditCard:	changeState( (int)eState.Top );			break;
			case eMode.PowerUP:		changeState( (int)eState.PowerUP );		break;
			case eMode.SellCard:	changeState( (int)eState.Sale );		break;
			case eMode.Combine :	changeState( (int)eState.Combine );		break;
			case eMode.Instruction :	changeState( (int)eState.Instruction );		break;
		}
		// setup completes only after two frames have passed and IsDelayFadeOn is false, so a
		// caller waiting on setup waits for both.
		yield return null;
		yield return null;
		while( IsDelayFadeOn ) yield return null;
	}

	protected override void attachPanelComponent( int panel, bool isActive, GameObject panelObj )
	{
		// Back and LevelUPProduct get no component, so no property is set for them.
		switch( (ePanel)panel )
		{
			case ePanel.DeckTop:			Menu_DeckTop			= Libs.attachComponent<Menu_CardDeckTop>( panelObj );			break;
			case ePanel.Copy:				Menu_CopyDialog			= Libs.attachComponent<Menu_CardCopyDialog>( panelObj );		break;
			case ePanel.EditDeck:			Menu_EditDeck			= Libs.attachComponent<Menu_CardEditDeck>( panelObj );			break;
			case ePanel.SameCardChange:		Menu_SameCardChange		= Libs.attachComponent<Menu_CardSameChange>( panelObj );		break;
			case ePanel.CardDetail:			Menu_CardDetail			= Libs.attachComponent<Menu_CardDetail>( panelObj );			break;
			case ePanel.PowerUP:			Menu_PowerUP			= Libs.attachComponent<Menu_CardPowerUPMain>( panelObj );		break;
			case ePanel.SaleMain:			Menu_CardSale			= Libs.attachComponent<Menu_CardSaleMain>( panelObj );			break;
			case ePanel.CombineMain:		Menu_CardCombine		= Libs.attachComponent<Menu_CardCombineMain>( panelObj );		break;
			case ePanel.Instruction:		Menu_CardInstruction	= Libs.attachComponent<Menu_CardInstruction>( panelObj );		break;
			case ePanel.Instruction_Prod:	Menu_CardInstructionProd= Libs.attachComponent<Menu_CardInstructionProduct>( panelObj );break;
			case ePanel.SkillOverWrite:		Menu_CardSkillOverWrite	= Libs.attachComponent<Menu_CardSkillOverWrite>( panelObj );	break;
			case ePanel.Combine_Prod:		Menu_CombineProduct		= Libs.attachComponent<Menu_CardCombineProduct>( panelObj );    break;
		}
	}
	
	/// <summary>
	/// レベルアップ演出起動関数
	/// </summary>
	public IEnumerator openLevelUPProductWindow(Param.User.UserCard card, int prev_exp)
	{
		//汎用レベルアップ演出開始
		Singleton<StaticUI>.Instance.openCardBigMenu();
		// Plays the level-up animation on the shared big-card menu, starting from prev_exp; the
		// menu is closed once the animation coroutine returns.
		yield return StartCoroutine(Singleton<StaticUI>.Instance.CardBig.play_pattern5(card, prev_exp) );

		//汎用レベルアップ演出終了
		Singleton<StaticUI>.Instance.closeCardBigMenu();
	}
	
	/// <summary>
	/// 強化してはいけないカードが存在するかどうか
	/// </summary>
	public bool isExistsPowerupUnit(List<int> sale_list)
	{
		// Returns true at the first card above level 1; an empty list returns false.
		Param.User.User user = GP.Instance.PlayerData;
		foreach(int id in sale_list)
		{
			Param.User.UserCard userCard = user.getCard(id);

			if(userCard.lv > 1) return true;
		}
		return false;
	}
	
	/// <summary>
	/// レア以上のユニットを売却しようとしているかどうか
	/// </summary>
	public bool isExistsRareOverUnit(List<int> sale_list)
	{
		Param.User.User user = GP.Instance.PlayerData;
		foreach(int id in sale_list)
		{
			Param.User.UserCard userCard = user.getCard(id);

			Param.Card.CardData cardData = null;
			// Cards whose master data cannot be found are not counted; rarity 5 or higher returns
			// true.
			if(GP.Instance.getCardData(userCard.card_id, out cardData) && cardData.rarity >= 5) return true;
		}
		return false;
	}

	/// <summary>
	/// パワーアップ用攻撃（リストから要素を引っ張る奴)
	/// </summary>
	public IEnumerator CardPowerUpSending(int state)
	{
		//カード更新禁止
		StaticUI.Menu_CardCtrl.IsUpdateOK = false;
		
		//パワーアップ用リスト
		List<int> user_card_ids = null;
		// state is the eState index to fade to afterwards; -1 means leave the scene through
		// backScene.
		List<int> powerup_points = null;
		List<bool> is_overwrite_skills = null;
		int total_use_point = 0;	
		
		// When the power-up list is empty, no request is sent and the transition happens right
		// away.
		if(!Singleton<CardManager>.Instance.Menu_PowerUP.getPowerUPList(out user_card_ids, out powerup_points, out is_overwrite_skills, out total_use_point))
		{
			//リストが空だった場合は遷移
			if(state != -1)
			{
				yield return StartCoroutine(changeStateFade(state));
			}
			else
			{
				backScene();
			}
			yield break;
		}
		
		
		/* 通信開始 */
		FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, true );
		FadeSystem.Instance.setFadeConnectingText( FadeSystem.eConnectingType.Evolution );
		// Sends the card ids, points and overwrite flags, the next tutorial main phase, the day
		// arguments and the total points used.
		yield return StartCoroutine( NetworkUtility.sendGrowUserCard( user_card_ids,
																	  powerup_points,
																	  StaticUI.Menu_HaveCards.getEditUser(),
																	  is_overwrite_skills,
																	  (int)Tutorial.TutorialManager.getNextMainPhase(),
																	  GP.Instance.getDayArgs(),
																	  total_use_point ) );
		/* 通信終わり */
		FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, false );
		
		// After either kind of network error the scene stays in its current state.
		if( !Main.IsLastNetworkError && !Main.IsLastNetworkErrorStay )
		{
			if( state != -1 )
			{
				yield return StartCoroutine( changeStateFade( state ) );
			}
			else
			{
				backScene();
			}
		}
	}

	/// <summary>
	/// ステート遷移
	/// </summary>
	public IEnumerator changeStateFade( int s )
	{
		// Set before the fade so that the next state's startState knows to fade back in.
		is_fadeout_ = true;
		yield return StartCoroutine( FadeSystem.Instance.fadeOut( FadeSystem.eType.Global ) );
		changeState( s );
	}
	
	
	/// <summary>
	/// ステート開始
	/// </summary>
	public IEnumerator startState()
	{
		// A state entered without changeStateFade has no fade to undo.
		if( !is_fadeout_ )
		{
			yield break;
		}
		yield return StartCoroutine( FadeSystem.Instance.fadeIn(FadeSystem.eType.Global ) );
	}
	
	/// <summary>
	/// お気に入り送信
	/// </summary>
	public IEnumerator sendFavoriteData()
	{
		//お気に入り変更リストをサーバAPI用に整形
		string favo_packet = StaticUI.Menu_HaveCards.getFavoUpdateStatusPacket();
		
		//更新する物があった場合のみ送信
		if(favo_packet.Length > 0)
		{
			//通信
			FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, true );
			// The request is made only when the packet is non-empty, and the connecting overlay is
			// shown around it.
			yield return StartCoroutine( NetworkUtility.sendCardFavos(favo_packet) );
			FadeSystem.Instance.setShow( FadeSystem.eType.Connecting, false );
		}
	}
	
	/// <summary>
	/// ユニットポップアップを開く
	/// </summary>
	public IEnumerator openUnitPopup()
	{
		//ユニットメニュー展開
		Singleton<StaticUI>.Instance.openPopupMenu(StaticUI.ePopupMenu.Popup_Card);
		while(!Singleton<StaticUI>.Instance.IsOpenPopup)yield return 0;
		
		//表示ボタン取得
		StaticUI.ePopupBtn btn_id = StaticUI.ePopupBtn.Cancel;
		// The button for the current screen is disabled so it cannot be picked again; EditDeck and
		// Copy leave btn_id as Cancel, so no button is disabled for them.
		switch((eState)NowState)
		{
			case eState.Combine:		btn_id = StaticUI.ePopupBtn.Card_Combine;			break;
			case eState.Instruction:	btn_id = StaticUI.ePopupBtn.Card_SkillInheritance;	break;
			case eState.PowerUP:		btn_id = StaticUI.ePopupBtn.Card_Powerup;			break;
			case eState.Sale:			btn_id = StaticUI.ePopupBtn.Card_SellCard;			break;
			case eState.Top:			btn_id = StaticUI.ePopupBtn.Card_EditDeck;			break;
		}
	
		//表示ボタンを使えなくする
		if(btn_id != StaticUI.ePopupBtn.Cancel) Singleton<StaticUI>.Instance.setEnablePopupButton(btn_id, false);
		
		//閉じるまで待機
		while(Singleton<StaticUI>.Instance.IsOpenPopup) yield return 0;
	}
	
	/// <summary>
	/// ユニットポップアップを閉じる
	/// </summary>
	public void transitonUnitPopup()
	{
		// Maps the last popup choice to state ints 0, 3, 4, 6 and 5 (Top, PowerUP, Sale,
		// Instruction and Combine); any other action causes no transition.
		switch(Singleton<StaticUI>.Instance.LastPopupAction)
		{
			case StaticUI.ePopupAction.Card_EditDeck:			StartCoroutine(Singleton<CardManager>.Instance.changeStateFade( 0 ));		break;
			case StaticUI.ePopupAction.Card_Powerup:			StartCoroutine(Singleton<CardManager>.Instance.changeStateFade( 3) );		break;
			case StaticUI.ePopupAction.Card_SellCard:			StartCoroutine(Singleton<CardManager>.Instance.changeStateFade( 4 ));		break;
			case StaticUI.ePopupAction.Card_SkillInheritance:	StartCoroutine(Singleton<CardManager>.Instance.changeStateFade( 6 ));		break;
			case StaticUI.ePopupAction.Card_Combine:			StartCoroutine(Singleton<CardManager>.Instance.changeStateFade( 5 ));		break;
		}
	}
	
	/// <summary>
	/// バトルに行けるものと行けないものとで処理が違う
	/// </summary>
	public void backScene()
	{
		// E.g. prev_scene Coliseum returns to Coliseum, while MAX, Card or a null NowSetupParam
		// goes to Quest.
		if( NowSetupParam != null &&
			NowSetupParam.prev_scene != SceneBase.eScene.MAX &&
			NowSetupParam.prev_scene != SceneBase.eScene.Card )
		{
			SceneBase.startNextScene( NowSetupParam.prev_scene, SceneBase.eFadeType.All );
		}
		else
		{
			SceneBase.startNextScene( SceneBase.eScene.Quest, SceneBase.eFadeType.All );		
		}
	}
}
