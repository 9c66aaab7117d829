// ------------------------------

using UnityEngine;

// ------------------------------
public class CoroutinePlayer : MonoBehaviour
{
	// ------------------------------
	private static CoroutinePlayer	Instance_	= null;
	public static CoroutinePlayer Instance		{ get{ return Instance_; } }

	// ------------------------------
	void Awake()
	{
		// The first instance becomes the shared one and survives scene loads; any later one
		// destroys its whole GameObject.
		if( Instance_ == null )
		{
			Instance_ = this;

			DontDestroyOnLoad( this );
		}
		else
		{
			Destroy( gameObject );
		}
	}
}
