/*
 * Drives deck editing as routines chained by name. After loading the owned-card list it picks the
 * leader first, then the deck, then shows a confirm dialog. On OK it sends the edited data for the
 * last selected deck and returns to Main. onClickStatic turns the main menu's OK and NG into End
 * and Cancel, and each edit routine waits until now_act_ leaves Idle. Cancel on the deck step goes
 * back to the leader step, and Cancel on the leader step leaves to Main.
 */
using UnityEngine;
using System.Collections;
using Param.User;

/**
 * @file CardState_EditDeck.cs
 * @brief カードシーンの編集ステートクラス
 **/
public class CardState_EditDeck : StateBase
{
    private enum eAct
    {
        Idle,
        End,
        Copy,
        Cancel,
        MAX,
    }
    
    private enum eRoutine
    {
        Start,
        EditDeck,
        EditLeader,
        EnterCheck,
        Sending,
        Error,
    }

    private eAct now_act_;
    /// <summary>
    /// True when the leader step is reached by cancelling the deck step. It is passed to setMode
    /// and cleared right after.
    /// </summary>
    private bool is_last_cancel_;

    public CardState_EditDeck()
    {
    }

    /// <summary>
    /// The main-menu handler stays attached for the whole state and is removed in endAction.
    /// </summary>
    protected override IEnumerator stateAction()
    {
        Singleton<StaticUI>.Instance.Setup(StaticUI.Type.CardEditDeck);
        Singleton<StaticUI>.Instance.MainMenu.OnClick += onClickStatic;

        runRoutine(eRoutine.Start.ToString());
        while (true)
        {
            yield return null;
        }
    }

    protected override void endAction()
    {
        Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClickStatic;
        Singleton<StaticUI>.Instance.endHaveCards();
        Singleton<CardManager>.Instance.setActivePanel((int)CardManager.ePanelObject.Panel_EditDeck, false);
    }

    private IEnumerator routine_Start()
    {
        FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
        yield return null;
        yield return StartCoroutine(Singleton<StaticUI>.Instance.setupHaveCards());

        Singleton<CardManager>.Instance.setActivePanel((int)CardManager.ePanelObject.Panel_EditDeck, true);
        // Control updates are held off while the connecting fade closes and are switched on a
        // frame later.
        StaticUI.Menu_CardCtrl.IsUpdateOK = false;
        yield return null;
        FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
        yield return null;

        StaticUI.Menu_CardCtrl.IsUpdateOK = true;
        is_last_cancel_ = false;

        runRoutine(eRoutine.EditLeader.ToString());
    }

    private IEnumerator routine_EditLeader()
    {
        Singleton<StaticUI>.Instance.Setup(StaticUI.Type.CardEditLeader);
        // Waits for the editor to enter leader mode before accepting input.
        yield return StartCoroutine(Singleton<CardManager>.Instance.Menu_EditDeck.setMode(
                    Menu_CardEditDeck.eMode.Leader, is_last_cancel_, false));
        is_last_cancel_ = false;
        StaticUI.Menu_CardCtrl.IsUpdateOK = true;

        // Reset before waiting, so a press made during setMode is discarded.
        now_act_ = eAct.Idle;
        while (now_act_ == eAct.Idle)
        {
            yield return null;
        }
        // Control updates are turned off after each choice. Each edit routine turns them back on.
        StaticUI.Menu_CardCtrl.IsUpdateOK = false;

        switch (now_act_)
        {
            case eAct.Cancel:
                // The owned-card list is ended before changing to another state.
                Singleton<StaticUI>.Instance.endHaveCards();
                Singleton<CardManager>.Instance.changeState(CardState.ID.Main);
                break;
            case eAct.End:
                runRoutine(eRoutine.EditDeck.ToString());
                break;
        }
    }

    private IEnumerator routine_EditDeck()
    {
        Singleton<StaticUI>.Instance.Setup(StaticUI.Type.CardEditDeck);
        yield return StartCoroutine(Singleton<CardManager>.Instance.Menu_EditDeck.setMode(
                    Menu_CardEditDeck.eMode.Deck, false, false));
        StaticUI.Menu_CardCtrl.IsUpdateOK = true;

        now_act_ = eAct.Idle;
        while (now_act_ == eAct.Idle)
        {
            yield return null;
        }
        StaticUI.Menu_CardCtrl.IsUpdateOK = false;

        switch (now_act_)
        {
            case eAct.Cancel:
                // Marks the return so the leader step is set up as coming back from a cancel.
                is_last_cancel_ = true;
                runRoutine(eRoutine.EditLeader.ToString());
                break;
            case eAct.End:
                runRoutine(eRoutine.EnterCheck.ToString());
                break;
            case eAct.Copy:
                Singleton<StaticUI>.Instance.endHaveCards();
                // Leaves for the Copy state without sending the edit.
                Singleton<CardManager>.Instance.changeState(CardState.ID.Copy);
                break;
        }
    }

    private IEnumerator routine_EnterCheck()
    {
        yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Choice, GP.getMsg(308),
                                                                                  GP.getMsg(1410000), GP.getMsg(300),
                                                                                  GP.getMsg(301)));
        // OK sends the edit; NG returns to the deck step.
        switch (Singleton<StaticUI>.Instance.DialogResult)
        {
            case StaticUI.eDialogResultType.OK:
                runRoutine(eRoutine.Sending.ToString());
                break;
            case StaticUI.eDialogResultType.NG:
                runRoutine(eRoutine.EditDeck.ToString());
                break;
        }
        yield break;
    }

    private IEnumerator routine_Sending()
    {
        // The edited player parameters are read before the fade and the request.
        User edit_user = Singleton<CardManager>.Instance.Menu_EditDeck.getEditPlayerParameter();

        FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
        FadeSystem.Instance.setFadeConnectingText(1410001);
        yield return null;

        // The deck type value is passed as is, unlike the Copy state, which subtracts one for an
        // array index.
        yield return StartCoroutine(NetworkUtility.sendSetDeckData(
                    (int)Singleton<CardManager>.Instance.LastSelectDeck,
                    edit_user
                    ));

        Singleton<StaticUI>.Instance.endHaveCards();
        yield return null;
        FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
        Singleton<CardManager>.Instance.changeState(CardState.ID.Main);

        yield break;
    }
    
    private IEnumerator routine_Error()
    {
        Singleton<CardManager>.Instance.changeState(CardState.ID.Main);
        yield break;
    }

    /// <summary>
    /// Main-menu OK ends the current step and NG cancels it.
    /// </summary>
    private void onClickStatic(int idx)
    {
        Menu_Main.eBtn btn = (Menu_Main.eBtn)idx;
        
        switch (btn)
        {
            case Menu_Main.eBtn.OK:
                now_act_ = eAct.End;
                break;
            case Menu_Main.eBtn.NG:
                now_act_ = eAct.Cancel;
                break;
        }
    }
}
