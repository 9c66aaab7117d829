// Stand-in for NGUI: touch forwarding and dragging (UIForwardEvents, UIDragObject) and list layout (UIGrid, UIDraggablePanel).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Passes the touch messages it receives on to target, each only when its flag is set.
/// onSwipe is this game's own addition: OnSwipe(Vector2 direction).
/// </summary>
public class UIForwardEvents : MonoBehaviour
{
	public GameObject target;
	public bool onHover = false;
	public bool onPress = false;
	public bool onClick = false;
	public bool onDrag = false;
	public bool onSwipe = false;

	void OnHover(bool isOver)
	{
		if (onHover && target != null) target.SendMessage("OnHover", isOver, SendMessageOptions.DontRequireReceiver);
	}

	void OnPress(bool pressed)
	{
		if (onPress && target != null) target.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
	}

	void OnClick()
	{
		if (onClick && target != null) target.SendMessage("OnClick", gameObject, SendMessageOptions.DontRequireReceiver);
	}

	void OnDrag(Vector2 delta)
	{
		if (onDrag && target != null) target.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
	}

	void OnSwipe(Vector2 dir)
	{
		if (onSwipe && target != null) target.SendMessage("OnSwipe", dir, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>
/// Moves target (its own transform when null) with the drag: OnDrag's delta, in UI units, is added to its position.
/// IsUpdateDisable is this game's own addition: while set, drags don't move the object.
/// </summary>
public class UIDragObject : MonoBehaviour
{
	public Transform target;
	public bool IsUpdateDisable = false;

	Vector3 mLastPos;
	bool mPressed = false;

	void OnPress(bool pressed)
	{
		if (!enabled) return;
		mPressed = pressed;
		if (pressed)
		{
			Transform t = (target != null) ? target : transform;
			mLastPos = t.position;
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (!enabled || !mPressed || IsUpdateDisable) return;
		Transform t = (target != null) ? target : transform;
		Vector3 offset = new Vector3(delta.x, delta.y, 0f);
		mLastPos = mLastPos + offset;
		t.localPosition = t.localPosition + offset;
	}

	/// <summary>
	/// The game's own addition: restarts the drag from this world position (after it moved the object itself).
	/// </summary>
	public void updateLastPos(Vector3 pos)
	{
		mLastPos = pos;
	}
}

/// <summary>
/// Lays its active children out in rows of cellWidth by cellHeight, sorted by name.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (t.gameObject.activeSelf) list.Add(t);
		}
		list.Sort(delegate(Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); });

		int x = 0;
		int y = 0;
		foreach (Transform t in list)
		{
			float depth = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal)
				? new Vector3(cellWidth * x, -cellHeight * y, depth)
				: new Vector3(cellWidth * y, -cellHeight * x, depth);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

/// <summary>
/// A scrolled panel; ResetPosition scrolls back to where it started.
/// </summary>
public class UIDraggablePanel : MonoBehaviour
{
	bool mStarted = false;
	Vector3 mStartPos;

	void Awake()
	{
		mStartPos = transform.localPosition;
		mStarted = true;
	}

	public void ResetPosition()
	{
		if (!mStarted)
		{
			mStartPos = transform.localPosition;
			mStarted = true;
		}
		transform.localPosition = mStartPos;
	}
}
