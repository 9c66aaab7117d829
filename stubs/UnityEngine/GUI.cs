// Stand-in for the Unity engine: immediate-mode GUI as the debug overlays use it (nothing is drawn; a button reports
// pressed when the host names its label in EngineHost.PendingGuiClick).
namespace UnityEngine
{
	public static partial class GUI
	{
		static GUISkin s_skin;

		public static Color color { get; set; } = Color.white;

		public static GUISkin skin
		{
			get
			{
				if (s_skin == null) s_skin = new GUISkin();
				return s_skin;
			}
			set { s_skin = value; }
		}

		internal static bool Clicked(string label)
		{
			EngineHost.NoteGuiButton(label);
			EngineHost.NoteGuiText("[" + label + "]");
			if (label == null || EngineHost.PendingGuiClick != label) return false;
			EngineHost.PendingGuiClick = null;
			return true;
		}

		public static bool Button(Rect position, string text) { return Clicked(text); }
		public static void Label(Rect position, string text) { EngineHost.NoteGuiText(text); }
		public static void Box(Rect position, GUIContent content) { }
		public static void Box(Rect position, string text, GUIStyle style) { EngineHost.NoteGuiText(text); }

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar)
		{
			return scrollPosition;
		}

		public static void EndScrollView() { }
	}

	public sealed partial class GUISkin : Object
	{
		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s = new GUIStyle();
			s.name = styleName;
			return s;
		}
	}

	public partial class GUIStyle
	{
		public static GUIStyle none { get { return new GUIStyle(); } }

		public string name { get; set; } = "";
		public TextAnchor alignment { get; set; }
		public FontStyle fontStyle { get; set; }
	}

	public partial class GUIContent
	{
		public static GUIContent none { get { return new GUIContent(); } }
	}
}
