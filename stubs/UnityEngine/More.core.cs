// Stand-in for the Unity engine: members the game's core helpers need that the engine files lack.
using System.Collections;

namespace UnityEngine
{
	public partial struct Color
	{
		public static Color grey { get { return gray; } }
	}

	// Unity's Animation enumerates its states (foreach (AnimationState s in anim)).
	public partial class Animation : IEnumerable
	{
		public IEnumerator GetEnumerator()
		{
			return m_states.Values.GetEnumerator();
		}
	}
}
