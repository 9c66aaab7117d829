// ------------------------------
using UnityEngine;

// ------------------------------
public class DebugDrawStrings 
{
	// ------------------------------
	public enum eAnchor
	{
		Top		= 0,	// 上.
		Bottom,			// 下.
		LTop,			// 左上.
		RTop,			// 右上.
		LBottom,		// 左下.
		RBottom,		// 右下.
	};
	/// <summary>
	/// Gap between the box and the screen edge for anchored draws.
	/// </summary>
	const float POS_MERGIN	= 10.0f;
	
	/// <summary>
	/// Padding inside the box around the text.
	/// </summary>
	private static float TEXT_MERGIN = 5.0f;

	// ------------------------------
	/// <summary>
	/// 文字列の表示.
	/// </summary>
	/// <param name="strings">表示の文字列.</param>
	/// <param name="colors">文字列の色指定配列.</param>
	/// <param name="text_size">ボックスのサイズ.</param>
	/// <param name="anchor">表示位置指定.</param>
	public static void draw( string[] strings, Color[] colors, float text_size, eAnchor anchor )
	{
		// GUI.Box and GUI.Label work only during OnGUI, so both draw overloads must be called from
		// there.
		float	wMax 	= 0.0f;
		float	hMax 	= 0.0f;

		calcWindowMax( strings, text_size, out wMax, out hMax );

		Vector2	anc	= new Vector2( 0,0 );
		switch( anchor )
		{
			case eAnchor.Top:		// 上.
				// Example: an 800 px wide screen with wMax 65 gives x = 400 - 32.5 = 367.5,
				// centering the box horizontally.
				anc.x	= Screen.width / 2 - wMax / 2;
				anc.y	= POS_MERGIN;
			break;
			case eAnchor.Bottom:	// 下.
				anc.x	= Screen.width / 2 - wMax / 2;
				anc.y	= Screen.height - hMax - POS_MERGIN;
			break;

			case eAnchor.LTop:		// 左上.
				anc.x	= POS_MERGIN;
				anc.y	= POS_MERGIN;
			break;
			case eAnchor.RTop:		// 右上.
				anc.x	= Screen.width - wMax - POS_MERGIN;
				anc.y	= POS_MERGIN;
			break;

			case eAnchor.LBottom:	// 左下.
				anc.x	= POS_MERGIN;
				anc.y	= Screen.height - hMax - POS_MERGIN;
			break;
			case eAnchor.RBottom:	// 右下.
				anc.x	= Screen.width - wMax - POS_MERGIN;
				anc.y	= Screen.height - hMax - POS_MERGIN;
			break;
		}

		drawInner( strings, colors, text_size, anc, wMax, hMax );
	}
	
	// ------------------------------
	/// <summary>
	/// 文字列の表示.
	/// </summary>
	/// <param name="strings">表示の文字列.</param>
	/// <param name="colors">文字列の色指定配列.</param>
	/// <param name="text_size">ボックスのサイズ.</param>
	/// <param name="start_pos">上から表示するポジション指定.</param>
	public static void draw( string[] strings, Color[] colors, float text_size, Vector2 start_pos )
	{
		float	wMax 	= 0.0f;
		float	hMax 	= 0.0f;

		calcWindowMax( strings, text_size, out wMax, out hMax );

		// Same sizing as the anchored overload, but the box's top-left corner is start_pos itself.
		drawInner( strings, colors, text_size, start_pos, wMax, hMax );
	}

	// ------------------------------
	private static void calcWindowMax( string[] strings, float text_size, out float wMax, out float hMax )
	{
		wMax 	= 0.0f;
		// Height is one text_size row per string plus padding above and below.
		hMax	= strings.Length * text_size;

		for( int i = 0 ; i < strings.Length ; i++ )
		{
			if( wMax < strings[i].Length )	wMax = strings[i].Length;
		}

		// Width assumes each character takes half of text_size; e.g. a longest string of 6 chars
		// at size 20 gives 6*10+5 = 65, and two strings give a height of 2*20+10 = 50.
		wMax	= wMax * ( text_size / 2 );

		wMax	= wMax	+ TEXT_MERGIN;
		hMax	= hMax	+ TEXT_MERGIN * 2;
	}

	// ------------------------------
	private static void drawInner( string[] strings, Color[] colors, float text_size, Vector2 start_pos, float wMax, float hMax )
	{
		Rect	rec;
				rec	= new Rect();
				rec.x					= start_pos.x;
				rec.y					= start_pos.y;
				rec.width				= text_size;
				rec.height				= text_size;

		Rect	lect_rec = new Rect(
			rec.x,
			rec.y,
			wMax,
			hMax
		);

		GUI.Box( lect_rec, GUIContent.none );

		rec.x += TEXT_MERGIN;
		rec.y += TEXT_MERGIN;

		for( int i = 0 ; i < strings.Length ; i++ )
		{
			string	temp	= strings[i];
			// When colors is given it needs an entry for each string; GUI.color keeps the last
			// color set after this returns.
			if( colors != null ) GUI.color	= colors[i];

			// Each label gets a full text_size per character, wider than the half-size estimate
			// used for the box.
			rec.width	= text_size * temp.Length;
			GUI.Label( rec, temp );
			// Rows step down by text_size, matching the height estimate.
			rec.y		+= text_size;
		}
	}
}
