/*
 * Defines the two help states. HelpState_Top shows the topic list once and waits for a topic
 * selection or the Next button. It passes the chosen topic through HelpManager.LastHelpData into
 * HelpState_Topic, or leaves to the Quest scene. HelpState_Topic waits for Next, then slides its
 * panel out and returns to Top.
 */
using System.Collections;

public class HelpState_Top : StateBase {
	private enum eAction {
		Idle,
		Select,
		OK,
	}
	
	private eAction action_;

	public HelpState_Top()
	{
	}

	protected override IEnumerator stateAction() {
		// タイトルの初期化
		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.HelpTop);
		Singleton<StaticUI>.Instance.MainMenu.OnClick += onClick;

		// Input stays off until the list has finished sliding in, so no selection can arrive
		// mid-animation.
		Input.enable = false;
		// The Top panel and its list are built only the first time; on later visits the existing
		// list is reused.
		if (Singleton<HelpManager>.Instance.getPanel((int)HelpManager.ePanel.Top) == null) {
			Singleton<HelpManager>.Instance.setActivePanel((int)HelpManager.ePanel.Top, true);
			Singleton<HelpManager>.Instance.Menu_Top.setup(GP.Instance.getHelpDatas());
		}
		// Reassigned on every entry so selections always reach this state's onSelect.
		Singleton<HelpManager>.Instance.Menu_Top.OnClickCB = onSelect;

		Menu_Help_Top.eMode mode = Menu_Help_Top.eMode.R_In;
		if (Singleton<HelpManager>.Instance.LastHelpData != null) {
			mode = Menu_Help_Top.eMode.L_In;
		}
		yield return StartCoroutine(Singleton<HelpManager>.Instance.Menu_Top.moveIn(mode));

		Singleton<HelpManager>.Instance.setActivePanel((int)HelpManager.ePanel.Topic, false);
		Input.enable = true;

		Singleton<HelpManager>.Instance.LastHelpData = null;
		action_ = eAction.Idle;
		// Waits until onSelect or onClick changes action_.
		while (action_ == eAction.Idle) {
			yield return null;
		}
		switch (action_) {
		case eAction.Select:
			Singleton<HelpManager>.Instance.setActivePanel((int)HelpManager.ePanel.Topic, true);
			// Topic setup runs without yield, alongside the Top slide-out, and the state switch
			// waits only for the slide-out.
			StartCoroutine(Singleton<HelpManager>.Instance.Menu_Topic.setup(Singleton<HelpManager>.Instance.LastHelpData));
			yield return StartCoroutine(Singleton<HelpManager>.Instance.Menu_Top.moveOut());
			Singleton<HelpManager>.Instance.changeState((int)HelpManager.eState.Topic);
			break;
		case eAction.OK:
		default:
			// Any action other than Select, here OK from the Next button, leaves help for the
			// Quest scene.
			SceneBase.startNextScene(SceneBase.eScene.Quest, SceneBase.eFadeType.All);
			break;
		}

		yield break;
	}

	protected override void endAction() {
		Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClick;
	}

	public override void onRecvMessage(StateMessage msg) {
	}

	#region 選択時
	//スロットが選択された
	private void onSelect(object o) {
		// The cast yields null for anything that is not a HelpData, and Select is still set.
		Singleton<HelpManager>.Instance.LastHelpData = o as Param.Help.HelpData;
		action_ = eAction.Select;
	}
	#endregion

	// Menu_Main の OnClick
	private void onClick(int select) {
		switch ((Menu_Main.eBtn)select) {
		case Menu_Main.eBtn.Next:
			action_ = eAction.OK;
			break;
		
		default:
			break;
		}
	}
}

public class HelpState_Topic : StateBase {
	private enum eAction {
		Idle,
		OK,
	}
	
	private eAction action_;
	
	public HelpState_Topic()
	{
	}
	
	protected override IEnumerator stateAction() {
		// タイトルの初期化
		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.HelpTopic);
		Singleton<StaticUI>.Instance.MainMenu.OnClick += onClick;

		action_ = eAction.Idle;
		// Waits for the Next button; nothing else changes action_.
		while (action_ == eAction.Idle) {
			yield return null;
		}

		// The slide-out is not awaited, so the Top state starts while Topic is still moving out.
		StartCoroutine(Singleton<HelpManager>.Instance.Menu_Topic.moveOut());
		Singleton<HelpManager>.Instance.changeState((int)HelpManager.eState.Top);

		yield break;
	}
	
	protected override void endAction() {
		Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClick;
	}
	
	public override void onRecvMessage(StateMessage msg) {
	}

	// Menu_Main の OnClick
	private void onClick(int select) {
		switch ((Menu_Main.eBtn)select) {
		case Menu_Main.eBtn.Next:
			action_ = eAction.OK;
			break;
		
		default:
			break;
		}
	}
}
