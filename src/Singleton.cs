using UnityEngine;

/// <summary>
/// Base of the game's singleton components. Instance is the live component of type T: the one made
/// by createInstance, otherwise the first one found in the scene. It is null when none exists or
/// after its object has been destroyed; it never creates one by itself.
/// T need not derive from Singleton (Singleton&lt;CoroutinePlayer&gt; finds the plain component).
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance_ = null;

	public static T Instance
	{
		get
		{
			// Unity's null check: a destroyed component compares equal to null.
			if( (UnityEngine.Object)instance_ == null )
			{
				instance_ = UnityEngine.Object.FindObjectOfType( typeof( T ) ) as T;
			}
			return instance_;
		}
	}

	/// <summary>
	/// Makes a game object named after T carrying a new T, unless one is already registered.
	/// </summary>
	public static void createInstance()
	{
		if( (UnityEngine.Object)instance_ != null )
		{
			return;
		}
		GameObject go = new GameObject( typeof( T ).Name );
		instance_ = go.AddComponent<T>();
	}

	/// <summary>
	/// Destroys the game object of the live instance (at the end of the frame, as Unity does).
	/// </summary>
	public static void destroyInstance()
	{
		T inst = Instance;
		if( (UnityEngine.Object)inst == null )
		{
			return;
		}
		instance_ = null;
		UnityEngine.Object.Destroy( inst.gameObject );
	}

	protected virtual void OnDestroy()
	{
		if( object.ReferenceEquals( instance_, this ) )
		{
			instance_ = null;
		}
	}
}
