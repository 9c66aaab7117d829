using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's helpers over NGUI: button messages, widget refresh, tween groups, button states.
/// </summary>
public static class NGUILibs
{
	/// <summary>
	/// Which tweens playTween(tweens, eTween) plays: All plays every one forward, BBegin plays every
	/// one backward, back to its beginning.
	/// </summary>
	public enum eTween
	{
		All,
		BBegin,
	}

	/// <summary>
	/// Makes button send func(button) to target on trig (the button's UIButtonMessage is added or reset).
	/// </summary>
	public static void registerButtonMsgNGUI(GameObject button, GameObject target, string func, UIButtonMessage.Trigger trig = UIButtonMessage.Trigger.OnClick)
	{
		UIButtonMessage msg = button.attachComponent<UIButtonMessage>();
		msg.target = target;
		msg.functionName = func;
		msg.trigger = trig;
	}

	public static void registerButtonAllMsgNGUI(UIButton[] buttons, GameObject target, string func, UIButtonMessage.Trigger trig = UIButtonMessage.Trigger.OnClick)
	{
		foreach (UIButton button in buttons)
		{
			if (button != null)
			{
				registerButtonMsgNGUI(button.gameObject, target, func, trig);
			}
		}
	}

	/// <summary>
	/// Marks every widget under root (inactive ones included) as changed, so they are redrawn.
	/// </summary>
	public static void updateAllWidgetNGUI(Transform root)
	{
		foreach (UIWidget widget in root.GetComponentsInChildren<UIWidget>(true))
		{
			widget.MarkAsChanged();
		}
	}

	/// <summary>
	/// Coroutine: plays the tweens of the group forward from their start and waits until they end.
	/// </summary>
	public static IEnumerator playTween(UITweener[] tweens, int group)
	{
		List<UITweener> played = new List<UITweener>();
		foreach (UITweener tween in tweens)
		{
			if (tween.tweenGroup == group)
			{
				playFromStart(tween, true);
				played.Add(tween);
			}
		}
		return waitTweens(played);
	}

	/// <summary>
	/// Coroutine: plays every tween as type says and waits until they end.
	/// </summary>
	public static IEnumerator playTween(UITweener[] tweens, eTween type)
	{
		foreach (UITweener tween in tweens)
		{
			playFromStart(tween, type == eTween.All);
		}
		return waitTweens(tweens);
	}

	private static void playFromStart(UITweener tween, bool forward)
	{
		// The direction first: Reset goes back to the start of the direction set.
		tween.Play(forward);
		tween.Reset();
	}

	private static IEnumerator waitTweens(IList<UITweener> tweens)
	{
		bool is_playing = true;
		while (is_playing)
		{
			is_playing = false;
			foreach (UITweener tween in tweens)
			{
				if (tween != null && tween.enabled)
				{
					is_playing = true;
				}
			}
			if (is_playing)
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// Enables or disables every button under go.
	/// </summary>
	public static void setButtonEnableAll(GameObject go, bool enable)
	{
		foreach (UIButton button in go.GetComponentsInChildren<UIButton>(true))
		{
			button.isEnabled = enable;
		}
	}

	/// <summary>
	/// Enables or disables the button on go (its collider, and its colour greyed out).
	/// </summary>
	public static void setUIbuttonEnable(GameObject go, bool enable)
	{
		setUIbuttonEnable(go.GetComponent<UIButton>(), enable);
	}

	public static void setUIbuttonEnable(UIButton button, bool enable)
	{
		if (button != null)
		{
			button.isEnabled = enable;
		}
	}

	/// <summary>
	/// The beginning of the label's text that fits in width pixels. A character is as wide as the
	/// label's font size (its scale), one of the ASCII range half as wide.
	/// </summary>
	public static string LeftWidth(UILabel label, int width)
	{
		string text = label.text;
		float size = label.transform.localScale.x;
		float used = 0f;
		for (int i = 0; i < text.Length; i++)
		{
			used += text[i] < 0x80 ? size * 0.5f : size;
			if (used > width)
			{
				return text.Substring(0, i);
			}
		}
		return text;
	}
}
