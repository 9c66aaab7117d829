// Stand-in for the Unity engine: the one hook through which the engine asks the stand-in for the game's prefabs
// and asset bundles (stubs/Prefabs, class PrefabStandIn of the Prefabs assembly) what they would hold beyond the
// placeholder rules. Without that assembly the rules alone hold.
using System;

namespace UnityEngine
{
	public class PrefabHook
	{
		internal static readonly PrefabHook Instance = (PrefabHook)Activator.CreateInstance(Type.GetType("PrefabStandIn, Prefabs", false) ?? typeof(PrefabHook));

		// Whether a placeholder makes a missing component of this type when asked for it.
		public virtual bool MadeOnDemand(Type type) { return true; }

		// A component a placeholder has just made on demand: the fields its prefab would set.
		public virtual void Fill(Component c) { }

		// Whether a placeholder holds a missing child of this name (Transform.Find makes it then).
		public virtual bool Holds(string name) { return true; }

		// A child a placeholder has just made: where its prefab puts it and what it holds.
		public virtual void ChildMade(Transform t) { }

		// The code asks Resources for a text asset (a bundle's texture sheet, as a bundle is loaded).
		public virtual void Loading(string path) { }
	}
}
