/*
 * Drives the human player's turn in a battle as a chain of coroutine routines that hand control to
 * each other by passing an eRoutine member name as a string to runRoutine. execute starts the
 * Start routine and then only polls is_next_turn_, which routine_Attack sets once the attack has
 * been stored in BattleManager.ActParam. MainWait is the hub: it enables input, hooks onMenuButton
 * and onTapCard, and waits until those callbacks, a timeout or a forced attack write now_act_.
 * Skill, PlayerSkill, LogBoard and Cancel all lead back to MainWait. Along the way, tutorial
 * sub-steps read from BattleManager add scripted events, pointers and input locks, and end()
 * undoes the UI and tutorial state before the next turn.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Tutorial;


//==============================================================================
/**
BB[VÌ»ì¬

â{P±C
*/
public class BattleCtrl_Player : BattleCtrlBase
{
    /// <summary>
    /// Member names match the routine_ methods in this class and are passed to runRoutine as
    /// strings, so keep the two sets of names in step.
    /// </summary>
    private enum eRoutine
    {
        Start = 0,  // ^[ÌX^[gð´¢
        MainWait,   // CÌðùÔ
        Attack,     // U­
        Skill,      // Xgð¢Ä¢é
        PlayerSkill,// @â`æX^éXgð¢Ä¢é
        LogBoard,   // OÄ¢é
    }

    /// <summary>
    /// Requests that end a wait loop: the callbacks, the timeout and the forced-attack path write
    /// one of these into now_act_, and MainWait or Skill then acts on it.
    /// </summary>
    private enum eAction
    {
        /// <summary>
        /// Idle means nothing has been requested yet; both wait loops keep polling while now_act_
        /// holds it.
        /// </summary>
        Idle = 0,
        Attack,
        Cancel,
        Skill,
        LogBoard,   // O\¦
        PlayerSkill,// @â`æX^é\¦
        MAX
    }

    /// <summary>
    /// Shared by routine_MainWait and routine_Skill. Each resets it to Idle before waiting and
    /// copies then clears it afterwards, so a request written by any callback while either loop
    /// waits ends that wait.
    /// </summary>
    private eAction now_act_ = eAction.Idle;

    /// <summary>
    /// ^[I¹Ö
    /// </summary>
    private bool is_next_turn_ = false;

    /// <summary>
    /// ÅãÉßðX2²Hµ½ÅÌJ[hî
    /// </summary>
    private Menu_BattleMain.CardParam last_tap_card_ = null;

    /// <summary>
    /// Set once tutorialStart has run, so its scripted sequence is not replayed on every return to
    /// MainWait; end() clears it for the next turn.
    /// </summary>
    private bool is_now_tutorial_end_ = false;
    /// <summary>
    /// Result of the skip prompt in tutorial sub-step 25: 0 while waiting, 1 for skip, 2 to
    /// continue the tutorial; onClickSkip writes the non-zero values.
    /// </summary>
    private int tutorial_select_ = 0;
    /// <summary>
    /// The two tutorial overlay objects built by setFieldTutorialMenu; MainWait shows them only
    /// while the Attack button is disabled, and end() drops the reference.
    /// </summary>
    private GameObject[] tutorial_field_menus_ = null;

    /// <summary>
    /// Fallback field numbers that selectForceNumbers uses when there is no hit log.
    /// </summary>
    private readonly int[] DefaultNumber = { 1, 2, 3 };
    
    //^OÉxpÌîñt¹
    private static Dictionary<string, int> asf  = null;

    /// <summary>
    /// IðIí
    /// </summary>
    protected override void end()
    {
        // JACuïðUÖ~
        Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(false);
        // Undoes what MainWait and the tutorial steps switch on, so the next turn starts with
        // input off, no callbacks hooked and no restriction flags left over.
        Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldStickEnable(false);
        Singleton<BattleManager>.Instance.IsUpdateMainMenu = false;
        Singleton<BattleManager>.Instance.IsCountTime = false;
        // Removing the handler pairs with the += in routine_MainWait; TapCardCB is a single
        // assignment, so setting it to null is enough.
        Singleton<BattleManager>.Instance.Menu_BattleMain.OnButtonCB -= onMenuButton;
        Singleton<BattleManager>.Instance.Menu_BattleMain.TapCardCB = null;
        Singleton<BattleManager>.Instance.Menu_BattleMain.IsFieldNG = false;
        Singleton<BattleManager>.Instance.Menu_BattleMain.IsSummonNG = false;
        Singleton<BattleManager>.Instance.Menu_BattleMain.IsSkillNG = false;
        Singleton<BattleManager>.Instance.Menu_BattleMain.IsFieldCancelNG = false;
        Singleton<StaticUI>.Instance.NaviChara.IsNotCloseChara = false;
        Singleton<BattleManager>.Instance.Menu_BattleMain.clearNumberEnableOnly();
        // \¦NAetØè
        //  RMX\¦ðú»(óónã)
        tutorial_field_menus_ = null;
        // Resetting is_next_turn_ lets the next execute call wait again; left true, its loop would
        // end at once.
        is_next_turn_ = false;
        now_act_ = eAction.Idle;

        // Panel 8 is the one routine_Skill turns on for the skill dialog.
        Singleton<BattleManager>.Instance.setActivePanel(8, false);
        Singleton<BattleManager>.Instance.Menu_BattleMain.setCardScaleEnable(false);

        // PvPÌÛÉÎßÌUßIÂÇ
        if (BattleManager.isPvP())
        {
            // PvP battles call EndBattleUpdate here, as routine_Attack does after routine_Start's
            // StartBattleUpdateAttack.
            Singleton<MatchingSystem>.Instance.EndBattleUpdate();
        }

        TutorialManager.clearTutorialMenu();
        // Clearing this lets tutorialStart play the scripted sequence for the next turn's
        // sub-step.
        is_now_tutorial_end_ = false;
    }

