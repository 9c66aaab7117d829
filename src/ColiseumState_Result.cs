/*
 * Scores a finished coliseum battle. calcPoint checks each configured result point row against the
 * battle record and fills resultPointDict_ with one row per point type, then the total and the
 * menu rows are built from that dictionary. The total and damage figures are sent to the server
 * under the connecting overlay, and panel 5 plays the result. After that a click sets action_, and
 * the manager fades back to state 1 in normal mode. Both collections are cleared at each start so
 * rows from an earlier result do not carry over.
 */
using static Libs;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ColiseumState_Result : StateBase
{
	private enum eAction
	{
		Idle,
		OK,
		Skip
	}

	private eAction action_;

	private List<Menu_Coliseum_Result.PointData> menuPointList_ = new List<Menu_Coliseum_Result.PointData>();

	/// <summary>
	/// Keyed by point type, so each type adds one row to the total however many configured rows
	/// match.
	/// </summary>
	private Dictionary<Param.Common.eColiseumPointType, Param.Coliseum.ColiseumResultPointData> resultPointDict_ = new Dictionary<Param.Common.eColiseumPointType, Param.Coliseum.ColiseumResultPointData>();

	protected override IEnumerator stateAction()
	{
		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.ColiseumResult);
		Singleton<StaticUI>.Instance.MainMenu.setEnableButton(Menu_Main.eBtn.Next, false);
		menuPointList_.Clear();
		resultPointDict_.Clear();
		// Must run before calcTotalPoint and entryMenuPointList, which only read the dictionary it
		// fills.
		calcPoint();
		Menu_Coliseum_Result.ResultData resultData = new Menu_Coliseum_Result.ResultData();
		resultData.ResultTotalPoint = calcTotalPoint();
		entryMenuPointList();
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
		yield return StartCoroutine(NetworkUtility.sendColiseumResult(ColiseumManager.NowResultParam.IsWin, resultData.ResultTotalPoint, ColiseumManager.NowResultParam.Damage.Sum, ColiseumManager.NowResultParam.Damage.Max));
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
		resultData.IsWin = ColiseumManager.NowResultParam.IsWin;
		resultData.PointDataList = menuPointList_;
		// The displayed total is read from the coliseum info after the send finishes.
		resultData.TotalPoint = GP.Instance.NowColiseumInfo.getNowPoint(ColiseumManager.NowSetupParam.ColiseumType);
		ColiseumManager mng = Singleton<ColiseumManager>.Instance;
		mng.setActivePanel(5, true);
		mng.Menu_Result.setup(resultData);
		// The result menu and, after the animation, the main menu both report clicks to onClick.
		mng.Menu_Result.OnClickCB = onClick;
		yield return StartCoroutine(mng.Menu_Result.play());
		Singleton<StaticUI>.Instance.MainMenu.setEnableButton(Menu_Main.eBtn.Next, true);
		Singleton<StaticUI>.Instance.MainMenu.OnClick += onClick;
		// Reset after the animation, so a click on the result menu while it plays does not end the
		// wait.
		action_ = eAction.Idle;
		while (action_ == eAction.Idle)
		{
			yield return null;
		}
		ColiseumManager.NowSetupParam.Mode = ColiseumManager.eMode.Normal;
		yield return StartCoroutine(mng.changeStateFade(1));
	}

	protected override void endAction()
	{
		Singleton<ColiseumManager>.Instance.setActivePanel(5, false);
	}

	/// <summary>
	/// Sums the point of every stored row; e.g. Win 100 and GiantKilling 50 give 150, and an empty
	/// dictionary gives 0.
	/// </summary>
	private int calcTotalPoint()
	{
		int num = 0;
		foreach (Param.Common.eColiseumPointType key in resultPointDict_.Keys)
		{
			num += resultPointDict_[key].point;
		}
		return num;
	}

	private void entryMenuPointList()
	{
		foreach (Param.Common.eColiseumPointType key in resultPointDict_.Keys)
		{
			Menu_Coliseum_Result.PointData pointData = new Menu_Coliseum_Result.PointData();
			Param.Coliseum.ColiseumResultPointData coliseumResultPointData = resultPointDict_[key];
			// Slot 0 holds value_1 for the row's own message and is then reloaded with the row's
			// point for message 1900006, so each lookup follows the value set just before it.
			UserCtrlCodeStore.Instance.setUserCtrlCode(0, coliseumResultPointData.value_1);
			string mainText = GP.getMsg(coliseumResultPointData.msgid);
			pointData.MainText = mainText;
			UserCtrlCodeStore.Instance.setUserCtrlCode(0, coliseumResultPointData.point);
			string pointText = GP.getMsg(1900006);
			pointData.PointText = pointText;
			menuPointList_.Add(pointData);
		}
	}

	private void calcPoint()
	{
		ColiseumManager.ResultParam nowResultParam = ColiseumManager.NowResultParam;
		Dictionary<int, Param.Coliseum.ColiseumResultPointData> coliseumResultPointData = GP.Instance.getColiseumResultPointData();
		int nowWinningStreak = GP.Instance.NowColiseumInfo.getNowWinningStreak(ColiseumManager.NowSetupParam.ColiseumType);
		float hPPercent = getHPPercent(nowResultParam.NowHP, nowResultParam.MaxHP);
		foreach (int key in coliseumResultPointData.Keys)
		{
			Param.Coliseum.ColiseumResultPointData coliseumResultPointData2 = coliseumResultPointData[key];
			Param.Common.eColiseumPointType value = (Param.Common.eColiseumPointType)coliseumResultPointData2.coliseum_result_point_content;
			// Rows in the Lose category are skipped after a win and Win rows after a loss; rows of
			// any other category are always checked.
			switch ((Param.Common.eColiseumPointCategory)coliseumResultPointData2.category)
			{
			case Param.Common.eColiseumPointCategory.Lose:
				if (nowResultParam.IsWin)
				{
					continue;
				}
				break;
			case Param.Common.eColiseumPointCategory.Win:
				if (!nowResultParam.IsWin)
				{
					continue;
				}
				break;
			}
			int value_ = coliseumResultPointData2.value_1;
			if (value == Param.Common.eColiseumPointType.Win && nowResultParam.IsWin)
			{
				setPoint(coliseumResultPointData2);
			}
			if (value == Param.Common.eColiseumPointType.Lose && !nowResultParam.IsWin)
			{
				setPoint(coliseumResultPointData2);
			}
			if (value == Param.Common.eColiseumPointType.GiantKilling && nowResultParam.IsGiantKilling)
			{
				setPoint(coliseumResultPointData2);
			}
			// Awards the streak row when the streak read before this result, plus one, equals
			// value_; e.g. streak 2 with value_ 3.
			if (value == Param.Common.eColiseumPointType.Wining && nowWinningStreak + 1 == value_)
			{
				setPoint(coliseumResultPointData2);
			}
			// TurnUnder and TurnOver both compare NowTurn + 1 with value_ inclusively, so NowTurn
			// 4 with value_ 5 satisfies either.
			if (value == Param.Common.eColiseumPointType.TurnUnder && nowResultParam.NowTurn + 1 <= value_)
			{
				setPoint(coliseumResultPointData2);
			}
			if (value == Param.Common.eColiseumPointType.TurnOver && nowResultParam.NowTurn + 1 >= value_)
			{
				setPoint(coliseumResultPointData2);
			}
			if (value == Param.Common.eColiseumPointType.NonActionSkill && nowResultParam.Recode.use_skill_num <= 0)
			{
				setPoint(coliseumResultPointData2);
			}
			if (value == Param.Common.eColiseumPointType.SkillOver && nowResultParam.Recode.use_skill_num >= value_)
			{
				setPoint(coliseumResultPointData2);
			}
			if (value == Param.Common.eColiseumPointType.SkillUnder && nowResultParam.Recode.use_skill_num <= value_)
			{
				setPoint(coliseumResultPointData2);
			}
			if (value == Param.Common.eColiseumPointType.NonLeaderSkill && nowResultParam.Recode.leader_skill_recode == 0)
			{
				setPoint(coliseumResultPointData2);
			}
			if (value == Param.Common.eColiseumPointType.SkillDead && nowResultParam.Recode.last_brow_skill != 0)
			{
				setPoint(coliseumResultPointData2);
			}
			// An action skill in the record, or the leader skill, whose skill_type_sub is 3 counts
			// as recovery and blocks this row.
			if (value == Param.Common.eColiseumPointType.NonRecovary)
			{
				Param.Skill.SkillData skill = null;
				bool used_recovery = false;
				foreach (int item in nowResultParam.Recode.skill_recode)
				{
					GP.Instance.getActionSkill(item, out skill);
					if (skill.skill_type_sub == 3)
					{
						used_recovery = true;
						break;
					}
				}
				GP.Instance.getLeaderSkill(nowResultParam.Recode.leader_skill_recode, out skill);
				if (skill != null && skill.skill_type_sub == 3)
				{
					used_recovery = true;
				}
				if (!used_recovery)
				{
					setPoint(coliseumResultPointData2);
				}
			}
			// HPOver uses >= and HPUnder uses <, so a percentage equal to value_ counts only as
			// over.
			if (value == Param.Common.eColiseumPointType.HPOver && hPPercent >= (float)value_)
			{
				setPoint(coliseumResultPointData2);
			}
			if (value == Param.Common.eColiseumPointType.HPUnder && hPPercent < (float)value_)
			{
				setPoint(coliseumResultPointData2);
			}
			if (value == Param.Common.eColiseumPointType.HitCount)
			{
				// Several hit logs matching value_ store the same row again, so it still counts
				// once.
				foreach (BattleManager.BattleHitLog hit_log in nowResultParam.Recode.hit_logs)
				{
					if (hit_log.hit == value_)
					{
						setPoint(coliseumResultPointData2);
					}
				}
			}
			if (value == Param.Common.eColiseumPointType.BlowCount)
			{
				foreach (BattleManager.BattleHitLog hit_log2 in nowResultParam.Recode.hit_logs)
				{
					if (hit_log2.blow == value_)
					{
						setPoint(coliseumResultPointData2);
					}
				}
			}
			if (value == Param.Common.eColiseumPointType.TotalDamage && nowResultParam.Damage.Sum >= value_)
			{
				setPoint(coliseumResultPointData2);
			}
			if (value == Param.Common.eColiseumPointType.MaxDamage && nowResultParam.Damage.Max >= value_)
			{
				setPoint(coliseumResultPointData2);
			}
		}
	}

	/// <summary>
	/// Rounds to a whole percent: 37 of 120 HP is 30.83, giving 31.
	/// </summary>
	private float getHPPercent(int now, int max)
	{
		float num = now;
		float num2 = max;
		float num3 = num / num2 * 100f;
		return Mathf.Round(num3);
	}

	/// <summary>
	/// Each call stores the given row under its point type, replacing any row stored earlier for
	/// that type.
	/// </summary>
	private void setPoint(Param.Coliseum.ColiseumResultPointData pointData)
	{
		Param.Common.eColiseumPointType key = (Param.Common.eColiseumPointType)pointData.coliseum_result_point_content;
		if (resultPointDict_.ContainsKey(key) && resultPointDict_[key].point > pointData.point)
		{
			resultPointDict_[key] = pointData;
		}
		else
		{
			resultPointDict_[key] = pointData;
		}
	}

	private void Update()
	{
	}

	/// <summary>
	/// Any click id ends the wait.
	/// </summary>
	private void onClick(int select)
	{
		action_ = eAction.OK;
	}
}
