/*
 * Runs the item-code entry screen for the item picked on the list. Start shows the input panel for
 * SelectItem and fades in, and Wait polls action_, which is set by the panel's submit callback or
 * the main menu's lobby button. Input checks the typed code, sends it with the item's item_code_id
 * and reports the result in a dialog, then returns to Wait in every case; the lobby button fades
 * back to the item list.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

public class ExCodeState_ItemInput : StateBase
{
    private enum eAction
	{
		Idle,
        OK,
        Back,
    }

    private enum eRoutine
    {
        Start,
        Wait,
        Input,
    }

    private eAction action_;

    // overrides State:

    protected override IEnumerator stateAction()
    {
        runRoutine(eRoutine.Start.ToString());
        yield break;
    }

    /// <summary>
    /// Removes the lobby handler and hides the input panel; the panel callback stays assigned.
    /// </summary>
    protected override void endAction() {
        Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClickMainMenuCB;
        Singleton<ExCodeManager>.Instance.setActivePanel((int)ExCodeManager.ePanel.ItemInput, false);
    }

    public override void onRecvMessage(StateMessage msg) {}

    // Routine:

    private IEnumerator routine_Start()
    {
        //------------------------------------------------------
        // ビュー配置.
        //------------------------------------------------------
        Singleton<ExCodeManager>.Instance.setActivePanel((int)ExCodeManager.ePanel.ItemInput, true);
        // SelectItem comes from the item list click that led to this state.
        Singleton<ExCodeManager>.Instance.Menu_ItemInput.setup(Singleton<ExCodeManager>.Instance.SelectItem);
        Singleton<ExCodeManager>.Instance.Menu_ItemInput.OnClickCB = onClick;

        //------------------------------------------------------
        // 静的UI.
        //------------------------------------------------------
        Singleton<StaticUI>.Instance.MainMenu.OnClick += onClickMainMenuCB;

        // 画面起動.
		yield return StartCoroutine(Singleton<ExCodeManager>.Instance.startState());

        // 入力を受け付ける.
        runRoutine(eRoutine.Wait.ToString());

        yield break;
    }

    private IEnumerator routine_Wait()
    {
        // Reset each time Wait starts, so a click made while a dialog was open does not carry
        // over.
        action_ = eAction.Idle;
        while (action_ == eAction.Idle) {
            yield return null;
        }

        switch (action_) {
        case eAction.OK:
            base.runRoutine(eRoutine.Input.ToString());
            break;
        // Back returns to the item list rather than to Select, and ItemTop then fetches the list
        // again.
        case eAction.Back:
            yield return StartCoroutine(
                Singleton<ExCodeManager>.Instance.changeStateFade((int)ExCodeManager.eState.ItemTop));
            break;
        }
        yield break;
    }

    private IEnumerator routine_Input()
    {
        string itemCode = Singleton<ExCodeManager>.Instance.Menu_ItemInput.getItemCode();
        // Empty input is rejected before item_code_id is read, and no request is sent.
        if (Libs.isStringNone(itemCode)) {
            yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
                StaticUI.eCommonDialogType.Check,
                GP.getMsg(3410002),
                GP.getMsg(3410003),
                string.Empty,
                string.Empty));
            runRoutine(eRoutine.Wait.ToString());
            yield break;
        }

        int item_code_id = Singleton<ExCodeManager>.Instance.SelectItem.item_code_id;

        // 16桁英数字チェック.
        if (Regex.IsMatch(itemCode, @"^[a-zA-Z0-9]{16}$") == false) {
            // Reached unless the code is exactly sixteen ASCII letters or digits:
            // "A1B2C3D4E5F6G7H8" passes, while a fifteen-character code or one containing a space
            // does not.
            yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
                StaticUI.eCommonDialogType.Check,
                GP.getMsg(3410002),
                GP.getMsg(3410005),
                string.Empty,
                string.Empty));
            runRoutine(eRoutine.Wait.ToString());
            yield break;
        }

        // Shown only around the request and hidden before the result is inspected.
        FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);

        //------------------------------------------------------
        // 送信.
        //------------------------------------------------------
        yield return StartCoroutine(Singleton<ExCodeManager>.Instance.sendItemInput(itemCode, item_code_id));

        FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);

        // A null result and a nonzero api_result both show the same message as a malformed code.
        if (Singleton<ExCodeManager>.Instance.ItemInputResult == null) {
            yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
                StaticUI.eCommonDialogType.Check,
                GP.getMsg(3410002),
                GP.getMsg(3410005),
                string.Empty,
                string.Empty));
            runRoutine(eRoutine.Wait.ToString());
            yield break;
        }

        // The status sits one level down here, in result.api_result, unlike the invite reply.
        if (Singleton<ExCodeManager>.Instance.ItemInputResult.result.api_result != 0) {
            yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
                StaticUI.eCommonDialogType.Check,
                GP.getMsg(3410002),
                GP.getMsg(3410005),
                string.Empty,
                string.Empty));
            runRoutine(eRoutine.Wait.ToString());
            yield break;
        }

        // Only a zero api_result reaches the success dialog.
        yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
            StaticUI.eCommonDialogType.Check,
            GP.getMsg(3400000),
            GP.getMsg(3410004),
            string.Empty,
            string.Empty));

        // 扱いが不明確なので戻らず.
        base.runRoutine(eRoutine.Wait.ToString());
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

    private void onClick()
    {
        // The callback carries no button index, so any call to it counts as a submit.
        action_ = eAction.OK;
    }
}
