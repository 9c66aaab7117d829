// ------------------------------
using UnityEngine;

// ------------------------------
// ビルボードクラス.
public class Billboard : MonoBehaviour 
{
	// ------------------------------
	public Camera		cameraToLookAt;
	public bool			fourceCameraRot;	// カメラの向きに強制する.
	public bool			IsBindX;			// X軸方向のビルボード適用を切る
	public bool			IsBindY;			// Y軸方向のビルボード適用を切る
	public bool			IsBindZ;			// Z軸方向のビルボード適用を切る
	
	// ------------------------------
	void Awake()
	{
		calcBillboard();
	}

	void Update () 
	{
		calcBillboard();
	}

	// ------------------------------
	public virtual void calcBillboard()
	{
		Camera		cam	= null;
		if( cameraToLookAt != null )
		{
			cam	= cameraToLookAt;
		}
		else
		{
			// Falls back to Camera.main when no camera is assigned.
			cam	= Camera.main;
		}

		Transform	c	= cam.transform;

		Transform	trans	= transform;
		// LookAt aims this object's forward at the camera; negating pitch and adding 180 to yaw
		// below turns it so its forward points away from the camera instead.
		trans.LookAt( c, c.up );

		Vector3 temp_angles = trans.localEulerAngles;

		// A set IsBind flag zeroes that axis instead of applying the computed angle.
		float x = ( IsBindX ) ? 0 : -temp_angles.x;
		float y = ( IsBindY ) ? 0 : 180 + temp_angles.y;
		float z = ( IsBindZ ) ? 0 : temp_angles.z;

		trans.localEulerAngles = new Vector3( x, y, z );
	}
}
