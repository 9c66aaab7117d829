/*
 * Shows the deck copy dialog for the last selected deck and waits for the dialog's close or copy
 * callback. On copy it sends a request copying that deck into the chosen deck, records the target
 * in CardManager.LastCopyDeck, and returns to the Main state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Param.Common;
using Param.User;

/**
 * @file CardState_Copy.cs
 * @brief カードシーンのコピーステートクラス
 **/
public class CardState_Copy : StateBase
{
    private enum eAction
    {
        Idle,
        OK,
        Cancel,
        Copy,
    }

    private eAction act_;
    /// <summary>
    /// Target deck from onClickCopy, Invalid until a copy button is pressed.
    /// </summary>
    private eDeckType copyDeck_;

    public CardState_Copy()
    {
    }

    protected override IEnumerator stateAction()
    {
        yield return null;

        Singleton<CardManager>.Instance.setActivePanel((int)CardManager.ePanelObject.Panel_Copy, true);
        Singleton<CardManager>.Instance.Menu_CopyDialog.setup(GP.Instance.PlayerData,Singleton<CardManager>.Instance.LastSelectDeck);
        Singleton<CardManager>.Instance.Menu_CopyDialog.OnClickCB = onClickDialog;
        Singleton<CardManager>.Instance.Menu_CopyDialog.OnClickCopyCB = onClickCopy;

        // Both callbacks only set fields. They are reset here after the callbacks are bound, and
        // the loop below polls act_ each frame.
        act_ = eAction.Idle;
        copyDeck_ = eDeckType.Invalid;
        while (act_ == eAction.Idle)
        {
            yield return null;
        }

        switch (act_)
        {
            case eAction.OK:
            case eAction.Cancel:
                Singleton<CardManager>.Instance.changeState(CardState.ID.Main);
                yield break;
            case eAction.Copy:
                //コピーの実行
                User user = GP.Instance.PlayerData;

                // ロード開始
                FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
				FadeSystem.Instance.setFadeConnectingText(2);

                // Each deck type value minus one is used as the user_deck index, so a value of 1
                // maps to user_deck[0]. The request copies from LastSelectDeck into copyDeck_.
                yield return StartCoroutine(NetworkUtility.sendCopyDeckData(
		                user.user_deck[(int)Singleton<CardManager>.Instance.LastSelectDeck - 1].user_deck_id,
		                user.user_deck[(int)copyDeck_ - 1].user_deck_id,
                        GP.Instance.PlayerData
		        ));

                // ロード終了
                FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
                Singleton<CardManager>.Instance.LastCopyDeck = copyDeck_;
                Singleton<CardManager>.Instance.changeState(CardState.ID.Main);
                yield break;
        }
    }

    private List<int> getCopyDisableDeckIdxList()
    {
        return null;
    }

    protected override void endAction()
    {
        Singleton<CardManager>.Instance.setActivePanel((int)CardManager.ePanelObject.Panel_Copy, false);
    }

    /// <summary>
    /// Sets the action before the target, but the coroutine reads both only on its next frame.
    /// </summary>
    private void onClickCopy(int deckType)
    {
        act_ = eAction.Copy;
        // コピーの実行
        copyDeck_ = (eDeckType)deckType;
    }

    /// <summary>
    /// Only the Close button is handled; it returns to Main without copying.
    /// </summary>
    private void onClickDialog(int idx)
    {
        Menu_CardCopyDialog.eBtn btn = (Menu_CardCopyDialog.eBtn)idx;
        switch (btn)
        {
            case Menu_CardCopyDialog.eBtn.Close:
                act_ = eAction.Cancel;
                break;
        }
    }
}
