using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of items made from ItemPrefab inside a draggable panel: Add makes one under the panel's
/// grid, Clear removes them all, Reposition lays them out.
/// </summary>
public class ScrollList : MonoBehaviour
{
	public class Item
	{
		public GameObject obj;
	}

	public GameObject[] ItemPrefab;

	private UIDraggablePanel panel_;
	private UIGrid grid_;
	private List<Item> items_ = new List<Item>();

	/// <summary>
	/// The panel this list scrolls (its own object's, or the one set by initialize); null when none.
	/// </summary>
	public UIDraggablePanel Panel
	{
		get
		{
			if (panel_ == null)
			{
				panel_ = GetComponentInChildren<UIDraggablePanel>();
			}
			return panel_;
		}
	}

	/// <summary>
	/// The grid the items go under: the first under the panel's object, else one on this object.
	/// </summary>
	public UIGrid Grid
	{
		get
		{
			if (grid_ == null)
			{
				Transform root = Panel != null ? Panel.transform : transform;
				grid_ = root.GetComponentInChildren<UIGrid>();
				if (grid_ == null)
				{
					grid_ = gameObject.attachComponent<UIGrid>();
				}
			}
			return grid_;
		}
	}

	public List<Item> Items
	{
		get { return items_; }
	}

	/// <summary>
	/// Uses the draggable panel of the object named panel_name.
	/// </summary>
	public void initialize(string panel_name)
	{
		GameObject go = GameObject.Find(panel_name);
		if (go != null)
		{
			panel_ = go.GetComponent<UIDraggablePanel>();
			grid_ = null;
		}
	}

	/// <summary>
	/// Makes an item from ItemPrefab[prefab_idx] at the end of the grid; with is_reposition the grid
	/// lays the items out again on its next update.
	/// </summary>
	public GameObject Add(int prefab_idx, bool is_reposition = true)
	{
		GameObject obj = Instantiate(ItemPrefab[prefab_idx]) as GameObject;
		Transform t = obj.transform;
		Grid.transform.bindTransform(t);
		Libs.clearCloneName(t);
		// The grid sorts by name, so the name keeps the order of adding.
		t.name = items_.Count.ToString("D4") + "_" + t.name;

		Item item = new Item();
		item.obj = obj;
		items_.Add(item);
		if (is_reposition)
		{
			Grid.repositionNow = true;
		}
		return obj;
	}

	public void Clear()
	{
		foreach (Item item in items_)
		{
			if (item.obj != null)
			{
				// Out of the grid at once, since Destroy waits for the end of the frame.
				item.obj.transform.parent = null;
				Destroy(item.obj);
			}
		}
		items_.Clear();
	}

	public void Reposition()
	{
		Grid.Reposition();
	}
}
