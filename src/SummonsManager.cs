/*
 * Runs the summon scene: Awake registers one state class per eState along with the panel and state
 * counts, and setup builds the 3D camera, loads every distinct asset bundle named in
 * GP.Instance.LastGachaList, then enters the Top state. The states call back into this manager.
 * SummonsState_Detail shows the gacha panels and calls buyGacha, which loops through MP-bottle,
 * MP-recovery or jewel-purchase dialogs until the cost check passes, then confirms, sends the draw
 * and flags new cards. Panel components are attached in preAttachPanelComponent and
 * attachPanelComponent as panels are created, and the Menu_ properties they fill stay set until
 * end clears them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class SummonsManager : SceneManagerBase<SummonsManager>
{
	/// <summary>
	/// パネル管理用Enum
	/// </summary>
	public enum ePanel
	{
		Back = 0,				// 初期化時に呼ばれるパネル
		Top,                    //召喚トップ
		ResultDetail,           //召喚結果
		ResultList,             //召喚結果
		SummonButtons,          //召喚ボタン類
		MoveSelect,             //トップメニューへの移動

		//演出用パネル
		Product_Rare,			//R
		Product_HRare,			//SR
		Product_SRare,			//SSR
		
		ASB_GachaDetail,		//ガチャ詳細テクスチャ
		ASB_GachaBack,			//ガチャ背景

		/// <summary>
		/// MAX is 11, the panel count given to setupBase; the aliases below carry explicit values,
		/// so they add no slots and don't move MAX.
		/// </summary>
		MAX,
		// Older names some callers still use for the values above.
		GachaTop = SummonButtons,
		SelectMenu = MoveSelect,
		Effect_Nomal = Product_Rare,
		Effect_Rare = Product_HRare,
		Effect_Srare = Product_SRare,
	}

	/// <summary>
	/// State管理用Enum
	/// </summary>
	public enum eState
	{
		Top = 0,				//対象ガチャのフリー召喚可能
		Detail,					//対象ガチャの召喚価格等の詳細表示
		Product,				//召喚時の演出ルーチン
		Result,					//演出終了後の結果表示
		/// <summary>
		/// MAX is 4, the state count given to setupBase; Request equals Product (2) and Gacha
		/// equals Detail (1).
		/// </summary>
		MAX,
		// Older names: a bought draw plays its product, a chosen gacha shows its detail.
		Request = Product,
		Gacha = Detail,
	}

	/// <summary>
	/// パネル
	/// </summary>
	public Menu_Summons_Top Menu_Top 		{ get; private set; }
	public Menu_Summons_Detail Menu_Detail	{ get; private set; }

	public Menu_Summons_ResultDetail Menu_ResultDetail	{ get; private set; }		//召喚結果（１件ずつ
	public Menu_Summons_ResultList Menu_ResultList		{ get; private set; }		//召喚結果（１０件一覧
	public Menu_Summons_MoveSelect Menu_MoveSelect		{ get; private set; }		//トップメニューへの移動

	public Menu_Summons_Buttons Menu_SummonButtons 		{ get; private set; }
	public Menu_Summons_Product Menu_Product			{ get; private set; }

	/// <summary>
	/// Read by buyGacha, by the Detail and Product states, and by preAttachPanelComponent, which
	/// stamps it on each GachaRoot.
	/// </summary>
	public int LastGachaID = 0;				//召喚中のガチャの管理番号
	/// <summary>
	/// Set by SummonsState_Detail (false for the one-draw button, true for the max button) and
	/// passed to calcGachaCost in buyGacha.
	/// </summary>
	public bool IsLastMultiGacha = false;
	/// <summary>
	/// Set true when loading starts rather than when it ends, so a second call made during loading
	/// returns at once; setup resets it so each scene start reloads.
	/// </summary>
	public bool IsLoadedStreamAssets { get; private set; }
	/// <summary>
	/// True only when buyGacha reached the confirm branch and the draw request came back without a
	/// network error; every abort path leaves it false.
	/// </summary>
	public bool IsLastBuyGachaOK { get; private set; }
	/// <summary>
	/// Once true it stays true for later draws until setup resets it; buyGacha only scans results
	/// while it is false.
	/// </summary>
	public bool IsGetNewCard { get; set; }

	private GameObject cam_ = null;
	/// <summary>
	/// Starts true so the first fadeIn is skipped; fadeIn and fadeOut flip it, so calling the same
	/// one twice in a row does nothing the second time.
	/// </summary>
	private bool is_fadein_ = true;
	/// <summary>
	/// MAX means no choice yet; buyGacha resets it to MAX and polls until onClickMPBottle writes
	/// the dialog's clicked item.
	/// </summary>
	private Param.Common.eItemType last_click_mp_item_type_ = Param.Common.eItemType.MAX;


	/// <summary>
	/// 準備
	/// </summary>
	private void Awake()
	{
		//Panel,state管理の初期化
		setupBase((int)ePanel.MAX, (int)eState.MAX);
		// Each index given to setStateType is the eState value later passed to changeState.
		setStateType((int)eState.Top,		typeof(SummonsState_Top));
		setStateType((int)eState.Detail,	typeof(SummonsState_Detail));
		setStateType((int)eState.Product,	typeof(SummonsState_Product));
		setStateType((int)eState.Result,	typeof(SummonsState_Result));
	}

	/// <summary>
	/// シーン遷移終了
	/// </summary>
	public override void end()
	{
		// The camera comes from setup; panel references are nulled before base.end so they aren't
		// reused after the scene ends.
		Destroy(cam_);
		cam_				= null;
		Menu_Top			= null;
		Menu_Detail			= null;
		Menu_ResultDetail	= null;
		Menu_ResultList		= null;
		Menu_MoveSelect		= null;
		Menu_SummonButtons	= null;
		Menu_Product		= null;
		
		base.end();
	}
	
	/// <summary>
	/// 召喚シーンのセットアップ
	/// </summary>
	public IEnumerator setup()
	{
		//カメラ読み込み
		cam_ = Instantiate(Resources.Load("Prefabs/Scenes/Summon/Summon_3DCamera")) as GameObject;
		//メニュー背景用に設定
		Libs.bindTransform(SceneBase.MenuRoot3D, cam_.transform) ;

		// Flags are reset before loading: IsLoadedStreamAssets false forces
		// loadingAllGachaStreamAssets to run, and is_fadein_ true makes fadeIn a no-op until
		// something fades out.
		IsGetNewCard		= false;
		is_fadein_ = true;
		IsLoadedStreamAssets = false;

		// The Top state is entered only after every bundle has finished loading.
		yield return StartCoroutine(Singleton<SummonsManager>.Instance.loadingAllGachaStreamAssets());

		//実行するstateを変更
		changeState((int)eState.Top);		//開始state
	}

	/// <summary>
	/// ガチャ関連streamAssetのロード
	/// </summary>
	public IEnumerator loadingAllGachaStreamAssets()
	{
		if(IsLoadedStreamAssets)		yield break;

		IsLoadedStreamAssets = true;
		// The connecting overlay stays up for the whole load and is hidden after the last bundle.
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);

		// Duplicate ids are dropped so each bundle loads once; bundle ids 3, 3, 5 in the list load
		// 3 and then 5, one after another.
		List<int> ids = new List<int>();
		foreach(Param.Gacha.GachaMst itr in GP.Instance.LastGachaList)
		{
			if(ids.Contains(itr.assetbundle_id))	continue;
			ids.Add(itr.assetbundle_id);
		}

		foreach(int id in ids)
		{
			yield return StartCoroutine(GP.Instance.loadingStreamAssets(id, typeof(GameObject)));
		}

		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
	}

	public IEnumerator clearAllGachaStreamAssets()
	{
		// Walks the same list as loading, one clear per entry, so entries sharing a bundle id
		// clear it once each.
		foreach(Param.Gacha.GachaMst itr in GP.Instance.LastGachaList)
		{
			yield return StartCoroutine(GP.Instance.clearStreamAsset(itr.assetbundle_id));
		}
	}

	/// <summary>
	/// フェードイン
	/// </summary>
	public IEnumerator fadeIn()
	{
		if(is_fadein_)		yield break;
		
		is_fadein_ = true;
		yield return new WaitForSeconds(.1f);
		yield return StartCoroutine(FadeSystem.Instance.fadeIn(FadeSystem.eType.Global));
	}

	/// <summary>
	/// フェードアウト
	/// </summary>
	public IEnumerator fadeOut()
	{
		if(!is_fadein_)		yield break;
		
		is_fadein_ = false;
		yield return StartCoroutine(FadeSystem.Instance.fadeOut(FadeSystem.eType.Global));
	}

	/// <summary>
	/// ガチャ購入チェック
	/// </summary>
	public IEnumerator buyGacha()
	{
		// Cleared first so every early yield break reports failure to the caller.
		IsLastBuyGachaOK = false;

		int gacha_id = Singleton<SummonsManager>.Instance.LastGachaID;
		Param.Gacha.GachaMst dat = null;
		GP.Instance.getGachaData(gacha_id, out dat);
		
		int gacha_ok_count = GP.Instance.getGachaOKCount(gacha_id);
		
		int now_gacha_cost 		= 0;		//今回の消費コスト
		int now_gacha_count 	= 0;		//ガチャを回した回数
		int now_gacha_have_cost	= GP.Instance.getGachaHaveCost(gacha_id);
		// calcGachaCost fills the draw count and its cost for a single or multi draw; the loop
		// below runs while the held amount is below that cost, or while a multi draw is requested
		// with an OK count of 1 or less. A cost of 50 against 30 held keeps looping until the
		// player tops up or cancels.
		GP.Instance.calcGachaCost(gacha_id, IsLastMultiGacha, ref now_gacha_count, ref now_gacha_cost);
		while((now_gacha_cost > now_gacha_have_cost) ||
			  (IsLastMultiGacha && gacha_ok_count <= 1))
		{
			//チェック処理ここから
			switch((Param.Common.eGachaType)dat.gacha_type)
			{
			// Each pass offers one top-up for the gacha type; afterwards cost, OK count and held
			// amount are fetched again, so the loop ends once the check passes.
			case Param.Common.eGachaType.FreeSimple:
				if(GP.Instance.isExistsMPBottle())
				{
					//所持MP回復ドリンクをどうするか聞く
					yield return StartCoroutine(Singleton<StaticUI>.Instance.openMPDialog(onClickMPBottle, Menu_MPDialog.eType.System));
					// Reset after the dialog opens; the loop below only exits once onClickMPBottle
					// stores a non-MAX item.
					last_click_mp_item_type_ = Param.Common.eItemType.MAX;
					while(last_click_mp_item_type_ == Param.Common.eItemType.MAX)			yield return null;	//押すの待ち
					Singleton<StaticUI>.Instance.closeMPDialog();
					yield return null;

					// A clicked item whose value is 0 ends the purchase without using anything.
					if((int)last_click_mp_item_type_ == 0)			yield break;

					FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
					yield return StartCoroutine(NetworkUtility.sendUseItem(last_click_mp_item_type_));
					FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
				}
				else
				{
					// Slots 0 and 1 are written before each dialog opens; here slot 0 holds 1,
					// while the cost goes there before the confirm dialog.
					UserCtrlCodeStore.Instance.setUserCtrlCode(0, 1);
					UserCtrlCodeStore.Instance.setUserCtrlCode(1, now_gacha_count);
					//MPが足りない
					yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Choice, GP.getMsg(1800023),GP.getMsg(1800022),	GP.getMsg(300), GP.getMsg(301)));
					switch(Singleton<StaticUI>.Instance.DialogResult)
					{
					case StaticUI.eDialogResultType.OK:
						yield return StartCoroutine(Singleton<Main>.Instance.playMPRecovery());
						if(Singleton<Main>.Instance.LastAction == Main.eAction.NG)			yield break;

						// Buttons are rebuilt after recovery so the shown cost and counts match
						// the new balance before the check repeats.
						if(Menu_SummonButtons != null)
						{
							Menu_SummonButtons.setup(GP.Instance.PlayerData, gacha_id);	//ガチャ再開用に、詳細系を再描画（もったいない・・
						}
						break;
					case StaticUI.eDialogResultType.NG:
						//中止
						yield break;
					}
				}
				break;

			case Param.Common.eGachaType.PaySimple:
			case Param.Common.eGachaType.PayBox:
				//決済処理
				yield return StartCoroutine(Singleton<Main>.Instance.playBuyJewel(true));

				// Buttons are redrawn after the purchase flow whatever its outcome; LastAction
				// then decides between cancelling and rechecking the cost.
				if(Menu_SummonButtons != null)
				{
					Menu_SummonButtons.setup(GP.Instance.PlayerData, gacha_id);	//ガチャ再開用に、詳細系を再描画（もったいない・・
				}


				Main.eAction action = Singleton<Main>.Instance.LastAction;
				if(action == Main.eAction.NG)
				{
					//中止
					yield break;
				}
				break;
			}

			//ガチャ回す処理
			GP.Instance.calcGachaCost(gacha_id, IsLastMultiGacha, ref now_gacha_count, ref now_gacha_cost);
			gacha_ok_count 		= GP.Instance.getGachaOKCount(gacha_id);
			now_gacha_have_cost	= GP.Instance.getGachaHaveCost(gacha_id);

			yield return null;
		}

		//=====================================================
		//@attention チュートリアルUI

		if(Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase5)
		{
			// In tutorial phase 5, an empty object placed at the DialogDecide position under
			// StaticUI's parent anchors the touch hint for the confirm dialog.
			Tutorial.TutorialManager.clearTutorialMenu();
			
			Transform parent = Singleton<StaticUI>.Instance.transform.parent;
			
			//切り替え用gameobjectを用意
			GameObject panel = new GameObject();
			panel.transform.localPosition = Tutorial.TutorialManager.getTutorialMenuPos(Tutorial.eTutorialMenuPos.DialogDecide);
			Libs.bindTransform(parent, panel.transform);
			
			Tutorial.TutorialManager.clearTutorialMenu();
			Tutorial.TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimTouch, panel.transform);
		}
		//=====================================================

		UserCtrlCodeStore.Instance.setUserCtrlCode(0, now_gacha_cost);
		UserCtrlCodeStore.Instance.setUserCtrlCode(1, now_gacha_count);
		
		//購入
		switch(dat.gacha_type)
		{
		// Confirm text differs between free and paid types; PaySimple and PayBox share one dialog.
		case (int)Param.Common.eGachaType.FreeSimple:
			yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Choice, GP.getMsg(1800025),GP.getMsg(1800020),	GP.getMsg(300), GP.getMsg(301)));
			break;

		case (int)Param.Common.eGachaType.PaySimple:
		case (int)Param.Common.eGachaType.PayBox:
			yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Choice, GP.getMsg(1800026),GP.getMsg(1800021),	GP.getMsg(300), GP.getMsg(301)));
			break;
		}
		
		switch(Singleton<StaticUI>.Instance.DialogResult)
		{
		case StaticUI.eDialogResultType.OK:
		// default joins OK, so any result other than NG goes ahead with the draw.
		default:
			{
				//チュートリアル
				Tutorial.TutorialManager.clearTutorialMenu();

				FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);

				// Box gachas use their own request; other types send the draw with the next
				// tutorial phase.
				if(dat.gacha_type == (int)(Param.Common.eGachaType.PayBox))
				{
					yield return StartCoroutine(NetworkUtility.sendGetBoxGacha(Singleton<SummonsManager>.Instance.LastGachaID, now_gacha_count));			//ボックスガチャ
				}
				else
				{
					yield return StartCoroutine(NetworkUtility.sendGetGacha(Singleton<SummonsManager>.Instance.LastGachaID, now_gacha_count, false,(int)(Tutorial.TutorialManager.getNextMainPhase())));
				}
				

				// On a network error the coroutine stops here, leaving IsLastBuyGachaOK false.
				if(Main.IsLastNetworkError || Main.IsLastNetworkErrorStay)
				{
					yield break;
				}

				yield return StartCoroutine(Libs.GC());

				//念のため
				FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);

				//New判定
				if((GP.Instance.LastGachaResult != null) &&
				   (!IsGetNewCard))
				{
					// The first result with is_new sets IsGetNewCard; a draw with no new card
					// leaves an earlier true in place.
					foreach(Param.Gacha.GachaResult itr in GP.Instance.LastGachaResult)
					{
						if(itr.is_new)
						{
							IsGetNewCard = true;
							break;
						}
					}
				}

			}
			
			IsLastBuyGachaOK = true;
			break;

		case StaticUI.eDialogResultType.NG:
			{
				//チュートリアル
				if(Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase5)
				{
					// On NG in tutorial phase 5, the touch hint moves back over Button_1 to guide
					// the player to draw again.
					GameObject parent = Libs.getChildGameObject(Singleton<SummonsManager>.Instance.Menu_SummonButtons.transform, "Button_1").gameObject;
					
					if(parent == null)					yield break;
					
					GameObject btn = new GameObject();
					btn.transform.localPosition = Tutorial.TutorialManager.getTutorialMenuPos(Tutorial.eTutorialMenuPos.OneGachaBtn);
					Libs.bindTransform(parent.transform, btn.transform);
					
					Tutorial.TutorialManager.clearTutorialMenu();
					Tutorial.TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimTouch, btn.transform);
				}
				break;
			}
		}



	}

	#region パネル，ステータス変更への自動処理追加

	/// <summary>
	/// パネル生成前に呼ばれる自動処理、他のシーンの内容はオーバーライドして書く
	/// </summary>
	protected override void preAttachPanelComponent(int panel, bool isActive, GameObject panelObj)
	{
		//前処理が必要な物はここに書く
		switch((ePanel)panel)
		{
		// Runs before attachPanelComponent, so GachaRoot already carries LastGachaID when the
		// panel's own components are attached.
		case ePanel.ASB_GachaDetail:	Libs.attachComponent<GachaRoot>(panelObj).GachaID = LastGachaID;	break;
		case ePanel.ASB_GachaBack:		Libs.attachComponent<GachaRoot>(panelObj).GachaID = LastGachaID;	break;
		}
	}

	/// <summary>
	/// パネル生成時に呼ばれる自動処理、他のシーンの内容はオーバーライドして書く
	/// </summary>
	protected override void attachPanelComponent(int panel, bool isActive, GameObject panelObj)
	{
		switch((ePanel)panel)
		{
		case ePanel.Top:
			Menu_Top = Libs.attachComponent<Menu_Summons_Top>(panelObj);
			break;

		// The detail panel gets both GachaRoot (from preAttachPanelComponent) and
		// Menu_Summons_Detail.
		case ePanel.ASB_GachaDetail:
			Menu_Detail = Libs.attachComponent<Menu_Summons_Detail>(panelObj);
			break;

		case ePanel.ResultList:
			//10件一気
			Menu_ResultList = Libs.attachComponent<Menu_Summons_ResultList>(panelObj);
			break;

		case ePanel.ResultDetail:
			//1件
			Menu_ResultDetail = Libs.attachComponent<Menu_Summons_ResultDetail>(panelObj);
			break;

		case ePanel.MoveSelect:
			//トップメニューへの移動
			Menu_MoveSelect = Libs.attachComponent<Menu_Summons_MoveSelect>(panelObj);
			break;

		case ePanel.SummonButtons:
			Menu_SummonButtons = Libs.attachComponent<Menu_Summons_Buttons>(panelObj);
			break;

		// All three rarity panels share Menu_Product, so it refers to whichever was attached last.
		case ePanel.Product_Rare:
		case ePanel.Product_HRare:
		case ePanel.Product_SRare:
			Menu_Product = Libs.attachComponent<Menu_Summons_Product>(panelObj);
			break;
			
		case ePanel.ASB_GachaBack:
			Libs.bindTransform(SceneBase.MenuRoot3D, panelObj.transform);
			// Passing true includes inactive children; Simulate(0) then Play(true) restarts each
			// system and its children from time zero.
			ParticleSystem[] pss = panelObj.GetComponentsInChildren<ParticleSystem>(true);
			if(pss != null)
			{
				foreach(ParticleSystem ps in pss)
				{	
					ps.Simulate(0.0F);
					ps.Play(true);
				}
			}
			break;

		}
	}
	#endregion

	//=========================================================
	// MPドリンク
	//=========================================================
	private void onClickMPBottle(int btn_id)
	{
		// btn_id is ignored; the dialog's LastClickItem is stored instead, which releases the wait
		// loop in buyGacha.
		last_click_mp_item_type_ = Singleton<StaticUI>.Instance.MPDialog.LastClickItem;
	}
}
