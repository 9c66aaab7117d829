using UnityEngine;

/// <summary>
/// Calls CB with the button when a registered button's trigger happens.
/// </summary>
public class UIButtonMsgCB : MonoBehaviour
{
	public Libs.GetCB CB;

	public void register(GameObject button, UIButtonMessage.Trigger trig)
	{
		NGUILibs.registerButtonMsgNGUI(button, gameObject, "onButtonMsg", trig);
	}

	void onButtonMsg(GameObject button)
	{
		if (CB != null)
		{
			CB(button);
		}
	}
}
