// Stand-in for the Unity engine: immediate-mode GUI as the debug overlays use it (nothing is drawn; a button reports
// pressed when the host names its label in EngineHost.PendingGuiClick; the texts drawn in the last frame are kept for the host).
using System.Collections.Generic;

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

namespace UnityEngine
{
	public static partial class GUI
	{
		// Nothing is drawn; the host's EngineHost.PendingGuiText is typed into the next text field drawn, once.
		public static string TextField(Rect position, string text)
		{
			if (EngineHost.PendingGuiText == null) return text;
			string typed = EngineHost.PendingGuiText;
			EngineHost.PendingGuiText = null;
			return typed;
		}
	}

	// The texts the GUI drew in the last frame (labels, boxes, buttons), in order, so the host can print what the
	// debug overlays show, and the labels of the buttons drawn, so it can press one by its label.
	public static partial class EngineHost
	{
		// Text typed into the next GUI.TextField drawn; the host clears it when no field took it.
		public static string PendingGuiText;

		static readonly List<string> s_guiTexts = new List<string>();
		static int s_guiTextsFrame;
		static readonly Dictionary<string, int> s_guiLabels = new Dictionary<string, int>();

		// The texts of the enabled GUITexts on active objects (the engine draws them), then what GUI.Label, GUI.Box and
		// GUI.Button drew in the last frame run (a button as "[label]").
		public static string[] GuiTextsDrawn()
		{
			List<string> texts = new List<string>();
			foreach (GameObject go in SceneObjects())
			{
				// Read without asking a placeholder for one, which would add it.
				foreach (Component c in go.activeInHierarchy ? go.GetComponents<Component>() : new Component[0])
				{
					GUIText gui_text = c as GUIText;
					if (gui_text != null && gui_text.enabled && !string.IsNullOrEmpty(gui_text.text)) texts.Add(gui_text.text);
				}
			}
			if (s_guiTextsFrame == s_frame) texts.AddRange(s_guiTexts);
			return texts.ToArray();
		}

		internal static void NoteGuiText(string text)
		{
			if (s_guiTextsFrame != s_frame)
			{
				s_guiTexts.Clear();
				s_guiTextsFrame = s_frame;
			}
			if (!string.IsNullOrEmpty(text)) s_guiTexts.Add(text);
		}

		// Whether a GUI.Button with this label was drawn in the last frame run.
		public static bool GuiButtonDrawn(string label)
		{
			int frame;
			return label != null && s_guiLabels.TryGetValue(label, out frame) && frame == s_frame;
		}

		internal static void NoteGuiButton(string label)
		{
			if (label != null) s_guiLabels[label] = s_frame;
		}
	}
}
