// Stand-in for the Unity engine: GUI.TextField for the debug menu's text rows (nothing is drawn; the host's
// EngineHost.PendingGuiText is typed into the next text field drawn, once).
namespace UnityEngine
{
	public static partial class GUI
	{
		public static string TextField(Rect position, string text)
		{
			if (EngineHost.PendingGuiText == null) return text;
			string typed = EngineHost.PendingGuiText;
			EngineHost.PendingGuiText = null;
			return typed;
		}
	}

	public static partial class EngineHost
	{
		// Text typed into the next GUI.TextField drawn; the host clears it when no field took it.
		public static string PendingGuiText;
	}
}
