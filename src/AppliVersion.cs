/// <summary>
/// The application's version, compared with the server's appli_versions list at access.
/// </summary>
public class AppliVersion
{
	private const string VERSION = "1.0.0";

	public static string getVersion()
	{
		return VERSION;
	}
}
