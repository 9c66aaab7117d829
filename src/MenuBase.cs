using UnityEngine;

/**
 * 各メニュー
 * 継承必須
 * MenuManagerに呼ばれます。ので、OtherManager系のライブラリを使う必要なし
 * ロジックの情報はｍenu_state_なにがし.cs
 * をつくってそこにおいて、参照してもらう
 * 命名方法は, Menu_[メニューシーン名]
 */
public class MenuBase : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
