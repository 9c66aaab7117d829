// Stand-in for the Unity engine: members the game's code needs that the engine files lack.
namespace UnityEngine
{
	public partial struct Vector3
	{
		// Unity's Vector3.Lerp: t is clamped to 0..1.
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}
	}
}
