// Stand-in for NGUIUtilScalableUIRoot (an NGUI add-on that fits a UI made for manualWidth x manualHeight to the screen): its static size and the vertical offset of the extra screen height.
using UnityEngine;

public class NGUIUtilScalableUIRoot : MonoBehaviour
{
	public static int manualWidth = 640;
	public static int manualHeight = 1136;

	/// <summary>
	/// Half the height, in UI units, that the screen has beyond the UI when the UI fills the screen's width;
	/// positive for the top edge, negative for the bottom edge, zero on screens no taller than the UI.
	/// </summary>
	public static Vector2 GetOffsetY(bool isTop)
	{
		float offset = 0f;
		if (Screen.width > 0)
		{
			float height = (float)Screen.height * manualWidth / Screen.width;
			offset = Mathf.Max(0f, (height - manualHeight) * 0.5f);
		}
		return new Vector2(0f, isTop ? offset : -offset);
	}

	/// <summary>
	/// Moves t by that offset, so it keeps to the screen's top (or bottom) edge.
	/// </summary>
	public static void OffsetUIY(Transform t, bool isTop)
	{
		Vector3 pos = t.localPosition;
		pos.y += GetOffsetY(isTop).y;
		t.localPosition = pos;
	}
}
