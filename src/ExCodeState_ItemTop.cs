/*
 * Shows the list of item codes. Start clears any earlier selection, fetches the list behind a
 * connecting indicator, and on success fills the panel, hooks the row callback and fades in. Wait
 * polls action_, which a row click sets after storing the clicked entry in
 * ExCodeManager.SelectItem. It then fades to the input state, or back to Select when the lobby
 * button is pressed.
 */
using UnityEngine;
using System.Collections;

public class ExCodeState_ItemTop : StateBase
{
    private enum eAction
	{
		Idle,
        Back,
        Item,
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
        Singleton<ExCodeManager>.Instance.setActivePanel((int)ExCodeManager.ePanel.ItemTop, false);
    }

    public override void onRecvMessage(StateMessage msg) {}

    // Routine:

    private IEnumerator routine_Start()
    {
        // Cleared so that a selection from an earlier visit is not carried into this one before a
        // row is clicked.
        Singleton<ExCodeManager>.Instance.SelectItem = null;

        FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);

        //------------------------------------------------------
        // アイテムコード一覧を取得.
        //------------------------------------------------------
        yield return StartCoroutine(Singleton<ExCodeManager>.Instance.sendItemCodeList());

        FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);

        // エラーが発生した場合は戻る.
        if (Main.IsLastNetworkError == true || Main.IsLastNetworkErrorStay) {
            // Checked before the panel is shown, so on failure the list never appears and the fade
            // returns to Select.
            yield return StartCoroutine(Singleton<ExCodeManager>.Instance.changeStateFade((int)ExCodeManager.eState.Select));
            yield break;
        }

        //------------------------------------------------------
        // ビュー配置.
        //------------------------------------------------------
        Singleton<ExCodeManager>.Instance.setActivePanel((int)ExCodeManager.ePanel.ItemTop, true);
        // ItemData is null here when the reply failed to parse, because the network flags alone
        // decide the error path.
        Singleton<ExCodeManager>.Instance.Menu_ItemTop.setup(Singleton<ExCodeManager>.Instance.ItemData);
        Singleton<ExCodeManager>.Instance.Menu_ItemTop.OnClickListCB = onClickListCB;

        //------------------------------------------------------
        // 静的UI.
        //------------------------------------------------------
        Singleton<StaticUI>.Instance.MainMenu.OnClick += onClickMainMenuCB;
        Singleton<StaticUI>.Instance.Setup(StaticUI.Type.ExCodeItem);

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
        // The item input state reads SelectItem, which onClickListCB has already set.
        case eAction.Item:
            yield return StartCoroutine(
                Singleton<ExCodeManager>.Instance.changeStateFade((int)ExCodeManager.eState.ItemInput));
            break;
        case eAction.Back:
            yield return StartCoroutine(
                Singleton<ExCodeManager>.Instance.changeStateFade((int)ExCodeManager.eState.Select));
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

    private void onClickListCB(object itemCodeData)
    {
        // The row callback hands over an untyped object, which is cast to ItemCode here. The
        // selection is stored before action_ changes, so it is in place when Wait changes state.
        Param.ExCode.ItemCode itemCode = (Param.ExCode.ItemCode)itemCodeData;
        Singleton<ExCodeManager>.Instance.SelectItem = itemCode;
        action_ = eAction.Item;
    }
}
