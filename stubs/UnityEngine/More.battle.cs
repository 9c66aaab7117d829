// Stand-in for the Unity engine: a component a placeholder prefab gets on demand has its prefab references set.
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
		// entries of its GameObject arrays (ten when the array is unset), get blank placeholder
		// prefabs, before it wakes.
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
					else if (f.FieldType == typeof(GameObject[]))
					{
						// An array the prefab sets (one prefab per digit of a number) holds ten.
						GameObject[] arr = (GameObject[])f.GetValue(c);
						if (arr == null)
						{
							arr = new GameObject[10];
							f.SetValue(c, arr);
						}
						for (int i = 0; i < arr.Length; i++)
						{
							if (arr[i] == null) arr[i] = PlaceholderPrefab(name + "." + i);
						}
					}
				}
			}
		}

		// Components that the code adds itself and whose presence it asks about (a running tween,
		// a battle result's card under the touch): a placeholder doesn't make them on demand.
		static bool MadeOnDemand(Type type)
		{
			return type.Name != "iTween" && type.Name != "ResultCard";
		}

		static GameObject PlaceholderPrefab(string name)
		{
			return (GameObject)Resources.Load("PrefabField/" + name, typeof(GameObject));
		}
	}
}

namespace UnityEngine
{
	public partial class Transform
	{
		// The highest number of the numbered children a prefab made for this code holds, by the
		// name before the number: the three numbers of a guess, the five cards of a hand, the
		// five cards a battle result shows ("card1").
		static readonly System.Collections.Generic.Dictionary<string, int> s_numberedChildren = new System.Collections.Generic.Dictionary<string, int>
		{
			{ "select_number_", 3 },
			{ "card_", 4 },
			{ "card", 5 },
			{ "point_", 999 },
			{ "Button_", 10 },		// the summons' one-draw and ten-draw buttons
		};

		// The game's numbered children ("card_set_point_000", "num_img_00", "select_number_1") stand
		// for the ten digits of the battle field: a placeholder holds the children numbered 0 to 9
		// (or up to the number above), so a scan for the first missing number ends.
		static bool PlaceholderHolds(string name)
		{
			int i = name.Length;
			while (i > 0 && char.IsDigit(name[i - 1]))
			{
				i--;
			}
			if (i == name.Length || i == 0 || name.Length - i > 6)
			{
				return true;
			}
			int max;
			if (!s_numberedChildren.TryGetValue(name.Substring(0, i), out max))
			{
				if (name[i - 1] != '_')
				{
					return true;
				}
				max = 9;
			}
			return int.Parse(name.Substring(i)) <= max;
		}

		// The battle field of a prefab made for this code: its numbered points, each the stick its
		// touch ray is cast at, stand side by side above the hand, on the RayRecever layer, each with its box.
		static void LayOutPlaceholder(Transform t)
		{
			const string point = "card_set_point_";
			string name = t.m_gameObject.name;
			if (name.StartsWith(point) && t.m_parent.m_gameObject.name == "CardFrame")
			{
				t.localPosition = new Vector3(int.Parse(name.Substring(point.Length)) * 2f, 4f, 0f);
				t.m_gameObject.layer = LayerMask.NameToLayer("RayRecever");
				t.m_gameObject.GetComponent<Collider>();	// the box the touch ray hits, there from the start
			}
		}
	}
}
