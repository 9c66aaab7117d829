using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Host of the debug menu pages. Main spawns no touch effect while one is open.
/// DebugMenuTop is the root: on it the host lists a button per page (the page's class name
/// less "DebugMenu"); an opened page gets a "Back" button, the root a "Close" button that
/// destroys the menu. Pages are made when first opened and kept while the menu is open.
/// </summary>
public class DebugMenu : MonoBehaviour
{
	public static DebugMenu Instance { get; private set; }

	const string CLOSE_LABEL = "Close";
	const string BACK_LABEL = "Back";

	DebugMenuBase top_;
	DebugMenuBase current_;
	List<Type> page_types_ = new List<Type>();
	Dictionary<Type, DebugMenuBase> pages_ = new Dictionary<Type, DebugMenuBase>();

	void Awake()
	{
		Instance = this;

		// The pages are every concrete DebugMenuBase in the game, as the menu prefab holds them.
		foreach (Type t in typeof(DebugMenuBase).Assembly.GetTypes())
		{
			if (t.IsSubclassOf(typeof(DebugMenuBase)) && !t.IsAbstract && t != typeof(DebugMenuTop))
			{
				page_types_.Add(t);
			}
		}
		page_types_.Sort((a, b) => string.CompareOrdinal(pageLabel(a), pageLabel(b)));

		top_ = openPage(typeof(DebugMenuTop));
		current_ = top_;
	}

	void OnDestroy()
	{
		if (Instance == this) {
			Instance = null;
		}
	}

	static string pageLabel(Type t)
	{
		return t.Name.StartsWith("DebugMenu") ? t.Name.Substring("DebugMenu".Length) : t.Name;
	}

	DebugMenuBase openPage(Type t)
	{
		DebugMenuBase page;
		if (!pages_.TryGetValue(t, out page))
		{
			GameObject go = new GameObject(t.Name);
			go.transform.parent = transform;
			page = (DebugMenuBase)go.AddComponent(t);
			pages_[t] = page;
		}
		return page;
	}

	void OnGUI()
	{
		if (current_ == top_)
		{
			if (GUI.Button(new Rect(0, 0, 200, 40), CLOSE_LABEL))
			{
				Destroy(gameObject);
				return;
			}
			for (int i = 0; i < page_types_.Count; i++)
			{
				if (GUI.Button(new Rect(0, 40 * (i + 1), 200, 40), pageLabel(page_types_[i])))
				{
					current_ = openPage(page_types_[i]);
				}
			}
		}
		else if (GUI.Button(new Rect(0, 0, 200, 40), BACK_LABEL))
		{
			current_ = top_;
		}

		// A page draws and reads its rows once its Start has run Setup; the presses of the last
		// frame are spent first.
		if (current_ != null && current_.IsReady)
		{
			current_.clearInput();
			GUI.Label(new Rect(200, 0, 400, 40), current_.PageName);
			current_.OnDraw();
			current_.OnExecute();
		}
	}
}
