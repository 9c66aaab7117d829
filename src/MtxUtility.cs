/// <summary>
/// Reads little-endian signed integers out of a byte buffer (pack archive headers).
/// </summary>
public class MtxUtility
{
	public static int ROM_S2(byte[] buf, int offset)
	{
		return (short)(buf[offset] | (buf[offset + 1] << 8));
	}

	public static int ROM_S4(byte[] buf, int offset)
	{
		return buf[offset] | (buf[offset + 1] << 8) | (buf[offset + 2] << 16) | (buf[offset + 3] << 24);
	}
}
