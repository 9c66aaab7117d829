// Stand-in for the Unity engine: the texts the GUI drew in the last frame (labels, boxes, buttons), in order, so the
// host can print what the debug overlays show.
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		static readonly List<string> s_guiTexts = new List<string>();
		static int s_guiTextsFrame;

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
	}
}
