// Stand-in for the host program (the Unity player): a tapped button that a prefab made for this code would hold.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The engine's blank placeholder prefabs only hold the children the code looks up by name. A screen
/// whose buttons the code wires generically (GetComponentsInChildren&lt;UIButton&gt; plus a switch on the
/// button's name, as Scene_Title does) therefore lacks the buttons it never names. A prefab made for
/// this code would hold them next to the buttons already registered, with the same message.
/// </summary>
public static class TapMissing
{
	/// <summary>
	/// The active object named name; when there is none, a blank child of that name with a UIButton and
	/// a UIButtonMessage carrying the same target, functionName and trigger as the registered buttons,
	/// made under the most recently made active placeholder object which, or whose children, hold registered
	/// UIButtonMessages. Null when there is no such placeholder.
	/// </summary>
	public static GameObject Find(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go != null) {
			return go;
		}
		GameObject[] placeholders = EngineHost.ActivePlaceholders();
		for (int i = placeholders.Length - 1; i >= 0; i--) {
			UIButtonMessage registered = registeredChildMessage(placeholders[i].transform);
			if (registered == null) {
				continue;
			}
			GameObject button = placeholders[i].transform.Find(name).gameObject;
			button.AddComponent<UIButton>();
			UIButtonMessage msg = button.AddComponent<UIButtonMessage>();
			msg.target = registered.target;
			msg.functionName = registered.functionName;
			msg.trigger = registered.trigger;
			Debug.Log("Player: made button " + name + " under " + placeholders[i].name + " (sends " + msg.functionName + ")");
			return button;
		}
		return null;
	}

	static UIButtonMessage registeredChildMessage(Transform parent)
	{
		// The placeholder itself counts: on a blank panel the code's GetComponentsInChildren<UIButton>
		// gets the panel's own (the engine's placeholder rule), registered as its buttons would be.
		List<Transform> holders = new List<Transform>();
		holders.Add(parent);
		foreach (Transform child in parent) {
			holders.Add(child);
		}
		foreach (Transform child in holders) {
			if (!child.gameObject.activeInHierarchy) {
				continue;
			}
			// GetComponents would add a missing component on a placeholder; this only reads.
			foreach (UIButtonMessage msg in child.GetComponentsInChildren<UIButtonMessage>(true)) {
				if (msg.gameObject == child.gameObject && !string.IsNullOrEmpty(msg.functionName)) {
					return msg;
				}
			}
		}
		return null;
	}
}
