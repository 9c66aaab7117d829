// Stand-in for NGUI: buttons and input controls (UIButton, UIButtonScale, UIButtonMessage, UICheckbox, UIInput, UISlider, UIPopupList). They hold their values and pass touches on by SendMessage, as NGUI does.
using UnityEngine;

/// <summary>
/// A button: its collider decides whether touches reach it; its widget shows the state in colour.
/// </summary>
public class UIButton : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color pressed = new Color(0.72f, 0.72f, 0.72f, 1f);
	public Color disabledColor = Color.grey;

	bool mStarted = false;
	Color mDefaultColor = Color.white;
	UIWidget mWidget;

	/// <summary>
	/// Enabled while the button's collider is; setting it switches the collider and the colour.
	/// </summary>
	public bool isEnabled
	{
		get
		{
			Collider col = collider;
			return col != null && col.enabled;
		}
		set
		{
			Collider col = collider;
			if (col == null) return;
			if (col.enabled != value)
			{
				col.enabled = value;
				UpdateColor(value ? mDefaultColor : disabledColor);
			}
		}
	}

	void Init()
	{
		if (mStarted) return;
		mStarted = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		mWidget = tweenTarget.GetComponentInChildren<UIWidget>();
		if (mWidget != null) mDefaultColor = mWidget.color;
	}

	void UpdateColor(Color c)
	{
		Init();
		if (mWidget != null) mWidget.color = c;
	}

	void OnPress(bool isPressed)
	{
		if (!enabled || !isEnabled) return;
		UpdateColor(isPressed ? pressed : mDefaultColor);
	}
}

/// <summary>
/// Scales the button while pressed; only switched on and off by the code.
/// </summary>
public class UIButtonScale : MonoBehaviour
{
}

/// <summary>
/// Sends functionName(GameObject button) to target (its own object when target is null) when its trigger happens.
/// </summary>
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnHover(bool isOver)
	{
		if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))) Send();
	}

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) Send();
	}

	void OnDoubleClick()
	{
		if (enabled && trigger == Trigger.OnDoubleClick) Send();
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		GameObject receiver = (target != null) ? target : gameObject;
		receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>
/// A check box: a click toggles it; a change sends functionName(bool) to eventReceiver.
/// </summary>
public class UICheckbox : MonoBehaviour
{
	public static UICheckbox current;

	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	[SerializeField] bool mChecked = false;

	public bool isChecked
	{
		get { return mChecked; }
		set { Set(value); }
	}

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}

	void Set(bool state)
	{
		if (mChecked == state) return;
		mChecked = state;
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
		{
			current = this;
			eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
			current = null;
		}
	}
}

/// <summary>
/// A text field shown through its label. Submit takes typed text as the keyboard's Enter does:
/// it sets text, calls onSubmit and sends functionName(string) to eventReceiver (its own object when null).
/// </summary>
public class UIInput : MonoBehaviour
{
	public delegate void OnSubmit(string inputString);

	public static UIInput current;

	public UILabel label;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	public OnSubmit onSubmit;

	string mText = "";

	void Awake()
	{
		Init();
	}

	void Init()
	{
		if (label == null) label = GetComponentInChildren<UILabel>();
	}

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			Init();
			if (label != null) label.text = mText;
		}
	}

	/// <summary>
	/// The host's typing: the whole text as typed, then Enter.
	/// </summary>
	public void Submit(string typed)
	{
		text = typed;
		current = this;
		if (onSubmit != null) onSubmit(mText);
		GameObject receiver = (eventReceiver != null) ? eventReceiver : gameObject;
		if (!string.IsNullOrEmpty(functionName))
		{
			receiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
		}
		current = null;
	}
}

/// <summary>
/// A slider holding a value from 0 to 1; a change calls onValueChange and sends functionName(float) to eventReceiver.
/// </summary>
public class UISlider : MonoBehaviour
{
	public delegate void OnValueChange(float val);

	public static UISlider current;

	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	public OnValueChange onValueChange;

	[SerializeField] float rawValue = 1f;

	public float sliderValue
	{
		get { return rawValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (rawValue == v) return;
			rawValue = v;
			current = this;
			if (onValueChange != null) onValueChange(rawValue);
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			{
				eventReceiver.SendMessage(functionName, rawValue, SendMessageOptions.DontRequireReceiver);
			}
			current = null;
		}
	}
}

/// <summary>
/// A drop-down list; the code only keeps a reference to one.
/// </summary>
public class UIPopupList : MonoBehaviour
{
}
