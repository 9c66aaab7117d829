/*
 * Runs the gacha detail step as three routines. Start shows the detail and background panels for
 * LastGachaID and the draw buttons. Wait polls action_, which the button and main-menu callbacks
 * set. Sending calls SummonsManager.buyGacha, and a successful purchase moves to the Product
 * state, while a failed or cancelled one returns to Wait. A main-menu click fades out and goes
 * back to Top, and in tutorial phase 5 the state also disables other buttons and points a touch
 * hint at the single-draw button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 召喚・詳細表示
/// </summary>
public class SummonsState_Detail : StateBase
{
	enum eRoutine
	{
		Start,
		Wait,
		Sending,
	}

	enum eAction
	{
		Idle,
		OK_One,
		OK_Max,
		Cancel,
	}
	
	/// <summary>
	/// Written by onClick and onClickButtons from UI events; routine_Wait polls it each frame.
	/// </summary>
	private eAction	action_ = eAction.Idle;

	protected override IEnumerator stateAction()
	{
		runRoutine(eRoutine.Start.ToString());

		while(true)		yield return null;
	}

	protected override void endAction()
	{
		// Removes the handler added in routine_Start, so re-entering the state doesn't stack a
		// second subscription.
		StaticUI.Instance.MainMenu.OnClick -= onClick;
		SummonsManager.Instance.setActivePanel((int)SummonsManager.ePanel.ASB_GachaDetail, false);
		SummonsManager.Instance.setActivePanel((int)SummonsManager.ePanel.SummonButtons, false);
	}

	/// <summary>
	/// 開始時
	/// </summary>
	private IEnumerator routine_Start()
	{
		int gacha_id = SummonsManager.Instance.LastGachaID;

		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.SummonsDetail);
		StaticUI.Instance.MainMenu.OnClick += onClick;

		//テクスチャ設定
		Param.Gacha.GachaMst mst = null;
		GP.Instance.getGachaData(SummonsManager.Instance.LastGachaID, out mst);
		StreamAsset asb = GP.Instance.getStreamAsset(mst.assetbundle_id);

		// Detail and background prefabs are picked by sub_assetbundle_id inside the bundle named
		// by assetbundle_id.
		Object obj = asb.get(ResourcesPath.ASB.GachaDetail(mst.sub_assetbundle_id));
		SummonsManager.Instance.setPanel((int)SummonsManager.ePanel.ASB_GachaDetail, obj as GameObject);
		SummonsManager.Instance.setActivePanel((int)SummonsManager.ePanel.ASB_GachaDetail, true);
		// Menu_Detail is only set once setActivePanel has attached its component, so setup must
		// come after it.
		SummonsManager.Instance.Menu_Detail.setup(gacha_id);

		//小画面へ移行
		SummonsManager.Instance.setActivePanel((int)SummonsManager.ePanel.SummonButtons, true);
		// The callback is set before setup so button clicks route to onClickButtons.
		SummonsManager.Instance.Menu_SummonButtons.OnClickCB = onClickButtons;
		SummonsManager.Instance.Menu_SummonButtons.setup(GP.Instance.PlayerData, gacha_id);

		//背景表示
		obj = asb.get(ResourcesPath.ASB.GachaBack(mst.sub_assetbundle_id));
		SummonsManager.Instance.setPanel((int)SummonsManager.ePanel.ASB_GachaBack, obj as GameObject);
		SummonsManager.Instance.setActivePanel((int)SummonsManager.ePanel.ASB_GachaBack, true);
		
		//チュートリアル
		if(Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase5)
		{
			Transform root = SummonsManager.Instance.Menu_Detail.transform;

			//画像表示
			ASB_OpenCardBig[] gacha_card = Libs.getChildComponents<ASB_OpenCardBig>(root.parent, "panel_Summon_GachaDetail_01");
			
			// One detail button is hidden per ASB_OpenCardBig found; i = 3 gives
			// drug_obj/gacha_item_03/BNT_detail.
			for(int i = 0; i < gacha_card.Length; i++)
			{
				//詳細ボタン消す
				GameObject detail_btn = Libs.getChildGameObject(root, "drug_obj/gacha_item_" + i.ToString("00") + "/BNT_detail");
				if(detail_btn != null)			detail_btn.SetActive(false);
			}
		}

		yield return StartCoroutine(SummonsManager.Instance.fadeIn());


		
		if(Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase5)
		{
			yield return StartCoroutine(TutorialPhase5Start());
		}
		
		runRoutine(eRoutine.Wait.ToString());
	}

	/*チュートリアル用ステート
	 */
	IEnumerator TutorialPhase5Start()
	{
		// Input is blocked during the one-second wait, then re-enabled with the main menu and the
		// 10-draw button still disabled.
		Input.enable = false;
		yield return new WaitForSeconds(1.0F);
		
		//クリックを無効にする
		StaticUI.Instance.MainMenu.setEnableButtonAll(false);
		
		//ボタン取得
		UIButton btn_10 = Libs.getChildComponent<UIButton>(Singleton<SummonsManager>.Instance.Menu_SummonButtons.transform, "Button_10");
		btn_10.isEnabled = false;
		
		Input.enable = true;
		
		//チュートリアル1：ガチャだよ
		StaticUI.Instance.NaviCharaManager.playTutorialEvent(Tutorial.TutorialManager.TUTORIAL_7620);
		while(StaticUI.Instance.NaviCharaManager.IsPlyaing)		yield return null;

		GameObject parent = Libs.getChildGameObject(Singleton<SummonsManager>.Instance.Menu_SummonButtons.transform, "Button_1").gameObject;
		
		if(parent == null)					yield break;
		
		GameObject btn = new GameObject();
		btn.transform.localPosition = Tutorial.TutorialManager.getTutorialMenuPos(Tutorial.eTutorialMenuPos.OneGachaBtn);
		Libs.bindTransform(parent.transform, btn.transform);
		
		Tutorial.TutorialManager.clearTutorialMenu();
		Tutorial.TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimTouch, btn.transform);
	}

	/// <summary>
	/// 待機中
	/// </summary>
	private IEnumerator routine_Wait()
	{
		// Reset on every entry so a click from an earlier round doesn't start a purchase at once.
		action_ = eAction.Idle;
		while(action_ == eAction.Idle)		yield return null;


		switch(action_)
		{
		case eAction.Cancel:
			yield return StartCoroutine(SummonsManager.Instance.fadeOut());
			SummonsManager.Instance.setActivePanel((int)SummonsManager.ePanel.ASB_GachaBack, false);
			SummonsManager.Instance.changeState((int)SummonsManager.eState.Top);
			yield break;


		case eAction.OK_One:
			SummonsManager.Instance.IsLastMultiGacha = false;	break;
			
		case eAction.OK_Max:
			SummonsManager.Instance.IsLastMultiGacha = true;	break;
			
		// Any other value fades out and returns to Top, the same as Cancel.
		default:
			yield return StartCoroutine(SummonsManager.Instance.fadeOut());
			SummonsManager.Instance.setActivePanel((int)SummonsManager.ePanel.ASB_GachaBack, false);
			SummonsManager.Instance.changeState((int)SummonsManager.eState.Top);
			yield break;
		}

		runRoutine(eRoutine.Sending.ToString());
	}

	private IEnumerator routine_Sending()
	{
		yield return StartCoroutine(SummonsManager.Instance.buyGacha());
		
		if(SummonsManager.Instance.IsLastBuyGachaOK)
		{
			SummonsManager.Instance.changeState((int)SummonsManager.eState.Product);
		}
		else
		{
			// A failed or cancelled purchase returns to Wait with the same panels still shown.
			runRoutine(eRoutine.Wait.ToString());
		}
	}

	private void onClick(int id)
	{
		// Every main menu button counts as cancel; the id is ignored.
		action_ = eAction.Cancel;
	}

	/// <summary>
	/// ボタン選択
	/// </summary>
	private void onClickButtons(int idx)
	{
		switch((Menu_Summons_Buttons.eBtn)idx)
		{
		// Other button indexes leave action_ unchanged, so Wait keeps polling.
		case Menu_Summons_Buttons.eBtn.one:		action_ = eAction.OK_One;	break;
		case Menu_Summons_Buttons.eBtn.max:		action_ = eAction.OK_Max;	break;
		}
	}
}
