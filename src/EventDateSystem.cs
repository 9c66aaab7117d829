/*
 * Decides whether an event is open: when every open interval and open time field is zero or less
 * it is always open, otherwise the answer comes from GP.Instance.getEventDateRestTime.
 */
using UnityEngine;

//イベントの開催日時を判定するクラス
public class EventDateSystem
{
	//日時チェック用変数
	private static int[] dmms = new int[13];

	public static bool isStartEventOfDate(Param.Common.EventDate date)
	{
		//すべて無効値なら、常に開催
		if(
			date.open_interval_month_s <= 0
		 && date.open_interval_day_s <= 0
		 && date.open_interval_hour_s <= 0
		 && date.open_interval_minute_s <= 0
		 && date.open_interval_week_s <= 0
		 && date.open_time_uct_s <= 0
		 && date.open_time_jst_s <= 0
		)
		{
			return true;
		}
		else
		{
			// dmms is one shared static buffer that receives the six ref outputs, which are then
			// ignored.
			return GP.Instance.getEventDateRestTime( date
													, ref dmms[0],ref dmms[1],ref dmms[2],ref dmms[3],ref dmms[4],ref dmms[5]);
		}
	}
}
