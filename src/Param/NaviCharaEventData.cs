/*
 * One navigation-character event: an event id and its message text.
 */
using System;

namespace Param {
	namespace NaviChara {
		[Serializable]
		public class NaviCharaEventData : JsonParamBase
		{
			public int event_id;
			public string message;			
		}
	}
}
