/*
 * Drives the entry-screen state for transferring an existing account. It shows the transfer menu,
 * waits for OK or Back, validates the entered name and password, sends a transfer request and
 * moves to the Loading scene on success. Steps are started by passing an eRoutine member's name to
 * runRoutine, and those names match the routine_Start, routine_Wait and routine_Transfer methods.
 * Button clicks reach the routines only through the action_ field.
 */
using UnityEngine;
using System.Collections;


public class UserEntryState_Transfer : StateBase
{
    enum eRoutine
    {
        Start,
        Wait,

        Transfer,
    }
    enum eAction
    {
        Idle,

        OK,
        Back,
    }

    /// <summary>
    /// Set by onClick and polled by routine_Wait; reset to Idle each time waiting starts, so an
    /// earlier click is not replayed.
    /// </summary>
    eAction action_;
    /// <summary>
    /// Set by the network error callback while a transfer request is in flight.
    /// </summary>
    bool bError_;

    public UserEntryState_Transfer() { }

    protected override IEnumerator stateAction()
    {
        runRoutine(eRoutine.Start.ToString());
        yield break;
    }
    protected override void endAction()
    {
        // Hides the panel that routine_Start showed.
        Singleton<UserEntryManager>.Instance.setActivePanel((int)UserEntryManager.ePanel.Multi_UI, false);
    }

    public override void onRecvMessage(StateMessage msg)
    {

    }

    IEnumerator routine_Start()
    {
        Singleton<UserEntryManager>.Instance.setActivePanel((int)UserEntryManager.ePanel.Multi_UI, true);
        Singleton<UserEntryManager>.Instance.Menu_Transfer.setup();
        // Clicks are routed to onClick by assignment, not +=, so this replaces any handler set
        // earlier.
        Singleton<UserEntryManager>.Instance.Menu_Transfer.OnClickCB = onClick;


        // Wait.
        runRoutine(eRoutine.Wait.ToString());
        yield break;
    }
    IEnumerator routine_Wait()
    {
        action_ = eAction.Idle;
        while (action_ == eAction.Idle) { yield return null; }
        switch ((eAction)action_)
        {
            case eAction.OK: runRoutine(eRoutine.Transfer.ToString()); break;
            case eAction.Back: Singleton<UserEntryManager>.Instance.changeState((int)UserEntryManager.eState.EntryChoice); break;
        }
        yield break;
    }
    IEnumerator routine_Transfer()
    {
        string name = string.Empty;
        string pass = string.Empty;
        Singleton<UserEntryManager>.Instance.Menu_Transfer.getInputData(ref name, ref pass);

        // The password must be exactly 8 ASCII letters or digits: "abcd1234" passes, while
        // "abcd123" (7 characters) or "abcd-123" fail. The second pattern also forbids quotes and
        // '='. On failure a dialog is shown and the state returns to waiting.
        if (Libs.isStringNone(pass) ||
            Libs.isStringNone(name) ||
            false == System.Text.RegularExpressions.Regex.IsMatch(pass, "^[a-zA-Z0-9]{8}$") ||
            false == System.Text.RegularExpressions.Regex.IsMatch(pass, "^[^\"'=]+$"))
        {
            yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Check, GP.getMsg(3300003), GP.getMsg(207000), GP.getMsg(300), string.Empty));
            runRoutine(eRoutine.Wait.ToString());
            yield break;
        }

        // The flag is cleared and the error callback hooked before the request, so only errors
        // from this transfer set it; the callback is unhooked once the network reports done.
        bError_ = false;
        Singleton<Main>.Instance.OnNetworkErrorCB += onErrorNetworkCB;

        FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
        yield return StartCoroutine(NetworkUtility.sendTransfer(pass, name));
        FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);

        while (Main.IsDoneNetwork == false)
        {
            yield return 0;
        }
        Singleton<Main>.Instance.OnNetworkErrorCB -= onErrorNetworkCB;

        // Error.
        if (Main.IsLastNetworkErrorStay || bError_)
        {
            // Reached when the last error is marked to stay or the error callback fired; input is
            // awaited again.
            runRoutine(eRoutine.Wait.ToString());
            yield break;
        }
        // Other network errors end the routine with no scene change and no return to waiting.
        if (Main.IsLastNetworkError)
        {
            yield break;
        }

        SceneBase.startNextScene(SceneBase.eScene.Loading, SceneBase.eFadeType.All);
    }

    void onErrorNetworkCB(int error_type, int error_code)
    {
        bError_ = true;
    }

    /// <summary>
    /// Button values other than OK and Back leave action_ unchanged, so routine_Wait keeps waiting.
    /// </summary>
    void onClick(int select)
    {
        switch ((Menu_UserEntryTransfer.eBtn)select)
        {
            case Menu_UserEntryTransfer.eBtn.OK: action_ = eAction.OK; break;
            case Menu_UserEntryTransfer.eBtn.Back: action_ = eAction.Back; break;
        }
    }
}
