using UnityEngine;
using System.Collections;

/// <summary>
/// Base of the debug menu pages: a page lists item rows; each frame OnExecute reads the presses
/// of the last drawn frame (centre, left and right buttons of a row) and OnDraw sets the rows'
/// labels, which OnGUI draws as buttons ("label", "label <", "label >").
/// </summary>
public abstract class DebugMenuBase : MonoBehaviour {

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

	private const float ROW_HEIGHT = 40f;
	private const float ROW_WIDTH = 400f;
	private const float SIDE_WIDTH = 60f;

	private string page_name_;
	private bool is_setup_;
	private string[] labels_;
	private eItemType[] types_;
	private string[] texts_;
	private bool[] center_;
	private bool[] left_;
	private bool[] right_;

	public abstract void OnDraw();
	public abstract void OnExecute();

	/// <summary>
	/// Makes item_count empty rows under the page's name.
	/// </summary>
	protected IEnumerator Setup(int item_count, string page_name)
	{
		page_name_ = page_name;
		labels_ = new string[item_count];
		types_ = new eItemType[item_count];
		texts_ = new string[item_count];
		center_ = new bool[item_count];
		left_ = new bool[item_count];
		right_ = new bool[item_count];
		yield return null;
		is_setup_ = true;
	}

	protected void DrawItem(int idx, string label, eItemType type = eItemType.Normal)
	{
		if(!isIndex(idx))
		{
			return;
		}
		labels_[idx] = label;
		types_[idx] = type;
	}

	protected bool IsPressCenterButton(int idx)
	{
		return isIndex(idx) && center_[idx];
	}

	protected bool IsPressLeftButton(int idx)
	{
		return isIndex(idx) && left_[idx];
	}

	protected bool IsPressRightButton(int idx)
	{
		return isIndex(idx) && right_[idx];
	}

	/// <summary>
	/// value moved by step with the left and right buttons, kept in [min, max] (wrapping round
	/// with loop).
	/// </summary>
	protected float Vary(int idx, float value, float step, float min, float max, bool loop = false)
	{
		if(IsPressLeftButton(idx))
		{
			value -= step;
		}
		if(IsPressRightButton(idx))
		{
			value += step;
		}
		if(value < min)
		{
			value = loop ? max : min;
		}
		if(value > max)
		{
			value = loop ? min : max;
		}
		return value;
	}

	/// <summary>
	/// Vary up to the value of an enum member (the last one that can be chosen).
	/// </summary>
	protected float Vary(int idx, float value, float step, float min, System.Enum max, bool loop = false)
	{
		return Vary(idx, value, step, min, System.Convert.ToSingle(max), loop);
	}

	protected bool VaryBool(int idx, bool value)
	{
		return IsPressCenterButton(idx) ? !value : value;
	}

	/// <summary>
	/// The text of a string row: the one set on it, else value.
	/// </summary>
	protected string VaryString(int idx, string value)
	{
		if(!isIndex(idx) || texts_[idx] == null)
		{
			return value;
		}
		return texts_[idx];
	}

	protected void SetDefaultText(int idx, string text)
	{
		if(isIndex(idx))
		{
			texts_[idx] = text;
		}
	}

	private bool isIndex(int idx)
	{
		return labels_ != null && 0 <= idx && idx < labels_.Length;
	}

	private void Update()
	{
		if(!is_setup_)
		{
			return;
		}
		OnExecute();
		for(int i = 0;i < labels_.Length;i++)
		{
			center_[i] = false;
			left_[i] = false;
			right_[i] = false;
		}
	}

	private void OnGUI()
	{
		if(!is_setup_)
		{
			return;
		}
		OnDraw();
		GUI.Label(new Rect(0f, 0f, ROW_WIDTH, ROW_HEIGHT), page_name_);
		for(int i = 0;i < labels_.Length;i++)
		{
			if(labels_[i] == null)
			{
				continue;
			}
			float y = ROW_HEIGHT * (i + 1);
			if(GUI.Button(new Rect(SIDE_WIDTH, y, ROW_WIDTH, ROW_HEIGHT), labels_[i]))
			{
				center_[i] = true;
			}
			if(types_[i] == eItemType.unchangible || types_[i] == eItemType.PressCenterButton || types_[i] == eItemType.Button)
			{
				continue;
			}
			if(GUI.Button(new Rect(0f, y, SIDE_WIDTH, ROW_HEIGHT), labels_[i] + " <"))
			{
				left_[i] = true;
			}
			if(GUI.Button(new Rect(SIDE_WIDTH + ROW_WIDTH, y, SIDE_WIDTH, ROW_HEIGHT), labels_[i] + " >"))
			{
				right_[i] = true;
			}
		}
	}
}
