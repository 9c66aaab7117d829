using UnityEngine;

/// <summary>
/// The object that spawns the debug menu; its GUIText is shown with the debug info overlay.
/// </summary>
public class DebugMenuFactory : MonoBehaviour {
}
