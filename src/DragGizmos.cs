/*
 * Holds only inspector-set fields: a cube or wire-cube type, a camera, a size that defaults to one
 * and a colour that defaults to white.
 */
using UnityEngine;

/// <summary>
///  Unity Editor にオブジェクトの有効エリアを可視化するために使用するアタッチメント
///  カメラの描画枠を確認したい時などに利用
/// </summary>
[AddComponentMenu("Game/UI/Gizmos")]
public class DragGizmos : MonoBehaviour
{
	public enum eGizmosType
	{
		Cube,
		WireCube
	}
	
	public	eGizmosType	Type;
	public	Camera		DrawCam;
	public	Vector3	Size		= Vector3.one;
	public	Color		Color		= Color.white;
}
