/*
 * Debug page for general runtime switches: game speed, the DeviceMonitor component, the on-screen
 * game info, the debug log view and network log drawing. Start looks up DeviceMonitor and
 * GameInfos in the scene after Setup. Items whose object was not found are neither drawn nor
 * handled.
 */
using UnityEngine;
using System.Collections;

namespace Debug_Object
{
	public class DebugMenuCommon : DebugMenuBase {

		public string Name = "Common";

		DeviceMonitor device_monitor_;

		/// <summary>
		/// Game speed in tenths: 10 means a Time.timeScale of 1.0, and the allowed range of 0 to
		/// 200 covers 0x to 20x.
		/// </summary>
		int time_scale_;

		bool is_sending_user_data_;

		GameInfos infos_;

		enum Item
		{
			GameSpeed,
			DeviceMonitor,
			IsDrawDebugInfo,
			IsDrawDebugLog,
			IsDrawLogNetwork,
			MAX
		}

		// Use this for initialization
		IEnumerator Start () {
		
			yield return StartCoroutine(Setup((int)Item.MAX, Name));

			// The current timeScale is converted to tenths and truncated, so 1.0 becomes 10.
			time_scale_ = (int)(Time.timeScale * 10);

			device_monitor_ =  FindObjectOfType(typeof(DeviceMonitor)) as DeviceMonitor;

			infos_ =  FindObjectOfType(typeof(GameInfos)) as GameInfos;
		}
		
		public override void OnDraw()
		{
			DrawItem((int)Item.GameSpeed, "GameSpeed : " + getTimeScale());
			if(device_monitor_ != null)
			{
				DrawItem((int)Item.DeviceMonitor, "DeviceMonitor : " + device_monitor_.enabled, eItemType.Normal);
			}
			DrawItem((int)Item.IsDrawDebugLog, "IsDrawDebugLog : " + DebugLogDrower.isDraw, eItemType.Normal);
			DrawItem((int)Item.IsDrawLogNetwork, "IsDrawLogNetwork : " + WWWManager.IsDrawLog, eItemType.Normal);

			if(infos_ != null)
			{
				DrawItem((int)Item.IsDrawDebugInfo, "IsDrawDebugInfo : " + infos_.IsDraw, eItemType.Normal);
			}
		}

		public override void OnExecute()
		{ 
			int work = 0;
			work = (int)Vary((int)Item.GameSpeed,  time_scale_, 1, 0, 200);
			// Time.timeScale is written only when the value has changed, so it is not reset every
			// frame.
			if(time_scale_ != work)
			{
				time_scale_ = (int)work;
				Time.timeScale = getTimeScale();
			}

			if(device_monitor_ != null)
			{
				bool is_draw_work = device_monitor_.enabled;
				if(IsPressCenterButton((int)Item.DeviceMonitor))
				{
					device_monitor_.enabled = (is_draw_work == false);
				}
			}
			if(is_sending_user_data_ == false)
			{
				if(infos_ != null)
				{
					if(IsPressCenterButton((int)Item.IsDrawDebugInfo))
					{
						infos_.IsDraw = (infos_.IsDraw == false);
						// The GUIText on the DebugMenuFactory object is shown or hidden to match
						// infos_.IsDraw.
						DebugMenuFactory factory = FindObjectOfType(typeof(DebugMenuFactory)) as DebugMenuFactory;
						if(factory !=null)
						{
							GUIText gui =factory.GetComponent<GUIText>();
							gui.enabled = infos_.IsDraw;
						}
					}
				}
			}
			if(IsPressCenterButton((int)Item.IsDrawDebugLog))
			{
				DebugLogDrower.isDraw = (DebugLogDrower.isDraw == false);
			}
			if(IsPressCenterButton((int)Item.IsDrawLogNetwork))
			{
				WWWManager.IsDrawLog = (WWWManager.IsDrawLog == false);
			}
		}
	
		float getTimeScale()
		{
			return (float)time_scale_ * 0.1f;
		}

	}
}
