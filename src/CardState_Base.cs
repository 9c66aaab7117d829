/*
 * Adds the unit popup flow shared by card-scene states. unitPopup hooks the main menu while
 * CardManager's popup coroutine runs. Afterwards it either resumes the caller's routine, or sends
 * favorite data and then leaves the scene or moves to the unit popup transition.
 */
using UnityEngine;
using System.Collections;

/*
 * @file CardState_Base.cs
 * @brief カードシーンのステート基底クラス
 **/
public abstract class CardState_Base : StateBase
{
    private enum ePopupAction
    {
        Idle,
        Cancel,
        UnitPopup,
    }

    /// <summary>
    /// Records which main-menu button was pressed while the popup was open. It is reset to Idle on
    /// every unitPopup call.
    /// </summary>
    private ePopupAction popup_action_;

    protected CardState_Base()
    {

    }

    protected IEnumerator unitPopup(string main_routine)
    {
        popup_action_ = ePopupAction.Idle;
        StaticUI.Menu_CardCtrl.IsUpdateOK = false;

        // The handler is attached only while openUnitPopup runs, so main-menu presses outside the
        // popup are not routed here.
        Singleton<StaticUI>.Instance.MainMenu.OnClick += onMainMenu_Popup;
        yield return Singleton<CardManager>.Instance.StartCoroutine(Singleton<CardManager>.Instance.openUnitPopup());
        Singleton<StaticUI>.Instance.MainMenu.OnClick -= onMainMenu_Popup;

        // With a Cancel popup result, no main-menu press (Idle) or an NG press resumes
        // main_routine, and an OK press leaves the scene. Card control updates come back on only
        // on the resume path.
        if (Singleton<StaticUI>.Instance.LastPopupAction == StaticUI.ePopupAction.Cancel)
        {
            switch (popup_action_)
            {
                case ePopupAction.Idle:
                case ePopupAction.UnitPopup:
                    runRoutine(main_routine);
                    StaticUI.Menu_CardCtrl.IsUpdateOK = true;
                    break;
                case ePopupAction.Cancel:
                    yield return StartCoroutine(Singleton<CardManager>.Instance.sendFavoriteData());
                    Singleton<CardManager>.Instance.backScene();
                    break;
            }
        }
        else
        {
            yield return StartCoroutine(Singleton<CardManager>.Instance.sendFavoriteData());
            Singleton<CardManager>.Instance.transitonUnitPopup();
        }
    }

    /// <summary>
    /// OK and NG both close the popup through cancelPopupMenu. The choice is kept in popup_action_
    /// for unitPopup to read.
    /// </summary>
    private void onMainMenu_Popup(int idx)
    {
        Menu_Main.eBtn btn = (Menu_Main.eBtn)idx;

        switch (btn)
        {
            case Menu_Main.eBtn.OK:
                popup_action_ = ePopupAction.Cancel;
                Singleton<StaticUI>.Instance.cancelPopupMenu();
                break;
            case Menu_Main.eBtn.NG: 
                popup_action_ = ePopupAction.UnitPopup;
                Singleton<StaticUI>.Instance.cancelPopupMenu();
                break;
        }
    }

}
