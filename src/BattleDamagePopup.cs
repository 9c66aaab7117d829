/*
 * Shows a number by cloning the prefab that matches its digit count and setting each child sprite
 * to the digit its name selects. It then plays the clone's animations and destroys the clone once
 * all of them have stopped. getValue picks each digit, and setSprite builds the sprite name from
 * SpriteNameRoot and StartIndex.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ダメージ数値のポップアップ.
/// </summary>
public class BattleDamagePopup : MonoBehaviour {

	/// <summary>
	/// 桁別プレハブ.
	/// </summary>
	public GameObject[] Prefabs;

	/// <summary>
	/// スプライト番号の開始値.
	/// </summary>
	public int StartIndex;

	/// <summary>
	/// スプライトの名前の前部分.
	/// </summary>
	public string SpriteNameRoot = string.Empty;
	
	/// <summary>
	/// スプライトに対して "MakePixelPerfect()" させるかどうか.
	/// </summary>
	public bool IsMakePixelPerfect = true;

	void Awake()
	{
		// Keeps the templates hidden; clones inherit the inactive state until play activates them
		// after the digits are set.
		foreach ( GameObject kali in Prefabs ) {
			kali.SetActive(false);
		}
	}

	/// <summary>
	/// プレイ.
	/// </summary>
	public IEnumerator play(int value)
	{
		//桁数がPrefabの数を超えていたら処理を終える.
		int digit = value.ToString().Length;
		// For example, 345 has 3 digits and uses Prefabs[2]; a value with more digits than there
		// are prefabs is skipped.
		if ( digit-1 >= Prefabs.Length ) {
			Debug.LogWarning("ポップアップに設定されている桁数を超えています.");
			yield break;
		}

		GameObject prefab = Instantiate( Prefabs[digit-1] ) as GameObject;
		
		//ダメージ表示用のスプライトにいれる.
		Libs.bindTransform( this.transform, prefab.transform );

		//各桁ごとに数値を入れる.
		UISprite [] sprites = prefab.GetComponentsInChildren<UISprite>(true);
		foreach ( UISprite sprite in sprites ) {
			string obj_name = sprite.gameObject.name;
			
			//名前の末尾の数値から桁を推測する.
			int d = 0;
			// The name's last character counts digits from the left, so in 345 a sprite ending in
			// 2 shows 4. A non-numeric ending leaves d at 0, which getValue turns into digit 0.
			int.TryParse(obj_name.Substring(obj_name.Length-1, 1), out d);
			
			int v = getValue(value, d);
			setSprite(sprite, v);
		}

		//ダメージ表現一揃えをアクティブにする.
		prefab.SetActive(true);
		
		//アニメーション(UVだけ移動とかそーゆーの).
		Animation [] animes = prefab.GetComponentsInChildren<Animation>(true);
		foreach ( Animation anime in animes ) {
			anime.Play();
		}
		foreach( Animation anime in animes ) {
			// Yields one frame at a time until every animation in the clone has stopped.
			while( anime.isPlaying ) {
				yield return 0;
			}
		}
		
		DestroyImmediate( prefab );
		prefab = null;
	}

	/// <summary>
	/// 指定された桁からデータを取得する.
	/// </summary>
	private int getValue( int value, int digit )
	{
		// valueをdigitで指定された桁で切り出す.
		string val = value.ToString();
		if ( digit < 1 || digit-1 >= val.Length ) {
			Debug.LogWarning("桁数を超えています.");
			return 0;
		}
		
		int ret = 0;
		string converted = val.Substring(digit-1, 1 );
		int.TryParse(converted, out ret );
		
		return ret;
	}

	/// <summary>
	/// 指定のスプライトを表示.
	/// </summary>
	/// <param name="sprite">指定のスプライトクラス.</param>
	/// <param name="value">0~9表記されている数値.</param>
	private void setSprite( UISprite sprite, int value )
	{
		// For example, StartIndex 10 and digit 4 give SpriteNameRoot followed by "14".
		sprite.spriteName = SpriteNameRoot + (this.StartIndex + value).ToString();
		if ( IsMakePixelPerfect ) {
			sprite.MakePixelPerfect();
		}
	}
}