    /// <summary>
    /// Returns only after routine_Attack sets is_next_turn_; a game end found in MainWait calls
    /// end() and changes the battle state without setting it.
    /// </summary>
    protected override IEnumerator execute()
    {
        runRoutine(eRoutine.Start.ToString());

        while (!is_next_turn_)
        {
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// JðúOÉviC[ÈLÅ ( fbLÁèAfBtF[Yà­ )
    /// </summary>
    public override IEnumerator removeCards(List<BattleCard.Info> cards)
    {
        // Xv[
        yield return StartCoroutine(base.removeCards(cards));
        // Runs the base removal to completion first, then BattleManager.deleteCards on the same
        // list.
        yield return StartCoroutine(Singleton<BattleManager>.Instance.deleteCards(cards));
    }


    /// <summary>
    /// Adds nothing to the base turn start; it only waits for the base coroutine to finish.
    /// </summary>
    public override IEnumerator turnStart()
    {
        yield return StartCoroutine(base.turnStart());
    }

    /// <summary>
    /// S¢Wu±ÌltÉZbgµ½çf[^æéð»èµ
    /// qbgµ½ltðIísÆAçµð»èµ
    /// qbgµ½ltðIísÆAeÔ
    /// </summary>
    private IEnumerator selectForceNumbers(BattleManager.BattleHitLog log)
    {
        // Picks up to three field numbers for an attack the player did not set up and moves cards
        // onto them. With no log it falls back to DefaultNumber, so 1, 2 and 3 are the default
        // targets.
        if(log==null)
        {
            log = new BattleManager.BattleHitLog();
            log.numbers = new List<int>();
            for(int i = 0; i < DefaultNumber.Length; ++i)
            {
                log.numbers.Add(DefaultNumber[i]);
            }
        }

        // Input that could move cards or fire player skills is switched off before cards are
        // placed automatically.
        Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(false);
        Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldStickEnable(false);
        Singleton<BattleManager>.Instance.Menu_BattleMain.setButtonEnable(false, Menu_BattleMain.eBtn.PlayerSkill_01);
        Singleton<BattleManager>.Instance.Menu_BattleMain.setButtonEnable(false, Menu_BattleMain.eBtn.PlayerSkill_02);

        List<int> numbers = new List<int>();

        // jªêb½ðæ­Ü·
        List<Menu_BattleMain.CardParam> fields = Singleton<BattleManager>.Instance.Menu_BattleMain.getFieldCardParams();
        // Numbers that already hold a field card go first, so cards the player placed stay where
        // they are.
        for( int i=0; i<fields.Count; i++ )
        {
            numbers.Add( fields[i].now_stick_field_number );
        }

        int start = numbers.Count;

        // Tops the list up from the log in log order, skipping duplicates, until three numbers are
        // listed. Example: field cards on 4 and 7 and log numbers [7, 2, 5] give [4, 7, 2]; 7 is
        // skipped as a duplicate and 5 is never reached.
        for( int i=0; i < log.numbers.Count; i++ )
        {
            // RÜÅ·
            if( numbers.Count >= 3 )
            {
                break;
            }

            // OÌL^©çè³©·¶Ü­Z¿·ç
            if( !numbers.Contains( log.numbers[i] ) )
            {
                numbers.Add( log.numbers[i] );
            }
        }

        // For each listed number without a field card, the weakest card is moved there; if
        // getWeakestCardInfo returns a card already on the field, nothing is moved and that number
        // stays empty.
        for (int i = 0; i < numbers.Count; ++i)
        {
            int number = numbers[i];
            // üÉJ[hªèÜ·A³·©çÑ·
            if (Singleton<BattleManager>.Instance.Menu_BattleMain.isExsitsFieldCard(number))
            {
                continue;
            }
            //  CÉ_¬ÈJðÍ·
            BattleCard.Info info = Singleton<BattleManager>.Instance.Menu_BattleMain.getWeakestCardInfo();
            if (!Singleton<BattleManager>.Instance.Menu_BattleMain.isFieldCard(info))
            {
                Singleton<BattleManager>.Instance.Menu_BattleMain.moveCardField(info, number);
            }

        }

        //Æè¸Â^CÅ¨èÜ·
        while (Singleton<BattleManager>.Instance.Menu_BattleMain.isMovingCard())
        {
            yield return null;
        }
    }

    /// <summary>
    /// É®ßêûÅº®ÉÎßÆ¤JðIÎéÖpÌÖ
    /// </summary>
    private IEnumerator selectAutoNumbers()
    {
        // Takes the log from getLastLog(1) and lets selectForceNumbers fill in the rest; a null
        // log falls back to the default numbers.
        BattleManager.BattleHitLog log = Chara.getLastLog(1);
        yield return StartCoroutine(selectForceNumbers(log));
    }


    /// <summary>
    /// UÌs®pSKILL( ³fBÆ Í_[AEFCgÌé ) Ì·
    /// </summary>
    private IEnumerator playStartTurnSkill()
    {
        // XLpÉÝèÌÊîÉ  I  ( óüüÈÌÅ·ª, ²{JÌÖª² ]Ü·ñ )
        Singleton<BattleManager>.Instance.NowFieldCard = new List<BattleCard>();
        // NowFieldCard is rebuilt from every card slot that holds a card, so the StartTurn skill
        // phase sees the current board rather than an older list.
        foreach(Menu_BattleMain.CardParam itr in Singleton<BattleManager>.Instance.Menu_BattleMain.CardParams.Values)
        {
            if(itr.card_point.card != null)
            {
                Singleton<BattleManager>.Instance.NowFieldCard.Add(itr.card_point.card);
            }
        }
        // Waits for the StartTurn skill phase to finish before the timer and input are switched
        // on.
        yield return StartCoroutine(BattleSkillManager.updateSkill(Param.Common.eSkillPhase.StartTurn, false));
    }

    // ] E® I¹

    #region _11_21_Routine

    /// <summary>
    /// ÅJnÛÌü^
    /// OÌBìÆªüð³¹éK^Ì
    /// </summary>
    private IEnumerator routine_Start()
    {
        // UÌs®pSKILL
        yield return StartCoroutine(playStartTurnSkill());

        // IsCountTime is switched on only for PvP and ghost battles.
        bool is_pvp = BattleManager.isPvP();
        bool is_ghost = BattleManager.isGhost();

        if (is_pvp || is_ghost)
        {
            Singleton<BattleManager>.Instance.IsCountTime = true;
        }

        if (is_pvp)
        {
            // PvP starts the attack update here; routine_Attack and end() call EndBattleUpdate.
            Singleton<MatchingSystem>.Instance.StartBattleUpdateAttack();
        }

        // OüÝªJ¢ÄéÈçü
        if (Singleton<BattleManager>.Instance.Menu_BattleMain.IsOpenLogBoard)
        {
            // If the log board is still open, the turn resumes in LogBoard, which goes to MainWait
            // once the board closes.
            runRoutine(eRoutine.LogBoard.ToString());
        }
        else
        {
            runRoutine(eRoutine.MainWait.ToString());
        }
    }

    /// <summary>
    /// CC{^öÂÆ¤Aui_[sÌÍIðÐÜÅÙÚÈIÍµÈjÌûÖÌ
    /// </summary>
    private IEnumerator routine_MainWait()
    {
        // BéµÉàµêÈ¢Ì
        bool is_pvp = BattleManager.isPvP();
        // The timer is switched on again here because the skill path turns it off in
        // useActionSkill and comes back through this routine.
        bool is_ghost = BattleManager.isGhost();

        if (is_pvp || is_ghost)
        {
            Singleton<BattleManager>.Instance.IsCountTime = true;
        }

        Singleton<BattleManager>.Instance.IsUpdateMainMenu = true;
        Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(true);
        Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldStickEnable(true);
        // Hooks the menu and card-tap callbacks that write now_act_; end() and routine_Attack
        // unhook them.
        Singleton<BattleManager>.Instance.Menu_BattleMain.OnButtonCB += onMenuButton;
        Singleton<BattleManager>.Instance.Menu_BattleMain.TapCardCB = onTapCard;

        // `[gJn
        yield return StartCoroutine(tutorialStart());
        // setFieldTutorialMenu runs after the tutorial intro, so its pointers match the flags the
        // intro has just set.
        setFieldTutorialMenu();
        now_act_ = eAction.Idle;
        // Polls once per frame until a request arrives, checking in priority order: forced attack,
        // timeout, then game end and tutorial upkeep.
        while (now_act_ == eAction.Idle)
        {
            // A forced attack flagged on BattleManager is taken once: the flag is cleared, cards
            // are placed from ImmediatelyFastAttackLog with input off, and the attack follows.
            if(Singleton<BattleManager>.Instance.IsImmediatelyFastAttackPlayer)
            {
                Singleton<BattleManager>.Instance.IsImmediatelyFastAttackPlayer = false;
                Input.enable = false;
                yield return StartCoroutine(selectForceNumbers(Singleton<BattleManager>.Instance.ImmediatelyFastAttackLog));
                Input.enable = true;
                now_act_ = eAction.Attack;
            }
            // ÔøÆÈÁ½çü®¦ 
            else if(Chara.NowTime<=0)
            {
                // When the timer has run out, cards are placed from the last log and the turn
                // attacks without waiting for the player; input is blocked while the cards move.
                Input.enable = false;
                yield return StartCoroutine(selectAutoNumbers());
                Input.enable = true;
                now_act_ = eAction.Attack;
            }
            else
            {
                // Game end is checked only when no skill is playing and no action is running, so a
                // result is not shown in the middle of an effect.
                if (!BattleSkillManager.IsNowPlayingSkill && !Singleton<BattleManager>.Instance.IsNowAction)
                {
                    BattleManager.eEndCode end_code = Singleton<BattleManager>.Instance.getGameEndCode();
                    if (end_code != BattleManager.eEndCode.None)
                    {
                        // I¹
                        end();
                        // PvPÌÛÉÜÌÅÓåÁ½f[^ðUé
                        if (BattleManager.isPvP())
                        {
                            // UßIÂÇ 
                            Singleton<MatchingSystem>.Instance.EndBattleUpdate();
                            // ActParam may still be null if no attack has been made, so it is
                            // created before being filled for the final PvP update.
                            if (Singleton<BattleManager>.Instance.ActParam == null)
                            {
                                Singleton<BattleManager>.Instance.ActParam = new BattleManager.ActionParam();
                            }
                            Singleton<BattleManager>.Instance.ActParam.attacker = this; // U
                            Singleton<BattleManager>.Instance.ActParam.receiver = Singleton<BattleManager>.Instance.getRecever(Singleton<BattleManager>.Instance.ActParam.attacker);   // ó¯
                            Singleton<BattleManager>.Instance.ActParam.field_data = new List<BattleManager.ActionParam.FieldParam>();   // ±êÜÅðú»
                            // Fills exactly three entries from the first three hand cards, with
                            // number and order both set to the index; now_hand_card must hold at
                            // least three cards or the index goes out of range.
                            for(int i = 0; i < 3; ++i)
                            {
                                // L^ÌìÉ3ñàµ½æèÈ ??3úªð¬¬
                                BattleManager.ActionParam.FieldParam param = new BattleManager.ActionParam.FieldParam();
                                param.card = Chara.Deck.now_hand_card[i];
                                param.number = i;
                                param.order = i;
                                Singleton<BattleManager>.Instance.ActParam.field_data.Add(param);
                            }
                            // createNowBattleUpdataData can return null, in which case no update
                            // is sent.
                            Param.Matching.BattleUpdateData update_data = Singleton<BattleManager>.Instance.createNowBattleUpdataData(this);
                            if(null != update_data)
                            {
                                yield return StartCoroutine(Singleton<MatchingSystem>.Instance.SendBattleUpdateData(update_data));
                            }
                        }

                        // Only Win and Lose leave the routine; any other end code falls out of the
                        // switch and the loop keeps polling.
                        switch (end_code)
                        {
                            case BattleManager.eEndCode.Win:
                                // LL^
                                BattlePlayer player = Singleton<BattleManager>.Instance.Player;
                                // On a win, the last entry of skill_recode is kept as
                                // last_brow_skill, but only when the record exists and is not
                                // empty.
                                if (null != player.Recode && null != player.Recode.skill_recode && player.Recode.skill_recode.Count > 0)
                                {
                                    player.Recode.last_brow_skill = player.Recode.skill_recode[player.Recode.skill_recode.Count - 1];
                                }
                                // æ¾
                                Singleton<BattleManager>.Instance.changeState(BattleManager.eState.ResultWin);
                                yield break;
                            case BattleManager.eEndCode.Lose:
                                // LL^
                                // æ¾
                                Singleton<BattleManager>.Instance.changeState(BattleManager.eState.ResultLose);
                                yield break;
                        }
                    }
                    else
                    {
                        // `[gu±ÌÌðJp
                        int[] select_numbers = null;
                        // In sub-steps 25, 26 and 28 the player is walked through placing cards on
                        // fixed field numbers; this runs every frame until all three are placed.
                        switch (BattleManager.getTutorialSubStep())
                        {
                            case 25:
                                select_numbers = new int[] { 1, 5, 9 };
                                tutorial_selectOnlyNumberFlow(select_numbers);
                                break;
                            case 26:
                                select_numbers = new int[] { 3, 4, 8 };
                                tutorial_selectOnlyNumberFlow(select_numbers);
                                break;
                            case 28:
                                select_numbers = new int[] { 6, 8, 2 };
                                tutorial_selectOnlyNumberFlow(select_numbers);
                                break;
                        }

                        // Ô\¦emFÌ
                        if (tutorial_field_menus_ != null)
                        {
                            foreach (GameObject tutorial_menu_itr in tutorial_field_menus_)
                            {
                                if (tutorial_menu_itr != null)
                                {
                                    bool is_prev_active = Libs.GetActive(tutorial_menu_itr);
                                    bool is_now_active = !Singleton<BattleManager>.Instance.Menu_BattleMain.isButtonEnable(Menu_BattleMain.eBtn.Attack);
                                    
                                    // Only changes are applied, so the animation starts on the
                                    // frame an overlay turns on and not on every frame.
                                    if (is_now_active != is_prev_active)
                                    {
                                        Libs.SetActive(tutorial_menu_itr, is_now_active);

                                        if (is_now_active)
                                        {
                                            Tutorial.TutorialManager.TutorialMenuAnimStart();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                
                // Only this branch yields; the two forced paths set now_act_ and leave the loop on
                // the same frame.
                yield return null;
            }
        }

        // now_act_ is copied and cleared before dispatch, so the next routine's wait loop does not
        // see a stale request.
        eAction act = now_act_;
        now_act_ = eAction.Idle;
        switch (act)
        {
            // Attack stops drag, field input and the timer before routine_Attack reads the field.
            case eAction.Attack:
                Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(false);
                Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldStickEnable(false);
                Singleton<BattleManager>.Instance.IsCountTime = false;
                runRoutine(eRoutine.Attack.ToString());
                break;
            case eAction.Cancel:
                // Cancel calls cancelCardOne and starts a fresh MainWait.
                Singleton<BattleManager>.Instance.Menu_BattleMain.cancelCardOne();
                runRoutine(eRoutine.MainWait.ToString());
                break;
            case eAction.LogBoard:
                runRoutine(eRoutine.LogBoard.ToString());
                break;
            case eAction.Skill:
                // Skill waits one frame before starting the dialog routine.
                yield return null;
                runRoutine(eRoutine.Skill.ToString());
                break;
            case eAction.PlayerSkill:
                runRoutine(eRoutine.PlayerSkill.ToString());
                break;
        }
    }

    /// <summary>
    /// U«
    /// </summary>
    private IEnumerator routine_Attack()
    {
        // Kâ`[gnÌU¬ÊÅÍëÕÌô¨ÈtB[hÉ·éÆ
        // ÆÅ·!!!
        // ÆÌ½ßÉQÆµÄ¢é_u      ôæ­Ì[
        TutorialManager.clearTutorialMenu();
        // Attacking in sub-step 25 or 26 moves the tutorial on to the next step; other steps are
        // left as they are.
        switch( BattleManager.getTutorialSubStep() )
        {
            case 25:
                Tutorial.TutorialManager.setSubStep(26);
                break;
            case 26:
                Tutorial.TutorialManager.setSubStep(27);
                break;
        }

        // PvPÌÛÉÎßÌUßIÂÇ
        if(BattleManager.isPvP())
        {
            Singleton<MatchingSystem>.Instance.EndBattleUpdate();
        }

        // ÀÌPmmC
        Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(false);
        // Same teardown as in end() for input and callbacks, so no tap can change the field while
        // it is being read.
        Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldStickEnable(false);
        Singleton<BattleManager>.Instance.IsUpdateMainMenu = false;
        Singleton<BattleManager>.Instance.IsCountTime = false;
        Singleton<BattleManager>.Instance.Menu_BattleMain.OnButtonCB -= onMenuButton;
        Singleton<BattleManager>.Instance.Menu_BattleMain.TapCardCB = null;

        yield return null;

        // «CÉí¯,etB[h ÆÆÉÏ¥é¯Çåá¤Æ±ë«CÉÇÆ©·é
        // i[ÅªÁ½çáíèàµÎvµÈ¢¯Çà¦anÉä¶ápÓÌiCjÆµÄauvâ¤©ÈA·÷µÈ¢ÌA½¾±êÜÅÍç¹éÅÈ¢
        List<Menu_BattleMain.CardParam> now_stick_params = Singleton<BattleManager>.Instance.Menu_BattleMain.getStickFieldCardParams();
        BattleManager.ActionParam act_param = new BattleManager.ActionParam();
        int order = 0;
        foreach (Menu_BattleMain.CardParam itr in now_stick_params)
        {
            BattleManager.ActionParam.FieldParam filed = new BattleManager.ActionParam.FieldParam();
            filed.card = itr.card_point.card.NowInfo;
            filed.number = itr.now_stick_field_number;
            filed.order = order;
            order++;
            act_param.field_data.Add(filed);
        }
        // The attacker is BattleManager's NowTurnCtrl, and the receiver is derived from it.
        act_param.attacker = Singleton<BattleManager>.Instance.NowTurnCtrl;
        act_param.receiver = Singleton<BattleManager>.Instance.getRecever(act_param.attacker);
        // ActParam is stored before is_next_turn_ is set, so the attack data is in place when
        // execute returns.
        Singleton<BattleManager>.Instance.ActParam = act_param;


        // ^[I¹
        is_next_turn_ = true;
    }

    /// <summary>
    /// Xg³ußÆ«É«¨­
    /// </summary>
    private IEnumerator routine_Skill()
    {
        // Locks input and the main menu while the skill dialog opens for last_tap_card_, which
        // onTapCard must have set beforehand.
        TutorialManager.clearTutorialMenu();

        Input.enable = false;
        Singleton<BattleManager>.Instance.Menu_BattleMain.IsResetupDisable = true;
        Singleton<BattleManager>.Instance.IsUpdateMainMenu = false;
        Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(false);
        Singleton<BattleManager>.Instance.Menu_BattleMain.setCardScaleEnable(false);
        Singleton<BattleManager>.Instance.Menu_BattleMain.setButtonEnable(false, Menu_BattleMain.eBtn.PlayerSkill_01);
        Singleton<BattleManager>.Instance.Menu_BattleMain.setButtonEnable(false, Menu_BattleMain.eBtn.PlayerSkill_02);
        // The Attack button tween is started and not waited on.
        StartCoroutine(Singleton<BattleManager>.Instance.Menu_BattleMain.playBtnTween(Menu_BattleMain.eBtn.Attack, Menu_BattleMain.eBtnTween.out_screen));

        // Panel 8 holds the dialog; it is turned off again after the choice and in end().
        Singleton<BattleManager>.Instance.setActivePanel(8, true);
        (Singleton<BattleManager>.Instance.Menu_SkillDialog).CB = onSkillDialogButton;
        (Singleton<BattleManager>.Instance.Menu_SkillDialog).init();
        // The card is copied into a local here, so it stays usable after last_tap_card_ is cleared
        // further down.
        BattleCard last_tap_card = last_tap_card_.card_point.card;
        bool is_use_skill_ok = false;
        // comboweBNgfbNXÉàæÁÄ·
        if (last_tap_card.Data.isUseActionCombo())
        {
            // Cards with a combo action are checked against ActionCombo and the rest against
            // ActionSkill; the result is handed to the dialog's setup.
            is_use_skill_ok = BattleSkillBase.isUseActionComboOK(last_tap_card.ActionCombo, Chara, last_tap_card.NowInfo);
        }
        else
        {
            is_use_skill_ok = BattleSkillBase.isUseActionSkillOK(last_tap_card.ActionSkill, Chara, last_tap_card.NowInfo);
        }

        // setup is started without being awaited; the loops below wait for the dialog and any card
        // moves to settle instead.
        StartCoroutine((Singleton<BattleManager>.Instance.Menu_SkillDialog).setup(last_tap_card.NowInfo, Chara, is_use_skill_ok));

        // ÀÌJC©çÛéÆAL[{hÌô¨
        // _CAO \¦É©¼èÉ
        Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(false);

        while ((Singleton<BattleManager>.Instance.Menu_SkillDialog).IsMoving)
        {
            yield return null;
        }

        while (Singleton<BattleManager>.Instance.Menu_BattleMain.isMovingCard())
        {
            yield return null;
        }

        int tutorial_step = BattleManager.getTutorialSubStep();

        // In sub-step 17 the player is pointed at the run button and cancel is disabled, so the
        // dialog can only be confirmed.
        switch (tutorial_step)
        {
            case 17:
                Tutorial.TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimTouch, Singleton<BattleManager>.Instance.Menu_SkillDialog.getButton(Menu_BattleSkillDialog.eBtn.run).transform);
                // Nù·é
                Singleton<BattleManager>.Instance.Menu_SkillDialog.setButtonEnable(Menu_BattleSkillDialog.eBtn.cancel, false);
                break;
        }


        // HvÜÅJs¢A¿xÔ·
        Input.enable = true;
        // Waits for onSkillDialogButton: 1 requests Attack, which runs the skill, and 0 requests
        // Cancel. The first check comes after one frame, and a timer at zero turns the wait into a
        // cancel.
        now_act_ = eAction.Idle;
        while (now_act_ == eAction.Idle)
        {
            yield return null;
            if (Chara.NowTime <= 0)
            {
                // èð*
                now_act_ = eAction.Cancel;
            }
        }
        yield return null;

        Singleton<BattleManager>.Instance.setActivePanel(8, false);
        // last_tap_card_ is cleared here; the local last_tap_card still holds the card for
        // useActionSkill.
        last_tap_card_ = null;
        TutorialManager.clearTutorialMenu();

        // Before acting, the routine also waits for the mouse button to be released, so the press
        // that closed the dialog ends before the main screen takes input again.
        eAction act = now_act_;
        now_act_ = eAction.Idle;

        // ^bvµµÜÜÅ¨È¢lðæçÈ¢½ßÌÁèÏè
        while( Input.GetMouseButton(0) ){
            yield return null;
        }

        switch (act)
        {
            // Attack here means the dialog's run button: the skill plays with input blocked, then
            // the quest is saved at the player-attack-start timing.
            case eAction.Attack:
                {
                    Input.enable = false;
                    yield return StartCoroutine(useActionSkill(last_tap_card));
                    Input.enable = true;

                    // UJnÌÅÛ¶
                    Singleton<BattleManager>.Instance.saveQuest(BattleManager.eQuestSaveTiming.Player_Attack_Start, null, true);

                    tutorial_step = BattleManager.getTutorialSubStep();

                    switch (tutorial_step)
                    {
                        // Finishing the tutorial skill in sub-step 17 plays the follow-up event,
                        // moves to sub-step 19, re-enables field sticking and sets IsForceDropOne.
                        case 17:
                            {
                                Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7321);

                                while (Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing)
                                {
                                    yield return null;
                                }

                                Tutorial.TutorialManager.setSubStep(19);
                                Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldStickEnable(true);
                                Singleton<BattleManager>.Instance.Menu_BattleMain.IsFieldNG = false;
                                Singleton<BattleManager>.Instance.IsForceDropOne = true;
                                break;
                            }
                    }
                }
                break;
        }

        // Restores drag, scaling and menu updates switched off at the start of this routine, then
        // returns to MainWait whichever choice was made.
        Singleton<BattleManager>.Instance.Menu_BattleMain.checkUseOKSkillCard();
        TutorialManager.clearTutorialMenu();
        Singleton<BattleManager>.Instance.Menu_BattleMain.IsResetupDisable = false;
        Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(true);
        Singleton<BattleManager>.Instance.Menu_BattleMain.setCardScaleEnable(true);

        Singleton<BattleManager>.Instance.IsUpdateMainMenu = true;
        Singleton<BattleManager>.Instance.Menu_BattleMain.checkButtonEnableAll();


        runRoutine(eRoutine.MainWait.ToString());
    }

    /// <summary>
    /// @â`æX^é·éStep1 | Ms®¹ÎA½Îhæé±Æª©«é¢Ì ( Ì¡LDÌå«³¨Qèø½BK v`[hé¢ )
    /// </summary>
    private IEnumerator routine_PlayerSkill()
    {
        // Plays player skill 1 from the leader card and returns to MainWait; both player skill
        // buttons lead here.
        TutorialManager.clearTutorialMenu();
        Singleton<BattleManager>.Instance.IsUpdateMainMenu = false;

        // Waits one frame, then for any card moves, then two more frames before the Attack button
        // tween starts.
        yield return null;

        // ½è¸ÁÄé©¾üÍ
        while (Singleton<BattleManager>.Instance.Menu_BattleMain.isMovingCard())
        {
            yield return null;
        }

        yield return null;
        yield return null;

        base.StartCoroutine(Singleton<BattleManager>.Instance.Menu_BattleMain.playBtnTween(Menu_BattleMain.eBtn.Attack, Menu_BattleMain.eBtnTween.out_screen));

        // @â`æXgAD   Vü¼ÆãèÉ|¯ÄAc­ªµÈ¢Ænâ±âéÆÇÈàÌ·
        BattleCard.Info leader = Singleton<BattleManager>.Instance.Player.Deck.leader_card;
        Param.Skill.SkillData skill = null;
        Param.Skill.SkillEfficacyData eff = null;
        GP.Instance.getPlayerSkill(1, out skill);
        GP.Instance.getPlayerSkillEfficacy(skill.skill_efficacy, out eff);
        // The skill is stacked with the leader as its source and run at once through the Immediate
        // phase; the routine waits until it ends.
        BattleSkillManager.stackSkill(1, leader, BattleSkillManager.eSkillKind.Player, Chara);
        yield return StartCoroutine(BattleSkillManager.updateSkill(Param.Common.eSkillPhase.Immediate, false));

        Singleton<BattleManager>.Instance.Menu_BattleMain.checkButtonEnableAll();

        // Waits for any card drawing to finish before the tutorial event and the save.
        while( Singleton<BattleManager>.Instance.Menu_BattleMain.isDrawingCard() )
        {
            yield return null;
        }

        // `[g
        int tutorial_step = BattleManager.getTutorialSubStep();

        switch (tutorial_step)
        {
            // Sub-step 18 plays its follow-up event, then sends the tutorial to sub-step 17 and
            // lifts the field and summon locks set for 18.
            case 18:
                {
                    Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7341);

                    while (Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing)
                    {
                        yield return null;
                    }

                    Tutorial.TutorialManager.setSubStep(17);
                    Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(true);
                    Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldStickEnable(true);
                    Singleton<BattleManager>.Instance.Menu_BattleMain.IsFieldNG = false;
                    Singleton<BattleManager>.Instance.Menu_BattleMain.IsSummonNG = false;
                    break;
                }
        }

        // UJnÌÅÛ¶
        Singleton<BattleManager>.Instance.saveQuest(BattleManager.eQuestSaveTiming.Player_Attack_Start, null, true);

        // Menu updates come back only after the save.
        Singleton<BattleManager>.Instance.IsUpdateMainMenu = true;
        Singleton<BattleManager>.Instance.Menu_BattleMain.checkUseOKSkillCard();

        // gµAõX^[g
        leader.is_use_skill = false;
        // NowDrawNum goes up by one each time this routine completes, after the leader's
        // is_use_skill has been cleared.
        Singleton<BattleManager>.Instance.NowDrawNum++;

        runRoutine(eRoutine.MainWait.ToString());
    }

    /// <summary>
    /// gÌ·
    /// </summary>
    private IEnumerator useActionSkill( BattleCard card )
    {
        // to¬óÓ·éÈ!¼èðlKÌ­lÉ·é½ßÉ·G^AGAbÛ¶
        Singleton<BattleManager>.Instance.NowFieldCard = new List<BattleCard>();
        // Rebuilds NowFieldCard the same way as playStartTurnSkill, so the skill phases see the
        // current board.
        foreach (Menu_BattleMain.CardParam itr in Singleton<BattleManager>.Instance.Menu_BattleMain.CardParams.Values)
        {
            if (itr.card_point.card != null)
            {
                Singleton<BattleManager>.Instance.NowFieldCard.Add(itr.card_point.card);
            }
        }

        // The timer and field input stay off for the whole skill; MainWait switches the timer back
        // on.
        Singleton<BattleManager>.Instance.IsCountTime = false;
        Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(false);
        Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldStickEnable(false);

        // The StartAttack and EndAttack phases run around the card's skill only when its combo or
        // action skill has skill_type 1; otherwise only playProd_PlaySkill runs.
        bool is_update_skill = false;
        // Xg^CvU§H{»è¦Ä¨­
        if ( ( null != card.ActionCombo && card.ActionCombo.skill_type == 1)
        || ( null != card.ActionSkill && card.ActionSkill.skill_type == 1) )
        {
            is_update_skill = true;
        }

        // ekXg ***ÍI¹æÁÄ
        if (is_update_skill)
        {
            yield return StartCoroutine(BattleSkillManager.updateSkill(Param.Common.eSkillPhase.StartAttack, false));
        }
        // Runs for every card, whatever its skill_type.
        yield return StartCoroutine(playProd_PlaySkill(card.NowInfo));

        // eXg
        if (is_update_skill)
        {
            yield return StartCoroutine(BattleSkillManager.updateSkill(Param.Common.eSkillPhase.EndAttack, false));
        }
    }

    /// <summary>
    /// O\Äé
    /// </summary>
    private IEnumerator routine_LogBoard()
    {
        // Keeps input and the main menu off while the log board is open, then restores them and
        // returns to MainWait.
        TutorialManager.clearTutorialMenu();
        Singleton<BattleManager>.Instance.IsUpdateMainMenu = false;

        Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(false);
        Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldStickEnable(false);
        base.StartCoroutine(Singleton<BattleManager>.Instance.Menu_BattleMain.playBtnTween(Menu_BattleMain.eBtn.Attack, Menu_BattleMain.eBtnTween.out_screen));

        yield return null;

        // OErr[ªêÌàÍ
        while (Singleton<BattleManager>.Instance.Menu_BattleMain.IsOpenLogBoard)
        {
            // é¨ÈçSÌpI¦éªßÌô¨
            if (Chara.NowTime <= 0)
            {
                // When the timer runs out the board is closed from code, so the turn moves on to
                // MainWait, where the timeout forces an attack.
                yield return StartCoroutine(Singleton<BattleManager>.Instance.Menu_BattleMain.hiddenLogBoard());
                Debug.Log("Force!!");
            }
            yield return null;
        }

        Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(true);
        Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldStickEnable(true);

        Singleton<BattleManager>.Instance.IsUpdateMainMenu = true;
        Singleton<BattleManager>.Instance.Menu_BattleMain.checkButtonEnableAll();

        runRoutine(eRoutine.MainWait.ToString());
    }


    #endregion _11_21_Routine

    /// <summary>
    /// CÌðIµ½Éßðô¨·é
    /// </summary>
    private void onMenuButton(int select_button_id)
    {
        // Maps main menu button ids to requests: 0 attack, 1 log board, 2 and 3 player skill; any
        // other id is ignored.
        switch (select_button_id)
        {
            case 0: // Î ¨
                // Field cards are locked before Attack is requested.
                Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldCardDisableForce();
                now_act_ = eAction.Attack;
                break;
            case 1: // OÄ¢é ¨
                // The log board request is dropped when IsOpenOKLogBoard is false, so MainWait
                // keeps waiting.
                if (Singleton<BattleManager>.Instance.IsOpenOKLogBoard)
                {
                    now_act_ = eAction.LogBoard;
                }
                break;
            case 2: // PxX^éX^[g
                now_act_ = eAction.PlayerSkill;
                break;
            case 3: // PxX^éêÊ¨
                now_act_ = eAction.PlayerSkill;
                break;
        }
    }

    /// <summary>
    /// Xg_CAOÌ{^ªvbVµ½
    /// </summary>
    private void onSkillDialogButton(int select_button_id)
    {
        // 1 is the dialog's run button and 0 its cancel; routine_Skill reads the result through
        // now_act_.
        switch(select_button_id)
        {
            case 1:
                now_act_ = eAction.Attack;
                break;
            case 0:
                now_act_ = eAction.Cancel;
                break;
        }
    }

    /// <summary>
    /// J[hðUbvµ½Æ«R[obN
    /// </summary>
    private bool onTapCard(Menu_BattleMain.CardParam card)
    {
        // Xgðàµ¢JÌo¯é©íèÜ¹ñ
        if (card.card_point.card.ActionSkill == null && card.card_point.card.ActionCombo == null)
        {
            // A card with neither an action skill nor a combo is not taken.
            return false;
        }

        // JkÆÌêÇ±Æ¿[UÉXgvµ¨³¹ée·¤ðJÆÊÝ ( Ú_OÉÍêIÉüè·éæèàOÉE½ç¹éÆÇÆæ¨Åµå¤ )
        if (!GP.Instance.isOpenActionSkill(card.card_point.card.UserCard))
        {
            // A skill not yet opened for this user card is refused as well.
            return false;
        }
        // The card is stored before Skill is requested because routine_Skill reads last_tap_card_
        // as soon as MainWait dispatches; true is returned only on this path.
        last_tap_card_ = card;
        now_act_ = eAction.Skill;
        return true;
    }

    //  ÊÉÈ¢ÌÉfNoðm³¹éiVÀij¬ªè·é½Ì·
    private void setFieldTutorialMenu()
    {
        // Does nothing outside the tutorial, that is for sub-step 0 or below.
        int tutorial_step = BattleManager.getTutorialSubStep();

        if (tutorial_step > 0)
        {
            // When IsFieldNG is set, step 18 points at PlayerSkill_01 and step 17 points at each
            // hand card whose action skill open id is 2.
            if (Singleton<BattleManager>.Instance.Menu_BattleMain.IsFieldNG)
            {
                switch (tutorial_step)
                {
                    case 18:
                        //  ãMAð«¹ éÜÅ ì¬©µÈ¢
                        TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimTouch, Singleton<BattleManager>.Instance.Menu_BattleMain.getButton(Menu_BattleMain.eBtn.PlayerSkill_01).transform);
                        break;
                    case 17:
                        {
                            List<BattleCard> cards = Singleton<BattleManager>.Instance.Menu_BattleMain.getHandCards();
            
                            foreach (BattleCard itr in cards)
                            {
                                if (GP.Instance.getActionSkillOpenID(itr.UserCard) != 2/*dorop*/)
                                {
                                    continue;
                                }
                                // Pointers on hand cards are put on the 3D layer at local z 530.
                                Transform trans = itr.PartsRoot.transform;
                                GameObject tutorial_menu = TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimTouch, trans);
                                Libs.SetLayer(tutorial_menu, LayerMask.NameToLayer("3D"));
                                Vector3 pos = tutorial_menu.transform.localPosition;
                                pos.z = 530;
                                tutorial_menu.transform.localPosition = pos;
                            }
                            break;
                        }
                }
            }
            else
            {
                switch (tutorial_step)
                {
                    // Steps 25 and 30 get no overlays here; any other positive step gets the two
                    // stored overlays plus an unstored pointer on the Attack button.
                    case 25:
                    case 30:
                        break;
                    default:
                        // Only these two objects are toggled by MainWait; the Attack-button
                        // pointer stays until the tutorial menu is cleared.
                        tutorial_field_menus_ = new GameObject[2];
                        tutorial_field_menus_[0] = TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimBattleSelect, SceneBase.MenuRoot);
                        tutorial_field_menus_[1] = TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimTouch, SceneBase.MenuRoot);
                        tutorial_field_menus_[1].transform.localPosition = new Vector3(0f, 150f, 0f);

                        TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimTouch, Singleton<BattleManager>.Instance.Menu_BattleMain.getButton(Menu_BattleMain.eBtn.Attack).transform);

                        break;
                }
            }
        }
    }

    // `[gJn
    private IEnumerator tutorialStart()
    {
        // Plays the scripted intro for the current sub-step once per turn; each case locks menu
        // updates and card input during its events, then sets the locks the step needs afterwards.
        int now_tutorial_step = BattleManager.getTutorialSubStep();

        if (is_now_tutorial_end_)
        {
            yield break;
        }

        switch (now_tutorial_step)
        {
            case 12: 
            {
                Singleton<BattleManager>.Instance.IsUpdateMainMenu = false;
                Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(false);
                Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldStickEnable(false);

                Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7220);

                while (Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing)
                {
                    yield return null;
                }

                Singleton<BattleManager>.Instance.IsUpdateMainMenu = true;
                Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(true);
                Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldStickEnable(true);
                // Sub-step 12 moves on to 14 with summons, skills and both player skill buttons
                // disabled.
                Tutorial.TutorialManager.setSubStep(14);
                Singleton<BattleManager>.Instance.Menu_BattleMain.IsSummonNG = true;
                Singleton<BattleManager>.Instance.Menu_BattleMain.IsSkillNG = true;
                Singleton<BattleManager>.Instance.Menu_BattleMain.setButtonEnable(false, Menu_BattleMain.eBtn.PlayerSkill_01);
                Singleton<BattleManager>.Instance.Menu_BattleMain.setButtonEnable(false, Menu_BattleMain.eBtn.PlayerSkill_02);

                break;
            }
            case 17: 
            {
                Singleton<BattleManager>.Instance.IsUpdateMainMenu = false;
                Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(false);
                Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldStickEnable(false);
                
                // Step 17 waits one second before its event, and afterwards re-enables field
                // sticking but leaves drag off.
                yield return new WaitForSeconds(1.0f);

                Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7320);

                while (Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing)
                {
                    yield return null;
                }

                Singleton<BattleManager>.Instance.IsUpdateMainMenu = true;
                Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldStickEnable(true);
                Singleton<BattleManager>.Instance.Menu_BattleMain.IsSummonNG = true;
                Singleton<BattleManager>.Instance.Menu_BattleMain.IsFieldNG = true;
                Singleton<BattleManager>.Instance.Menu_BattleMain.setButtonEnable(false, Menu_BattleMain.eBtn.PlayerSkill_01);
                Singleton<BattleManager>.Instance.Menu_BattleMain.setButtonEnable(false, Menu_BattleMain.eBtn.PlayerSkill_02);

                break;
            }
            case 18:
            {
                Singleton<BattleManager>.Instance.IsUpdateMainMenu = false;
                Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(false);
                Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldStickEnable(false);

                // Step 18 keeps drag and field input off after its event; routine_PlayerSkill
                // re-enables them when it moves the tutorial to 17.
                Singleton<BattleManager>.Instance.Menu_BattleMain.IsSkillNG = true;
                Singleton<BattleManager>.Instance.Menu_BattleMain.IsFieldNG = true;

                Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7340);

                while (Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing)
                {
                    yield return null;
                }
                break;
            }
            case 25:
            {
                Singleton<BattleManager>.Instance.IsUpdateMainMenu = false;
                Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(false);
                Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldStickEnable(false);

                Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7480);
                // IsNotCloseChara is set for the skip prompt and cleared on both ways out of it.
                Singleton<StaticUI>.Instance.NaviChara.IsNotCloseChara = true;

