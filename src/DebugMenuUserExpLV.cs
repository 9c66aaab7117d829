/*
 * Debug page for setting the player's level and adding experience through the server. Rows 0-2
 * change one level value by 1, 5 or 10 within 1..100, and rows 3-8 change one experience value by
 * steps from 1 to 100000 within 1..99999999; only rows 0 and 3 send. Both values are static, so
 * they survive a new instance of the page.
 */
using System.Collections;

public class DebugMenuUserExpLV : DebugMenuBase
{
	private enum Item
	{
		SetUserLevel,
		LV_5,
		LV_10,
		AddUserEXP,
		EXP_10,
		EXP_100,
		EXP_1000,
		EXP_10000,
		EXP_100000,
		MAX
	}

	private const int MAX_EXP = 99999999;

	private const int MAX_LV = 100;

	public string Name = "Exp LV";

	private static int level_;

	private bool is_sending_;

	private static int exp_ = 0;

	private IEnumerator Start()
	{
		yield return StartCoroutine(Setup(9, Name));
		// The level is taken from player data only while it is still 0, so a value chosen earlier
		// is kept.
		if (level_ == 0 && GP.Instance != null && GP.Instance.PlayerData != null)
		{
			level_ = GP.Instance.PlayerData.user_level;
		}
	}

	public override void OnDraw()
	{
		DrawItem(0, "Set LV : " + level_);
		DrawItem(1, "LV_5 ");
		DrawItem(2, "LV_10 ");
		DrawItem(3, "Add EXP : " + exp_);
		DrawItem(4, "EXP_10");
		DrawItem(5, "EXP_100");
		DrawItem(6, "EXP_1000");
		DrawItem(7, "EXP_10000");
		DrawItem(8, "EXP_100000");
	}

	public override void OnExecute()
	{
		// While a request runs, both the buttons and the value rows are frozen until the coroutine
		// clears is_sending_.
		if (!is_sending_)
		{
			if (IsPressCenterButton(0))
			{
				is_sending_ = true;
				StartCoroutine(sendSetLevel(level_));
			}
			else if (IsPressCenterButton(3))
			{
				is_sending_ = true;
				StartCoroutine(sendAddUserExp(exp_));
			}
			exp_ = (int)Vary(3, exp_, 1, 1, 99999999);
			exp_ = (int)Vary(4, exp_, 10, 1, 99999999);
			exp_ = (int)Vary(5, exp_, 100, 1, 99999999);
			exp_ = (int)Vary(6, exp_, 1000, 1, 99999999);
			exp_ = (int)Vary(7, exp_, 10000, 1, 99999999);
			exp_ = (int)Vary(8, exp_, 100000, 1, 99999999);
			level_ = (int)Vary(0, level_, 1, 1, 100);
			level_ = (int)Vary(1, level_, 5, 1, 100);
			level_ = (int)Vary(2, level_, 10, 1, 100);
		}
	}

	private IEnumerator sendAddUserExp(int exp)
	{
		yield return StartCoroutine(NetworkUtility.sendDebugAddUserExp(exp));
		is_sending_ = false;
	}

	private IEnumerator sendSetLevel(int lv)
	{
		yield return StartCoroutine(NetworkUtility.sendDebugSetLevel(lv));
		is_sending_ = false;
	}
}
