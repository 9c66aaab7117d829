using System.Collections.Generic;

/// <summary>
/// Values for the [%n] slots of message texts: callers set slot n, MessageStore.updateUserCode reads it.
/// </summary>
public class UserCtrlCodeStore
{
	private static UserCtrlCodeStore instance_ = null;
	public static UserCtrlCodeStore Instance
	{
		get
		{
			if (instance_ == null)
			{
				instance_ = new UserCtrlCodeStore();
			}
			return instance_;
		}
	}

	private Dictionary<int, string> codes_ = new Dictionary<int, string>();

	public void setUserCtrlCode(int slot, int value)
	{
		setUserCtrlCode(slot, value.ToString());
	}

	public void setUserCtrlCode(int slot, float value)
	{
		setUserCtrlCode(slot, value.ToString());
	}

	public void setUserCtrlCode(int slot, string value)
	{
		codes_[slot] = value ?? string.Empty;
	}

	/// <summary>
	/// The slot's text; empty when never set, which leaves the [%n] code in the message.
	/// </summary>
	public string getUserCtrlCode(int slot)
	{
		string value;
		if (codes_.TryGetValue(slot, out value))
		{
			return value;
		}
		return string.Empty;
	}
}

/// <summary>
/// Slot numbers of UserCtrlCodeStore with a fixed meaning.
/// </summary>
public class UserCtrlCode
{
	public static class Type
	{
		public const int LEVEL = 0;
	}
}
