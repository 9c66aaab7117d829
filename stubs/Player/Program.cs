// Stand-in for the host program (the Unity player): builds the start scene and runs frames.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// mono Player.exe --server 127.0.0.1:PORT [--device ID] [--data DIR] [--scene TOOL[,COMPONENT...]]
/// Standard input, one command a line: tap NAME, drag NAME TARGET, type NAME TEXT, back, key KEYCODE,
/// wait N, show, gui, quit. After each command (and at start) frames run until the game is idle.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string server = null;
		string device = null;
		string data = null;
		string scene = null;
		for (int i = 0; i + 1 < args.Length; i += 2) {
			switch (args[i]) {
			case "--server": server = args[i + 1]; break;
			case "--device": device = args[i + 1]; break;
			case "--data": data = args[i + 1]; break;
			case "--scene": scene = args[i + 1]; break;
			default:
				Console.Error.WriteLine("unknown option " + args[i]);
				return 2;
			}
		}
		if (server == null) {
			Console.Error.WriteLine("usage: Player.exe --server 127.0.0.1:PORT [--device ID] [--data DIR]");
			return 2;
		}

		StartScene.Build(server, device, data, scene);
		if (!StartScene.RunIdle()) {
			return 0;
		}

		string line;
		while ((line = Console.In.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) {
				continue;
			}
			Console.WriteLine("> " + line);
			if (line == "quit") {
				break;
			}
			if (!Commands.Run(line)) {
				break;
			}
		}
		return 0;
	}
}

