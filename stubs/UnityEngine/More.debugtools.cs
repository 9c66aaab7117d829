// Stand-in for the Unity engine: the texts the GUI drew in the last frame (labels, boxes, buttons), in order, so the
// host can print what the debug overlays show.
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		static readonly List<string> s_guiTexts = new List<string>();
		static int s_guiTextsFrame;

		// What GUI.Label, GUI.Box and GUI.Button drew in the last frame run (a button as "[label]").
		public static string[] GuiTextsDrawn()
		{
			return s_guiTextsFrame == s_frame ? s_guiTexts.ToArray() : new string[0];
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
