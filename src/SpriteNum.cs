/*
 * Shows a number as a row of instantiated digit sprites under this object. setNum splits the value
 * with Libs.separateNum or separateNumF, where -1 marks a comma. It then rebuilds the row: it
 * destroys the old sprites, instantiates one per entry, lays them out left to right and shifts
 * them for SpriteAnchor. setColor pushes VertexColor to every widget, and Update reapplies it when
 * the field changes.
 */
using System.Collections.Generic;

using UnityEngine;

using GameObjectList = System.Collections.Generic.List<UnityEngine.GameObject>;

/// <summary>
/// ダメージ表示とかスコア表示に使える数値スプライトを置けるオブジェクト
/// NumPrefabsに数値スプライト(UISprite)を用意し、Numにセットすることで数値を表示します
/// NumPrefabsの並び方は０～９までの数値の順に入れてください
/// SeparateSpaceで間隔を調整できますが、スプライトの元の大きさで表示すれば使わなくてもいいと思います
/// </summary>
[AddComponentMenu("Game/UI/SpriteNum")]
public class SpriteNum : MonoBehaviour
{

	#region シリアライズ項目
	/// <summary>
	/// Indexed by digit, so element 0 must be the 0 sprite and element 9 the 9 sprite.
	/// </summary>
	public GameObject[] NumPrefabs = new GameObject[10];

	public GameObject Comma;

	public float SeparateSpace;
	public float CommaSeparateSpace;

	/// <summary>
	/// The number of digits kept after the comma; 0 or less cuts the number at the comma, and the
	/// comma itself is not shown.
	/// </summary>
	public int CommaDigit = 0;

	public bool IsAwakeSetup = false;

	// 文字間絶対距離を使用する
	public bool IsAbsoluteSpace = false;

	// スプライト中心位置調整
	public enum Anchor
	{
		Left,
		Right,
		Center
	}
	public Anchor SpriteAnchor;

	// 起動時にはNumは-1にしておいて、起動時にsetNumで数値設定して下さい
	// 起動時にNumが0の場合、０の数値が表示されてしまいます
	public float Num = -1;

	public Color VertexColor = Color.white;

	public bool IsSetNGUIDepth = false;
	public int NGUIDepth = 0;

	// オフセット
	public Vector3 Offset = new Vector3();

	// 強制アップデート
	public bool ForceUpdate = false;
	#endregion

	private GameObjectList sprites = null;
	private List<UIWidget> spriteWidget = null;
	private Color prevVertexColor;

	bool isStarted_ = false;
	void Awake() {
		spriteWidget = new List<UIWidget>();
		if( sprites == null){
			sprites = new GameObjectList();
		}

		if (IsAwakeSetup) {
			//起動時にNumを設定しないと失敗する!!
			setNum(Num);
		}
	}

	void Start() {

		// Start refreshes the NGUI widgets once; after that, setNum refreshes them itself on each
		// rebuild.
		if( isStarted_ == false) {
			NGUILibs.updateAllWidgetNGUI(transform);
		}

		isStarted_ = true;
	}

	void Update() {
		if( prevVertexColor != VertexColor)
		{
			prevVertexColor = VertexColor;
			setColor( VertexColor);
		}
	}

	public void setNum( float num){
		// An unchanged value skips the rebuild, but only once sprites exist.
		if( Num == num && sprites != null && sprites.Count > 0) {
			return;
		}
		setNum( Libs.separateNumF( num, CommaDigit));
		Num = num;
	}

	public void setNum( int num){
		// Compares against Num truncated to int, so after setNum(2.7f) a call to setNum(2) does
		// not rebuild.
		if( (int)Num == num && sprites != null && sprites.Count > 0) {
			return;
		}

		setNum(Libs.separateNum( num));
		Num = num;
	}

