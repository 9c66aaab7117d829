// ---------------------------------------------
using UnityEngine;

// ---------------------------------------------
/// <summary>
/// 設定した範囲に入ったらコライダーは有効化される.
/// </summary>
public class ColliderArea : MonoBehaviour 
{
	// ---------------------------------------------
	public delegate void OnCheck( bool isEnable );
	
	// ---------------------------------------------
	public Bounds							CheckBounds;
	/// <summary>
	/// Second region tested with the same rule as CheckBounds; its result goes only to OnCheckCB.
	/// </summary>
	public Bounds							CheckCBBounds;
	public OnCheck							OnCheckCB;
	
	public float							CheckTiming =  0.1f;
	private Collider[]						check_colliders = null;
	private float							last_check_time = 0.0f;

	// ---------------------------------------------
	void Awake()
	{
		initColliders();
	}

	public void initColliders()
	{
		check_colliders		= new Collider[1];
		check_colliders[0]	= GetComponent<Collider>();
	}

	void Update () 
	{
		if( check_colliders != null )
		{
			float	ctime	= Time.time;
			// Limits checks to once per CheckTiming seconds of Time.time; a value of 0 or less
			// checks every frame.
			if( CheckTiming <= ctime - last_check_time )
			{
				check();
				last_check_time = ctime;
			}
		}
	}
	
	public void check()
	{
		if( check_colliders != null )
		{
			foreach( Collider col in check_colliders )
			{
				if( col == null ) continue;

				Bounds	be	= col.bounds;
				// Collider.bounds is in world space, so CheckBounds is too; the region shrinks by
				// half the collider's size, e.g. size 10 with a size-2 collider tests against 9,
				// and the collider stays enabled only while it touches that region.
				Bounds	bi	= new Bounds( CheckBounds.center, CheckBounds.size - be.size * 0.5f );
				col.enabled	= be.Intersects( bi );
				if( OnCheckCB != null )
				{
					bi	= new Bounds( CheckCBBounds.center, CheckCBBounds.size - be.size * 0.5f );
					// Called once per non-null collider, independent of the enable result above.
					OnCheckCB( be.Intersects( bi ) );
				}
			}
		}
	}
}
