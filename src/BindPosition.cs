// ---------------------------------------------
using UnityEngine;

// ---------------------------------------------
/// <summary>
/// 基準の位置で制限をかける.
/// </summary>
public class BindPosition : MonoBehaviour 
{
	// ------------------------------
	public Rect bind_scale;
	
	[HideInInspector]
	public Vector3	lossy	= Vector3.zero;

	// -----------------------------
	void Start () 
	{
		lossy	= transform.lossyScale;
	}

	// ------------------------------
	void OnDrawGizmos()
	{
		Gizmos.DrawWireCube(
			new Vector3( bind_scale.x * lossy.x, bind_scale.y * lossy.y ),
			new Vector3( bind_scale.width * lossy.x, bind_scale.height * lossy.y, 0 )
		);
	}

	// ------------------------------
	// アプデ後に補正かける.
	// ------------------------------
	void LateUpdate () 
	{
		// Scale is read again every frame so the limits follow scaling of this object or its
		// parents.
		lossy	= transform.lossyScale;
		
		Transform	trans	= transform;
		Vector3 	pos		= trans.position;

		// bind_scale.x/y act as the center and width/height as the full extent, all times
		// lossyScale and compared with world position; e.g. rect (0,0,10,4) with scale (2,1)
		// allows x in -10..10 and y in -2..2.
		float	min_x = bind_scale.x * lossy.x - bind_scale.width * 0.5f * lossy.x;
		float	max_x = bind_scale.x * lossy.x + bind_scale.width * 0.5f * lossy.x;

		float	min_y = bind_scale.y * lossy.y - bind_scale.height * 0.5f * lossy.y;
		float	max_y = bind_scale.y * lossy.y + bind_scale.height * 0.5f * lossy.y;
		
		if( pos.x < min_x || pos.x > max_x 
		|| pos.y < min_y || pos.y > max_y )
		{
			pos.x = Mathf.Clamp( pos.x, min_x, max_x );
			pos.y = Mathf.Clamp( pos.y, min_y, max_y );
			
			// Position is written only when it is out of range; running in LateUpdate corrects
			// moves made during Update.
			trans.position = pos;
		}
	}
}
