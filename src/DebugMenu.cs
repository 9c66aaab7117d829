using UnityEngine;

/// <summary>
/// Host of the debug menu pages. Main spawns no touch effect while one is open.
/// </summary>
public class DebugMenu : MonoBehaviour
{
	public static DebugMenu Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this) {
			Instance = null;
		}
	}
}
