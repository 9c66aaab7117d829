// Stand-in for the Unity engine: a component a placeholder prefab gets on demand has its prefab references set (added by the battle branch).
using System;
using System.Reflection;

namespace UnityEngine
{
	public sealed partial class GameObject
	{
		// Set by LookupOrAdd for the one component it adds next.
		[ThreadStatic] static bool s_fillPrefabFields;

		// A prefab made for this code holds its serialized GameObject references (prefabs of
		// numbers, effects, items) set: the component's null GameObject fields, and the null
		// entries of its GameObject arrays, get blank placeholder prefabs, before it wakes.
		static void FillPrefabFields(Component c)
		{
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)))
					{
						continue;
					}
					string name = t.Name + "." + f.Name;
					if (f.FieldType == typeof(GameObject) && (f.GetValue(c) as GameObject) == null)
					{
						f.SetValue(c, PlaceholderPrefab(name));
					}
					else if (f.FieldType == typeof(GameObject[]) && f.GetValue(c) != null)
					{
						GameObject[] arr = (GameObject[])f.GetValue(c);
						for (int i = 0; i < arr.Length; i++)
						{
							if (arr[i] == null) arr[i] = PlaceholderPrefab(name + "." + i);
						}
					}
				}
			}
		}

		static GameObject PlaceholderPrefab(string name)
		{
			return (GameObject)Resources.Load("PrefabField/" + name, typeof(GameObject));
		}
	}
}
