/*
 * Builds and runs the game's shared screen-level UI as one singleton: the menu bar, top frame,
 * title bar, bottom buttons, popup menus, common dialogs, event banners, shop, web view and the
 * card-editing overlays. A scene first registers resource paths with setStaticUIPath, then calls
 * initialize, which loads and parents those parts, hooks the main menu's click callback and
 * preloads dialog, popup and card-menu prefabs. After that, each scene calls Setup with its screen
 * Type, which picks the menu mode, bottom-button labels, 3D screen size, highlighted button and
 * title. Popup menus and dialogs are coroutines that poll a shared result field
 * (last_popup_action_, DialogResult, QuitDialogResult) until a button callback writes to it, and
 * then act on that result. Most overlays follow one pattern: the open call destroys any previous
 * instance first, and the close call destroys the instance and nulls the field, so at most one of
 * each exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Tutorial;

/// <summary>
/// Reached through Singleton&lt;StaticUI&gt;.Instance; the static Menu_HaveCards property below
/// reads and writes that instance's field, so it only works once the singleton exists.
/// </summary>
public class StaticUI : Singleton<StaticUI> {
	//------------------------------------------------------------
	// 静的UI地のTypeです
	//------------------------------------------------------------
	public enum Type
	{
		/// <summary>
		/// Each value names one screen that Setup configures; Setup, openCardMenu and closeCardMenu
		/// record these values in nowType, prevType and prevMenuType_.
		/// </summary>
		Quest,				// クエストマップ画面
		BattleStart,		// バトル開始画面
		Matching,			// マッチング画面
		CardTop,			// カード管理トップ画面
		CardEditLeader,		// カード管理リーダー変更画面
		CardEditDeck,		// カード管理カードリスト画面
		CardCopy,			// カード管理カードコピー画面
		CardPowerUP,		// カード強化画面
		CardSale,			// カード売却画面
		CardCombine,		// カード合成画面
		CardCombineProd,	// カード合成演出画面
		CardInstruction,	// 継承画面
		CardInstructionProd,// 継承演出画面
		CardListTop,		// カードリスト画面
		CardListUnitSelect,	// カードリストユニット選択
		MissionTop,			// ミッション画面
		SummonsTop,			// カード召喚画面
		SummonsProduct,		// カード召喚演出画面
		SummonsResult,		// カード召喚結果画面
		SummonsDetail,		// カード召喚腕率表示画面
		BattleResult,		// バトルリザルト画面
		BattleSelect,		// バトル選択画面
		ColiseumDetail,		// コロシアム腕率表示画面
		ColiseumMatching,	// コロシアム待機画面
		ColiseumRivalDetail,// コロシアムライバル詳細画面
		ColiseumResult,		// コロシアムリザルト画面
		FreeBattleMatching,	// フリーバトル待機画面
		FreeBattleResult,	// フリーバトルリザルト画面
		FriendBattleMatching,// フレンドバトル待機画面
		PresentBox,			// プレゼントボックス画面
		UserInfoTop,		// ユーザー情報トップ画面
		FriendInfo,			// フレンド情報画面
		FriendList,			// フレンドリスト画面
		FriendSearch,		// フレンド検索画面
		OptionTop,			// オプション画面
		CreditTop,			// クレジット画面
		HelpTop,			// ヘルプ画面
		HelpTopic,			// ヘルプトピック画面
		JewelShop,			// ショップ課金宝石版
		CrystalShop,		// ショップ無料宝石版
		ExCodeSelect,		// 招待コード画面 TOP
		ExCodeInvite,		// 招待コード画面 招待詳細画面
		ExCodeItem,			// 招待コード画面 被招待詳細画面
		Quest_RaidBoss,		// レイドクエストマップ画面
		BattleSelect_RaidBoss,// レイド選択画面
		RaidBoss_List_Top,	// レイドボステスト用リストトップ
		/// <summary>
		/// Also the "none" value of prevMenuType_; Setup given MAX matches no case in the mode or
		/// title switches, so it keeps the current menu mode, uses the 1080x1920 screen size,
		/// clears the button effect and hides the title.
		/// </summary>
		MAX
	}

	//------------------------------------------------------------
	// 静的UIの選択肢
	//------------------------------------------------------------
	public enum ePopupAction
	{
		/// <summary>
		/// Value stored in last_popup_action_ while a popup waits for a press; openPopupMenuRoutine
		/// polls until it changes.
		/// </summary>
		Idle,
		Cancel,
		Card_EditDeck,
		Card_Powerup,
		Card_Combine,
		Card_SellCard,
		Card_SkillInheritance,
		User_PlayerInfo,
		User_FriendList,
		User_Mission,
		User_CardList,
		User_Invitation,
		Other_Option,
		Other_Info,
		Other_Present,
		Other_Credit,
		Other_Help,
		HelpTop,
		HelpTopic,
		/// <summary>
		/// Gives the length of popup_buttons_, which is indexed by ePopupBtn values;
		/// onClickPopupMenu casts the index of the pressed slot back to ePopupAction, so each
		/// ePopupBtn value must equal the ePopupAction value of the same name.
		/// </summary>
		MAX,
	}

	//------------------------------------------------------------
	// 静的UIの選択肢で使うボタン
	//------------------------------------------------------------
	public enum ePopupBtn
	{
		/// <summary>
		/// Starts at 1 so that it matches ePopupAction.Cancel, with slot 0 (Idle) left empty; for
		/// example, a press on BTN_PowerUp fills slot 3, and slot 3 is cast to
		/// ePopupAction.Card_Powerup.
		/// </summary>
		Cancel				= 1,
		Card_EditDeck		= 2,
		Card_Powerup		= 3,
		Card_Combine		= 4,
		Card_SellCard		= 5,
		Card_SkillInheritance=6,
		User_PlayerInfo		= 7,
		User_FriendList		= 8,
		User_Mission		= 9,
		User_CardList		= 10,
		User_Invitation		= 11,
		Other_Option		= 12,
		Other_Info			= 13,
		Other_Present		= 14,
		Other_Credit		= 15,
		Other_Help			= 16,
		/// <summary>
		/// One past Other_Help, so 17; popup_buttons_ itself is sized by ePopupAction.MAX, not by
		/// this.
		/// </summary>
		MAX,
		// The last card popup button, which QuestMap loops up to.
		Card_BarracksExtend = Card_SkillInheritance,
	}

	/// <summary>
	/// Indexes popup_menus_; NowPopupType holds MAX when no popup type has been chosen.
	/// </summary>
	public enum ePopupMenu
	{
		Popup_Card,
		Popup_Etc,
		Popup_Summon,
		Popup_User,
		MAX
	}
	//------------------------------------------------------------
	// 静的UIの選択肢で使う通知アイコン
	//------------------------------------------------------------
	public enum eNotice
	{
		/// <summary>
		/// Indexes notice_icons_; only the mission button of the user popup carries an icon.
		/// </summary>
		Popup_Mission,
		MAX,
	}

	//------------------------------------------------------------
	// 静的UI系の宣言テーブル
	//------------------------------------------------------------
	public enum eStaticUI
	{
		/// <summary>
		/// Indexes static_uis_ and keys static_ui_paths_; initialize only loads the entries that
		/// have a registered path.
		/// </summary>
		MenuBar,
		TopFrame,
		TitleBar,
		StaticBottomMenu,
		Skip,
		RaidBoss_Top,
		MAX
	}

	/// <summary>
	/// Indexes common_dialogs_; openCommonDialog ends at once if the slot for the type has no
	/// prefab.
	/// </summary>
	public enum eCommonDialogType
	{
		Choice,		// 二択のダイアログ
		Check,		// 確認ダイアログ
		Choice3Btn,	// 三択ボタンのダイアログ(dialog_choice)

		MAX,
	}

	public enum eDialogResultType
	{
		/// <summary>
		/// Wait is the value that the dialog loops poll on; a button callback replaces it with OK,
		/// NG or NG2 to end the wait.
		/// </summary>
		Wait	= 0,
		OK,
		NG,
		NG2,

		MAX,
	}

	//------------------------------------------------------------
	// カードメニューの構成物
	//------------------------------------------------------------
	public enum eCardMenu
	{
		/// <summary>
		/// Indexes cardMenus_ and picks which card overlay createCardMenu and destroyCardMenu act
		/// on.
		/// </summary>
		Back,
		Deck,
		Copy,
		LeaderChange,
		MemberChange,
		MAX,
	}

	/// <summary>
	/// Lives on the TopFrame's "locator" child; it downloads banner images and raises the click
	/// that opens the web view.
	/// </summary>
	private Menu_EventBanner		event_banner_;

	private Menu_HaveCards			have_cards_;
	/// <summary>
	/// Static access to the instance's card list; setupHaveCards replaces it and endHaveCards
	/// destroys it.
	/// </summary>
	public static Menu_HaveCards Menu_HaveCards
	{
		get
		{
			return Singleton<StaticUI>.Instance.have_cards_;
		}
		private set
		{
			Singleton<StaticUI>.Instance.have_cards_ = value;
		}
	}
	/// <summary>
	/// Returns null instead of throwing when no card list is open, so callers only need one null
	/// check.
	/// </summary>
	public static CardMenu.Menu_CardCtrlBase Menu_CardCtrl
	{
		get
		{
			return (null == Menu_HaveCards) ? (null) : (Menu_HaveCards.CardCtrl);
		}
	}
	public Menu_Main				MainMenu			{ get; private set; }
	public Menu_NaviChara			NaviChara			{ get; private set; }
	public NaviCharaEventManager	NaviCharaManager	{ get; private set; }
	public Menu_Shop_JewelTop		JewelShop			{ get; private set; }
	public Menu_WebView				WebView				{ get; private set; }
	public Menu_DialogQuit			QuitDialog			{ get; private set; }
	public Menu_MPDialog			MPDialog			{ get; private set; }
	public Menu_CardBig				CardBig				{ get; private set; }
	/// <summary>
	/// Set only when a RaidBoss_Top path was registered and loaded; updateRaidBossInfo does nothing
	/// while it is null.
	/// </summary>
	private Menu_RaidBoss_Top		raid_boss_top_;

	/// <summary>
	/// Filled by setStaticUIPath before initialize; initialize reads it with no null check, so at
	/// least one path has to be registered first.
	/// </summary>
	private Dictionary<eStaticUI, string>	static_ui_paths_;
	/// <summary>
	/// Prefabs, not instances; the live popup is last_popup_menu_.
	/// </summary>
	private GameObject[]					popup_menus_;
	/// <summary>
	/// Prefab per eCommonDialogType; the live dialog is common_dialog_.
	/// </summary>
	private GameObject[]					common_dialogs_;
	/// <summary>
	/// Live instances parented under this object and switched inactive at the end of initialize; a
	/// slot stays null when its path is missing or fails to load.
	/// </summary>
	private GameObject[]					static_uis_;
	private Menu_NoticeIcon[]				notice_icons_;
	private AspectRatioController			aspect_ratio_ctrl_3d_;

	/// <summary>
	/// Rebuilt for each popup opened by openPopupMenuRoutine; only the slots of that popup's
	/// buttons and Cancel are filled, the rest stay null.
	/// </summary>
	private UIButton[]									popup_buttons_;

	public ePopupAction							LastPopupAction		{ get; private set; }
	/// <summary>
	/// Keyed by the "locator" transform of each open popup; openPopupMenuRoutine adds the Idle
	/// entry, onClickPopupMenu or cancelPopupMenu overwrite it, and the routine removes it after
	/// reading the choice.
	/// </summary>
	private Dictionary<Transform, ePopupAction>	last_popup_action_;
	/// <summary>
	/// The live popup instance; closePopupMenu and the raid-boss transitions destroy it.
	/// </summary>
	private GameObject							last_popup_menu_;
	/// <summary>
	/// Type of the last popup requested; a second request for the same type while last_popup_menu_
	/// is set closes the popup instead of reopening it.
	/// </summary>
	private ePopupMenu							NowPopupType		= ePopupMenu.MAX;
	public bool									IsEnableDefaultMenuTrans { get; private set; }
						/// <summary>
						/// Written on every main-menu click, even when default transitions are off,
						/// so a scene can read which button was pressed; resetTouchButtonID sets it
						/// back to MAX.
						/// </summary>
						public Menu_Main.eBtn		TouchButtonID		{ get; private set; }
	public bool									IsOpenPopup			{ get; private set; }	// ポップアップメニュー開いているならtrue

	/// <summary>
	/// Screen type most recently passed to Setup; prevType holds the one before it.
	/// </summary>
	public	Type				nowType		{ get; private set; }
	public	Type				prevType		{ get; private set; }


	private UILabel				title_;

	/// <summary>
	/// Prefab for the enlarged card view; openCardBigMenu instantiates it.
	/// </summary>
	private UnityEngine.Object	card_big_dialog_;			// カードビッグ

	// ダイアログ
	public eDialogResultType	DialogResult		{ get; private set; }
	/// <summary>
	/// Live instance created by openNoCloseDialog; it has no close button, so it stays until
	/// closeNoCloseDialog or the next openNoCloseDialog destroys it.
	/// </summary>
	private GameObject			non_close_dialog_;		// 非表示ダイアログオブジェクト
	private GameObject			shop_dialog;
	private GameObject			webViewObj_;
	private GameObject			quitDialog_;			// 終了ダイアログ
	public	eDialogResultType	QuitDialogResult	{ get; private set; }
	private GameObject			mpDialog_;
	/// <summary>
	/// Downloads started by startEventBannerInner; clearBannerWWWs aborts and forgets them all when
	/// banners stop or finish.
	/// </summary>
	private List<WWW2>			banner_wwws_ = null;

	/* NoClose固有のダイアログ */
	private GameObject		no_close_dialog_prefab_;

	/* フィルタリスト */
	private GameObject		filter_list_;

	/* 画面中の十丁ボタン */
	private GameObject		touch_icon_;

	/* コモンダイアログ */
	private GameObject				common_dialog_;

	/* 視覚, 演出のためのコールバック */
	public	Libs.SelectCB		CloseCardMenuCB;
	public	Libs.GetCB			TransitionCardMenuCB;

	/* カードメニューの構成物 */
	public	Menu_CardDeckTop			CardDeckMenu	{ get; private set; }
	public	Menu_CardCopyDialog			CardCopyDialog	{ get; private set; }
	public	Menu_CardEditLeader			CardLeaderChange{ get; private set; }
	public	Menu_CardEditMember			CardMemberChange{ get; private set; }
	public	GameObject					CardMenuBack	{ get; private set; }

	/* カードメニュー用フィールド */
	private UnityEngine.Object[]		cardMenus_			= null;
	/// <summary>
	/// Deep copy of the user taken when the card menu opens; applyCardParameters compares it with
	/// the current player data to find the decks that changed.
	/// </summary>
	private Param.User.User				prevPlayer_			= null;
	/// <summary>
	/// Screen type that was active before openCardMenu switched to CardTop; closeCardMenu passes it
	/// back to Setup.
	/// </summary>
	private Type						prevMenuType_		= Type.MAX;
	/// <summary>
	/// Main-menu select callback saved while the card menu is open; closeCardMenu and
	/// deleteCardMenus rebind it and clear this field.
	/// </summary>
	private	Libs.SelectCB				prevMenuCB_			= null;

	/* staticUI 側の path を設定 */
	public void setStaticUIPath(eStaticUI id, string path)
	{
		// Created lazily, so paths can be registered before initialize runs.
		if (null == static_ui_paths_)
		{
			static_ui_paths_ = new Dictionary<eStaticUI, string>();
		}
		// いれかえ
		if (static_ui_paths_.ContainsKey(id))
		{
			// Registering the same id again replaces the earlier path, so only the last call
			// counts.
			static_ui_paths_[id] = path;
		}
		else
		{
			static_ui_paths_.Add(id, path);
		}
	}

	/* StaticUI 初期化 */
	public void initialize()
	{
		// Enables the default scene transitions in onClickMainMenu.
		IsEnableDefaultMenuTrans = true;

		// One slot per eStaticUI; slots with no path or a failed load stay null.
		static_uis_ = new GameObject[(int)eStaticUI.MAX];
		Transform root = transform;

		for (int i = 0; i < (int)eStaticUI.MAX; ++i)
		{
			string path	= string.Empty;

			// パスが登録されてなったらとばす
			if (!static_ui_paths_.TryGetValue((eStaticUI)i, out path)) { continue; }

			// ロード
			UnityEngine.Object res_obj = Resources.Load(path);

			// ロード出来てなかったら無視
			if (null == res_obj) { continue; }

			// インスタンス化して、回ったりしない様に登録
			static_uis_[i]	= Instantiate(res_obj) as GameObject;
			// Parents the loaded part under this object so that it moves and lives with the
			// StaticUI root.
			Libs.bindTransform(root, static_uis_[i].transform);
		}
	
		/* メニューバー周り取得 */
		MainMenu	= Libs.attachComponent<Menu_Main>(gameObject);
		// TopFrame, MenuBar and StaticBottomMenu are read without null checks, so their paths must
		// be registered and load; only RaidBoss_Top is optional.
		MainMenu.setParts(Menu_Main.eParts.TopFrame, static_uis_[(int)eStaticUI.TopFrame].transform);
		MainMenu.setParts(Menu_Main.eParts.MenuBar, static_uis_[(int)eStaticUI.MenuBar].transform);
		MainMenu.setParts(Menu_Main.eParts.CommonUnderButtonUI, static_uis_[(int)eStaticUI.StaticBottomMenu].transform);
		if (null != static_uis_[(int)eStaticUI.RaidBoss_Top])
		{
			MainMenu.setParts(Menu_Main.eParts.RaidBossTop, static_uis_[(int)eStaticUI.RaidBoss_Top].transform);
			raid_boss_top_	= Libs.attachComponent<Menu_RaidBoss_Top>(static_uis_[(int)eStaticUI.RaidBoss_Top].gameObject);
		}
		// setup is called after all parts are handed over, and the click handler is attached after
		// it.
		MainMenu.setup();
		MainMenu.OnClick	+= onClickMainMenu;

		/* ダイアログ系初期化 */
		common_dialogs_ = new GameObject[ (int)eCommonDialogType.MAX ];
		// Loaded as prefabs only; openCommonDialog instantiates them when needed.
		common_dialogs_[ (int)eCommonDialogType.Check ]	= Resources.Load("Prefabs/NGUI/Panel/Common/Panel_dialog2_nobutton") as GameObject;
		common_dialogs_[ (int)eCommonDialogType.Choice ]	= Resources.Load("Prefabs/NGUI/Panel/Common/Panel_dialog2_check") as GameObject;
		common_dialogs_[ (int)eCommonDialogType.Choice3Btn ]	= Resources.Load("Prefabs/NGUI/Panel/Common/Panel_dialog2_choice") as GameObject;

		/* ショップ */
		shop_dialog	= Resources.Load("Prefabs/NGUI/Panel/shop/Panel_shop_Top", typeof(GameObject)) as GameObject;

		// Starts in Wait so a dialog loop never sees a stale answer before the first dialog.
		DialogResult	= eDialogResultType.Wait;

		/* カードビッグ */
		card_big_dialog_	= Resources.Load( "Prefabs/NGUI/Panel/Card/Panel_Card_Big" ) as GameObject;

		// Screen-size control of the 3D camera, found in the scene; Setup sets its ScreenSize for
		// every screen, so it must exist before Setup is called.
		aspect_ratio_ctrl_3d_		= FindObjectOfType(typeof(AspectRatioController)) as AspectRatioController;

		/* インスタンス化前のバトル用状態に設定 */
		MainMenu.disableMenu();

		/* ポップアップメニュー系初期化 */
		popup_menus_ = new GameObject[ (int)ePopupMenu.MAX ];
		popup_menus_[(int)ePopupMenu.Popup_Card]	= Resources.Load("Prefabs/NGUI/Panel/Common/Panel_popupmenu_card", typeof(GameObject)) as GameObject;
		popup_menus_[(int)ePopupMenu.Popup_Etc]		= Resources.Load("Prefabs/NGUI/Panel/Common/Panel_popupmenu_etc", typeof(GameObject)) as GameObject;
		popup_menus_[(int)ePopupMenu.Popup_Summon]	= Resources.Load("Prefabs/NGUI/Panel/Common/Panel_popupmenu_summon", typeof(GameObject)) as GameObject;
		popup_menus_[(int)ePopupMenu.Popup_User]	= Resources.Load("Prefabs/NGUI/Panel/Common/Panel_popupmenu_user", typeof(GameObject)) as GameObject;
		// Created here; openPopupMenuRoutine and cancelPopupMenu rely on it being non-null.
		last_popup_action_	= new Dictionary<Transform, ePopupAction>();

		/* ナビキャラ */
		NaviChara = Libs.attachComponent<Menu_NaviChara>(gameObject);
		// NaviChara is attached to this object and initialized before anything uses it; disableUI
		// later calls stopNaviCharaEvent on it.
		NaviChara.initialize();

		/* ナビキャライベント管理 */
		NaviCharaManager	= new NaviCharaEventManager();

		/* 不必要な UI 向けに Active を切る */
		for(Int32 i=0; i<(int)eStaticUI.MAX; i++)	Libs.SetActive(static_uis_[i], false);

		// NOW
		NowPopupType	= ePopupMenu.MAX;

		// イベントバナー
		{
			// Requires a "locator" child under the TopFrame part; the banner component attaches to
			// it, and the loop just above has already left it inactive.
			event_banner_		= Libs.attachComponent<Menu_EventBanner>(static_uis_[ (int)eStaticUI.TopFrame ].transform.FindChild("locator").gameObject);
			GameObject banner	= Resources.Load("Prefabs/NGUI/Item/Common/eventbanner") as GameObject;
			event_banner_.setup(banner);
			event_banner_.OnClickCB	= onClickEventBanner;
		}

		/* WebViewDialog */
		webViewObj_ = Resources.Load("Prefabs/NGUI/Panel/System/Panel_webview_interface", typeof(GameObject)) as GameObject;
		quitDialog_ = Resources.Load("Prefabs/NGUI/Panel/Common/Panel_dialog_quit", typeof(GameObject)) as GameObject;
		mpDialog_	= Resources.Load("Prefabs/NGUI/Panel/Quest/Panel_MP_recover", typeof(GameObject)) as GameObject;

		// Card-menu prefabs are loaded last; createCardMenu needs cardMenus_ filled.
		initCardMenu();
	}
	/// <summary>
	/// True while the banner object is active, which startEventBannerInner turns on and both end
	/// methods turn off.
	/// </summary>
	public bool isShowingEventBanner()
	{
		return Libs.GetActive(event_banner_.gameObject);
	}
	public void startEventBanner()
	{
		// Stops any banner run already going before a new one starts, so two download loops never
		// share banner_wwws_.
		endEventBannerTick();
		// Started by name so that the StopCoroutine calls in the end methods can stop it by name.
		StartCoroutine("startEventBannerInner");
	}
	private void clearBannerWWWs()
	{
		if (null != banner_wwws_)
		{
			foreach (WWW2 w in banner_wwws_)
			{
				// Aborts each download that is still running; finished ones are included too,
				// because the list holds every download of the run.
				w.Abort();
			}
			banner_wwws_.Clear();
		}
	}
	/// <summary>
	/// Downloads each banner image in GP.Instance.LastBannerData one after another and adds it to
	/// the banner strip; banners already shown are skipped, and failed downloads are retried within
	/// limits.
	/// </summary>
	private IEnumerator startEventBannerInner()
	{
		// Before the tutorial ends nothing is shown, and the banner object stays inactive.
		if(!TutorialManager.isEnd()){
			yield break;
		}

		Libs.SetActive(event_banner_.gameObject, true);
		// 一瞬待ってから更新
		yield return null;
		yield return null;

		if (null == banner_wwws_)
		{
			banner_wwws_ = new List<WWW2>();
		}

		// No banner data means no iterations, so the strip plays with no new textures.
		int now_banner_num = 0;
		if (null != GP.Instance.LastBannerData)
		{
			now_banner_num = GP.Instance.LastBannerData.Length;
		}

		int error_count = 0;

		event_banner_.play();
		// The loop index can step back (--i), so one banner may be fetched more than once.
		for (int i = 0; i < now_banner_num; ++i)
		{
			// 既に登録されているならやらない
			if (event_banner_.isExistsBanner(i + 1))
			{
				continue;
			}

			Param.Common.BannerData banner	= GP.Instance.LastBannerData[i];
			WWW2 w	= WWW2.create(banner.file_url, "BANNER_KEY_PLACEHOLDER");
			banner_wwws_.Add(w);
			// Polls each frame until the download finishes; the downloads run one at a time.
			while (null != w && !w.isDone)
			{
				yield return null;
			}
			// Pauses half a second after each download, whatever its outcome.
			yield return new WaitForSeconds(0.5f);
			if (null != w.error)
			{
				// 403 の場合はそいつを無視する
				bool is_403	= w.error.Contains("403");
				// A 403 moves on to the next banner without counting an error.
				if (is_403)
				{
					continue;
				}
				else
				{
					// 404 も無視する
					bool is_404	= w.error.Contains("404");
					// Any error other than 403 or 404 counts toward the retry limit; a 404 is
					// skipped like a 403.
					if (!is_404)
					{
						error_count++;
						// その時だけもう一度試すす
						if (error_count < 5)
						{
							--i;
						}
						else
						{
							error_count	= 0;
						}

						global::Debug.Log(banner.file_url + " : " + w.error);
					}
				}
			}
			else
			{
				// A success resets the count, so the retry limit applies to consecutive failures
				// only.
				error_count	= 0;
				event_banner_.addTexture(w.texture, banner.banner_id);
				yield return null;
			}
		}
		// All downloads are released at the end of a normal run as well as in the end methods.
		clearBannerWWWs();
	}
	/// <summary>
	/// Coroutine version of the stop: it waits one frame before hiding the banner object, while
	/// endEventBannerTick hides it at once.
	/// </summary>
	public IEnumerator endEventBanner()
	{
		StopCoroutine("startEventBannerInner");
		event_banner_.stop();
		clearBannerWWWs();
		yield return null;
		Libs.SetActive(event_banner_.gameObject, false);
	}
	private void endEventBannerTick()
	{
		StopCoroutine("startEventBannerInner");
		event_banner_.stop();
		clearBannerWWWs();
		Libs.SetActive(event_banner_.gameObject, false);
	}
	/// <summary>
	/// Opens the URL of the banner shown now in the web view.
	/// </summary>
	private void onClickEventBanner()
	{
		StartCoroutine(eventBannerWebView(event_banner_.Now.url));
	}
	/// <summary>
	/// Replaces any open MP dialog with a new one under the 2D menu root; cb receives the button
	/// choice.
	/// </summary>
	public IEnumerator openMPDialog(Libs.SelectCB cb, Menu_MPDialog.eType type)
	{
		// Destroys the previous dialog first, so at most one MP dialog exists.
		closeMPDialog();

		GameObject obj = Instantiate(mpDialog_) as GameObject;
		SceneBase.bindMenuRoot2D(obj);

		MPDialog = Libs.attachComponent<Menu_MPDialog>(obj);
		MPDialog.OnClickCB = cb;
		MPDialog.setup(type);
		yield break;
	}
	public void closeMPDialog()
	{
		if (null != MPDialog)
		{
			Destroy(MPDialog.gameObject);
			MPDialog = null;
		}
	}
	/* イベントバナー用 WebView */
	private IEnumerator eventBannerWebView(string url)
	{
		yield return StartCoroutine(openWebView(url));
	}

	/* 非表示ダイアログがある場合は消して新しく表示 */
	public IEnumerator openNoCloseDialog(string title, string caption)
	{
		if (null != non_close_dialog_)
		{
			Destroy(non_close_dialog_);
		}
		non_close_dialog_	= null;
		// The prefab is loaded on first use and kept for later calls.
		if (null == no_close_dialog_prefab_)
		{
			no_close_dialog_prefab_	= Resources.Load("Prefabs/NGUI/Panel/Common/Panel_dialog2_noclose") as GameObject;
		}

		// 表示する
		non_close_dialog_	= Instantiate(no_close_dialog_prefab_) as GameObject;
		SceneBase.bindMenuRoot2D(non_close_dialog_);
		Transform root	= non_close_dialog_.transform;
		// The prefab must have "head" and "text" children that carry UILabels.
		Libs.getChildComponent<UILabel>(root, "head").text	= title;
		Libs.getChildComponent<UILabel>(root, "text").text	= caption;

		TweenScale[]	scale	= root.GetComponents<TweenScale>();
		yield return StartCoroutine(NGUILibs.playTween(scale, NGUILibs.eTween.All));
	}
	/* 非表示ダイアログが存在するのなら非表示に */
	public IEnumerator closeNoCloseDialog()
	{
		// Ends at once when no such dialog has been opened.
		if (null == non_close_dialog_)
		{
			yield break;
		}

		Destroy(non_close_dialog_);

		// Waits one frame so that Unity's deferred Destroy has run before the caller goes on.
		yield return null;
	}

	/* スキップボタン */
	public void openSkip()
	{
		// Toggles the Skip part that initialize built; it stays hidden until this is called.
		Libs.SetActive(static_uis_[(int)eStaticUI.Skip], true);
	}
	public void closeSkip()
	{
		Libs.SetActive(static_uis_[(int)eStaticUI.Skip], false);
	}

	/* カードビッグ */
	public void openCardBigMenu()
	{
		// Closes any existing view first; after that CardBig is null, so the check below always
		// creates a fresh instance.
		closeCardBigMenu();
		if (null == CardBig)
		{
			CardBig	= Libs.attachComponent<Menu_CardBig>(Instantiate(card_big_dialog_) as GameObject);
			Libs.bindTransform(transform, CardBig.transform);
		}
	}
	public void closeCardBigMenu()
	{
		if (null != CardBig)
		{
			Destroy(CardBig.gameObject);
			CardBig	= null;
		}
	}

	/* メニュー周りインターフェース */
	public void setActiveButtonEffect(Menu_Main.eBtn btn)
	{
		MainMenu.setActiveButtonEffect(btn);
	}
	public void setEnableButtonAll(bool is_active)
	{
		MainMenu.setEnableButtonAll(is_active);
	}
	/// <summary>
	/// Needs a popup to have been opened, since popup_buttons_ is built by openPopupMenuRoutine;
	/// slots whose button is not in the current popup are skipped.
	/// </summary>
	public void setEnablePopupButton(ePopupBtn btn, bool is_enable)
	{
		if (popup_buttons_ [(int)btn] != null) {
		 	popup_buttons_ [(int)btn].isEnabled	= is_enable;
		}
	}
	
	/// <summary>
	/// Returns the button object of the currently open popup; null when no popup has been opened
	/// yet, or when btn matches no case, such as MAX.
	/// </summary>
	public GameObject getBtnObject(ePopupBtn btn)
	{
		if (popup_buttons_ == null) {
			return( null );
		}
		
		GameObject	obj = null;
		
		switch (btn) {
		// Each index equals the enum's numeric value, because popup_buttons_ is indexed by
		// ePopupBtn; Card_BarracksExtend has the same value as Card_SkillInheritance, so it lands
		// on the case for slot 6.
		case ePopupBtn.Cancel:				obj = popup_buttons_ [1].gameObject;	break;
		case ePopupBtn.Card_EditDeck:		obj = popup_buttons_ [2].gameObject;	break;
		case ePopupBtn.Card_Powerup:		obj = popup_buttons_ [3].gameObject;	break;
		case ePopupBtn.Card_Combine:		obj = popup_buttons_ [4].gameObject;	break;
		case ePopupBtn.Card_SellCard:		obj = popup_buttons_ [5].gameObject;	break;
		case ePopupBtn.Card_SkillInheritance:obj= popup_buttons_ [6].gameObject;	break;
		case ePopupBtn.Other_Option:		obj = popup_buttons_ [12].gameObject;	break;
		case ePopupBtn.Other_Info:			obj = popup_buttons_ [13].gameObject;	break;
		case ePopupBtn.Other_Present:		obj = popup_buttons_ [14].gameObject;	break;
		case ePopupBtn.Other_Credit:		obj = popup_buttons_ [15].gameObject;	break;
		case ePopupBtn.Other_Help:			obj = popup_buttons_ [16].gameObject;	break;
		case ePopupBtn.User_PlayerInfo:		obj = popup_buttons_ [7].gameObject;	break;
		case ePopupBtn.User_FriendList:		obj = popup_buttons_ [8].gameObject;	break;
		case ePopupBtn.User_Mission:		obj = popup_buttons_ [9].gameObject;	break;
		case ePopupBtn.User_CardList:		obj = popup_buttons_ [10].gameObject;	break;
		case ePopupBtn.User_Invitation:		obj = popup_buttons_ [11].gameObject;	break;
		}
		return (obj);
	}
	
	/* 体力回復時間の伝達先 */
	public void setRecoveryTime(long sec)
	{
		if (null != MainMenu && null != GP.Instance.PlayerData)
		{
			long h = sec / 60;
			long m = sec - h * 60;
			MainMenu.updateHealTime(h, m, 0);
		}
	}

	/// <summary>
	/// Applies is_enable first, then forces the button off when ExtendData.IsInterceptLobi is set,
	/// so that flag overrides the argument.
	/// </summary>
	public void setActiveLobiBtn(bool is_enable)
	{
		if(null!=MainMenu){
			MainMenu.setActiveButton(Menu_Main.eBtn.Lobi, is_enable);
		}

		if(null!=GP.Instance&&
			null!=GP.Instance.ExtendData&&
			GP.Instance.ExtendData.IsInterceptLobi){
			MainMenu.setActiveButton(Menu_Main.eBtn.Lobi, false);
		}
	}

	/* メニュー状態設定 */
	public void	enableUI(Menu_Main.eMode mode)
	{
		// レイドボスのエリアかどうか判断&ボタンのモード上書き
		if (GP.Instance.IsExistsRaidBossArea &&
			TutorialManager.isEnd() &&
			SceneBase.Next == SceneBase.eScene.Quest)
		{
			switch (mode)
			{
			case Menu_Main.eMode.Normal:
			case Menu_Main.eMode.SimpleButton3:
				// Inside a raid area the area mode is used; anywhere else the world mode is used.
				// Other modes are passed through unchanged.
				if (QuestArea.isThisRaidbossArea())
				{
					mode	= Menu_Main.eMode.RaidBoss_Area;
				}
				else
				{
					mode	= Menu_Main.eMode.RaidBoss_World;
				}
				break;
			}
		}
		MainMenu.enableMenu(mode);
	}
	/// <summary>
	/// Hides the menu and tears down every overlay this class owns, so that a scene such as battle
	/// starts with none of them left over.
	/// </summary>
	public void disableUI()
	{
		MainMenu.disableMenu();

		closeCardBigMenu();
		closeSkip();
		closeFilterList();
		closeJewelShop();
		closeWebView();
		closeAllCardMenu();
		deleteCardMenus();
		endHaveCards();
		setActiveTitle(false);

		// Clears the "keep the character open" flag before stopping its event, so the stop is not
		// blocked by it.
		NaviChara.IsNotCloseChara	= false;
		NaviChara.stopNaviCharaEvent();

		/* ダイアログ系を掃除する */
		if (null != common_dialog_)
		{
			Destroy(common_dialog_);
			common_dialog_	= null;
		}
	}

	/* タイトルを設定する */
	public void setTitle(int title_msg_id)
	{
		setTitle(GP.getMsg(title_msg_id));
	}
	public void setTitle(string text)
	{
		if (null == title_)
		{
			// The label is found once, on the first call, under TitleBar at "title/Label", and
			// then cached.
			title_	= Libs.getChildComponent<UILabel>(static_uis_[ (int)StaticUI.eStaticUI.TitleBar ].transform, "title/Label");
		}
		title_.text	= text;
		setActiveTitle(true);
	}
	/// <summary>
	/// Shows or hides the title bar, and replays its tween only when it goes from hidden to shown,
	/// so repeated setTitle calls do not restart the animation.
	/// </summary>
	public void setActiveTitle(bool is_enable)
	{
		bool	old	= Libs.GetActive(static_uis_[ (int)StaticUI.eStaticUI.TitleBar ]);
		Libs.SetActive(static_uis_[ (int)StaticUI.eStaticUI.TitleBar ], is_enable);

		if (is_enable && !old)
		{
			UITweener	tws	= static_uis_[ (int)StaticUI.eStaticUI.TitleBar ].GetComponentInChildren<UITweener>();
			tws.enabled	= true;
			// Reset followed by Play(true) restarts the tween from the start even if it ran
			// before.
			tws.Reset();
			tws.Play(true);
		}
	}

	/* カードリストの作成 */
	public IEnumerator setupHaveCards()
	{
		yield return StartCoroutine(setupHaveCards(Menu_HaveCards.eFilter.Non, Menu_HaveCards.eSort.Rare_High));
	}
	public IEnumerator setupHaveCards(Menu_HaveCards.eFilter filter, Menu_HaveCards.eSort sort)
	{
		// Destroys an existing list before building a new one, so only one list exists.
		if (null != Menu_HaveCards)
		{
			GameObject.Destroy(Menu_HaveCards.gameObject);
		}
		Menu_HaveCards	= ((GameObject.Instantiate(Resources.Load("Prefabs/NGUI/Panel/Common/Panel_HaveCards"))) as GameObject).GetComponent<Menu_HaveCards>();
		Libs.bindTransform(transform, Menu_HaveCards.transform);
		// Waits for the list to finish its own setup with the current player data before
		// returning.
		yield return StartCoroutine(Menu_HaveCards.setup(GP.Instance.PlayerData, filter, sort));
	}
	/// <summary>
	/// Replaces any open filter list with a new one parented under this object and returns it so
	/// the caller can set it up.
	/// </summary>
	public GameObject openFilterList()
	{
		closeFilterList();

		filter_list_	= Instantiate(Resources.Load("Prefabs/NGUI/Panel/Card/Panel_Card_FilterList")) as GameObject;
		Libs.bindTransform(transform, filter_list_.transform);
		return filter_list_;
	}
	public void closeFilterList()
	{
		UnityEngine.Object.Destroy(filter_list_);
		filter_list_	= null;
	}
	/// <summary>
	/// Tears down the card list, calling its end before destroying its object; nothing happens when
	/// no list exists.
	/// </summary>
	public void endHaveCards()
	{
		if (null == Menu_HaveCards) { return; }
		Menu_HaveCards.end();
		GameObject.Destroy(Menu_HaveCards.gameObject);
		Menu_HaveCards				= null;
		Menu_HaveCards.SortExtention	= null;
	}
	public void updateMainMenu()
	{
		if (null != MainMenu && null != GP.Instance.PlayerData)
		{
			MainMenu.update(GP.Instance.PlayerData);
		}
	}
	/// <summary>
	/// Replaces any existing touch icon; pos is added to the position the icon takes after it is
	/// parented, so it acts as an offset.
	/// </summary>
	public void enableTouchIcon(Vector3 pos)
	{
		if (null != touch_icon_)
		{
			disableTouchIcon();
		}
		// 作成
		touch_icon_			= Instantiate(Resources.Load( ResourcesPath.Prefabs.Common.CommonTouchIcon)) as GameObject;
		Transform root	= touch_icon_.transform;
		Libs.bindTransform(transform, root);
		root.position		+= pos;
	}
	public void disableTouchIcon()
	{
		GameObject.Destroy(touch_icon_);
		touch_icon_	= null;
	}
	/// <summary>
	/// Opens the jewel shop, replacing any shop already open.
	/// </summary>
	public void createJewelShop()
	{
		closeJewelShop();
		JewelShop = Libs.attachComponent<Menu_Shop_JewelTop>(Instantiate(shop_dialog) as GameObject);
		Libs.bindTransform(transform, JewelShop.transform);
	}
	public void closeJewelShop()
	{
		if( JewelShop )
		{
			GameObject.Destroy(JewelShop.gameObject);
			JewelShop = null;
			// Clears the billing flag each time the shop is closed.
			Billing.setBillingFlag(false);
		}
	}
	public bool isOpenJewelShop()
	{
		return null != JewelShop;
	}
	/// <summary>
	/// Refreshes the jewel count in the open shop, clears the billing flag, and refreshes the main
	/// menu from the user master data whether or not the shop is open.
	/// </summary>
	public void updateJewelNum()
	{
		if( JewelShop )
		{
			JewelShop.setJewelNumText(GP.Instance.UserMasterData.jewel);
			Billing.setBillingFlag(false);
		}
		MainMenu.update( GP.Instance.UserMasterData );
	}
	/// <summary>
	/// These four wrappers run the matching shop dialog and wait for it; each ends at once when no
	/// shop is open.
	/// </summary>
	public IEnumerator showShopDialog()
	{
		if( JewelShop )
		{
			yield return StartCoroutine(JewelShop.showShopDialog());
		}
		yield break;
	}
	public IEnumerator showShopClearUpDialog()
	{
		if( JewelShop )
		{
			yield return StartCoroutine(JewelShop.showClearUpDialog());
		}
		yield break;
	}
	public IEnumerator showShopChancelDialog()
	{
		if( JewelShop )
		{
			yield return StartCoroutine(JewelShop.showChancelDialog());
		}
		yield break;
	}
	public IEnumerator showShopBillingStartErrorDialog()
	{
		if( JewelShop )
		{
			yield return StartCoroutine(JewelShop.showBillingStartErrorDialog());
		}
		yield break;
	}

	/// <summary>
	/// True only when the quit prefab was loaded and a quit dialog instance is live.
	/// </summary>
	public bool isOpenQuitDialog()
	{
		if (null == quitDialog_) { return false; }
		if (null == QuitDialog) { return false; }
		return true;
	}
	/// <summary>
	/// Shows the quit dialog and waits for an answer; the dialog stays open after OK and closes for
	/// any other answer, so callers act on QuitDialogResult.
	/// </summary>
	public IEnumerator openQuitDialog()
	{
		if (null == quitDialog_) { yield break; }
		// A second request while the dialog is open is ignored.
		if (isOpenQuitDialog()) { yield break; }

		GameObject obj		= Instantiate(quitDialog_) as GameObject;
		Libs.bindTransform(transform, obj.transform);

		QuitDialog			= Libs.attachComponent<Menu_DialogQuit>(obj);
		QuitDialog.OnTouchCB	= onQuitDialog_Choice;
		QuitDialog.IsAllCB		= false;
		// Title, text and the two button labels come from message ids; the wait for an answer
		// starts after the open animation returns.
		yield return StartCoroutine( QuitDialog.open(GP.getMsg(326), GP.getMsg(327), GP.getMsg(300), GP.getMsg(301)) );

		QuitDialogResult = eDialogResultType.Wait;
		// onQuitDialog_Choice ends this loop by setting the result.
		while(QuitDialogResult == eDialogResultType.Wait)	{ yield return 0; }

		if(QuitDialogResult != eDialogResultType.OK){ closeQuitDialog(); }
	}
	public void closeQuitDialog()
	{
		if( QuitDialog )
		{
			GameObject.Destroy(QuitDialog.gameObject);
			QuitDialog = null;
		}
	}
	/// <summary>
	/// Opens a web view and keeps this coroutine running until the view's open routine returns,
	/// then destroys the view; a request while a view is open is ignored.
	/// </summary>
	public IEnumerator openWebView(string url)
	{
		if (null != WebView && WebView.isOpen()) { yield break; }

		GameObject	obj		= Instantiate(webViewObj_) as GameObject;
		WebView				= Libs.attachComponent<Menu_WebView>(obj);
		Libs.bindTransform(transform, WebView.transform);

		yield return StartCoroutine( WebView.open(url) );
		closeWebView();
	}
	/// <summary>
	/// Calls the view's own close before destroying it.
	/// </summary>
	public void closeWebView()
	{
		if( WebView )
		{
			WebView.close();
			GameObject.Destroy(WebView.gameObject);
			WebView = null;
		}
	}
	public bool isOpenWebView()
	{
		if (null == WebView) { return false; }
		return WebView.isOpen();
	}

	/* Scene側から呼ぶセットアップ */
	public void	Setup(Type type)
	{
		// Button colours are reset first each time, so a screen that recolours them, such as
		// SummonsResult, does not leave them for the next screen.
		MainMenu.setUnderButtonSprite(Menu_Main.eBtn.OK,	Menu_Main.eUnderBtnType.Red);
		MainMenu.setUnderButtonSprite(Menu_Main.eBtn.NG,	Menu_Main.eUnderBtnType.Blue);
		MainMenu.setUnderButtonSprite(Menu_Main.eBtn.Next,	Menu_Main.eUnderBtnType.Blue);
		switch (type)
		{
		case Type.Quest:
			{
				enableUI(Menu_Main.eMode.Normal);
				/* 応急処置 */
				setActiveLobiBtn(true);
			}
			break;
		case Type.Matching:
		case Type.BattleSelect:
			{
				enableUI(Menu_Main.eMode.Normal);
				setActiveLobiBtn(false);
			}
			break;
		case Type.BattleStart:
		case Type.CardCombineProd:
		case Type.CardInstructionProd:
		case Type.SummonsProduct:
		case Type.ColiseumRivalDetail:
			{
				// These screens hide the whole menu instead of picking a mode.
				MainMenu.disableMenu();
			}
			break;
		case Type.CardListTop:
		case Type.MissionTop:
		case Type.SummonsDetail:
		case Type.PresentBox:
		case Type.UserInfoTop:
		case Type.FriendList:
		case Type.OptionTop:
		case Type.CreditTop:
		case Type.HelpTop:
		case Type.HelpTopic:
		case Type.JewelShop:
		case Type.CrystalShop:
		case Type.ExCodeSelect:
		case Type.ExCodeInvite:
		case Type.ExCodeItem:
			{
				enableUI(Menu_Main.eMode.SimpleButton1);
				// The numbers passed to setUnderButtonMsg are message ids, looked up in the same
				// way as titles.
				MainMenu.setUnderButtonMsg(Menu_Main.eBtn.Next, 302);
			}
			break;
		case Type.SummonsTop:
			{
				enableUI(Menu_Main.eMode.SimpleButton3);
				MainMenu.setUnderButtonMsg(Menu_Main.eBtn.Next, 302);
			}
			break;
		case Type.CardCopy:
		case Type.ColiseumMatching:
		case Type.FreeBattleMatching:
		case Type.FriendBattleMatching:
			{
				enableUI(Menu_Main.eMode.SimpleButton1);
				MainMenu.setUnderButtonMsg(Menu_Main.eBtn.Next, 301);
			}
			break;
		case Type.BattleResult:
		case Type.ColiseumResult:
		case Type.FreeBattleResult:
			{
				enableUI(Menu_Main.eMode.SimpleButton1);

				MainMenu.setUnderButtonMsg(Menu_Main.eBtn.Next, 303);
			}
			break;
		case Type.ColiseumDetail:
			{
				enableUI(Menu_Main.eMode.SimpleButton2);

				MainMenu.setUnderButtonMsg(Menu_Main.eBtn.OK, 303);
				MainMenu.setUnderButtonMsg(Menu_Main.eBtn.NG, 302);
			}
			break;
		case Type.CardListUnitSelect:
			{
				enableUI(Menu_Main.eMode.SimpleButton2);
				MainMenu.setUnderButtonMsg(Menu_Main.eBtn.OK, 307);
				MainMenu.setUnderButtonMsg(Menu_Main.eBtn.NG, 301);
			}
			break;
		case Type.CardEditLeader:
			{
				enableUI(Menu_Main.eMode.SimpleButton2);

				MainMenu.setUnderButtonMsg(Menu_Main.eBtn.OK, 1410012);
				MainMenu.setUnderButtonMsg(Menu_Main.eBtn.NG, 302);
			}
			break;
		case Type.CardEditDeck:
			{
				enableUI(Menu_Main.eMode.SimpleButton2);

				MainMenu.setUnderButtonMsg(Menu_Main.eBtn.OK, 1410014);
				MainMenu.setUnderButtonMsg(Menu_Main.eBtn.NG, 302);
			}
			break;
		case Type.SummonsResult:
			{
				enableUI(Menu_Main.eMode.SimpleButton2);

				MainMenu.setUnderButtonSprite(Menu_Main.eBtn.OK, Menu_Main.eUnderBtnType.Blue);
				MainMenu.setUnderButtonSprite(Menu_Main.eBtn.NG, Menu_Main.eUnderBtnType.Blue);
				MainMenu.setUnderButtonMsg(Menu_Main.eBtn.OK, 306);
				MainMenu.setUnderButtonMsg(Menu_Main.eBtn.NG, 2000014);
			}
			break;
		case Type.CardTop:
		case Type.CardPowerUP:
		case Type.CardSale:
		case Type.CardCombine:
		case Type.CardInstruction:
			{
				enableUI(Menu_Main.eMode.SimpleButton2);
				MainMenu.setUnderButtonSprite(Menu_Main.eBtn.OK, Menu_Main.eUnderBtnType.Blue);
				MainMenu.setUnderButtonSprite(Menu_Main.eBtn.NG, Menu_Main.eUnderBtnType.Blue);

				MainMenu.setUnderButtonMsg(Menu_Main.eBtn.OK, 304);
				MainMenu.setUnderButtonMsg(Menu_Main.eBtn.NG, 1410028);
			}
			break;
		case Type.Quest_RaidBoss:
		case Type.BattleSelect_RaidBoss:
			{
				enableUI(Menu_Main.eMode.RaidBoss_World);
				// Raid screens switch every menu button on.
				setActiveBtnBasic();
			}
			break;
		case Type.RaidBoss_List_Top:
			{
				enableUI(Menu_Main.eMode.SimpleButton1);
				MainMenu.setUnderButtonMsg(Menu_Main.eBtn.Next, 302);
			}
			break;
		}

		// カードメニューのカメラをここで切り替える
		switch (type)
		{
		default:
			{
				// Screens not listed below use the 1080x1920 layout; the card screens use
				// 810x1280.
				aspect_ratio_ctrl_3d_.ScreenSize = new Vector2(1080.0f, 1920.0f);
			}
			break;
		case Type.CardTop:
		case Type.CardCopy:
		case Type.CardEditDeck:
		case Type.CardEditLeader:
		case Type.CardPowerUP:
		case Type.CardSale:
		case Type.CardCombine:
		case Type.CardListTop:
		case Type.CardListUnitSelect:
		case Type.CardInstruction:
			{
				aspect_ratio_ctrl_3d_.ScreenSize = new Vector2(   810f, 1280f);
			}
			break;
		}

		switch (type)
		{
		case Type.Quest:
		case Type.Quest_RaidBoss:
			{
				// Quest screens highlight the Quest button, battle screens the PvP button, and all
				// others clear the highlight.
				MainMenu.setActiveButtonEffect(Menu_Main.eBtn.Quest);
			}
			break;
		case Type.BattleSelect:
		case Type.ColiseumDetail:
		case Type.FreeBattleMatching:
		case Type.Matching:
		case Type.BattleSelect_RaidBoss:
			{
				MainMenu.setActiveButtonEffect(Menu_Main.eBtn.PvP);
			}
			break;
		default:
			{
				MainMenu.disableButtonEffect();
			}
			break;
		}

		/* 共通のタイトル機能を処理 */
		switch (type)
		{
		case Type.CardTop:				setTitle( 4900000 );	break;
		case Type.CardEditDeck:			setTitle( 4900001 );	break;
		case Type.CardCopy:				setTitle( 4900002 );	break;
		case Type.CardEditLeader:		setTitle( 4900003 );	break;
		case Type.CardPowerUP:			setTitle( 4900004 );	break;
		case Type.CardSale:				setTitle( 4900005 );	break;
		case Type.CardCombine:			setTitle( 4900006 );	break;
		case Type.SummonsResult:		setTitle( 4900008 );	break;
		case Type.ColiseumDetail:		setTitle( 4900009 );	break;
		case Type.ColiseumMatching:		setTitle( 4900009 );	break;
		case Type.FreeBattleMatching:	setTitle( 4900012 );	break;
		case Type.ColiseumRivalDetail:	setTitle( 4900010 );	break;
		case Type.MissionTop:			setTitle( 4900014 );	break;
		case Type.OptionTop:			setTitle( 4900015 );	break;
		case Type.CreditTop:			setTitle( 4900016 );	break;
		case Type.CardInstruction:		setTitle( 4900017 );	break;
		/* カードリスト */
		case Type.CardListTop:			setTitle( 4900018 );	break;
		/* ユーザー情報 */
		case Type.UserInfoTop:			setTitle( 4900019 );	break;
		case Type.FriendInfo:			setTitle( 4900020 );	break;
		case Type.FriendList:			setTitle( 4900021 );	break;
		case Type.FriendSearch:			setTitle( 4900022 );	break;
		case Type.FriendBattleMatching:	setTitle( 4900024 );	break;
		/* カードリスト系 */
		case Type.CardListUnitSelect:	setTitle( 4900023 );	break;
		/* プレゼントボックス */
		case Type.PresentBox:			setTitle( 4900025 );	break;
		/* ヘルプ */
		case Type.HelpTop:				setTitle( 4900026 );	break;
		case Type.HelpTopic:			setTitle( 4900027 );	break;
		/* ショップ */
		case Type.CrystalShop:			setTitle( 4900028 );	break;
		case Type.JewelShop:			setTitle( 4900029 );	break;
		/* 招待コード */
		case Type.ExCodeSelect:			setTitle( 4900030 );	break;
		case Type.ExCodeInvite:			setTitle( 4900031 );	break;
		case Type.ExCodeItem:			setTitle( 4900032 );	break;
		// Screens with no title id, including battle and summon-effect screens, hide the title
		// bar.
		default:						setActiveTitle(false);	break;
		}
		// Every menu button is enabled again after each Setup, whatever earlier code disabled.
		setEnableButtonAll(true);
		// prevType takes the old nowType before nowType changes, so it always holds the screen
		// before this one.
		prevType	= nowType;
		nowType		= type;
		MainMenu.update(GP.Instance.PlayerData);

// Refreshes all NGUI widgets under this object so that the changes above show at once.
NGUILibs.updateAllWidgetNGUI(transform);
	}


	/* ダイアログ作成 */
	public GameObject getCommonDialog()
	{
		return common_dialog_;
	}

	/// <summary>
	/// Shows a common dialog and waits until its button callback stores a result in DialogResult,
	/// then destroys it; callers read DialogResult after the coroutine ends.
	/// </summary>
	public IEnumerator openCommonDialog(eCommonDialogType type, string title, string text1, string text2, string text3)
	{
		GameObject	prefab	= common_dialogs_[(int)type];
		// A type with no loaded prefab ends at once and leaves DialogResult as it was.
		if (null == prefab) { yield break; }

		common_dialog_		= Instantiate(prefab) as GameObject;
		SceneBase.bindMenuRoot(common_dialog_);
		// Set to Wait before setup so that an old answer does not end the loop at once.
		DialogResult		= eDialogResultType.Wait;
		switch (type)
		{
		case eCommonDialogType.Choice:
			{
				Menu_DialogChoice	choice	= Libs.attachComponent<Menu_DialogChoice>(common_dialog_);
				choice.OnTouchCB		= onDialog_Choice;
				choice.IsAllCB			= false;
				choice.setup(title, text1, text2, text3);
				while (DialogResult == eDialogResultType.Wait)	{ yield return null; }
				break;
			}
		case eCommonDialogType.Choice3Btn:
			{
				Menu_DialogChoice	choice3btn	= Libs.attachComponent<Menu_DialogChoice>(common_dialog_);
				choice3btn.OnTouchCB			= onDialog_Choice;
				// The three-button form sets IsAllCB to true where the two-choice form sets it to
				// false; both report through onDialog_Choice, which maps Cancel2 to NG2.
				choice3btn.IsAllCB				= true;
				choice3btn.setup(title, text1, text2, text3);
				while (DialogResult == eDialogResultType.Wait)	{ yield return null; }
				break;
			}
		case eCommonDialogType.Check:
			{
				Menu_DialogCheck	nobtn	= Libs.attachComponent<Menu_DialogCheck>(common_dialog_);
				// The check dialog's callback can only set OK.
				nobtn.OnTouchCB				= onDialog_Check;
				nobtn.setup(title, text1, text2);
				while (DialogResult == eDialogResultType.Wait)	{ yield return null; }
				break;
			}
		}

		// Destroyed after the answer arrives; common_dialog_ is then null, which getCommonDialog
		// and disableUI check.
		Destroy(common_dialog_);
		common_dialog_		= null;
		yield break;
	}

	/* ポップアップメニュー作成 */
	public IEnumerator openPopupMenuRoutine(ePopupMenu type)
	{
		// 同じダイアログだったらアニメーションさせて削除
		if( type == NowPopupType && null != last_popup_menu_ )
		{
			// アニメーション
			UITweener[]	tweens	= last_popup_menu_.transform.FindChild("locator").GetComponentsInChildren<UITweener>(true);
			yield return StartCoroutine(NGUILibs.playTween(tweens, NGUILibs.eTween.BBegin));
			yield return null;
			
			// Run after the tween coroutine finishes, so the popup is removed only once its
			// animation is done.
			closePopupMenu();
			IsOpenPopup	= false;
			yield break;
		}
		NowPopupType	= type;

		GameObject	prefab	= popup_menus_[(int)type];
		// Ends when no prefab was loaded for this type; the popup that was open stays open.
		if (null == prefab) { yield break; }

		// closePopupMenu also stops the coroutine named "openPopupMenuRoutine": an earlier popup's,
		// still waiting for a choice. This routine is still in its first step, which StartCoroutine
		// runs before it registers the name, so it goes on.
		closePopupMenu();
		last_popup_menu_ = null;
		IsOpenPopup		=	true;
		GameObject obj	= Instantiate(prefab) as GameObject;
		SceneBase.bindMenuRoot(obj);
		last_popup_menu_	= obj;

		// Buttons are looked up fresh from the new instance, so handles from an earlier popup are
		// never reused.
		popup_buttons_	= new UIButton[(int)ePopupAction.MAX];
		notice_icons_	= new Menu_NoticeIcon[(int)eNotice.MAX];

		// Buttons are searched under the popup's "locator" child; onClickPopupMenu takes each
		// button's parent as the dictionary key, so the buttons must sit directly under that
		// child.
		Transform	root	= getLastPopupMenuRoot();
		switch (type)
		{
		case ePopupMenu.Popup_Card:
			{
				popup_buttons_[(int)ePopupBtn.Card_EditDeck]		= Libs.getChildComponent<UIButton>(root, "BTN_EditDeck");
				popup_buttons_[(int)ePopupBtn.Card_Powerup]			= Libs.getChildComponent<UIButton>(root, "BTN_PowerUp");
				popup_buttons_[(int)ePopupBtn.Card_Combine]			= Libs.getChildComponent<UIButton>(root, "BTN_Combine");
				popup_buttons_[(int)ePopupBtn.Card_SellCard]		= Libs.getChildComponent<UIButton>(root, "BTN_SellCard");
				popup_buttons_[(int)ePopupBtn.Card_SkillInheritance]= Libs.getChildComponent<UIButton>(root, "BTN_skillinheritance");

				// デイリーエフェクト チェック
				{
					// Each day-effect badge is hidden first and set up only when that effect is
					// active today.
					Menu_DayEffect	day_effect	= Libs.attachComponent<Menu_DayEffect>(popup_buttons_[(int)ePopupBtn.Card_Powerup].transform.FindChild("daily_bonus").gameObject);
					Libs.SetActive(day_effect.gameObject, false);
					if( GP.Instance.isDayEffect(Param.Common.eDayEffect.Powerup) ) day_effect.setup( GP.Instance.getDayEffect(Param.Common.eDayEffect.Powerup) );
				}
				{
					Menu_DayEffect	day_effect	= Libs.attachComponent<Menu_DayEffect>(popup_buttons_[(int)ePopupBtn.Card_Combine].transform.FindChild("daily_bonus").gameObject);
					Libs.SetActive(day_effect.gameObject, false);
					if( GP.Instance.isDayEffect(Param.Common.eDayEffect.Combine) ) day_effect.setup( GP.Instance.getDayEffect(Param.Common.eDayEffect.Combine) );
				}
			}
			break;
		case ePopupMenu.Popup_Etc:
			{
				popup_buttons_[(int)ePopupBtn.Other_Option]			= Libs.getChildComponent<UIButton>(root, "BTN_option");
				popup_buttons_[(int)ePopupBtn.Other_Info]			= Libs.getChildComponent<UIButton>(root, "BTN_information");
				popup_buttons_[(int)ePopupBtn.Other_Present]		= Libs.getChildComponent<UIButton>(root, "BTN_present");
				popup_buttons_[(int)ePopupBtn.Other_Credit]			= Libs.getChildComponent<UIButton>(root, "BTN_credit");
				popup_buttons_[(int)ePopupBtn.Other_Help]			= Libs.getChildComponent<UIButton>(root, "BTN_help");
				break;
			}
		case ePopupMenu.Popup_User:
			{
				popup_buttons_[(int)ePopupBtn.User_PlayerInfo]		= Libs.getChildComponent<UIButton>(root, "BTN_userinfo");
				popup_buttons_[(int)ePopupBtn.User_FriendList]		= Libs.getChildComponent<UIButton>(root, "BTN_friendlist");
				popup_buttons_[(int)ePopupBtn.User_Mission]			= Libs.getChildComponent<UIButton>(root, "BTN_mission");
				popup_buttons_[(int)ePopupBtn.User_CardList]		= Libs.getChildComponent<UIButton>(root, "BTN_cardlist");
				popup_buttons_[(int)ePopupBtn.User_Invitation]		= Libs.getChildComponent<UIButton>(root, "BTN_invite");
				// When IsJudgeIOS is set, the invite button is hidden but keeps its slot.
				if( GP.Instance.ExtendData.IsJudgeIOS ) popup_buttons_[(int)ePopupBtn.User_Invitation].gameObject.SetActive(false);
				notice_icons_[(int)eNotice.Popup_Mission]			= Libs.attachComponent<Menu_NoticeIcon>(popup_buttons_[(int)global::StaticUI.ePopupBtn.User_Mission].transform.FindChild("notice").gameObject);
				Menu_NoticeIcon	notice								= notice_icons_[(int)eNotice.Popup_Mission];
				if (null != notice)
				{
					int achieve_count	= GP.Instance.getMissionAchieveCount();
					// The mission badge is shown, with the count, only when at least one mission
					// has been achieved.
					notice.gameObject.SetActive( 0 < achieve_count );
					if (0 < achieve_count)
					{
						notice_icons_[(int)eNotice.Popup_Mission].setNum(achieve_count);
					}
				}
			}
			break;
		}
		// Every popup type must have a BTN_close child; it fills the Cancel slot.
		popup_buttons_[(int)ePopupBtn.Cancel]	= Libs.getChildComponent<UIButton>(root, "BTN_close");

		// Waits one frame before routing the button messages to onClickPopupMenu.
		yield return null;

		// ボタンのブロードキャスト設定
		NGUILibs.registerButtonAllMsgNGUI(popup_buttons_, gameObject, "onClickPopupMenu", UIButtonMessage.Trigger.OnClick);
		// Dictionary.Add throws if the key is already present; each popup instance has its own
		// locator, so each open adds a new key.
		last_popup_action_.Add(root, ePopupAction.Idle);
		while(last_popup_action_[root] == ePopupAction.Idle)
		{
			yield return null;
		}
		// Read before the entry is removed, so LastPopupAction keeps the choice for callers after
		// the popup is gone.
		LastPopupAction						= last_popup_action_[root];
		last_popup_action_.Remove	(root);
		// 閉じるボタンを押したら消えるアニメーション
		if (LastPopupAction == ePopupAction.Cancel)
		{
			// Only a cancel plays the closing animation; other choices remove the popup at once
			// and move on to their screen.
			UITweener[]	tweens	= obj.transform.FindChild("locator").GetComponentsInChildren<UITweener>(true);
			yield return StartCoroutine(NGUILibs.playTween(tweens, NGUILibs.eTween.BBegin));
		}
		// 削除
		Destroy(obj);
		obj					= null;
		// Cleared before the dispatch below, so a scene transition never starts with the popup
		// marked as open.
		IsOpenPopup			= false;


		switch (LastPopupAction)
		{
		// カード各種
		case ePopupAction.Card_EditDeck:			transitionCardMenu(Param.Common.eCardMenu.EditDeck);		break;
		case ePopupAction.Card_Combine:				transitionCardMenu(Param.Common.eCardMenu.Combine);			break;
		case ePopupAction.Card_SellCard:			transitionCardMenu(Param.Common.eCardMenu.Sell);			break;
		case ePopupAction.Card_Powerup:				transitionCardMenu(Param.Common.eCardMenu.PowerUp);			break;
		case ePopupAction.Card_SkillInheritance:	transitionCardMenu(Param.Common.eCardMenu.Instruction);		break;
		// ユーザー系
		case ePopupAction.User_PlayerInfo:	SceneBase.startNextScene(SceneBase.eScene.UserInfo,	SceneBase.eFadeType.All);	break;
		case ePopupAction.User_FriendList:	SceneBase.startNextScene(SceneBase.eScene.Friend,	SceneBase.eFadeType.All);	break;
		case ePopupAction.User_CardList:	SceneBase.startNextScene(SceneBase.eScene.CardList,	SceneBase.eFadeType.All);	break;
		case ePopupAction.User_Invitation:	SceneBase.startNextScene(SceneBase.eScene.ExCode,	SceneBase.eFadeType.All);	break;
		case ePopupAction.User_Mission:		SceneBase.startNextScene(SceneBase.eScene.Mission,	SceneBase.eFadeType.All);	break;
		// その他
		case ePopupAction.Other_Option:		SceneBase.startNextScene(SceneBase.eScene.Option,	SceneBase.eFadeType.All);	break;
		// Information is the only choice that stays in this scene: it waits here until the web
		// view closes.
		case ePopupAction.Other_Info:		yield return StartCoroutine(openWebView(GP.Instance.ExtendData.InformationURL));	break;
		case ePopupAction.Other_Credit:		SceneBase.startNextScene(SceneBase.eScene.Credit,	SceneBase.eFadeType.All);	break;
		case ePopupAction.Other_Help:		SceneBase.startNextScene(SceneBase.eScene.Help,		SceneBase.eFadeType.All);	break;
		case ePopupAction.Other_Present:	SceneBase.startNextScene(SceneBase.eScene.Shop,		SceneBase.eFadeType.All);	break;
		}
	}

	/// <summary>
	/// Cancels the open popup by writing Cancel into its waiting entry; nothing happens when no
	/// popup is waiting.
	/// </summary>
	public void	cancelPopupMenu()
	{
		Transform	root	= getLastPopupMenuRoot();
		if (null != root && last_popup_action_.ContainsKey(root))
		{
			last_popup_action_[root]	= ePopupAction.Cancel;
		}
	}

	/// <summary>
	/// Returns the "locator" child of the open popup, which is the key in last_popup_action_; null
	/// when no popup exists.
	/// </summary>
	private Transform getLastPopupMenuRoot()
	{
		if (null == last_popup_menu_) { return null; }
		Transform	root	= last_popup_menu_.transform;
		Transform	locator	= root.FindChild("locator");
		return (locator);
	}
	/* 押されたボタンIDをリセットする */
	public void resetTouchButtonID() { TouchButtonID = Menu_Main.eBtn.MAX; }

	// Button Setter

	// 基本状態(主にバトル待機画面を除外)
	private void setActiveBtnBasic()
	{
		MainMenu.setActiveButtonAll(true);
	}

	/// <summary>
	/// Called through the registered button message; finds the slot whose button was pressed and
	/// stores its index, cast to ePopupAction, as the choice of the waiting popup.
	/// </summary>
	private void	onClickPopupMenu(GameObject button)
	{
		if (null == popup_buttons_) { return; }

		for (int i = 0; i < (int)ePopupAction.MAX; ++i)
		{
			if (null != popup_buttons_[i]
				&&
				popup_buttons_[i].gameObject == button)
			{
				// The parent is the popup's locator, which matches the key that
				// openPopupMenuRoutine added.
				Transform	root	= popup_buttons_[i].transform.parent;
				if (last_popup_action_.ContainsKey(root))
				{
					last_popup_action_[root]	= (ePopupAction)i;
				}
				return;
			}
		}
	}

	/***********************************************
	 * カードメニュー遷移
	***********************************************/
	// カード遷移
	public void transitionCardMenu(Param.Common.eCardMenu menu_type)									{ transitionCardMenu(menu_type, Param.Common.eDeckType.Quest, SceneBase.eScene.Card); }
	/// <summary>
	/// Defaults: deck type Quest and previous scene Card.
	/// </summary>
	public void transitionCardMenu(Param.Common.eCardMenu menu_type, Param.Common.eDeckType deck_type)	{ transitionCardMenu(menu_type, deck_type, SceneBase.eScene.Card); }
	/// <summary>
	/// Sets up CardManager.NowSetupParam for the chosen mode and starts the Card scene; prev_scene
	/// keeps the value from the earlier setup when there was one, so nested card screens still lead
	/// back to the first caller.
	/// </summary>
	public void transitionCardMenu(Param.Common.eCardMenu menu_type, Param.Common.eDeckType deck_type, SceneBase.eScene prev_scene)
	{
		// MAX marks "no earlier setup".
		SceneBase.eScene	now_prev	= SceneBase.eScene.MAX;
		if (CardManager.NowSetupParam != null)
		{
			now_prev				= CardManager.NowSetupParam.prev_scene;
		}
		switch (menu_type)
		{
		// Only EditDeck uses deck_type; the other modes leave the deck at its default.
		case Param.Common.eCardMenu.EditDeck:	CardManager.NowSetupParam	= new CardManager.SetupParam();	CardManager.NowSetupParam.deck	= deck_type; CardManager.NowSetupParam.mode = CardManager.eMode.EditCard;		SceneBase.startNextScene(SceneBase.eScene.Card, SceneBase.eFadeType.All);	break;
		case Param.Common.eCardMenu.Combine:	CardManager.NowSetupParam	= new CardManager.SetupParam();	CardManager.NowSetupParam.mode = CardManager.eMode.Combine;					SceneBase.startNextScene(SceneBase.eScene.Card, SceneBase.eFadeType.All);	break;
		case Param.Common.eCardMenu.Sell:		CardManager.NowSetupParam	= new CardManager.SetupParam();	CardManager.NowSetupParam.mode = CardManager.eMode.SellCard;				SceneBase.startNextScene(SceneBase.eScene.Card, SceneBase.eFadeType.All);	break;
		case Param.Common.eCardMenu.PowerUp:	CardManager.NowSetupParam	= new CardManager.SetupParam();	CardManager.NowSetupParam.mode = CardManager.eMode.PowerUP;					SceneBase.startNextScene(SceneBase.eScene.Card, SceneBase.eFadeType.All);	break;
		case Param.Common.eCardMenu.Instruction:CardManager.NowSetupParam	= new CardManager.SetupParam();	CardManager.NowSetupParam.mode = CardManager.eMode.Instruction;			SceneBase.startNextScene(SceneBase.eScene.Card, SceneBase.eFadeType.All);	break;
		// Unknown types log a warning and return before prev_scene is set, with NowSetupParam
		// unchanged.
		default: global::Debug.LogWarning("Invalid Menu Type : " + menu_type); return;
		}
		// Trace: if the earlier setup had prev_scene Quest, a new transition passed Card keeps
		// Quest; with no earlier setup it stores the argument.
		if( now_prev == SceneBase.eScene.MAX )	CardManager.NowSetupParam.prev_scene = prev_scene;
		else									CardManager.NowSetupParam.prev_scene = now_prev;
	}

	/// <summary>
	/// Started by name so that closePopupMenu can stop it with StopCoroutine by name.
	/// </summary>
	public void openPopupMenu(StaticUI.ePopupMenu menu)	{ StartCoroutine("openPopupMenuRoutine", menu);	}		// ポップアップメニュー(プロフィール等の)を開く
	public void closePopupMenu()
	{
		// Destroy accepts null, so this is also called when no popup exists.
		Destroy(last_popup_menu_);
		last_popup_menu_	= null;
		IsOpenPopup	=	false;
		// Stops a popup routine that is still waiting, so its entry in last_popup_action_ is never
		// read or removed.
		StopCoroutine("openPopupMenuRoutine");
	}

	/// <summary>
	/// Handler for main-menu clicks, attached in initialize; it records the button, then, when
	/// default transitions are enabled and no scene change is running, starts the matching
	/// transition or popup.
	/// </summary>
	public	void	onClickMainMenu(int select_id)
	{
		TouchButtonID	= (Menu_Main.eBtn)select_id;
		if			(IsEnableDefaultMenuTrans)
		{
			if (SceneBase.IsTransitScene) { return; }

			// Any tutorial menu is cleared before each handled click.
			Tutorial.TutorialManager.clearTutorialMenu();
			switch (TouchButtonID)
			{
			// バトル
			case Menu_Main.eBtn.PvP:
				{
					closePopupMenu();
					SceneBase.startNextScene( SceneBase.eScene.BattleSelect, SceneBase.eFadeType.NonStaticUI );
				}
				break;
			// クエスト
			case Menu_Main.eBtn.Quest:
				{
					closePopupMenu();
					SceneBase.startNextScene( SceneBase.eScene.Quest, SceneBase.eFadeType.NonStaticUI );
				}
				break;
			// プレゼント
			case Menu_Main.eBtn.Present:
				{
					closePopupMenu();
					// Quest is the fallback mode when the next scene is none of the three listed.
					PresentBoxManager.eMode	mode = PresentBoxManager.eMode.Quest;
					switch( SceneBase.Next )
					{
						case SceneBase.eScene.Quest				: mode = PresentBoxManager.eMode.Quest;			break;
						case SceneBase.eScene.Summons			: mode = PresentBoxManager.eMode.Summons;		break;
						case SceneBase.eScene.BattleSelect	: mode = PresentBoxManager.eMode.BattleSelect;	break;
					}

					PresentBoxManager.NowSetupParam				= new PresentBoxManager.SetupParam();
					PresentBoxManager.NowSetupParam.mode	= mode;
					SceneBase.startNextScene( SceneBase.eScene.PresentBox, SceneBase.eFadeType.All );
				}
				break;
			/* カード */
			case Menu_Main.eBtn.Card:		{ openPopupMenu(StaticUI.ePopupMenu.Popup_Card);	break; }
			/* その他 */
			case Menu_Main.eBtn.Other:		{ openPopupMenu(StaticUI.ePopupMenu.Popup_Etc);		break; }
			/* ユーザー */
			case Menu_Main.eBtn.User:		{ openPopupMenu(StaticUI.ePopupMenu.Popup_User);	break; }
			/* 召喚 */
			case Menu_Main.eBtn.Summons:
				{
					closePopupMenu();
					SceneBase.startNextScene( SceneBase.eScene.Summons, SceneBase.eFadeType.All );
				}
				break;
			// ナビゲーションキャラクター
			case Menu_Main.eBtn.NaviChara:
				{
					// A press while the navigation character is already playing is ignored.
					if (!NaviCharaManager.IsPlyaing)
					{
						closePopupMenu();
						StartCoroutine(commonNaveCharaButtonEvent());
					}
				}
				break;
			/* ロビー */
			case Menu_Main.eBtn.Lobi:
				{
					Singleton<Main>.Instance.openLobiChatWindow();
				}
				break;
			/* 宝石 */
			case Menu_Main.eBtn.Jewel:
				{
					closePopupMenu();
					createJewelShop();
				}
				break;
			case Menu_Main.eBtn.RaidBoss_CheckBossRecode:
				{
					// フレームを消して
					DestroyImmediate(last_popup_menu_);
					// インスタンスシーンへ
					SceneBase.startNextScene(SceneBase.eScene.RaidBoss, SceneBase.eFadeType.All);
				}
				break;
			case Menu_Main.eBtn.RaidBoss_ViewInfo:
				{
					// フレームを消して
					DestroyImmediate(last_popup_menu_);
					// 死の宣告を開く
					// URLが空なら何もしない
					if (GP.Instance.RaidBossUserInfo.raidboss_notifi_url != string.Empty)
					{
						StartCoroutine(openWebView(GP.Instance.RaidBossUserInfo.raidboss_notifi_url));
					}
				}
				break;
			case Menu_Main.eBtn.RaidBoss_GotoArea:
				{
					StartCoroutine(raidboss_gotoArea());
				}
				break;
			case Menu_Main.eBtn.RaidBoss_GotoWorld:
				{
					StartCoroutine(gotoWorldMapForce(true));
				}
				break;
			}
		}
	}

	/* レイドボスのエリアマップへ */
	public IEnumerator raidboss_gotoArea()
	{
		Input.enable = false;

		DestroyImmediate(last_popup_menu_);

		// エリアマップにQuestManagerを設定
		QuestManager.NowSetupParam					= new QuestManager.SetupParam();
		QuestManager.NowSetupParam.area_id			= GP.Instance.RaidBossUserInfo.area_id;
		QuestManager.NowSetupParam.mode				= QuestManager.eMode.Area;
		
		// 画面を落とす
		yield return StartCoroutine(FadeSystem.Instance.fadeOut(FadeSystem.eType.Global));

		// クエストへ飛ばす
		yield return StartCoroutine(SceneBase.startNextSceneForce(SceneBase.eScene.Quest, SceneBase.eFadeType.All, false));

		Input.enable = true;
	}

	/* ワールドマップへ遷移 */
	public IEnumerator gotoWorldMapForce(bool is_fade = true)
	{
		StateSystem.Instance.stopStateAll();

		Input.enable = false;

		DestroyImmediate(last_popup_menu_);

		QuestManager.NowSetupParam					= new QuestManager.SetupParam();
		QuestManager.NowSetupParam.mode				= QuestManager.eMode.World;

		if (is_fade)
		{
			yield return StartCoroutine(FadeSystem.Instance.fadeOut(FadeSystem.eType.Global));
		}

		yield return StartCoroutine(SceneBase.startNextSceneForce(SceneBase.eScene.Quest, SceneBase.eFadeType.All, false));

		Input.enable = true;
	}

	// ナビキャラボタンクリック時の処理
	private IEnumerator commonNaveCharaButtonEvent()
	{
		
		// QuestMapがあったら移動を止める
		bool is_prev_questmap_enable	= false;
		if (null != Singleton<QuestManager>.Instance && null != QuestManager.QuestMap)
		{
			is_prev_questmap_enable = QuestManager.QuestMap.IsMoveEnableD;
			QuestManager.QuestMap.IsMoveEnableD = false;
		}

		// 一応通常イベントを詰めておく

		NaviCharaEventManager.eEventType type	= NaviCharaEventManager.eEventType.WorldMapTapEvent;
		// Scene names pick the event; in Scene_Quest, QuestManager state 0 gives the world-map
		// event and 1 the area-map event; other scenes keep the world-map default.
		if (SceneBase.NowScene.name == "Scene_Quest")
		{
			if (Singleton<QuestManager>.Instance.NowState == 0)
			{
				type = NaviCharaEventManager.eEventType.WorldMapTapEvent;
			}
			else if (Singleton<QuestManager>.Instance.NowState == 1)
			{
				type = NaviCharaEventManager.eEventType.AreaMapTapEvent;
			}
		}
		else if (SceneBase.NowScene.name == "Scene_BattleSelect")
		{
			type	= NaviCharaEventManager.eEventType.BattleSelectTapEvent;
		}
		else if (SceneBase.NowScene.name == "Scene_Summons")
		{
			type	= NaviCharaEventManager.eEventType.SummonTapEvent;
		}
		NaviCharaManager.playNaviCharaEvent(type);
		// Waits one frame so that the event has started before IsPlyaing is polled.
		yield return null;

		// 再生が終わるまで待機
		while (NaviCharaManager.IsPlyaing) { yield return null; }

		// 無効化していたのなら有効(上書き)
		if (null != Singleton<QuestManager>.Instance && null != QuestManager.QuestMap)
		{
			QuestManager.QuestMap.IsMoveEnableD = is_prev_questmap_enable;
		}
	}

	/* 各ダイアログのボタン処理 */
	private void	onDialog_Check()
	{
		DialogResult	= eDialogResultType.OK;
	}
	/// <summary>
	/// Maps the choice dialog's buttons to results; an unknown id leaves DialogResult at Wait, so
	/// the dialog keeps waiting.
	/// </summary>
	private void	onDialog_Choice(int select_id)
	{
		switch((Menu_DialogChoice.Btn)select_id)
		{
		case Menu_DialogChoice.Btn.OK:		DialogResult	= eDialogResultType.OK;		break;
		case Menu_DialogChoice.Btn.Cancel:	DialogResult	= eDialogResultType.NG;		break;
		case Menu_DialogChoice.Btn.Cancel2:	DialogResult	= eDialogResultType.NG2;	break;
		}
	}
	/// <summary>
	/// Same mapping as onDialog_Choice, but it writes QuitDialogResult so the quit dialog and
	/// common dialogs do not interfere.
	/// </summary>
	private void	onQuitDialog_Choice(int select_id)
	{
		switch((Menu_DialogChoice.Btn)select_id)
		{
		case Menu_DialogChoice.Btn.OK:		QuitDialogResult	= eDialogResultType.OK;		break;
		case Menu_DialogChoice.Btn.Cancel:	QuitDialogResult	= eDialogResultType.NG;		break;
		case Menu_DialogChoice.Btn.Cancel2:	QuitDialogResult	= eDialogResultType.NG2;	break;
		}
	}

	/* イベントナビキャラ再生 */
	public IEnumerator playNaviCharaEvent(int event_id)
	{
		StartCoroutine(NaviChara.playNaviCharaEvent(event_id));
		yield break;
	}

	public	void	updateRaidBossInfo(Param.RaidBoss.RaidBossUserInfo info)
	{
		if (null == info) { return; }
		if (null == raid_boss_top_) { return; }
		// The last argument is true when at least one rescue is pending.
		raid_boss_top_.setup(info.now_point, info.now_rank, (0 < GP.Instance.getRaidbossRescueCount()));
	}

	/***********************************************
	 * カードメニュー
	***********************************************/
	private void initCardMenu()
	{
		cardMenus_		= new UnityEngine.Object[(int)eCardMenu.MAX];
		cardMenus_[(int)eCardMenu.Deck]			= Resources.Load("Prefabs/NGUI/Panel/Card/Panel_Card_EditDeckList")	as GameObject;
		cardMenus_[(int)eCardMenu.Back]			= Resources.Load("Prefabs/NGUI/Panel/Card/Panel_Card_Back")			as GameObject;
		cardMenus_[(int)eCardMenu.Copy]			= Resources.Load("Prefabs/NGUI/Panel/Card/Panel_Card_copyselect")	as GameObject;
		cardMenus_[(int)eCardMenu.LeaderChange]	= Resources.Load("Prefabs/NGUI/Panel/Card/Panel_Card_leaderchange")	as GameObject;
		cardMenus_[(int)eCardMenu.MemberChange]	= Resources.Load("Prefabs/NGUI/Panel/Card/Panel_Card_memberchange")	as GameObject;
	}

	/* カードメニュー展開 */
	public IEnumerator	openCardMenu(Param.User.User user, Param.Common.eDeckType deckType, bool bFade)
	{
		// Fades run on CoroutinePlayer.Instance instead of this object.
		if (bFade)
			yield return CoroutinePlayer.Instance.StartCoroutine(FadeSystem.Instance.fadeOut(FadeSystem.eType.Global));

		// The "connecting" overlay covers the build and is removed after one more frame.
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
		yield return null;

		// Must be read before Setup(CardTop) below changes nowType.
		prevMenuType_		= nowType;
		MainMenu.copySelectCB(ref prevMenuCB_);
		// The menu's callback is copied into prevMenuCB_ and then removed, so menu clicks do not
		// reach the previous screen's handler while the card menu is open.
		MainMenu.removeSelectCB();

		createCardMenu(eCardMenu.Deck);
		createCardMenu(eCardMenu.Back);
		CardDeckMenu.setup(user, deckType);

		// A deep copy, so later edits to user do not change the baseline that applyCardParameters
		// compares against.
		prevPlayer_ = MemoryUtil.DeepCopy<Param.User.User>(user);
		
		/* カードメニューの画面設定に切り替える */
		Setup(Type.CardTop);

		yield return null;

		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
		if (bFade)
			yield return CoroutinePlayer.Instance.StartCoroutine(FadeSystem.Instance.fadeIn(FadeSystem.eType.Global));

		yield break;
	}
	public void closeAllCardMenu()
	{
		for (int i = 0; i < (int)eCardMenu.MAX; i++)
			destroyCardMenu((eCardMenu)i);
	}
	/// <summary>
	/// Finds the decks that differ from the snapshot taken in openCardMenu and sends them to the
	/// server only when bSendDeck is true and at least one changed; prevPlayer_ is not reset, so
	/// later calls compare with the same snapshot.
	/// </summary>
	public IEnumerator applyCardParameters(bool bSendDeck)
	{
		List<int> deck_ids	= CardMenu.Menu_CardCtrlBase.calcChangeStatusDeckIDs(prevPlayer_, GP.Instance.PlayerData);
		if (deck_ids.Count > 0 && bSendDeck)
		{
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
			yield return StartCoroutine(NetworkUtility.sendSetDeckDatas(deck_ids.ToArray(), GP.Instance.PlayerData));
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
		}
		yield break;
	}

	/* カードメニュー終了 */
	public IEnumerator	closeCardMenu(bool bFade)
	{
		// Removes the deck and back overlays, restores the earlier screen layout and menu
		// callback, and fades around it when bFade is set.
		if (bFade)
			yield return CoroutinePlayer.Instance.StartCoroutine(FadeSystem.Instance.fadeOut(FadeSystem.eType.Global));

		destroyCardMenu(eCardMenu.Deck);
		destroyCardMenu(eCardMenu.Back);

		/* 元の画面設定に戻す */
		Setup(prevMenuType_);

		MainMenu.rebindSelectCB(prevMenuCB_);
		prevMenuCB_ 	= null;

		if (bFade)
			yield return CoroutinePlayer.Instance.StartCoroutine(FadeSystem.Instance.fadeIn(FadeSystem.eType.Global));

		yield break;
	}

	/// <summary>
	/// Destroys every card overlay and restores a saved menu callback if one is still pending, so
	/// disableUI leaves the main menu with its original handler.
	/// </summary>
	public	void	deleteCardMenus()
	{
		for (int i = 0; i < (int)eCardMenu.MAX; i++)
			destroyCardMenu((eCardMenu)i);
		
		if(null!=prevMenuCB_){
			MainMenu.rebindSelectCB(prevMenuCB_);
			prevMenuCB_		= null;
		}
	}

	/* メニュー内容をロード */
	public void		createCardMenu(eCardMenu menuType)
	{
		destroyCardMenu(menuType);

		switch (menuType)
		{
		case eCardMenu.Back:		if (null == CardMenuBack)		{ CardMenuBack			= Instantiate(cardMenus_[(int)eCardMenu.Back]) as GameObject; Libs.bindTransform(transform, CardMenuBack.transform); }					break;
		case eCardMenu.Deck:		if (null == CardDeckMenu)		{ CardDeckMenu			= Libs.attachComponent<Menu_CardDeckTop>		(Instantiate(cardMenus_[(int)eCardMenu.Deck]) as GameObject);		Libs.bindTransform(transform, CardDeckMenu.transform);		}	break;
		case eCardMenu.Copy:		if (null == CardCopyDialog)		{ CardCopyDialog		= Libs.attachComponent<Menu_CardCopyDialog>		(Instantiate(cardMenus_[(int)eCardMenu.Copy]) as GameObject);		Libs.bindTransform(transform, CardCopyDialog.transform);	}					break;
		case eCardMenu.LeaderChange:if (null == CardLeaderChange)	{ CardLeaderChange		= Libs.attachComponent<Menu_CardEditLeader>		(Instantiate(cardMenus_[(int)eCardMenu.LeaderChange]) as GameObject);	Libs.bindTransform(transform, CardLeaderChange.transform);	}					break;
		case eCardMenu.MemberChange:if (null == CardMemberChange)	{ CardMemberChange		= Libs.attachComponent<Menu_CardEditMember>		(Instantiate(cardMenus_[(int)eCardMenu.MemberChange]) as GameObject);	Libs.bindTransform(transform, CardMemberChange.transform);	}					break;
		}
	}

	/// <summary>
	/// Destroys one card overlay and nulls its property; a kind that is not open is skipped.
	/// </summary>
	public	void	destroyCardMenu(eCardMenu menuType)
	{
		switch(menuType)
		{
		case eCardMenu.Back:		if (null != CardMenuBack)		{	Destroy(CardMenuBack.gameObject);		CardMenuBack		= null;	}	break;
		case eCardMenu.Deck:		if (null != CardDeckMenu)		{	Destroy(CardDeckMenu.gameObject);		CardDeckMenu		= null;	}	break;
		case eCardMenu.Copy:		if (null != CardCopyDialog)		{	Destroy(CardCopyDialog.gameObject);		CardCopyDialog		= null;	}	break;
		case eCardMenu.LeaderChange:if (null != CardLeaderChange)	{	Destroy(CardLeaderChange.gameObject);	CardLeaderChange	= null;	}	break;
		case eCardMenu.MemberChange:if (null != CardMemberChange)	{	Destroy(CardMemberChange.gameObject);	CardMemberChange	= null;	}	break;
		}
	}
}
