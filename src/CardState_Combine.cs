/*
 * Runs the card combine screen as a chain of routines started by name. Start builds the owned-card
 * list and combine panel, Main waits for a button and confirms, Sending posts the combine request,
 * and Production plays the result before looping back to Start. Button callbacks only write act_,
 * which Main polls each frame. The base card id, material ids and the limit levels before and
 * after are kept in fields so Production can use them after the request. The main menu's OK leaves
 * the scene and its NG opens the shared unit popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Param.User;

/**
 * @file CardState_Combine.cs
 * @brief カードシーンの合成ステートクラス
 **/
public class CardState_Combine : CardState_Base
{
    private enum eAction
    {
        Idle,
        OK,
        Cancel,
        UnitPopup,
    }

    /// <summary>
    /// Set by onClick and onClickMain. It is reset to Idle at the start of each Main, so earlier
    /// presses are discarded.
    /// </summary>
    private eAction act_;

    /// <summary>
    /// Base card taken from the panel after the last successful combine and passed to the panel
    /// setup in Start. It stays null until a combine succeeds.
    /// </summary>
    private UserCard last_base_card_;

    private int base_card_id_;
    private List<int> combine_cards_;
    private List<int> combine_card_dataids_;

    /// <summary>
    /// The base card's limit level before the request and the clamped level computed in Main, both
    /// handed to the production.
    /// </summary>
    private int prev_lv_;
    private int new_limit_lv;

    private enum eRoutine
    {
        Start,
        Main,
        Sending,
        Production,
        UnitPopup,
    }

    public CardState_Combine()
    {
    }

    /// <summary>
    /// Starts the Start routine and then idles forever while the routines switch among themselves
    /// through runRoutine.
    /// </summary>
    protected override IEnumerator stateAction()
    {
        runRoutine(eRoutine.Start.ToString());
        while (true)
        {
            yield return null;
        }
    }
    
    /// <summary>
    /// Detaches the main-menu handler and stores the owned-card list's current sort and filter, so
    /// the next Start restores them.
    /// </summary>
    protected override void endAction()
    {
        Singleton<StaticUI>.Instance.MainMenu.OnClick -= onClickMain;
        Singleton<CardManager>.Instance.setActivePanel((int)CardManager.ePanelObject.Panel_CombineMain, false);
        if (StaticUI.Menu_HaveCards != null)
        {
            GP.Instance.localSaveData.setHaveSortID(LocalSaveData.eHave_SortFilterScene.Combine, (int)StaticUI.Menu_HaveCards.Sort);
            GP.Instance.localSaveData.setHaveFilterID(LocalSaveData.eHave_SortFilterScene.Combine, (int)StaticUI.Menu_HaveCards.Filter);
            GP.Instance.localSave();
        }
        Singleton<StaticUI>.Instance.endHaveCards();
    }

    private IEnumerator routine_Start()
    {
        //初回チュートリアル終了までは入力を禁止する
        if (!GP.Instance.localSaveData.isAlreadyOneShotTutorial((int)Tutorial.eOneShot.Combine))
        {
            Input.enable = false;
        }
        // ロード中は遅延フェードにしておく
        Singleton<CardManager>.Instance.IsDelayFadeOn = true;

        Singleton<StaticUI>.Instance.Setup(StaticUI.Type.CardCombine);
        //ロード画面開始
        FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
        yield return null;

        // The saved sort and filter are read as ints and cast to the menu enums.
        int sort = GP.Instance.localSaveData.getHaveSortID(LocalSaveData.eHave_SortFilterScene.Combine);
        int filter = GP.Instance.localSaveData.getHaveFilterID(LocalSaveData.eHave_SortFilterScene.Combine);
        yield return StartCoroutine(Singleton<StaticUI>.Instance.setupHaveCards(
            (Menu_HaveCards.eFilter)filter,
            (Menu_HaveCards.eSort)sort));

        Singleton<StaticUI>.Instance.MainMenu.OnClick += onClickMain;

        Singleton<CardManager>.Instance.setActivePanel((int)CardManager.ePanelObject.Panel_CombineMain, true);
        Singleton<CardManager>.Instance.Menu_CardCombine.OnClickButton = onClick;
        // last_base_card_ preselects the base card when the screen is rebuilt after a combine.
        Singleton<CardManager>.Instance.Menu_CardCombine.setup(GP.Instance.PlayerData, last_base_card_);

        yield return null;
        //ロード画面終了
        FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
        Singleton<CardManager>.Instance.IsDelayFadeOn = false;

        yield return StartCoroutine(Singleton<CardManager>.Instance.startState());

        // 初回チュートリアル
        if (!GP.Instance.localSaveData.isAlreadyOneShotTutorial((int)Tutorial.eOneShot.Combine))
        {
            StaticUI.Menu_CardCtrl.IsUpdateOK = false;
            // Control updates stay off during the one-second wait and the tutorial event. Input,
            // disabled at the top until this tutorial is done, is turned back on just before the
            // event.
            yield return new WaitForSeconds(1f);

            int play_event_id = Singleton<StaticUI>
                .Instance.NaviCharaManager.getTutorialFirstEventID(Tutorial.eOneShot.Combine);
            Input.enable = true; // 自動実行を強制的にでも押すため一瞬入力を受け付けさせる
            yield return Singleton<StaticUI>.Instance.StartCoroutine(
                Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialFirstSceneEvent(play_event_id, Tutorial.eOneShot.Combine));
            StaticUI.Menu_CardCtrl.IsUpdateOK = true;
        }

        runRoutine(eRoutine.Main.ToString());
    }

