// ------------------------------
using UnityEngine;

// ------------------------------
/// <summary>
/// カメラソートを設定.
/// </summary>
public class CameraSortMode : MonoBehaviour
{
	// ------------------------------
    public TransparencySortMode SortMode = TransparencySortMode.Default;

	// ------------------------------
	void Awake()
	{
		Camera	cam	= camera;
		// Applies the chosen transparency sort mode once on Awake, and only when this object has a
		// Camera.
		if( cam != null ) cam.transparencySortMode = SortMode;
	}
}
