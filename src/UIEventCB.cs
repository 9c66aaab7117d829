using UnityEngine;

/// <summary>
/// Passes the NGUI press and release that reach its object on to OnCB (as an eCB value).
/// </summary>
public class UIEventCB : MonoBehaviour
{
	public enum eCB
	{
		Press,
		Release,
	}

	public Libs.SelectCB OnCB;

	void OnPress(bool is_pressed)
	{
		if (OnCB != null)
		{
			OnCB((int)(is_pressed ? eCB.Press : eCB.Release));
		}
	}
}