                while (Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing)
                {
                    yield return null;
                }

                Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7481);
                
                while (Singleton<StaticUI>.Instance.NaviChara.isPlayingMessage())
                {
                    yield return null;
                }

                // BtnCBTarget is set to this object before the skip menu is added; the loop then
                // waits for onClickSkip to set tutorial_select_ to 1 or 2.
                TutorialManager.BtnCBTarget = this.gameObject;
                TutorialManager.addTutorialMenu(Tutorial.eAnim.Skip, SceneBase.MenuRoot);
                tutorial_select_ = 0;

                while (tutorial_select_ == 0)
                {
                    yield return null;
                }

                TutorialManager.clearTutorialMenu();

                // Skip moves the tutorial to sub-step 30 with input restored and returns before
                // is_now_tutorial_end_ is set; sub-step 30 has no case here, so the next call only
                // sets the flag.
                if (tutorial_select_ == 1)
                {
                    Singleton<StaticUI>.Instance.NaviChara.IsNotCloseChara = false;
                    Singleton<StaticUI>.Instance.NaviChara.stopNaviCharaEvent();

                    yield return new WaitForSeconds(0.5f);

                    while (Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing)
                    {
                        yield return null;
                    }

                    Singleton<BattleManager>.Instance.IsUpdateMainMenu = true;
                    Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(true);
                    Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldStickEnable(true);
                    Tutorial.TutorialManager.setSubStep(30);
                    yield break;
                }

                // Continue plays event 7482, then leaves only card placement open: skills,
                // summons, field cancel and both player skill buttons are locked.
                Singleton<StaticUI>.Instance.NaviChara.IsNotCloseChara = false;
                Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7482);

                while (Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing)
                {
                    yield return null;
                }

                Singleton<BattleManager>.Instance.IsUpdateMainMenu = true;
                Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(true);
                Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldStickEnable(true);
                Singleton<BattleManager>.Instance.Menu_BattleMain.IsSkillNG = true;
                Singleton<BattleManager>.Instance.Menu_BattleMain.IsSummonNG = true;
                Singleton<BattleManager>.Instance.Menu_BattleMain.IsFieldCancelNG = true;
                Singleton<BattleManager>.Instance.Menu_BattleMain.setButtonEnable(false, Menu_BattleMain.eBtn.PlayerSkill_01);
                Singleton<BattleManager>.Instance.Menu_BattleMain.setButtonEnable(false, Menu_BattleMain.eBtn.PlayerSkill_02);
                break;
            }

            case 26:
            {
                Singleton<BattleManager>.Instance.IsUpdateMainMenu = false;
                Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(false);
                Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldStickEnable(false);

                Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7500);

                while (Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing)
                {
                    yield return null;
                }

                // Step 26 opens every enemy number, clears the enemy special text and fixes the
                // enemy's hit field, then shows a cursor for three seconds.
                for (int i = 0; i < Singleton<BattleManager>.Instance.IsOpenEnemyNumbers.Length; ++i)
                {
                    Singleton<BattleManager>.Instance.IsOpenEnemyNumbers[i] = true;
                }
                Singleton<BattleManager>.Instance.EnemyNumberSPText = string.Empty;
                Singleton<BattleManager>.Instance.Enemy.fixHitField();

                TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimCursor, SceneBase.MenuRoot);

                yield return new WaitForSeconds(3.0f);

                TutorialManager.clearTutorialMenu();

                Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7501);

                while (Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing)
                {
                    yield return null;
                }

                Singleton<BattleManager>.Instance.IsUpdateMainMenu = true;
                Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(true);
                Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldStickEnable(true);
                Singleton<BattleManager>.Instance.Menu_BattleMain.IsSkillNG = true;
                Singleton<BattleManager>.Instance.Menu_BattleMain.IsSummonNG = true;
                Singleton<BattleManager>.Instance.Menu_BattleMain.IsFieldCancelNG = true;
                Singleton<BattleManager>.Instance.Menu_BattleMain.setButtonEnable(false, Menu_BattleMain.eBtn.PlayerSkill_01);
                Singleton<BattleManager>.Instance.Menu_BattleMain.setButtonEnable(false, Menu_BattleMain.eBtn.PlayerSkill_02);
                break;
            }
            case 28: 
            {
                Singleton<BattleManager>.Instance.IsUpdateMainMenu = false;
                Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(false);
                Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldStickEnable(false);

                Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7540);

                while (Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing)
                {
                    yield return null;
                }

                Singleton<BattleManager>.Instance.IsUpdateMainMenu = true;
                Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDragEnable(true);
                Singleton<BattleManager>.Instance.Menu_BattleMain.setFieldStickEnable(true);
                Singleton<BattleManager>.Instance.Menu_BattleMain.IsSkillNG = true;
                Singleton<BattleManager>.Instance.Menu_BattleMain.IsSummonNG = true;
                Singleton<BattleManager>.Instance.Menu_BattleMain.IsFieldCancelNG = true;
                Singleton<BattleManager>.Instance.Menu_BattleMain.setButtonEnable(false, Menu_BattleMain.eBtn.PlayerSkill_01);
                Singleton<BattleManager>.Instance.Menu_BattleMain.setButtonEnable(false, Menu_BattleMain.eBtn.PlayerSkill_02);

                break;
            }
        }

        // Set for every sub-step, including those without a case, so the switch runs at most once
        // until end() clears the flag.
        is_now_tutorial_end_ = true;
    }

    /// <summary>
    /// Matches the skip menu's button names: BTN_skip gives 1 and BTN_tutorial gives 2; any other
    /// name leaves tutorial_select_ unchanged.
    /// </summary>
    private void onClickSkip(GameObject o)
    {
        switch (o.name)
        {
            case "BTN_skip":
                tutorial_select_ = 1;
                break;
            case "BTN_tutorial":
                tutorial_select_ = 2;
                break;
        }
    }

    /// <summary>
    /// Called every frame by MainWait to walk the player through filling fixed field numbers in
    /// order: it points at the first empty number, allows only that number, and locks cards already
    /// placed. Example with {1, 5, 9} and a card only on 1: the card on 1 is locked, Cursor_1 goes
    /// on field point 5, and only 5 is enabled.
    /// </summary>
    private void tutorial_selectOnlyNumberFlow(int[] numbers)
    {
        // Ìoi¾
        // Èñju·
        if (Singleton<BattleManager>.Instance.Menu_BattleMain.AutoMovingCount > 0 || Singleton<BattleManager>.Instance.Menu_BattleMain.isMovingCard())
        {
            // Nothing changes while cards are still moving, so a card in flight is not taken as
            // missing.
            return;
        }

        // Stays true only if the loop finds a card on every number.
        bool isAllSet = true;
        for (int i = 0; i < numbers.Length; ++i)
        {
            if (!Singleton<BattleManager>.Instance.Menu_BattleMain.isExsitsFieldCard(numbers[i]))
            {
                // emFª1ÂàÍÂàðÁÄ¢Ü·
                string tutorialCursorName = "Cursor_" + i.ToString();
                // The cursor name uses the array index, not the field number, so number 5 in {1,
                // 5, 9} gets Cursor_1.
                isAllSet = false;
                // Xðð©¤i­ã©¼ÈÌÅ
                if (Tutorial.TutorialManager.getTutorialMenu(tutorialCursorName) != null)
                {
                    // If that cursor already exists the pointer is left as it is, so it is not
                    // rebuilt every frame.
                    break;
                }
                TutorialManager.clearTutorialMenu();
                // emFf
                GameObject tutorial_obj = TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimTouch, Singleton<BattleManager>.Instance.Menu_BattleMain.getFieldPoint(numbers[i]).point, true);
                // O
                tutorial_obj.name = tutorialCursorName;
                // ÀÌêû{«ª Ô¤Ù”»è·¼íèÉ»Ì«bO
                // Ì»è
                Singleton<BattleManager>.Instance.Menu_BattleMain.setNumberEnableOnly(numbers[i]);
                break;
            }

            // Reached only for numbers that already hold a card, which are passed to
            // setCardDisableForce.
            Singleton<BattleManager>.Instance.Menu_BattleMain.setCardDisableForce(numbers[i]);
        }

        // Sï¯½æ
        if (isAllSet)
        {
            // Once all numbers are filled, a single pointer named Cursor_999 goes on the Attack
            // button and every number is disabled; the name check stops this from repeating each
            // frame.
            if (TutorialManager.getTutorialMenu("Cursor_999") == null)
            {
                TutorialManager.clearTutorialMenu();
                GameObject tutorial_obj = TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimTouch, Singleton<BattleManager>.Instance.Menu_BattleMain.getButton(Menu_BattleMain.eBtn.Attack).transform);
                tutorial_obj.name = "Cursor_999";
                // eðÙ¢ÆÜ·
                Singleton<BattleManager>.Instance.Menu_BattleMain.setNumberDisableAll();
            }
        }
    }
}
