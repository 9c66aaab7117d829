/// <summary>
/// Holder of the matching messages' user code slots.
/// </summary>
public class Menu_Matching {

	/// <summary>
	/// UserCtrlCodeStore slots read by the matching messages.
	/// </summary>
	public enum eUserCtrlCode
	{
		Time = 0,
	}
}
