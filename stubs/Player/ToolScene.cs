// Stand-in for the host program (the Unity player): a developers' tool's own scene, started as a development build would.
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// --scene A[,B...]: one GameObject named A carrying the components A, B... (the game's, or the engine's such as
/// GUIText), in place of the game's Main beside the start scene's systems. A public field of a component type that
/// the tool's scene would have set (CardViewer's CardLocator and PointTex) gets a child object of the field's name
/// carrying that component; the fields are filled before the object wakes, as a scene's are.
/// </summary>
public static class ToolScene
{
	public static void Build(string names)
	{
		string[] list = names.Split(',');
		GameObject go = new GameObject(list[0]);
		go.SetActive(false);
		foreach (string name in list) {
			Type t = typeof(Main).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + name);
			if (t == null) {
				Console.Error.WriteLine("? no component " + name);
				continue;
			}
			Component c = go.AddComponent(t);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				if (!typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract || f.GetValue(c) as Component != null) {
					continue;
				}
				GameObject child = new GameObject(f.Name);
				child.transform.parent = go.transform;
				f.SetValue(c, f.FieldType == typeof(Transform) ? child.transform : child.AddComponent(f.FieldType));
			}
		}
		go.SetActive(true);
	}
}
