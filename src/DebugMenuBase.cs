using UnityEngine;
using System.Collections;

/// <summary>
/// Base of the debug menu pages. The host (DebugMenu) draws the open page each frame with
/// OnDraw and then lets it read the presses of its items with OnExecute. Each item is one row:
/// a centre button with its label, left and right buttons for the types that change a value,
/// or a text field for the string types.
/// </summary>
public abstract class DebugMenuBase : MonoBehaviour
{
	public enum eItemType
	{
		Normal,
		Default,
		changible,
		unchangible,
		writable,
		PressCenterButton,
		Button,
		StringBox,
		StringEditor,
	}

	/// <summary>
	/// Title given to Setup.
	/// </summary>
	public string PageName { get; private set; }

	bool[] press_center_;
	bool[] press_left_;
	bool[] press_right_;
	string[] texts_;
	bool[] edited_;

	const float ITEM_HEIGHT = 40f;

	public abstract void OnDraw();
	public abstract void OnExecute();

	/// <summary>
	/// Makes the page's rows; from then on the host draws the page.
	/// </summary>
	protected IEnumerator Setup(int itemCount, string pageName)
	{
		PageName = pageName;
		press_center_ = new bool[itemCount];
		press_left_ = new bool[itemCount];
		press_right_ = new bool[itemCount];
		texts_ = new string[itemCount];
		edited_ = new bool[itemCount];
		yield break;
	}

	public bool IsReady
	{
		get { return press_center_ != null; }
	}

	/// <summary>
	/// Draws row idx; a press of one of its buttons is kept until the end of the frame.
	/// Button labels: the label for the centre, "&lt; label" for left and "label &gt;" for right.
	/// </summary>
	protected void DrawItem(int idx, string label, eItemType type = eItemType.Normal)
	{
		if (!IsReady || idx < 0 || idx >= press_center_.Length)
		{
			return;
		}
		float y = ITEM_HEIGHT * (idx + 1);
		switch (type)
		{
		case eItemType.writable:
		case eItemType.StringBox:
		case eItemType.StringEditor:
			GUI.Label(new Rect(0, y, 200, ITEM_HEIGHT), label);
			string text = GUI.TextField(new Rect(200, y, 400, ITEM_HEIGHT), texts_[idx] ?? string.Empty);
			if (text != (texts_[idx] ?? string.Empty))
			{
				texts_[idx] = text;
				edited_[idx] = true;
			}
			break;
		case eItemType.Normal:
		case eItemType.Default:
		case eItemType.changible:
			if (GUI.Button(new Rect(0, y, 80, ITEM_HEIGHT), "< " + label))
			{
				press_left_[idx] = true;
			}
			if (GUI.Button(new Rect(80, y, 440, ITEM_HEIGHT), label))
			{
				press_center_[idx] = true;
			}
			if (GUI.Button(new Rect(520, y, 80, ITEM_HEIGHT), label + " >"))
			{
				press_right_[idx] = true;
			}
			break;
		default:
			if (GUI.Button(new Rect(80, y, 440, ITEM_HEIGHT), label))
			{
				press_center_[idx] = true;
			}
			break;
		}
	}

	protected bool IsPressCenterButton(int idx)
	{
		return IsReady && idx >= 0 && idx < press_center_.Length && press_center_[idx];
	}

	protected bool IsPressLeftButton(int idx)
	{
		return IsReady && idx >= 0 && idx < press_left_.Length && press_left_[idx];
	}

	protected bool IsPressRightButton(int idx)
	{
		return IsReady && idx >= 0 && idx < press_right_.Length && press_right_[idx];
	}

	/// <summary>
	/// Left takes step off the value, right adds it. A value stepped past max goes to min
	/// (loop) or stays at max, and past min goes to max (loop) or stays at min. Without a
	/// press the value comes back as it was.
	/// </summary>
	protected float Vary(int idx, float value, float step, float min, float max, bool loop = false)
	{
		bool left = IsPressLeftButton(idx);
		bool right = IsPressRightButton(idx);
		if (!left && !right)
		{
			return value;
		}
		if (left)
		{
			value -= step;
		}
		if (right)
		{
			value += step;
		}
		if (value > max)
		{
			value = loop ? min : max;
		}
		else if (value < min)
		{
			value = loop ? max : min;
		}
		return value;
	}

	/// <summary>
	/// Any of the row's buttons flips the flag.
	/// </summary>
	protected bool VaryBool(int idx, bool value)
	{
		if (IsPressCenterButton(idx) || IsPressLeftButton(idx) || IsPressRightButton(idx))
		{
			return !value;
		}
		return value;
	}

	/// <summary>
	/// The row's text field: the edited text on the frame it was edited, otherwise the given
	/// value (which the field then shows); a null value leaves the field's text.
	/// </summary>
	protected string VaryString(int idx, string value)
	{
		if (!IsReady || idx < 0 || idx >= texts_.Length)
		{
			return value;
		}
		if (edited_[idx])
		{
			return texts_[idx];
		}
		if (value != null)
		{
			texts_[idx] = value;
		}
		return texts_[idx];
	}

	/// <summary>
	/// The text the row's field shows until it is edited.
	/// </summary>
	protected void SetDefaultText(int idx, string text)
	{
		if (IsReady && idx >= 0 && idx < texts_.Length)
		{
			texts_[idx] = text;
		}
	}

	/// <summary>
	/// Called by the host before OnDraw: the presses of the last frame are spent.
	/// </summary>
	public void clearInput()
	{
		if (!IsReady)
		{
			return;
		}
		for (int i = 0; i < press_center_.Length; i++)
		{
			press_center_[i] = false;
			press_left_[i] = false;
			press_right_[i] = false;
			edited_[i] = false;
		}
	}
}
