// Stand-in for the Unity engine: the labels of the GUI buttons drawn in the last frames, so the host can
// press one by its label (EngineHost.PendingGuiClick).
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		static readonly Dictionary<string, int> s_guiLabels = new Dictionary<string, int>();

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

namespace UnityEngine
{
	// As in Unity, a coroutine is registered by name only once its first step (run inside StartCoroutine) has
	// returned: StopCoroutine(name) called from that first step doesn't stop it (StaticUI.openPopupMenuRoutine
	// calls closePopupMenu, which stops "openPopupMenuRoutine", before it waits for a choice).
	public sealed partial class Coroutine
	{
		internal bool m_starting;
	}
}
