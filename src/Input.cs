using UnityEngine;

/// <summary>
/// The game's touch input. It hands on to UnityEngine.Input, but answers "nothing pressed" while
/// input is turned off. Turning off counts: each enable = false needs its own enable = true.
/// Update (called by Main once a frame) reads flicks.
/// </summary>
public static class Input
{
	public enum eFlickDir
	{
		None,
		Left,
		Right,
	}

	// A release at least this far (in pixels) from its press, mostly sideways, is a flick.
	private const float FLICK_LENGTH = 50.0f;

	private static int disable_count_ = 0;
	private static bool is_pressing_ = false;
	private static Vector3 press_pos_;
	private static eFlickDir flick_dir_ = eFlickDir.None;

	/// <summary>
	/// True while no one has input turned off. Setting false adds one to the count, true takes one off.
	/// </summary>
	public static bool enable
	{
		get { return disable_count_ <= 0; }
		set
		{
			if (value)
			{
				if (disable_count_ > 0)
				{
					disable_count_--;
				}
			}
			else
			{
				disable_count_++;
			}
		}
	}

	/// <summary>
	/// How many times input is turned off.
	/// </summary>
	public static int enableCount
	{
		get { return disable_count_; }
	}

	/// <summary>
	/// Turns input on whatever the count; returns the count for revertForceEnable.
	/// </summary>
	public static int forceEnable()
	{
		int count = disable_count_;
		disable_count_ = 0;
		return count;
	}

	public static void revertForceEnable(int count)
	{
		disable_count_ = count;
	}

	public static void resetEnable()
	{
		disable_count_ = 0;
	}

	/// <summary>
	/// Once a frame: the flick of this frame's release, if any.
	/// </summary>
	public static void Update()
	{
		flick_dir_ = eFlickDir.None;
		if (UnityEngine.Input.GetMouseButtonDown(0))
		{
			is_pressing_ = true;
			press_pos_ = UnityEngine.Input.mousePosition;
		}
		if (is_pressing_ && UnityEngine.Input.GetMouseButtonUp(0))
		{
			is_pressing_ = false;
			Vector3 move = UnityEngine.Input.mousePosition - press_pos_;
			if (Mathf.Abs(move.x) >= FLICK_LENGTH && Mathf.Abs(move.x) >= Mathf.Abs(move.y))
			{
				flick_dir_ = move.x < 0 ? eFlickDir.Left : eFlickDir.Right;
			}
		}
	}

	public static eFlickDir GetFlickDir()
	{
		return enable ? flick_dir_ : eFlickDir.None;
	}

	public static bool GetMouseButton(int button)
	{
		return enable && UnityEngine.Input.GetMouseButton(button);
	}

	public static bool GetMouseButtonDown(int button)
	{
		return enable && UnityEngine.Input.GetMouseButtonDown(button);
	}

	public static bool GetMouseButtonUp(int button)
	{
		return enable && UnityEngine.Input.GetMouseButtonUp(button);
	}

	public static bool GetKeyDown(KeyCode key)
	{
		return enable && UnityEngine.Input.GetKeyDown(key);
	}

	public static Vector3 mousePosition
	{
		get { return UnityEngine.Input.mousePosition; }
	}

	public static int touchCount
	{
		get { return enable ? UnityEngine.Input.touchCount : 0; }
	}

	public static bool multiTouchEnabled
	{
		get { return UnityEngine.Input.multiTouchEnabled; }
		set { UnityEngine.Input.multiTouchEnabled = value; }
	}
}
