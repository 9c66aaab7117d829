// Stand-in for the game's prefabs and asset bundles, which can't be had: what they would hold beyond the engine's
// placeholder rules, consulted by the engine stand-in through its one hook (UnityEngine.PrefabHook). This file: a
// component a placeholder prefab gets on demand has its prefab references set (a quest point's and a damage popup's
// prefabs with their children); the numbered children a prefab holds; the battle field's points, buttons' and cards' tweens;
// the help windows' tweens.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public partial class PrefabStandIn : PrefabHook
{
	// A prefab made for this code holds its serialized GameObject references (prefabs of
	// numbers, effects, items) set: the component's null GameObject fields, and the null
	// entries of its GameObject arrays (ten when the array is unset), get blank placeholder
	// prefabs, before it wakes.
	public override void Fill(Component c)
	{
		// A skill effect's prefab holds its animation (PrefabStandIn.effects.cs).
		if (c is BattleSkillEffectInfo)
		{
			c.gameObject.AddComponent<SkillEffectAnimation>();
		}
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
				else
				{
					FillPrefabList(c, f, name);
				}
			}
		}
	}

	// Components that the code adds itself and whose presence it asks about (a running tween,
	// a battle result's card under the touch): a placeholder doesn't make them on demand.
	public override bool MadeOnDemand(Type type)
	{
		return type.Name != "iTween" && type.Name != "ResultCard";
	}

	// The prefab a field names, where the code looks up its clone by name (QuestState_AreaMap:
	// "QuestPoint(Clone)/Button" under a point); other placeholders are named after the field.
	static readonly Dictionary<string, string> s_prefabNames = new Dictionary<string, string>
	{
		{ "QuestPoint.Root", "QuestPoint" },
	};

	static GameObject PlaceholderPrefab(string name)
	{
		string prefab;
		GameObject go = (GameObject)Resources.Load("PrefabField/" + (s_prefabNames.TryGetValue(name, out prefab) ? name + "/" + prefab : name), typeof(GameObject));
		// A quest point's prefab holds its button as the child "Button" (QuestPoint's "Button/mp/Label").
		if (prefab == "QuestPoint")
		{
			go.transform.Find("Button").GetComponent<UIButton>();
		}
		// A damage popup's prefab for n digits (BattleDamagePopup.Prefabs[n-1]) holds a sprite per
		// digit, named by the digit it shows ("num1".."numN").
		const string popup = "BattleDamagePopup.Prefabs.";
		for (int d = 1; name.StartsWith(popup) && d <= int.Parse(name.Substring(popup.Length)) + 1; d++)
		{
			go.transform.Find("num" + d).GetComponent<UISprite>();
		}
		return go;
	}

	// The highest number of the numbered children a prefab made for this code holds, by the
	// name before the number: the three numbers of a guess, the five cards of a hand, the
	// five cards a battle result shows ("card1").
	static readonly Dictionary<string, int> s_numberedChildren = new Dictionary<string, int>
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
	public override bool Holds(string name)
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

	// A child a placeholder has just made: the battle field's points, the card grid's and deck
	// list's slots, the battle select's free battle entry.
	public override void ChildMade(Transform t)
	{
		LayOutPlaceholder(t);
		LayOutCardPlaceholder(t);
		FillPlaceholder(t);
		// The help screens' windows (Menu_Help_Top, Menu_Help_Topic) hold a tween for each move
		// their menus play: in from the right (group 0), out (1), in from the left (2).
		if (t.m_gameObject.name == "window" && t.m_parent.m_gameObject.name.StartsWith("Panel_help_"))
		{
			for (int group = 0; group < 3; group++)
			{
				UITweener tw = t.m_gameObject.AddComponent<TweenAlpha>();
				tw.tweenGroup = group;
				tw.enabled = false;
			}
		}
		// The item code list's "no items" notice is off in its prefab; Menu_ExCodeItemTop only turns it on.
		if (t.m_gameObject.name == "no_item" && t.m_parent.m_gameObject.name.StartsWith("Panel_itemcode_top"))
		{
			t.m_gameObject.SetActive(false);
		}
	}

	// The battle field of a prefab made for this code: its numbered points, each the stick its
	// touch ray is cast at, stand side by side above the hand, with a box on the RayRecever layer.
	static void LayOutPlaceholder(Transform t)
	{
		const string point = "card_set_point_";
		string name = t.m_gameObject.name;
		if (name.StartsWith(point) && t.m_parent.m_gameObject.name == "CardFrame")
		{
			t.localPosition = new Vector3(int.Parse(name.Substring(point.Length)) * 2f, 4f, 0f);
			t.m_gameObject.layer = LayerMask.NameToLayer("RayRecever");
			t.m_gameObject.AddComponent<BoxCollider>();
		}
		// The battle menu's buttons (Menu_BattleMain) each hold two tweens: one that moves the
		// button onto the screen (tween group in_screen) and one that moves it off (out_screen).
		if (name == "button_attack" || name == "LogBoard" || name.StartsWith("player_summon0"))
		{
			for (int group = 0; group < 2; group++)
			{
				UITweener tw = t.m_gameObject.AddComponent<TweenPosition>();
				tw.tweenGroup = group;
				tw.enabled = false;
			}
		}
		// A battle card's Rocater holds the slides Menu_BattleMain.moveRestCard plays: out of
		// sight (tween group Out) and back to its place (In).
		if (name == "Rocater" && t.m_parent.m_gameObject.name.StartsWith("BattleCard"))
		{
			Vector3 away = new Vector3(0f, -4f, 0f);
			TweenPosition out_ = t.m_gameObject.AddComponent<TweenPosition>();
			out_.to = away;
			out_.duration = 0.3f;
			out_.enabled = false;
			TweenPosition in_ = t.m_gameObject.AddComponent<TweenPosition>();
			in_.from = away;
			in_.tweenGroup = 1;
			in_.duration = 0.3f;
			in_.enabled = false;
		}
	}
}
