/*
 * Holds a text size and a draw flag that defaults to true.
 */
using UnityEngine;

//
// 各種システム情報を表示
//
public class GameInfos : MonoBehaviour
{
	public float TextSize;
	public bool IsDraw = true;
}
