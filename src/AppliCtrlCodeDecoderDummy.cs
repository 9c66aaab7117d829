//アプリケーション全体で使用する制御コードのデコーダーです。
public class AppliCtrlCodeDecoderDummy : AppliCtrlCodeDecoderBase {
	/// <summary>
	/// Always reports failure with an empty message, so no control code is decoded here.
	/// </summary>
	protected override bool decodeAppliData(ref AppliCtrlCode code,out string outMessage )
	{
		outMessage = string.Empty;
		return false;
	}

    public override void loadMessageData()
    {
        // DUMMY
    }
}
