// Stand-in for iTween: MoveTo, ScaleTo, ValueTo, AudioTo and StopByName as the game calls them. Each adds an iTween component to the object; it moves the value over "time" seconds of game time, sends onupdate/oncomplete by name and removes itself at the end.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each call adds a component that tweens one value; Launch only records the arguments, and Update
/// reads the start value once "delay" has passed, then eases toward the target.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad,
		easeOutQuad,
		easeInOutQuad,
		easeInCubic,
		easeOutCubic,
		easeInOutCubic,
		easeInQuart,
		easeOutQuart,
		easeInOutQuart,
		easeInQuint,
		easeOutQuint,
		easeInOutQuint,
		easeInSine,
		easeOutSine,
		easeInOutSine,
		easeInExpo,
		easeOutExpo,
		easeInOutExpo,
		easeInCirc,
		easeOutCirc,
		easeInOutCirc,
		linear,
		spring,
		easeInBounce,
		easeOutBounce,
		easeInOutBounce,
		easeInBack,
		easeOutBack,
		easeInOutBack,
		easeInElastic,
		easeOutElastic,
		easeInOutElastic,
		punch,
	}

	enum Kind
	{
		Move,
		Scale,
		Value,
		Audio,
	}

	Kind kind;
	Hashtable args;
	float time = 1f;
	float delay = 0f;
	EaseType easeType = EaseType.easeOutExpo;
	float elapsed = 0f;
	bool started = false;

	Vector3 fromVector;
	Vector3 toVector;
	float fromValue;
	float toValue;
	AudioSource audioSource;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		// An odd count of arguments drops the last one here, unlike iTween, which logs an error
		// and returns null.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, Hash("position", position, "time", time));
	}

	/// <summary>
	/// Moves to "position" in world space.
	/// </summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Move);
	}

	/// <summary>
	/// Scales the local scale to scale.
	/// </summary>
	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		Launch(target, Hash("scale", scale, "time", time), Kind.Scale);
	}

	/// <summary>
	/// Sends onupdate(float) with values from "from" to "to".
	/// </summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Value);
	}

	/// <summary>
	/// Fades the volume of "audiosource" (else the object's own) to "volume".
	/// </summary>
	public static void AudioTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Audio);
	}

	/// <summary>
	/// Stops the tweens on target that were given that "name".
	/// </summary>
	public static void StopByName(GameObject target, string name)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			if (name == tween.args["name"] as string)
			{
				tween.enabled = false;
				Destroy(tween);
			}
		}
	}

	static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
		if (args.Contains("time")) tween.time = Convert.ToSingle(args["time"]);
		if (args.Contains("delay")) tween.delay = Convert.ToSingle(args["delay"]);
		if (args.Contains("easetype"))
		{
			object e = args["easetype"];
			tween.easeType = (e is string) ? (EaseType)Enum.Parse(typeof(EaseType), (string)e, true) : (EaseType)e;
		}
	}

	void Begin()
	{
		started = true;
		switch (kind)
		{
		case Kind.Move:
			fromVector = transform.position;
			toVector = (Vector3)args["position"];
			break;
		case Kind.Scale:
			fromVector = transform.localScale;
			toVector = (Vector3)args["scale"];
			break;
		case Kind.Value:
			// Only numbers are taken here, unlike iTween's ValueTo, which also tweens vectors,
			// colours and rects; those fail to convert here.
			fromValue = Convert.ToSingle(args["from"]);
			toValue = Convert.ToSingle(args["to"]);
			break;
		case Kind.Audio:
			audioSource = args.Contains("audiosource") ? (AudioSource)args["audiosource"] : GetComponent<AudioSource>();
			fromValue = (audioSource != null) ? audioSource.volume : 0f;
			toValue = args.Contains("volume") ? Convert.ToSingle(args["volume"]) : fromValue;
			break;
		}
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		if (elapsed < delay) return;
		if (!started) Begin();

		float t = (time > 0f) ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
		Apply(Ease(t));

		if (t >= 1f)
		{
			Destroy(this);
			Callback("oncomplete", null);
		}
	}

	void Apply(float t)
	{
		switch (kind)
		{
		case Kind.Move:
			transform.position = fromVector + (toVector - fromVector) * t;
			break;
		case Kind.Scale:
			transform.localScale = fromVector + (toVector - fromVector) * t;
			break;
		case Kind.Value:
			Callback("onupdate", fromValue + (toValue - fromValue) * t);
			break;
		case Kind.Audio:
			if (audioSource != null) audioSource.volume = fromValue + (toValue - fromValue) * t;
			break;
		}
	}

	/// <summary>
	/// Sends the method named by args[key] to args[key + "target"] (else this object).
	/// </summary>
	void Callback(string key, object value)
	{
		string method = args[key] as string;
		if (string.IsNullOrEmpty(method)) return;
		GameObject receiver = args[key + "target"] as GameObject;
		if (receiver == null) receiver = gameObject;
		object param = args.Contains(key + "params") ? args[key + "params"] : value;
		receiver.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
	}

	float Ease(float t)
	{
		switch (easeType)
		{
		case EaseType.linear:
			return t;
		case EaseType.easeInQuad:
			return t * t;
		case EaseType.easeOutQuad:
			return t * (2f - t);
		case EaseType.easeInOutQuad:
			return (t < 0.5f) ? 2f * t * t : -1f + (4f - 2f * t) * t;
		case EaseType.easeInCubic:
			return t * t * t;
		case EaseType.easeOutCubic:
			return 1f - Mathf.Pow(1f - t, 3f);
		case EaseType.easeInSine:
			return 1f - (float)Math.Cos(t * Math.PI / 2);
		case EaseType.easeOutSine:
			return (float)Math.Sin(t * Math.PI / 2);
		case EaseType.easeInOutSine:
			return 0.5f * (1f - (float)Math.Cos(t * Math.PI));
		case EaseType.easeInExpo:
			return (t <= 0f) ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
		case EaseType.easeOutExpo:
			return (t >= 1f) ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		case EaseType.easeInBack:
			return t * t * (2.70158f * t - 1.70158f);
		case EaseType.easeOutBack:
			{
				float u = t - 1f;
				return 1f + u * u * (2.70158f * u + 1.70158f);
			}
		// Quart, quint, circ, bounce, elastic, spring and punch run linear here, unlike iTween,
		// which eases each.
		default:
			return t;
		}
	}
}
