/*
 * Debug page for moving the player's tutorial progress, usable only once player data exists. The
 * buttons on rows 0, 1 and 2 send tutorial step 0, the chosen step or step 9 to the server, row 4
 * resets one one-shot tutorial in local save data, and row 3 edits TutorialManager's sub step
 * directly. is_sending_ blocks new buttons until the started coroutine ends, while the value rows
 * stay editable.
 */
using System.Collections;
using Tutorial;

public class DebugMenuTutorial : DebugMenuBase
{
	public string Name = "Tutorial";

	private enum eItem
	{
		ResetTutorialStep,
		SetTutorialStep,
		SkipTutorialStep,
		SetTutorialSubStep,
		ResetOneShotTutorial,
		Max
	}

	private int now_tutorial_step_;

	private int now_oneshot_tutorial_id_;

	private bool is_sending_;

	private IEnumerator Start()
	{
		yield return StartCoroutine(Setup(5, "Tutorial"));
		now_tutorial_step_ = (int)TutorialManager.getNowMainPhase();
		is_sending_ = false;
	}

	public override void OnExecute()
	{
		if (GP.Instance.PlayerData != null)
		{
			if (!is_sending_)
			{
				if (IsPressCenterButton(1))
				{
					is_sending_ = true;
					StartCoroutine(setTutorialStep(now_tutorial_step_));
				}
				if (IsPressCenterButton(0))
				{
					is_sending_ = true;
					StartCoroutine(setTutorialStep(0));
				}
				if (IsPressCenterButton(2))
				{
					is_sending_ = true;
					StartCoroutine(setTutorialStep(9));
				}
				if (IsPressCenterButton(4))
				{
					is_sending_ = true;
					StartCoroutine(resetOneShotTutorial(now_oneshot_tutorial_id_));
				}
			}
			// The step is edited within 0..9 and the one-shot id within 0..7; the sub step is
			// read, varied within 0..999 and written back on every frame.
			now_tutorial_step_ = (int)Vary(1, now_tutorial_step_, 1, 0, 9, false);
			now_oneshot_tutorial_id_ = (int)Vary(4, now_oneshot_tutorial_id_, 1, 0, 7, false);
			int val = TutorialManager.SubStep;
			val = (int)Vary(3, val, 1, 0, 999);
			TutorialManager.setSubStep(val);
		}
	}

	public override void OnDraw()
	{
		// Without player data, only row 1 is drawn, as a button carrying a notice.
		if (GP.Instance.PlayerData == null)
		{
			DrawItem(1, "ﾀﾞｳﾝﾛｰﾄﾞ画面以降で使用する事", eItemType.PressCenterButton);
			return;
		}
		DrawItem(2, "全スキップ", eItemType.PressCenterButton);
		DrawItem(0, "最初から", eItemType.PressCenterButton);
		DrawItem(1, "途中から : " + (eMainPhase)now_tutorial_step_);
		DrawItem(3, "SubStep : " + TutorialManager.SubStep);
		DrawItem(4, "最初入った時系もう一回 : " + (eOneShot)now_oneshot_tutorial_id_);
	}

	private IEnumerator setTutorialStep(int step)
	{
		// Steps above 1 are refused while the current phase is before PHASE_ENTRY; the flag still
		// has to be cleared here, or the page would stop taking buttons.
		if (step > 1 && TutorialManager.getNowMainPhase() < eMainPhase.PHASE_ENTRY)
		{
			UnityEngine.Debug.LogWarning("ユーザ登録を行ってから使用して下さい");
			is_sending_ = false;
		}
		else
		{
			yield return StartCoroutine(NetworkUtility.sendSetTutorialInfo(step));
			is_sending_ = false;
		}
	}

	private IEnumerator resetOneShotTutorial(int one_shot_id)
	{
		GP.Instance.localSaveData.resetOneShotTutorial(one_shot_id);
		is_sending_ = false;
		yield break;
	}
}
