namespace Param.Common {

	/// 日時データ
	[System.Serializable]
	public class EventDate : JsonParamBase
	{
		public int  open_interval_month_s; // : mixed,
		public int open_interval_day_s; // : mixed,
		public int open_interval_hour_s; // : mixed,
		public int open_interval_minute_s; // : mixed,
		public int open_interval_week_s; // : mixed,
		/// <summary>
		/// Open time has both uct and jst fields, while close has only interval fields.
		/// </summary>
		public int open_time_uct_s; // : mixed,
		public int open_time_jst_s; // : mixed,
		public int close_interval_month_s; // : mixed,
		public int close_interval_day_s; // : mixed,
		public int close_interval_hour_s; // : mixed,
		public int close_interval_minute_s; // : mixed
	}
}
