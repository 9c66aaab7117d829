using UnityEngine;

/// <summary>
/// Opens the debug menu. It sits in the start scene of a development build with a GUIText
/// (the debug info line, shown or hidden from DebugMenuCommon); a touch on it opens the menu
/// when none is open.
/// </summary>
public class DebugMenuFactory : MonoBehaviour
{
	// A click as NGUI and the Player deliver it.
	void OnClick()
	{
		open();
	}

	void open()
	{
		if (DebugMenu.Instance == null)
		{
			new GameObject("DebugMenu").AddComponent<DebugMenu>();
		}
	}
}
