// Stand-in for the Unity engine: what the summons and shop screens need of it.
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		// Coroutines in their first step, run inside StartCoroutine. As in Unity, StopCoroutine by name
		// doesn't reach them: StaticUI.openPopupMenuRoutine, started by name, calls closePopupMenu,
		// which stops "openPopupMenuRoutine", and the popup it opens must still wait for its buttons.
		static readonly HashSet<Coroutine> s_firstSteps = new HashSet<Coroutine>();
	}
}