/// <summary>
/// A person's touches, as NGUI and Input deliver them.
/// </summary>
public static class Commands
{
	/// <summary>
	/// Runs one command line and the frames after it. Returns false when the game quit.
	/// </summary>
	public static bool Run(string line)
	{
		string[] words = line.Split(new char[] { ' ' }, 2);
		string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
		switch (words[0]) {
		case "tap":
			Tap(rest);
			break;
		case "drag": {
				string[] names = rest.Split(new char[] { ' ' }, 2);
				Drag(names[0], names.Length > 1 ? names[1].Trim() : string.Empty);
			}
			break;
		case "type": {
				string[] parts = rest.Split(new char[] { ' ' }, 2);
				Type(parts[0], parts.Length > 1 ? parts[1] : string.Empty);
			}
			break;
		case "back":
			EngineHost.PressKey(KeyCode.Escape);
			break;
		case "key":
			EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest));
			break;
		case "wait": {
				int n;
				if (!int.TryParse(rest, out n)) {
					Console.WriteLine("? wait N");
					return true;
				}
				for (int i = 0; i < n && !EngineHost.QuitRequested; i++) {
					EngineHost.Frame();
				}
				return !EngineHost.QuitRequested;
			}
		case "show":
			Console.Write(Show());
			return true;
		case "gui":
			// What the GUI (the debug overlays) drew in the last frame.
			foreach (string text in EngineHost.GuiTextsDrawn()) {
				Console.WriteLine("  " + text.Replace("\n", "\\n"));
			}
			return true;
		default:
			Console.WriteLine("? unknown command: " + words[0]);
			return true;
		}
		return StartScene.RunIdle();
	}

	static GameObject find(string name)
	{
		GameObject go = name.EndsWith("*") ? findPrefix(name) : GameObject.Find(name);
		if (go == null) {
			Console.WriteLine("? no active object named " + name);
		}
		return go;
	}

	// Where the object is seen: through the camera it stands under (the UI's or the 3D one), else the main one.
	// "a/b*": the first active child of a whose name starts with b (a card whose id the screen shows).
	static GameObject findPrefix(string name)
	{
		int slash = name.LastIndexOf('/');
		GameObject parent = slash > 0 ? GameObject.Find(name.Substring(0, slash)) : null;
		string prefix = name.Substring(slash + 1).TrimEnd('*');
		if (parent != null) {
			foreach (Transform child in parent.transform) {
				if (child.gameObject.activeInHierarchy && child.name.StartsWith(prefix)) {
					return child.gameObject;
				}
			}
		}
		return null;
	}

	static Vector3 screenPos(GameObject go)
	{
		Camera cam = null;
		for (Transform t = go.transform.parent; t != null && cam == null; t = t.parent) {
			// Read without asking a placeholder for one, which would add it.
			foreach (Component c in t.GetComponents<Component>()) {
				cam = cam ?? c as Camera;
			}
		}
		cam = cam ?? Camera.main;
		return cam != null ? cam.WorldToScreenPoint(go.transform.position) : go.transform.position;
	}

	/// <summary>
	/// Press, release and click on the object; the mouse is held for a frame, then released.
	/// </summary>
	public static void Tap(string name)
	{
		// No name: a touch on the screen's corner, where no object is.
		if (name.Length == 0) {
			EngineHost.SetMouse(true, Vector3.zero);
			EngineHost.Frame();
			EngineHost.SetMouse(false, Vector3.zero);
			EngineHost.Frame();
			return;
		}
		// A GUI button (the debug menu's) with that label drawn in the last frame: press it.
		if (GameObject.Find(name) == null && EngineHost.GuiButtonDrawn(name)) {
			EngineHost.PendingGuiClick = name;
			EngineHost.Frame();
			return;
		}
		GameObject go = (name.EndsWith("*") ? null : TapMissing.Find(name)) ?? find(name);
		if (go == null) {
			return;
		}
		// NGUI's raycast passes an object whose collider is off (a disabled button).
		if (colliderOff(go)) {
			Console.WriteLine("? " + name + " is off");
			return;
		}
		Vector3 pos = screenPos(go);
		EngineHost.SetMouse(true, pos);
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		EngineHost.Frame();
		EngineHost.SetMouse(false, pos);
		if (go != null) {
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		}
		if (go != null && go.activeInHierarchy) {
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
		EngineHost.Frame();
	}

	// The object's own collider, switched off (read without asking a placeholder for one, which would add it).
	static bool colliderOff(GameObject go)
	{
		foreach (Component c in go.GetComponents<Component>()) {
			if (c is Collider && !((Collider)c).enabled) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Press on the object, drag it onto the target's position, release there.
	/// </summary>
	public static void Drag(string name, string target_name)
	{
		GameObject go = find(name);
		GameObject target = find(target_name);
		if (go == null || target == null) {
			return;
		}
		Vector3 from = screenPos(go);
		Vector3 to = screenPos(target);
		EngineHost.SetMouse(true, from);
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		EngineHost.Frame();
		EngineHost.SetMouse(true, to);
		if (go != null) {
			go.SendMessage("OnDrag", new Vector2(to.x - from.x, to.y - from.y), SendMessageOptions.DontRequireReceiver);
			go.transform.position = target.transform.position;
		}
		EngineHost.Frame();
		EngineHost.SetMouse(false, to);
		if (go != null) {
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		}
		EngineHost.Frame();
	}

	/// <summary>
	/// The text typed into the object's UIInput, then Enter; on a UISlider, the value (0 to 1) it is slid to.
	/// </summary>
	public static void Type(string name, string text)
	{
		// No object of that name: the text goes to the next GUI text field drawn.
		if (GameObject.Find(name) == null) {
			EngineHost.PendingGuiText = text;
			EngineHost.Frame();
			EngineHost.PendingGuiText = null;
			return;
		}
		GameObject go = find(name);
		if (go == null) {
			return;
		}
		// A slider the object holds (read without asking a placeholder for one, which would add it).
		UISlider slider = null;
		foreach (Component c in go.GetComponents<Component>()) {
			if (c is UISlider) {
				slider = (UISlider)c;
			}
		}
		float value;
		if (slider != null && float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value)) {
			// Pressed, moved to that value, released.
			Vector3 pos = screenPos(go);
			EngineHost.SetMouse(true, pos);
			EngineHost.Frame();
			slider.sliderValue = value;
			EngineHost.SetMouse(false, pos);
			EngineHost.Frame();
			return;
		}
		UIInput input = go.GetComponent<UIInput>();
		if (input == null) {
			input = go.GetComponentInChildren<UIInput>();
		}
		if (input == null) {
			Console.WriteLine("? no UIInput on " + name);
			return;
		}
		input.Submit(text);
	}

	/// <summary>
	/// The active objects as an indented tree, each with its label's text.
	/// </summary>
	public static string Show()
	{
		StringBuilder sb = new StringBuilder();
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(Transform))) {
			Transform t = (Transform)o;
			if (t.parent == null) {
				show(sb, t, 0);
			}
		}
		return sb.ToString();
	}

	static void show(StringBuilder sb, Transform t, int depth)
	{
		if (!t.gameObject.activeInHierarchy) {
			return;
		}
		sb.Append(' ', depth * 2);
		sb.Append(t.name);
		UILabel label = t.GetComponent<UILabel>();
		if (label != null && !string.IsNullOrEmpty(label.text)) {
			sb.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
		}
		foreach (Component c in t.GetComponents<Component>()) {
			if (c is UISlider) {
				sb.Append(' ').Append(((UISlider)c).sliderValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
		}
		if (colliderOff(t.gameObject)) {
			sb.Append(" [off]");
		}
		sb.Append('\n');
		foreach (Transform child in t) {
			show(sb, child, depth + 1);
		}
	}
}
