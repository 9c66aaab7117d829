// Stand-in for the host program (the Unity player): a developers' tool's own scene, started as a development build would.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// --scene A[,B...]: one GameObject named A carrying the components A, B... (the game's, or the engine's such as
/// GUIText), in place of the game's Main beside the start scene's systems. A public field of a component type that
/// the tool's scene would have set (CardViewer's CardLocator and PointTex) gets a child object of the field's name
/// carrying that component; the fields are filled before the object wakes, as a scene's are. A game scene
/// (--scene Scene_BattleTest) is no tool: Build returns false, the start scene holds Main as in the game, and
/// the scene is opened once the start scene's loading is done.
/// </summary>
public static class ToolScene
{
	public static bool Build(string names)
	{
		string[] list = names.Split(',');
		// A game scene: opened as the game opens scenes, once the start scene has loaded the player.
		SceneBase.eScene scene;
		if (list[0].StartsWith("Scene_") && Enum.TryParse(list[0].Substring(6), out scene)) {
			CoroutinePlayer.Instance.StartCoroutine(open(scene));
			return false;
		}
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
		return true;
	}

	static IEnumerator open(SceneBase.eScene scene)
	{
		while (SceneBase.NowScene == null || SceneBase.IsTransitScene || GP.Instance.PlayerData == null || GP.Instance.IsNowLoading) {
			yield return null;
		}
		yield return CoroutinePlayer.Instance.StartCoroutine(SceneBase.startNextSceneForce(scene, SceneBase.eFadeType.All));
	}
}
