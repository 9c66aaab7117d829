// Stand-in for the Unity engine: the host's view of the placeholder objects in the scene.
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		// The active placeholder objects of the scene, oldest first (the order they were made in).
		public static GameObject[] ActivePlaceholders()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in SceneObjects())
			{
				if (go.m_placeholder && go.activeInHierarchy) list.Add(go);
			}
			return list.ToArray();
		}
	}
}
