/*
 * Runs the option screen's only state. It shows the OptionTop UI and the option Top panel, then
 * polls each frame until the main menu's Next button sets action_ to OK. It then unhooks its click
 * handler and starts the Quest scene with a full fade. endAction hides the Top panel again.
 */
using UnityEngine;
using System.Collections;

public class OptionState_Top : StateBase {

	private enum eAction {
		Idle,
		OK,
	}
	private eAction action_ = eAction.Idle;



	public OptionState_Top() {
	}
	protected override IEnumerator stateAction() {

		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.OptionTop);
		Singleton<StaticUI>.Instance.MainMenu.OnClick += onClick;

		Singleton<OptionManager>.Instance.setActivePanel((int)OptionManager.ePanel.Top, true);
		Singleton<OptionManager>.Instance.Menu_Top.setup();

		action_ = eAction.Idle;
		while(action_ == eAction.Idle) {
			yield return null;
		}

		Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClick;

		switch(action_) {
		case eAction.OK: SceneBase.startNextScene(SceneBase.eScene.Quest, SceneBase.eFadeType.All); break;
		}
	}

	protected override void endAction() {
		Singleton<OptionManager>.Instance.setActivePanel((int)OptionManager.ePanel.Top, false);
	}

	public override void onRecvMessage (StateMessage msg)
	{
		switch(msg) {
		}
	}


	/// <summary>
	/// Only Next is acted on; any other index leaves action_ Idle, so the wait loop keeps polling.
	/// </summary>
	private void onClick(int select) {
		switch(select) {
		case (int)Menu_Main.eBtn.Next: action_ = eAction.OK; break;
		}
	}

}
