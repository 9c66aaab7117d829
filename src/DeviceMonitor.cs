using UnityEngine;

/// <summary>
/// Device stats overlay of a development build: managed memory in use, drawn while enabled
/// (DebugMenuCommon toggles it).
/// </summary>
public class DeviceMonitor : MonoBehaviour
{
	void OnGUI()
	{
		GUI.Label(new Rect(0, Screen.height - 40, 400, 40), "Mem : " + (System.GC.GetTotalMemory(false) / 1024) + "KB");
	}
}
