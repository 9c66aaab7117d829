using UnityEngine;

/// <summary>
/// The device stats overlay; the debug menu finds it and turns it on or off through enabled.
/// </summary>
public class DeviceMonitor : MonoBehaviour {
}
