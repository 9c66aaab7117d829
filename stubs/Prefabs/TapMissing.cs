// Stand-in for the game's prefabs, which can't be had (see PrefabStandIn.cs): a tapped button that a prefab
// made for this code would hold, where the panel's handler names it.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The engine's blank placeholder prefabs only hold the children the code looks up by name, with the
/// components the code asks for. A screen whose buttons the code wires generically
/// (GetComponentsInChildren&lt;UIButton&gt; plus a switch on the button's name, as Scene_Title does)
/// therefore lacks the buttons it never names, or holds them blank (BTN_modelchange, looked up only
/// for its label). A prefab made for this code would hold them as buttons next to the buttons
/// already registered, with the same message, where the handler's own class holds the name (looks
/// it up, or compares a clicked object's name with it).
/// </summary>
public static class TapMissing
{
	/// <summary>
	/// The active object named name. When there is none, a blank child of that name is made, with a
	/// UIButton and a UIButtonMessage carrying the same target, functionName and trigger as the
	/// registered buttons, under the most recently made active placeholder object whose children hold
	/// registered UIButtonMessages (failing that, one holding a registered one itself, as a blank panel
	/// does), whose handler's class holds the name. A blank placeholder of that name under such an
	/// object, without any UIButtonMessage, gets the same two. Null when there is no such object.
	/// </summary>
	public static GameObject Find(string name)
	{
		GameObject[] placeholders = activePlaceholders();
		GameObject go = GameObject.Find(name);
		if (go != null) {
			Transform parent = go.transform.parent;
			UIButtonMessage registered = null;
			if (parent != null && System.Array.IndexOf(placeholders, go) >= 0 && System.Array.IndexOf(placeholders, parent.gameObject) >= 0 && ownMessage(go.transform, false) == null) {
				registered = registeredMessage(parent);
			}
			if (registered != null && holds(registered, name)) {
				wire(go, registered);
			}
			return go;
		}
		// Children holding registered buttons first; else an object registered itself (a blank panel).
		for (int pass = 0; pass < 2; pass++) {
			for (int i = placeholders.Length - 1; i >= 0; i--) {
				UIButtonMessage registered = pass == 0 ? childMessage(placeholders[i].transform) : ownMessage(placeholders[i].transform, true);
				if (registered != null && holds(registered, name)) {
					go = placeholders[i].transform.Find(name).gameObject;
					wire(go, registered);
					return go;
				}
			}
		}
		return null;
	}

	// The active placeholder objects of the scene, oldest first (the order they were made in).
	static GameObject[] activePlaceholders()
	{
		List<GameObject> list = new List<GameObject>();
		foreach (GameObject go in EngineHost.SceneObjects()) {
			if (go.m_placeholder && go.activeInHierarchy) {
				list.Add(go);
			}
		}
		return list.ToArray();
	}

	// Whether the class of the message's handler (its method on the target, and the class's own
	// coroutines and lambdas) holds the name as a string in its code.
	static bool holds(UIButtonMessage registered, string name)
	{
		const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		if (registered.target == null) {
			return false;
		}
		foreach (MonoBehaviour mb in registered.target.GetComponents<MonoBehaviour>()) {
			MethodInfo handler = mb.GetType().GetMethod(registered.functionName, all);
			if (handler == null) {
				continue;
			}
			List<System.Type> types = new List<System.Type>(handler.DeclaringType.GetNestedTypes(BindingFlags.NonPublic));
			types.Add(handler.DeclaringType);
			foreach (System.Type t in types) {
				foreach (MethodBase m in System.Linq.Enumerable.Concat<MethodBase>(t.GetMethods(all | BindingFlags.DeclaredOnly), t.GetConstructors(all))) {
					byte[] il = m.GetMethodBody() != null ? m.GetMethodBody().GetILAsByteArray() : new byte[0];
					// ldstr (0x72) with a user-string token (0x70xxxxxx)
					for (int i = 0; i + 4 < il.Length; i++) {
						if (il[i] == 0x72 && il[i + 4] == 0x70 && stringAt(m.Module, System.BitConverter.ToInt32(il, i + 1)) == name) {
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	static string stringAt(Module module, int token)
	{
		try {
			return module.ResolveString(token);
		} catch (System.ArgumentException) {
			return null;
		}
	}

	static void wire(GameObject button, UIButtonMessage registered)
	{
		button.AddComponent<UIButton>();
		UIButtonMessage msg = button.AddComponent<UIButtonMessage>();
		msg.target = registered.target;
		msg.functionName = registered.functionName;
		msg.trigger = registered.trigger;
		Debug.Log("Player: made " + button.name + " a button under " + button.transform.parent.name + " (sends " + msg.functionName + ")");
	}

	// A registered UIButtonMessage on one of the object's active children, else on the object itself:
	// on a blank panel the code's GetComponentsInChildren<UIButton> gets the panel's own (the engine's
	// placeholder rule), registered as its buttons would be.
	static UIButtonMessage registeredMessage(Transform holder)
	{
		UIButtonMessage msg = childMessage(holder);
		return msg != null ? msg : ownMessage(holder, true);
	}

	static UIButtonMessage childMessage(Transform holder)
	{
		UIButtonMessage msg;
		foreach (Transform child in holder) {
			if (child.gameObject.activeInHierarchy && (msg = ownMessage(child, true)) != null) {
				return msg;
			}
		}
		return null;
	}

	// The object's own UIButtonMessage (a registered one only if asked). Asking a placeholder for a
	// missing UIButtonMessage would add one; every object has a Transform, so this only reads.
	static UIButtonMessage ownMessage(Transform t, bool registered_only)
	{
		foreach (Component c in t.GetComponentsInChildren<Component>(true)) {
			UIButtonMessage msg = c as UIButtonMessage;
			if (msg != null && msg.gameObject == t.gameObject && (!registered_only || !string.IsNullOrEmpty(msg.functionName))) {
				return msg;
			}
		}
		return null;
	}
}
