/// <summary>
/// Holder of the common dialog's user code slots.
/// </summary>
public class Menu_CommonDialog {

	/// <summary>
	/// UserCtrlCodeStore slots read by the network error messages: the last error's code and its
	/// description.
	/// </summary>
	public enum eUserCtrlCode
	{
		NET_ERR_LAST_CODE = 0,
		NET_ERR_LAST_TYPE = 1,
	}
}
