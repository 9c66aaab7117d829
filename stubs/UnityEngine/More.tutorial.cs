// Stand-in for the Unity engine: a coroutine is not yet running while it runs to its first yield (added by the tutorial branch).
namespace UnityEngine
{
	public sealed partial class Coroutine
	{
		// Set while StartCoroutine runs the routine to its first yield: as in Unity, a
		// StopCoroutine by name made from there (StaticUI.openPopupMenuRoutine calls closePopupMenu,
		// which stops "openPopupMenuRoutine") doesn't stop the routine itself.
		internal bool m_firstStep;
	}
}
