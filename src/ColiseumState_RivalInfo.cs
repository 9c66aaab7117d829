/*
 * Shows the matched rival on panel 6 from the matching data and starts a countdown; the battle
 * scene starts when the countdown calls OnTimeUp or when the left mouse button is released,
 * whichever comes first.
 */
using static Libs;
using System.Collections;
using UnityEngine;

public class ColiseumState_RivalInfo : StateBase
{
	private enum eRoutine
	{
		Start,
		Wait
	}

	private enum eAction
	{
		Idle,
		OK
	}

	private eAction action_;

	protected override IEnumerator stateAction()
	{
		runRoutine(eRoutine.Start.ToString());
		yield break;
	}

	protected override void endAction()
	{
		Singleton<ColiseumManager>.Instance.setActivePanel(6, false);
	}

	private IEnumerator routine_Start()
	{
		ColiseumManager mng = Singleton<ColiseumManager>.Instance;
		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.ColiseumRivalDetail);
		Menu_Coliseum_RivalInfo.RivalInfo rival_info = new Menu_Coliseum_RivalInfo.RivalInfo();
		rival_info.ColiseumUserData = GP.Instance.MatchingVSUserData.coliseum_user;
		rival_info.IsGiantKilling = false;
		rival_info.Player = Param.Matching.MatchingUserData.deserializeUserData(GP.Instance.MatchingVSUserData);
		mng.setActivePanel(6, true);
		mng.Menu_Rival.setup(rival_info);
		Menu_RestTime restTimer = mng.Menu_Rival.Menu_RestTime;
		// The countdown length comes from COLISEUM_BATTLE_START_TIME, and its expiry sets action_
		// to end the wait.
		restTimer.setup(AppliConstants.COLISEUM_BATTLE_START_TIME, OnTimeUp);
		restTimer.start();
		runRoutine(eRoutine.Wait.ToString());
		yield break;
	}

	private IEnumerator routine_Wait()
	{
		// One frame passes before the first input check, and action_ is reset to Idle just before
		// polling.
		yield return null;
		action_ = eAction.Idle;
		while (action_ == eAction.Idle)
		{
			if (Input.GetMouseButtonUp(0))
			{
				break;
			}
			yield return null;
		}
		SceneBase.startNextScene(SceneBase.eScene.Battle, SceneBase.eFadeType.All);
	}

	private void OnTimeUp()
	{
		action_ = eAction.OK;
	}

	private void onClick()
	{
	}
}
