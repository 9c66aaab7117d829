/*
 * Shows the credit panels and waits for the main menu's Next button, then starts the Quest scene
 * with a full fade. The click handler only writes action_, and the coroutine polls that field once
 * per frame, so the field is the only link between the handler and the loop.
 */
using UnityEngine;
using System.Collections;

public class CreditState_Top : StateBase
{
    private enum eAction
    {
        Idle,
        OK,
    }

    private eAction action_;

    // overrides State:

    protected override IEnumerator stateAction()
    {
        //------------------------------------------------------
        // 静的UI.
        //------------------------------------------------------
        Singleton<StaticUI>.Instance.Setup(StaticUI.Type.CreditTop);
        // The handler is added here and removed after the wait loop, so it is live only while
        // action_ can still change the outcome.
        Singleton<StaticUI>.Instance.MainMenu.OnClick += onClick;

        //------------------------------------------------------
        // ビュー配置.
        //------------------------------------------------------
        Singleton<CreditManager>.Instance.setActivePanel((int)CreditManager.ePanel.Back, true);
        Singleton<CreditManager>.Instance.setActivePanel((int)CreditManager.ePanel.Top, true);

        //------------------------------------------------------
        // アクション.
        //------------------------------------------------------
        action_ = eAction.Idle;
        // Any button other than Next leaves action_ at Idle, so the loop keeps yielding one frame
        // at a time.
        while (action_ == eAction.Idle) {
            yield return null;
        }

        Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClick;

        switch (action_) {
        case eAction.OK:
            SceneBase.startNextScene(SceneBase.eScene.Quest, SceneBase.eFadeType.All);
            break;
        default:break;
        }

        yield break;
    }

    protected override void endAction() {
        // Hides the panels in the reverse of the order stateAction showed them.
        Singleton<CreditManager>.Instance.setActivePanel((int)CreditManager.ePanel.Top, false);
        Singleton<CreditManager>.Instance.setActivePanel((int)CreditManager.ePanel.Back, false);
    }

    public override void onRecvMessage(StateMessage msg) {}

    // Private:

    private void onClick(int select)
    {
        Menu_Main.eBtn btn = (Menu_Main.eBtn)select;
        switch(btn) {
        case Menu_Main.eBtn.Next:
            action_ = eAction.OK;
            break;
        }
    }
}
