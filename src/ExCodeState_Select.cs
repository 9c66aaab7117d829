/*
 * Shows the choice between the invite screen and the item code screen, then waits for a pick. The
 * panel's click callback and the main menu's lobby handler each only set action_. Wait polls that
 * field every frame and then fades to InviteTop or ItemTop, or leaves for the Quest scene.
 */
using UnityEngine;
using System.Collections;

public class ExCodeState_Select : StateBase
{
    private enum eAction
	{
		Idle,
        Invite,
        Item,
        Back,
    }

    private enum eRoutine
    {
        Start,
        Wait,
    }

    private eAction action_;

    // overrides State:

    protected override IEnumerator stateAction()
    {
        runRoutine(eRoutine.Start.ToString());
        yield break;
    }

    protected override void endAction() {
        Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClickMainMenuCB;
        Singleton<ExCodeManager>.Instance.setActivePanel((int)ExCodeManager.ePanel.Select, false);
    }

    public override void onRecvMessage(StateMessage msg) {}

    // Routine:

    private IEnumerator routine_Start()
    {
        //------------------------------------------------------
        // ビュー配置.
        //------------------------------------------------------
        Singleton<ExCodeManager>.Instance.setActivePanel((int)ExCodeManager.ePanel.Select, true);

        // Only the callback is assigned; unlike the other screens, this panel gets no setup data.
        Singleton<ExCodeManager>.Instance.Menu_Select.OnClickCB = onClick;

        //------------------------------------------------------
        // 静的UI.
        //------------------------------------------------------
        Singleton<StaticUI>.Instance.MainMenu.OnClick += onClickMainMenuCB;
        // The lobby handler is added before the static UI is set up, and endAction removes it.
        Singleton<StaticUI>.Instance.Setup(StaticUI.Type.ExCodeSelect);

        // 画面起動.
		yield return StartCoroutine(Singleton<ExCodeManager>.Instance.startState());

        // 入力を受け付ける.
        runRoutine(eRoutine.Wait.ToString());

        yield break;
    }

    private IEnumerator routine_Wait()
    {
        // Cleared on entry, so the loop waits for a fresh click.
        action_ = eAction.Idle;
        while (action_ == eAction.Idle) {
            yield return null;
        }

        switch (action_) {
        case eAction.Item:
            yield return StartCoroutine(Singleton<ExCodeManager>.Instance.changeStateFade((int)ExCodeManager.eState.ItemTop));
            break;
        case eAction.Invite:
            yield return StartCoroutine(Singleton<ExCodeManager>.Instance.changeStateFade((int)ExCodeManager.eState.InviteTop));
            break;
        // The lobby button leaves the scene through startNextScene rather than changeStateFade, so
        // no state change or startState follows.
        case eAction.Back:
            // 遷移するだけ.
            SceneBase.startNextScene(SceneBase.eScene.Quest, SceneBase.eFadeType.All);
            break;
        }
        yield break;
    }

    // Private:

    private void onClickMainMenuCB(int idx)
    {
        Menu_Main.eBtn btn = (Menu_Main.eBtn)idx;
        switch(btn) {
        case Menu_Main.eBtn.lobby:
            action_ = eAction.Back;
            break;
        }
    }

    private void onClick(int select)
    {
        // Other button values leave action_ at Idle, so Wait keeps waiting.
        Menu_ExCodeSelect.eBtn btn = (Menu_ExCodeSelect.eBtn)select;
        switch(btn) {
        case Menu_ExCodeSelect.eBtn.Invite:
            action_ = eAction.Invite;
            break;
        case Menu_ExCodeSelect.eBtn.Item:
            action_ = eAction.Item;
            break;
        }
    }
}
