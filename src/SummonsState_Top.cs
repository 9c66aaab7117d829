/*
 * Shows the summons top screen. stateAction sets up the shared UI, subscribes to the main menu,
 * switches on the manager's panels 0 and 1, fills Menu_Top from GP.Instance.LastGachaList and
 * fades in. It then waits until onClick sets action_. OK or Cancel starts the Quest scene. In
 * tutorial phase 5, a scripted event runs first and a touch hint is attached to the first gacha
 * list item found.
 */
using System;
using System.Collections;
using UnityEngine;
using Param;
using Param.Common;

public class SummonsState_Top : StateBase  {

	private enum eAction
	{
		Idle,
		OK,
		Cancel,
		SelectGacha,
	}

	private eAction action_;

	public SummonsState_Top()
	{
	}

	protected override IEnumerator stateAction()
	{
		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.SummonsTop);
		Singleton<StaticUI>.Instance.MainMenu.OnClick += new Libs.SelectCB(this.onClick);
		
		Singleton<SummonsManager>.Instance.setActivePanel(0, true);
		Singleton<SummonsManager>.Instance.setActivePanel(1, true);
		Singleton<SummonsManager>.Instance.Menu_Top.setup(GP.Instance.LastGachaList);
		yield return StartCoroutine(Singleton<SummonsManager>.Instance.fadeIn());

		if (Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase5)
		{
			yield return StartCoroutine(this.TutorialPhase5Setup());
		}

		this.action_ = eAction.Idle;
		// Polled each frame. Only onClick's Next button changes the action here.
		while (this.action_ == eAction.Idle)
		{
			yield return null;
		}

		switch (this.action_)
		{
			case eAction.OK:
			case eAction.Cancel:
				SceneBase.startNextScene(SceneBase.eScene.Quest, SceneBase.eFadeType.All);
				break;
		}

		yield break;
	}

	private IEnumerator TutorialPhase5Setup()
	{
		// Input is off for the first second and the main menu buttons are disabled for the rest of
		// the tutorial step.
		Input.enable = false;
		yield return new WaitForSeconds(1.0f);
		Singleton<StaticUI>.Instance.MainMenu.setEnableButtonAll(false);
		Input.enable = true;

		Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7600);
		while (Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing)
		{
			yield return null;
		}

		GameObject go      = null;
		// Item names follow the pattern "Drag/Grid/NNN_NNN_GachaListItem_01" with a three-digit
		// index. For example, i = 2 gives "002_002_GachaListItem_01". The search stops at the
		// first item that exists.
		for (int i = 0; i < GP.Instance.LastGachaList.Length; ++i)
		{
			string cnt = i.ToString("000");
			go      = Libs.getChildGameObject(Singleton<SummonsManager>.Instance.Menu_Top.transform, "Drag/Grid/"+cnt+"_"+cnt+"_GachaListItem_01");
			if (go != null)
			{
				break;
			}
		}
		// When no list item is found, no touch hint is added.
		if (go == null)
			yield break;

		// A new GameObject at the tutorial position is bound to the found item with
		// Libs.bindTransform and given to the touch animation. Any earlier tutorial menu is
		// cleared before it is added.
		GameObject kari = new GameObject();
		kari.transform.localPosition = Tutorial.TutorialManager.getTutorialMenuPos(Tutorial.eTutorialMenuPos.GachaBunner);
		Libs.bindTransform(go.transform, kari.transform);
		Tutorial.TutorialManager.clearTutorialMenu();
		Tutorial.TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimTouch, kari.transform);
	}
	
	protected override void endAction()
	{		
		// Undoes stateAction's subscription and panel activation, switching the panels off in
		// reverse order.
		Singleton<StaticUI>.Instance.MainMenu.OnClick -= new Libs.SelectCB(onClick);
		Singleton<SummonsManager>.Instance.setActivePanel(1, false);
		Singleton<SummonsManager>.Instance.setActivePanel(0, false);
	}
	
	public override void onRecvMessage(StateMessage msg)
	{

	}
	
	private void onClickGacha(int gacha_id)
	{
		action_ = eAction.SelectGacha;
	}
	
	private void onClick(int select)
	{
		Menu_Main.eBtn btn = (Menu_Main.eBtn)select;
		switch (btn)
		{
			case Menu_Main.eBtn.Next:
				action_ = eAction.OK;
				break;
		}
	}
}
