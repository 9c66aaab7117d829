// ---------------------------------------------
using UnityEngine;

// ---------------------------------------------
/// <summary>
/// アスペクト比関係をコントロールする.
/// </summary>
[ExecuteInEditMode]
public class AspectRatioController : MonoBehaviour 
{
	// ------------------------------
	public bool				IsDrawLayoutGizmos	= true;						// gizmoの描画するか.
	/// <summary>
	/// Reference resolution whose x/y ratio is the target aspect; only that ratio enters the
	/// viewport math.
	/// </summary>
	public Vector2			ScreenSize			= new Vector2( 800, 480 ); 	// 基準サイズ.

	/// <summary>
	/// These are static, so they hold the values from whichever instance last ran
	/// adjustmentViewPort.
	/// </summary>
	public static float NowScreenAspect { get; private set; }	// 現在の画面アスペクト比.
	public static float OrgScreenAspect	{ get; private set; }	// 基準の画面アスペクト比.
	public static Vector2 NowScreenSize { get; private set; }	// 現在の画面サイズ.

	// ------------------------------
	void Awake()
	{
		// Fits the viewport once on Awake; with ExecuteInEditMode this also runs in the editor.
		adjustmentViewPort( Screen.width, Screen.height );
	}

	void Update() {}

	// ------------------------------
	/// <summary>
	/// カメラ出力サイズを取得する.
	/// </summary>
	public Vector2 getNowScreenSize()
	{
		Vector2 temp = new Vector2( camera.pixelRect.width, camera.pixelRect.height );
		return temp;
	}

	// ------------------------------
	/// <summary>
	/// ポートビューの調整を行う.
	/// </summary>
	public void adjustmentViewPort( int w, int h )
	{
		float	screen_w	= (float)w;
		float	screen_h	= (float)h;
		float	aspect		= screen_w / screen_h;
		float	bs_aspect	= ScreenSize.x / ScreenSize.y;
		NowScreenAspect		= aspect;
		OrgScreenAspect		= bs_aspect;
		NowScreenSize		= new Vector2( screen_w, screen_h );

		// Example: base 800x480 (1.667) on a 1024x768 screen (1.333) takes this branch, so
		// adjust_h = 1024*480/800 = 614.4 and the bottom offset is (768-614.4)/2 = 76.8, giving
		// equal bands above and below.
		if( aspect < bs_aspect ) // ターゲットより縦長の場合
		{
			float	adjust_h	= Screen.width * ScreenSize.y / ScreenSize.x;
			Rect	v_rect		= new Rect( 0.0f, ( Screen.height - adjust_h ) / 2f, (float)Screen.width, adjust_h );
			gameObject.camera.pixelRect = v_rect;
		}
		else // ターゲットより横長の場合
		{
			// Screens as wide as or wider than the target get the full viewport back and
			// orthographic size 1.
			camera.rect					= new Rect( 0.0f, 0.0f, 1f, 1f );
			camera.orthographicSize		= 1f;
		}
	}
}
