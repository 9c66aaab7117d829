/*
 * Debug page showing the app version, the Input enable count, the user id and the device id. Start
 * caches the player data and device id after Setup, so the id rows appear only if player data
 * existed at that moment. Left and right on row 1 set Input.enable to false or true, and the
 * center button on rows 2 and 3 copies the shown id to the clipboard.
 */
using Param.User;
using System.Collections;

public class DebugMenuSystemTop : DebugMenuBase
{
	public string Name = "SystemTop";

	private enum eItem
	{
		AppliVersion,
		Input,
		UserID,
		DeviceID,
		MAX
	}

	private User userData_;

	private string deviceID_ = string.Empty;

	private IEnumerator Start()
	{
		yield return StartCoroutine(Setup(4, Name));
		userData_ = GP.Instance.PlayerData;
		deviceID_ = Main.getDeviceID();
		UtilityPlugin.initialize();
	}

	public override void OnDraw()
	{
		DrawItem(0, "AppliVersion : " + AppliConstants.VERSION);
		DrawItem(1, "Input : " + Input.enableCount + string.Empty);
		if (userData_ != null)
		{
			DrawItem(2, userData_.user_id.ToString(), eItemType.PressCenterButton);
			DrawItem(3, deviceID_, eItemType.PressCenterButton);
		}
	}

	public override void OnExecute()
	{
		if (IsPressLeftButton(1))
		{
			Input.enable = false;
		}
		if (IsPressRightButton(1))
		{
			Input.enable = true;
		}
		if (userData_ != null)
		{
			if (IsPressCenterButton(2))
			{
				UtilityPlugin.copyClipboard(userData_.user_id.ToString());
			}
			if (IsPressCenterButton(3))
			{
				UtilityPlugin.copyClipboard(deviceID_);
			}
		}
	}
}
