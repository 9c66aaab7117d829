// Stand-in for the Unity engine: the object references a component added to a placeholder would have in its prefab.
using System;
using System.Reflection;

namespace UnityEngine
{
	public partial class GameObject
	{
		// A prefab made for this code sets its scripts' object references in the inspector: the serialized
		// GameObject fields (and GameObject array slots) left empty get blank placeholders named after the field.
		static Component FillPrefabReferences(Component c)
		{
			if (c == null || !(c is MonoBehaviour)) return c;
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0) continue;
					if (f.FieldType == typeof(GameObject))
					{
						if ((GameObject)f.GetValue(c) == null) f.SetValue(c, PrefabPlaceholder(f.Name));
					}
					else if (f.FieldType == typeof(GameObject[]))
					{
						GameObject[] slots = (GameObject[])f.GetValue(c);
						if (slots == null) continue;
						for (int i = 0; i < slots.Length; i++)
						{
							if (slots[i] == null) slots[i] = PrefabPlaceholder(f.Name + i);
						}
					}
				}
			}
			return c;
		}

		static GameObject PrefabPlaceholder(string name)
		{
			GameObject go = new GameObject(name, true);
			go.m_placeholder = true;
			return go;
		}
	}
}