    private IEnumerator routine_Main()
    {
        act_ = eAction.Idle;
        while (act_ == eAction.Idle)
        {
            yield return null;
        }

        switch (act_)
        {
            case eAction.OK:
                StaticUI.Menu_CardCtrl.IsUpdateOK = false;
                // Index of the next free warning slot. Up to three warnings fill slots 0 to 2 in
                // this order: power-up unit, rare-over unit, limit over 100.
                int now_ctrl_idx = 0;
                bool has_combine_data = Singleton<CardManager>.Instance.Menu_CardCombine.getCombineData(out base_card_id_, out combine_cards_);
                if (has_combine_data)
                {
                    if (Singleton<CardManager>.Instance.isExistsPowerupUnit(combine_cards_))
                    {
                        UserCtrlCodeStore.Instance.setUserCtrlCode(now_ctrl_idx++, GP.getMsg(1700001));
                    }
                    if (Singleton<CardManager>.Instance.isExistsRareOverUnit(combine_cards_))
                    {
                        UserCtrlCodeStore.Instance.setUserCtrlCode(now_ctrl_idx++, GP.getMsg(1700002));
                    }

                    List<UserCard> combins = new List<UserCard>();
                    UserCard base_card = null;

                    foreach (int id in combine_cards_)
                    {
                        combins.Add(GP.Instance.PlayerData.getCard(id));
                    }

                    base_card = GP.Instance.PlayerData.getCard(base_card_id_);

                    // The gain from calcCardCombineUpLV is added to the base card's current limit.
                    // For example, a base at 90 with a gain of 15 gives 105, which adds the
                    // over-100 warning and is then clamped to 100.
                    new_limit_lv = GP.Instance.calcCardCombineUpLV(combins, base_card) + base_card.limit_level;

                    if (new_limit_lv > 100)
                    {
                        UserCtrlCodeStore.Instance.setUserCtrlCode(now_ctrl_idx++, GP.getMsg(1700003));
                    }

                    new_limit_lv = Mathf.Min(100, new_limit_lv);
                }

                // Slots no warning filled are set to empty strings. With only the rare-over
                // warning, slot 0 holds it and slots 1 and 2 are emptied, so no earlier text is
                // left in them.
                for (int i = now_ctrl_idx; i < 3; i++)
                {
                    UserCtrlCodeStore.Instance.setUserCtrlCode(i, string.Empty);
                }

                yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Choice, 
                            GP.getMsg(1700009),
                            GP.getMsg(1700000), 
                            GP.getMsg(1700008),
                            GP.getMsg(301)));
                
                yield return null;

