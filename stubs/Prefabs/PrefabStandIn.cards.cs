// Stand-in for the game's prefabs, which can't be had (see PrefabStandIn.cs): the card menus' prefabs (the
// card grid's and deck list's slots; a serialized prefab list's entry).
public partial class PrefabStandIn
{
	// The card grid of a prefab made for this code: the numbered locators of a card list
	// ("Cards/Grid/locator000") stand side by side below the screen's buttons (which sit at
	// 0,0), each card's touch ray hitting its own.
	static void LayOutCardPlaceholder(UnityEngine.Transform t)
	{
		const string locator = "locator";
		string name = t.m_gameObject.name;
		int n;
		if (name.StartsWith(locator) && t.m_parent.m_gameObject.name == "Grid" && int.TryParse(name.Substring(locator.Length), out n))
		{
			t.localPosition = new UnityEngine.Vector3(n * 2f, -2f, 0f);
		}
		// The deck list's slots (Menu_CardDeckTop walks the children of "teamselect/cards"):
		// the leader's and the nine members' ("card_1".."card_9"), side by side.
		if (name == "cards" && t.m_parent.m_gameObject.name == "teamselect")
		{
			t.MakePlaceholderChild("card_leader").localPosition = new UnityEngine.Vector3(0f, 2f, 0f);
			for (int i = 1; i <= 9; i++)
			{
				t.MakePlaceholderChild("card_" + i).localPosition = new UnityEngine.Vector3(i * 2f, 2f, 0f);
			}
		}
	}

	// A serialized list of entries that each name a prefab (ArrangementObject.Prefab: the
	// rarity stars a card's detail lines up) holds one such entry on a prefab made for this
	// code: an unset list gets one new entry with blank placeholder prefabs.
	static void FillPrefabList(UnityEngine.Component c, System.Reflection.FieldInfo f, string name)
	{
		System.Type t = f.FieldType;
		if (!t.IsGenericType || t.GetGenericTypeDefinition() != typeof(System.Collections.Generic.List<>) || f.GetValue(c) != null)
		{
			return;
		}
		System.Type item = t.GetGenericArguments()[0];
		System.Reflection.FieldInfo[] prefabs = System.Array.FindAll(item.GetFields(), x => x.FieldType == typeof(UnityEngine.GameObject));
		if (!item.IsClass || prefabs.Length == 0 || item.GetConstructor(System.Type.EmptyTypes) == null)
		{
			return;
		}
		object entry = System.Activator.CreateInstance(item);
		foreach (System.Reflection.FieldInfo p in prefabs)
		{
			p.SetValue(entry, PlaceholderPrefab(name + "." + p.Name));
		}
		System.Collections.IList list = (System.Collections.IList)System.Activator.CreateInstance(t);
		list.Add(entry);
		f.SetValue(c, list);
	}
}
