// Stand-in for NGUI: the widgets (UIWidget, UILabel, UISprite, UIFilledSprite, UITexture) and the assets they use (UIFont, UIAtlas, UIPanel). They hold what the code sets; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every drawn NGUI element: colour, depth, pivot, material and texture.
/// </summary>
public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mDepth = 0;
	[SerializeField] protected Material mMat;
	[SerializeField] protected Texture mTex;

	protected bool mChanged = true;

	public Color color
	{
		get { return mColor; }
		set
		{
			if (mColor != value)
			{
				mColor = value;
				mChanged = true;
			}
		}
	}

	public float alpha
	{
		get { return mColor.a; }
		set
		{
			Color c = mColor;
			c.a = value;
			color = c;
		}
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot != value)
			{
				mPivot = value;
				mChanged = true;
			}
		}
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth != value)
			{
				mDepth = value;
				mChanged = true;
			}
		}
	}

	public virtual Material material
	{
		get { return mMat; }
		set
		{
			if (mMat != value)
			{
				mMat = value;
				mChanged = true;
			}
		}
	}

	/// <summary>
	/// The texture of the material when there is one, else the widget's own texture.
	/// </summary>
	public virtual Texture mainTexture
	{
		get { return (mMat != null) ? mMat.mainTexture : mTex; }
		set
		{
			if (mMat != null)
			{
				mMat.mainTexture = value;
			}
			mTex = value;
			mChanged = true;
		}
	}

	/// <summary>
	/// Size of the widget relative to its transform's scale: one unit each way here.
	/// </summary>
	public virtual Vector2 relativeSize
	{
		get { return Vector2.one; }
	}

	public virtual void MakePixelPerfect()
	{
		mChanged = true;
	}

	public virtual void MarkAsChanged()
	{
		mChanged = true;
	}

	/// <summary>
	/// Takes the pending change; returns whether there was one.
	/// </summary>
	public virtual bool OnUpdate()
	{
		bool changed = mChanged;
		mChanged = false;
		return changed;
	}

	/// <summary>
	/// Runs each frame and when the code asks for an immediate refresh.
	/// </summary>
	public void Update()
	{
		OnUpdate();
	}
}

/// <summary>
/// A text widget. processedText is the text as shown (no wrapping here).
/// </summary>
public class UILabel : UIWidget
{
	[SerializeField] UIFont mFont;
	[SerializeField] string mText = "";

	public UIFont font
	{
		get { return mFont; }
		set
		{
			if (mFont != value)
			{
				mFont = value;
				mChanged = true;
			}
		}
	}

	public string text
	{
		get { return mText; }
		set
		{
			string t = value ?? "";
			if (mText != t)
			{
				mText = t;
				mChanged = true;
			}
		}
	}

	public string processedText
	{
		get { return mText; }
	}

	/// <summary>
	/// The printed size in characters of the font's size (the transform's scale): the longest line,
	/// a character of the ASCII range counting half, by the number of lines.
	/// </summary>
	public override Vector2 relativeSize
	{
		get
		{
			string[] lines = mText.Split('\n');
			float width = 0f;
			foreach (string line in lines)
			{
				float w = 0f;
				foreach (char c in line) w += (c < 0x80) ? 0.5f : 1f;
				width = Mathf.Max(width, w);
			}
			return new Vector2(width, lines.Length);
		}
	}
}

/// <summary>
/// A sprite from an atlas, chosen by name.
/// </summary>
public class UISprite : UIWidget
{
	[SerializeField] string mSpriteName = "";

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (mSpriteName != value)
			{
				mSpriteName = value;
				mChanged = true;
			}
		}
	}
}

/// <summary>
/// A sprite drawn only up to fillAmount (0 to 1).
/// </summary>
public class UIFilledSprite : UISprite
{
	[SerializeField] float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mFillAmount != v)
			{
				mFillAmount = v;
				mChanged = true;
			}
		}
	}
}

/// <summary>
/// A widget that draws one texture through a material of its own (a dynamic material) or a shared one.
/// </summary>
public class UITexture : UIWidget
{
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
	[SerializeField] Shader mShader;
	bool mDynamicMat = false;

	public Rect uvRect
	{
		get { return mRect; }
		set
		{
			if (mRect != value)
			{
				mRect = value;
				mChanged = true;
			}
		}
	}

	/// <summary>
	/// Setting a shader gives the widget a material of its own with that shader.
	/// </summary>
	public Shader shader
	{
		get
		{
			if (mMat != null) return mMat.shader;
			return mShader;
		}
		set
		{
			mShader = value;
			if (mMat == null || !mDynamicMat)
			{
				Material m = new Material(value);
				m.mainTexture = mTex;
				mMat = m;
				mDynamicMat = true;
			}
			else
			{
				mMat.shader = value;
			}
			mChanged = true;
		}
	}

	public bool hasDynamicMaterial
	{
		get { return mDynamicMat; }
	}

	public override Material material
	{
		get
		{
			// A texture widget draws with a material of its own when none was given.
			if (mMat == null)
			{
				mMat = new Material(mShader);
				mMat.mainTexture = mTex;
				mDynamicMat = true;
			}
			return mMat;
		}
		set
		{
			mDynamicMat = false;
			base.material = value;
		}
	}
}

/// <summary>
/// A bitmap font asset (held by the labels that use it).
/// </summary>
public class UIFont : MonoBehaviour
{
}

/// <summary>
/// A sprite atlas: one material holding every sprite's texture.
/// </summary>
public class UIAtlas : MonoBehaviour
{
	/// <summary>
	/// Atlases whose texture was set while the game ran; scenes clear their textures on exit.
	/// </summary>
	public static List<UIAtlas> DynamicTextureAtlass = new List<UIAtlas>();

	[SerializeField] Material material;

	public Material spriteMaterial
	{
		get { return material; }
		set { material = value; }
	}
}

/// <summary>
/// The panel that draws the widgets under it; its alpha multiplies theirs.
/// </summary>
public class UIPanel : MonoBehaviour
{
	[SerializeField] float mAlpha = 1f;

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}
}
