using UnityEngine;

/// <summary>
/// Passes the animation events of its object (a call of onEvent with a string) on to OnEventCB.
/// </summary>
public class AnimEventRecever : MonoBehaviour
{
	public delegate void OnEvent(string str);
	public OnEvent OnEventCB;

	void onEvent(string str)
	{
		if (OnEventCB != null)
		{
			OnEventCB(str);
		}
	}
}
