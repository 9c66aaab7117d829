/*
 * Waits on a deck detail step before battle. Start builds a VSUserInfo from the stored opponent
 * data and the player data and sets its IsGiantKilling to false. Idle then waits for a mouse
 * release and starts the Battle scene with a full fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FreeBattleState_DeckDetail : StateBase
{
    private enum eRoutine
    {
        Start,
        Idle,

    }
    private enum eAction
    {
        Idle,
        OK,
    }
    private eAction action_;

    protected override IEnumerator stateAction()
    {
        yield return null;

        runRoutine(eRoutine.Start.ToString());
        


        yield break;
    }

    protected override void endAction()
    {

    }

    private IEnumerator routine_Start()
    {
        new Menu_FreeBattleDeckDetail.VSUserInfo()
        {
            Enemy = Param.Matching.MatchingUserData.deserializeUserData(GP.Instance.MatchingVSUserData),
            Player = GP.Instance.PlayerData,
        }.IsGiantKilling = false;


        // 入力を受け付ける.
        runRoutine(eRoutine.Idle.ToString());

        yield break;
    }

    private IEnumerator routine_Idle()
    {
        // The one-frame wait means a release in the frame this routine started in does not count.
        yield return null;

        action_ = eAction.Idle;
        while (action_ == eAction.Idle) {

            // GetMouseButtonUp(0) is true only in the frame the left button is released, so any
            // click ends the wait even while action_ stays Idle.
            if (Input.GetMouseButtonUp(0))
            {
                break;
            }
            yield return null;
        }
        SceneBase.startNextScene(SceneBase.eScene.Battle, SceneBase.eFadeType.All);
        yield break;
    }

    public override void onRecvMessage(StateMessage msg) { }

    // Private:

    private void OnTimeUp()
    {
        action_ = eAction.OK;
    }
}
