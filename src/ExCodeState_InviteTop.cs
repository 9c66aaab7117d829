/*
 * Drives the invite screen as a chain of routines. Start fetches this player's invite info behind
 * a connecting indicator, shows the panel and fades in; Wait then polls action_ until a button
 * handler sets it. Wait hands off to Copy, which puts the player's own code on the clipboard, or
 * to Invite, which checks the entered friend code and sends it, or it fades back to Select. Copy
 * and every Invite outcome end by starting Wait again, so the screen loops until the lobby button
 * is pressed.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

public class ExCodeState_InviteTop : StateBase
{
    private enum eAction
	{
		Idle,
        CodeCopy,
        Back,
        OK,
    }

    private enum eRoutine
    {
        Start,
        Wait,
        Invite,
        Copy,
    }

    private eAction action_;

    // overrides State:

    protected override IEnumerator stateAction()
    {
        // Each eRoutine name matches the suffix of a routine_ method below, and runRoutine is
        // given that name as a string.
        runRoutine(eRoutine.Start.ToString());
        yield break;
    }

    protected override void endAction() {
        // Removes the main menu handler added in routine_Start and hides the panel; the panel's
        // own OnClickCB stays assigned.
        Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClickMainMenuCB;
        Singleton<ExCodeManager>.Instance.setActivePanel((int)ExCodeManager.ePanel.InviteTop, false);
    }

    public override void onRecvMessage(StateMessage msg) {}

    // Routine:

    private IEnumerator routine_Start()
    {
        FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);

        //------------------------------------------------------
        // 招待情報を取得.
        //------------------------------------------------------
        yield return StartCoroutine(Singleton<ExCodeManager>.Instance.sendInvitedInfo());

        FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);

        // エラーが発生した場合は戻る.
        if (Main.IsLastNetworkError == true || Main.IsLastNetworkErrorStay) {
            // On a network error the invite panel is never shown, and the fade takes the scene
            // back to Select.
            yield return StartCoroutine(Singleton<ExCodeManager>.Instance.changeStateFade((int)ExCodeManager.eState.Select));
            yield break;
        }

        //------------------------------------------------------
        // ビュー配置.
        //------------------------------------------------------
        Singleton<ExCodeManager>.Instance.setActivePanel((int)ExCodeManager.ePanel.InviteTop, true);
        // InvitedInfo can still be null here if the reply parsed to no entries, because the error
        // check only looks at the network flags.
        Singleton<ExCodeManager>.Instance.Menu_InviteTop.setup(Singleton<ExCodeManager>.Instance.InvitedInfo);
        Singleton<ExCodeManager>.Instance.Menu_InviteTop.OnClickCB = onClick;

        //------------------------------------------------------
        // 静的UI.
        //------------------------------------------------------
        Singleton<StaticUI>.Instance.MainMenu.OnClick += onClickMainMenuCB;
        Singleton<StaticUI>.Instance.Setup(StaticUI.Type.ExCodeInvite);

        // 画面起動.
		yield return StartCoroutine(Singleton<ExCodeManager>.Instance.startState());

        // 入力を受け付ける.
        runRoutine(eRoutine.Wait.ToString());

        yield break;
    }

    private IEnumerator routine_Wait()
    {
        action_ = eAction.Idle;
        while (action_ == eAction.Idle) {
            yield return null;
        }

        switch (action_) {
        case eAction.CodeCopy:
            base.runRoutine(eRoutine.Copy.ToString());
            break;
        case eAction.OK:
            base.runRoutine(eRoutine.Invite.ToString());
            break;
        case eAction.Back:
            // Back fades to Select and does not restart Wait, which ends this state's routine
            // loop.
            yield return StartCoroutine(
                Singleton<ExCodeManager>.Instance.changeStateFade((int)ExCodeManager.eState.Select));
            break;
        }
        yield break;
    }

    private IEnumerator routine_Copy()
    {
        // Copies the code the panel shows as the player's own, then confirms it with a one-button
        // dialog before going back to Wait.
        UtilityPlugin.copyClipboard(Singleton<ExCodeManager>.Instance.Menu_InviteTop.getMyCode());
        yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
            StaticUI.eCommonDialogType.Check,
            GP.getMsg(3400000),
            GP.getMsg(3400004),
            GP.getMsg(300),
            string.Empty));

        runRoutine(eRoutine.Wait.ToString());
        yield break;
    }

    private IEnumerator routine_Invite()
    {
        string code = Singleton<ExCodeManager>.Instance.Menu_InviteTop.getCode();

        // An empty code gets its own message and never reaches the format check or the server.
        if (Libs.isStringNone(code)) {
            yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
                StaticUI.eCommonDialogType.Check,
                GP.getMsg(3410002),
                GP.getMsg(3400003),
                GP.getMsg(300),
                string.Empty));
            runRoutine(eRoutine.Wait.ToString());
            yield break;
        }

        // 8文字チェック.
        if (Regex.IsMatch(code, @"^[a-zA-Z0-9]{8}$") == false) {
            // Reached when the code is not exactly eight ASCII letters or digits: "ab12CD34"
            // passes, while "ab12CD3" (seven characters) or "ab12-D34" (a hyphen) end up here.
            yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
                StaticUI.eCommonDialogType.Check,
                GP.getMsg(3410002),
                GP.getMsg(3400002),
                GP.getMsg(300),
                string.Empty));
            runRoutine(eRoutine.Wait.ToString());
            yield break;
        }

        // The connecting indicator covers only the request and is hidden before any result dialog
        // opens.
        FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);

        //------------------------------------------------------
        // 送信.
        //------------------------------------------------------
        yield return StartCoroutine(Singleton<ExCodeManager>.Instance.sendInvite(code));

        FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);

        // sendInvite clears InviteResult before the request, so null here means the reply gave no
        // entries.
        if (Singleton<ExCodeManager>.Instance.InviteResult == null) {
            yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
                StaticUI.eCommonDialogType.Check,
                GP.getMsg(3410002),
                GP.getMsg(3400002),
                GP.getMsg(300),
                string.Empty));
            runRoutine(eRoutine.Wait.ToString());
            yield break;
        }

        // A parsed reply with a nonzero api_result gets the same message as a badly formatted
        // code.
        if (Singleton<ExCodeManager>.Instance.InviteResult.api_result != 0) {
            yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
                StaticUI.eCommonDialogType.Check,
                GP.getMsg(3410002),
                GP.getMsg(3400002),
                GP.getMsg(300),
                string.Empty));
            runRoutine(eRoutine.Wait.ToString());
            yield break;
        }

        // Only a zero api_result reaches this call, which updates the panel before the success
        // dialog opens.
        Singleton<ExCodeManager>.Instance.Menu_InviteTop.invited();

        yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(
            StaticUI.eCommonDialogType.Check,
            GP.getMsg(3400000),
            GP.getMsg(3400001),
            GP.getMsg(300),
            string.Empty));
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

    private void onClick(int select)
    {
        // This panel's click values are read through Menu_ExCodeSelect.eBtn: the Invite value
        // copies the player's code, and the Item value sends the entered one.
        Menu_ExCodeSelect.eBtn btn = (Menu_ExCodeSelect.eBtn)select;
        switch(btn) {
        case Menu_ExCodeSelect.eBtn.Invite:
            action_ = eAction.CodeCopy;
            break;
        case Menu_ExCodeSelect.eBtn.Item:
            action_ = eAction.OK;
            break;
        }
    }
}
