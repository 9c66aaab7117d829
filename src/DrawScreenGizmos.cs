/*
 * Holds a camera, two screen sizes and their gizmo colours, blue and red by default.
 */
using UnityEngine;

public class DrawScreenGizmos : MonoBehaviour
{
	public	Camera		now_cam;
	public	Vector2	InputScreenSize;
	public	Vector2	DrawScreenSize;
	public	Color		InputScreenGizmosColor	= Color.blue;
	public	Color		DrawScreenGizmosColor	= Color.red;
}