	private void setNum( int[] nums)
	{
		if( sprites == null){
			sprites = new GameObjectList();
		}

		if( spriteWidget == null)
		{
			spriteWidget = new List<UIWidget>();
		}

		this.clear();

		int comma_idx = -1;
		int num_cnt = nums.Length;
		Vector3 offset = this.Offset;
		for( int i = 0; i < num_cnt; ++i)
		{
			if( nums[i] == -1) {
				comma_idx = i;
			}

			// Example: [1,2,-1,3,4,5] with CommaDigit 2 sets comma_idx to 2 and stops at i 5,
			// showing 1, 2, the comma, 3 and 4.
			if( comma_idx != -1) {
				if( CommaDigit <= 0) {
					break;
				}
				if( i - comma_idx > CommaDigit) {
					break;
				}
			}

			GameObject go = this.createNumSprite( nums[i], i);
			sprites.Add( go);

			UIWidget sp = go.GetComponent<UIWidget>();
			if( sp == null)
			{
				sp = go.GetComponentInChildren<UIWidget>();
			}
			spriteWidget.Add( sp);
			
		}

		if (IsAbsoluteSpace) {
			// Absolute spacing keeps each sprite's own local position and adds a running offset
			// that grows by the gap alone.
			int data_idx = 0;
			foreach (GameObject go in sprites) {
				go.transform.localPosition = go.transform.localPosition + offset;
				offset = offset + new Vector3(getNowSpace(data_idx, comma_idx), 0, 0);
				data_idx++;
			}
		}
		else {
			int data_idx = 0;
			// Otherwise each sprite advances by its width (localScale.x) plus the gap: with Offset
			// zero, three digits of scale 20 and SeparateSpace 2 sit at 0, 22 and 44, and offset
			// ends at 66.
			foreach (GameObject go in sprites) {
				go.transform.localPosition = offset;
				offset.x += go.transform.localScale.x + getNowSpace(data_idx , comma_idx);
				data_idx++;
			}
		}

		// アンカーの修正
		int calc_idx = 0;
		switch (SpriteAnchor) {
		case Anchor.Left:
			break;
		case Anchor.Center:
			if (IsAbsoluteSpace) {
				offset = (offset / 2.0f) - new Vector3(getNowSpace(calc_idx, comma_idx), 0, 0);
				calc_idx++;
				foreach (GameObject go in sprites) {
					go.transform.localPosition = go.transform.localPosition - offset;
				}
			}
			else {
				// Centering: with the numbers above, offset becomes 66/2 − 20 = 13, which moves
				// the digits to −13, 9 and 31.
				offset = (offset / 2.0f) - new Vector3(sprites[0].transform.localScale.x, 0, 0);
				foreach (GameObject go in sprites) {
					go.transform.localPosition = go.transform.localPosition - offset;
				}
			}
			break;
		case Anchor.Right:
			if (IsAbsoluteSpace) {
				offset = offset - new Vector3(getNowSpace(calc_idx, comma_idx), 0, 0);
				calc_idx++;
				foreach (GameObject go in sprites) {
					go.transform.localPosition = go.transform.localPosition - offset;
				}
			}
			else {
				// Right anchor: 66 − 20 = 46, so the digits land at −46, −24 and −2.
				offset = offset - new Vector3(sprites[0].transform.localScale.x, 0, 0);
				foreach (GameObject go in sprites) {
					go.transform.localPosition = go.transform.localPosition - offset;
				}
			}
			break;
		}

		this.setColor( this.VertexColor);

		if (isStarted_) {
			NGUILibs.updateAllWidgetNGUI(transform);
		}
	}

	/// <summary>
	/// CommaSeparateSpace applies to the step into the comma and the step out of it; with no comma
	/// (comma_idx −1) every step uses SeparateSpace.
	/// </summary>
	private float getNowSpace(int idx, int comma_idx) {
		if (comma_idx - 1 == idx) {
			return CommaSeparateSpace;
		}
		if (comma_idx == idx) {
			return CommaSeparateSpace;
		}
		return SeparateSpace;
	}

	public void setColor( Color col)
	{
		this.VertexColor = col;

		if( this.spriteWidget != null)
		{
			foreach( UIWidget sp in spriteWidget)
			{
				if( sp == null)
				{
					continue;
				}
				sp.color = col;
			}
		}
	}

	/// <summary>
	/// -1 instantiates the Comma prefab; any other value indexes NumPrefabs, so it must be 0 to 9.
	/// </summary>
	GameObject createNumSprite(int number, int digit){
		GameObject go = null;
		if( number == -1)
		{
			go = Instantiate(Comma) as GameObject;
		}
		else
		{
			go = Instantiate(NumPrefabs[number]) as GameObject;
		}
		Libs.bindTransform(transform, go.transform);

		if( this.IsSetNGUIDepth) {
			UISprite sp = go.GetComponent<UISprite>();
			if (sp != null) {
				sp.depth = NGUIDepth;
			}
		}
		
		return go;
	}

	public void clear() {
		if (sprites == null) {
			return;
		}

		for (int i = 0, i_max = sprites.Count; i < i_max; i++) {
			Object.Destroy(sprites[i].gameObject);
		}
		sprites.Clear();
		if (spriteWidget != null) {
			spriteWidget.Clear();
		}
	}

	// Infomation
	public void setOffset( Vector3 vec)
	{
		// Offset is read only by setNum, so the new value shows at the next rebuild.
		Offset.Set( vec.x, vec.y, vec.z);
	}
}
