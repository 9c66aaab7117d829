using UnityEngine;

/// <summary>
/// 2016/03/29
/// マテリアルでUVスクロールを行う
/// </summary>
public class UVScroll
	: MonoBehaviour
{
	public Vector2 ScrollDir;
	private Renderer ren_		= null;
	private UITexture tex_		= null;

	/// <summary>
	/// 初期化.
	/// </summary>
	void Start()
	{
		if (ren_ == null)
		{	ren_ = this.renderer;	}

		if (tex_ == null)
		{	tex_ = this.GetComponent<UITexture>();	}
	}

	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{	moveUV(Time.deltaTime);	}

	/// <summary>
	/// UVスクロール処理.
	/// </summary>
	/// <param name="delta">Delta.</param>
	public void moveUV(float delta)	
	{
		if (tex_ != null)
		{
			Vector3 add = ScrollDir * delta;

			// The texture path and the renderer path are independent; an object with both a
			// UITexture and a renderer scrolls twice per frame.
			Rect rect = tex_.uvRect;
			rect.x += add.x;
			rect.y += add.y;
			tex_.uvRect = rect;
		}

		if (ren_ != null)
		{	ren_.material.mainTextureOffset += ScrollDir * delta;	}
	}

	/// <summary>
	/// マテリアルのUVスクロール処理.
	/// （自由にUVスクロール値を指定して良いように).
	/// </summary>
	/// <param name="scroll">Scroll.</param>
	public void moveUV(Vector2 scroll)
	{	if (ren_ != null)
		{
			ren_.material.mainTextureOffset += scroll;
		}
	}
}
