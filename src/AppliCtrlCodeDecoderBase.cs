/// <summary>
/// An application-defined control code found in message text.
/// </summary>
public struct AppliCtrlCode
{
}

/// <summary>
/// Base of the decoders of application-defined control codes in message text.
/// </summary>
public abstract class AppliCtrlCodeDecoderBase
{
	protected abstract bool decodeAppliData(ref AppliCtrlCode code, out string outMessage);
	public abstract void loadMessageData();
}