                StaticUI.Menu_CardCtrl.IsUpdateOK = true;
                switch (Singleton<StaticUI>.Instance.DialogResult)
                {
                    case StaticUI.eDialogResultType.OK:
                        // OK goes to Sending only when the panel returned combine data. Otherwise
                        // the confirm is dropped and Main waits again.
                        runRoutine(has_combine_data ? eRoutine.Sending.ToString() : eRoutine.Main.ToString());
                        break;
                    case StaticUI.eDialogResultType.NG:
                        runRoutine(eRoutine.Main.ToString());
                        break;
                }
                break;
            case eAction.UnitPopup:
                runRoutine(eRoutine.UnitPopup.ToString());
                break;
            case eAction.Cancel:
                // Favorite data is sent before leaving the scene.
                yield return StartCoroutine(Singleton<CardManager>.Instance.sendFavoriteData());
                Singleton<CardManager>.Instance.backScene();
                break;
        }
        yield break;
    }

    private IEnumerator routine_Sending()
    {
        // ロード開始
        FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
		FadeSystem.Instance.setFadeConnectingText(2);

        //演出用に元の値を保存しておく
        StaticUI.Menu_CardCtrl.IsUpdateOK = false;
        // Material card data ids and the base card's limit level are read from player data before
        // the request, so the production uses the pre-combine values.
        combine_card_dataids_ = new List<int>();
        foreach (int id in combine_cards_)
        {
            combine_card_dataids_.Add(GP.Instance.PlayerData.getCard(id).card_id);
        }
        prev_lv_ = GP.Instance.PlayerData.getCard(base_card_id_).limit_level;

        yield return StartCoroutine(NetworkUtility.sendCombineUserCard(
            base_card_id_,
            combine_cards_,
            StaticUI.Menu_HaveCards.getEditUser(),
            GP.Instance.getDayArgs()));
        // On a network error the state returns to Main with control updates back on.
        if (Main.IsLastNetworkError || Main.IsLastNetworkErrorStay)
        {
            // ネットワークエラー
            yield return null;
            StaticUI.Menu_CardCtrl.IsUpdateOK = true;
            runRoutine(eRoutine.Main.ToString());
            yield break;
        }

        // Sort and filter are also saved after a successful combine, before the list is closed for
        // the production.
        if (StaticUI.Menu_HaveCards != null)
        {
            GP.Instance.localSaveData.setHaveSortID(LocalSaveData.eHave_SortFilterScene.Combine, (int)StaticUI.Menu_HaveCards.Sort);
            GP.Instance.localSaveData.setHaveFilterID(LocalSaveData.eHave_SortFilterScene.Combine, (int)StaticUI.Menu_HaveCards.Filter);
            GP.Instance.localSave();
        }

        // ロード終了
        FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);

        // Taken from the panel before it is hidden. Production reads its card_id and lv, and the
        // next Start passes it back to setup.
        last_base_card_ = Singleton<CardManager>.Instance.Menu_CardCombine.getBaseUserCard();

        Singleton<CardManager>.Instance.setActivePanel((int)CardManager.ePanelObject.Panel_CombineMain,
                                          /* active = */false,/* force_update = */true);
        runRoutine(eRoutine.Production.ToString());
        yield break;
    }

    private IEnumerator routine_Production()
    {
        // The owned-card list is closed for the production, and Start builds it again afterwards.
        Singleton<StaticUI>.Instance.endHaveCards();
        Singleton<StaticUI>.Instance.Setup(StaticUI.Type.CardCombineProd);

        //合成カード素材数により演出切り替え
        string prodPrefabPath = ResourcesPath.Prefabs.Card.Combine_Prod(combine_cards_.Count);

        // The production prefab is picked by the number of material cards and loaded into the
        // CombiProduct slot each time.
        Singleton<CardManager>.Instance.setPanel((int)CardManager.ePanelObject.Panel_CombiProduct,
                /* obj = */(GameObject)Resources.Load(prodPrefabPath, typeof(GameObject)));
        Singleton<CardManager>.Instance.setActivePanel((int)CardManager.ePanelObject.Panel_CombiProduct, true);

        // Passes the base card's data id and level, the snapshot of material data ids, and the
        // limit level before and after.
        yield return StartCoroutine(Singleton<CardManager>.Instance.Menu_CombineProduct.play(
                    last_base_card_.card_id,
                    combine_card_dataids_.ToArray(),
                    last_base_card_.lv,
                    prev_lv_,
                    new_limit_lv));

        Singleton<CardManager>.Instance.setActivePanel((int)CardManager.ePanelObject.Panel_CombiProduct, false);

        // Start rebuilds the list and panel and preselects last_base_card_.
        runRoutine(eRoutine.Start.ToString());
        yield break;
    }

    private IEnumerator routine_UnitPopup()
    {
        // Main is the routine to resume if the popup is cancelled without leaving.
        yield return StartCoroutine(unitPopup(eRoutine.Main.ToString()));
    }

    /// <summary>
    /// Only the combine panel's OK button sets an action; other buttons are ignored.
    /// </summary>
    private void onClick(int idx)
    {
        Menu_CardCombineMain.eBtn btn = (Menu_CardCombineMain.eBtn)idx;

        switch (btn)
        {
            case Menu_CardCombineMain.eBtn.OK:
                act_ = eAction.OK;
                break;
        }
    }

    /// <summary>
    /// Main-menu OK leaves the scene through Cancel, and NG opens the unit popup.
    /// </summary>
    private void onClickMain(int idx)
    {
        Menu_Main.eBtn btn = (Menu_Main.eBtn)idx;

        switch (btn)
        {
            case Menu_Main.eBtn.OK:
                act_ = eAction.Cancel;
                break;
            case Menu_Main.eBtn.NG:
                act_ = eAction.UnitPopup;
                break;
        }
    }

}
