/*
 * Debug page that holds a date and time, lets it be stepped by year, month, day, hour or minute,
 * and copies its parts into GP's Debug_ fields every frame. The IsOverrideDateTime flag is toggled
 * separately. date_time_ is static, so the chosen time persists across instances and starts from
 * the clock time when the type is initialized.
 */
using UnityEngine;
using System.Collections;

namespace Debug_Object
{

	public class DebugMenuDateTime : DebugMenuBase
	{

		public string Name = "DateTime";


		#region 項目選択
		enum Item
		{
			Is_Override,
			Draw,
			Time_Minute,
			Time_Hour,
			Time_Day,
			Time_Month,
			Time_Year,
			MAX
		}
		#endregion


		static System.DateTime date_time_ = System.DateTime.Now;


		IEnumerator Start()
		{
			yield return StartCoroutine(Setup((int)Item.MAX, Name));
		}

		public override void OnDraw()
		{
			DrawItem((int)Item.Is_Override, "上書き " + (GP.isDebugFlag(GP.eDebugFlag.IsOverrideDateTime) ? "ON" : "OFF"), eItemType.Normal);

			string dayofweek = string.Empty;
			// Maps each of the seven weekdays to its Japanese label.
			switch(date_time_.DayOfWeek)
			{
				case System.DayOfWeek.Friday:	dayofweek = "金曜日";	break;
				case System.DayOfWeek.Monday:	dayofweek = "月曜日";	break;
				case System.DayOfWeek.Saturday:	dayofweek = "土曜日";	break;
				case System.DayOfWeek.Sunday:	dayofweek = "日曜日";	break;
				case System.DayOfWeek.Thursday:	dayofweek = "木曜日";	break;
				case System.DayOfWeek.Tuesday:	dayofweek = "火曜日";	break;
				case System.DayOfWeek.Wednesday:	dayofweek = "水曜日";	break;
			}
			// Parts are not zero-padded, so minute 5 shows as 5 rather than 05.
			DrawItem((int)Item.Draw, date_time_.Year.ToString() + "/" + date_time_.Month.ToString() + "/" + date_time_.Day.ToString() + "/" + date_time_.Hour.ToString() + ":" + date_time_.Minute.ToString() + "(" + dayofweek + ")", eItemType.Normal);

			DrawItem((int)Item.Time_Year, "年 : " + date_time_.Year);
			DrawItem((int)Item.Time_Month, "月 : " + date_time_.Month);
			DrawItem((int)Item.Time_Day, "日 : " + date_time_.Day);
			DrawItem((int)Item.Time_Hour, "時 : " + date_time_.Hour);
			DrawItem((int)Item.Time_Minute, "分 : " + date_time_.Minute);
		}

		public override void OnExecute()
		{
			if (IsPressCenterButton((int)Item.Is_Override))
			{
				if (GP.isDebugFlag(GP.eDebugFlag.IsOverrideDateTime))
				{
					GP.offDebugFlag(GP.eDebugFlag.IsOverrideDateTime);
				}
				else
				{
					GP.onDebugFlag(GP.eDebugFlag.IsOverrideDateTime);
				}
			}


			if (IsPressLeftButton((int)Item.Time_Year))
			{
				// DateTime arithmetic carries over into the other fields: adding an hour at 23:00
				// moves to the next day. AddMonths clamps the day to the length of the target
				// month, so January 31 plus one month gives the last day of February.
				date_time_ = date_time_.AddYears(-1);
			}
			if (IsPressRightButton((int)Item.Time_Year))
			{
				date_time_ = date_time_.AddYears(1);
			}

			if (IsPressLeftButton((int)Item.Time_Month))
			{
				date_time_ = date_time_.AddMonths(-1);
			}
			if (IsPressRightButton((int)Item.Time_Month))
			{
				date_time_ = date_time_.AddMonths(1);
			}

			if (IsPressLeftButton((int)Item.Time_Day))
			{
				date_time_ = date_time_.AddDays(-1);
			}
			if (IsPressRightButton((int)Item.Time_Day))
			{
				date_time_ = date_time_.AddDays(1);
			}

			if (IsPressLeftButton((int)Item.Time_Hour))
			{
				date_time_ = date_time_.AddHours(-1);
			}
			if (IsPressRightButton((int)Item.Time_Hour))
			{
				date_time_ = date_time_.AddHours(1);
			}

			if (IsPressLeftButton((int)Item.Time_Minute))
			{
				date_time_ = date_time_.AddMinutes(-1);
			}
			if (IsPressRightButton((int)Item.Time_Minute))
			{
				date_time_ = date_time_.AddMinutes(1);
			}

			// Copied every frame even while the override is off, so GP always holds the time set
			// in this menu.
			GP.Debug_Year = date_time_.Year;
			GP.Debug_Month = date_time_.Month;
			GP.Debug_Day = date_time_.Day;
			GP.Debug_Hour = date_time_.Hour;
			GP.Debug_Minute = date_time_.Minute;
		}


	}
}
