/*
 * Reports the stored info text, empty as initialized, always in white.
 */
using UnityEngine;

//
// サーバー情報表示
//
public class GameInfo_Server : GameInfoBase
{
	string	last_info_	= string.Empty;
	
	public override string getInfo() {
		return last_info_;
	}
	public override Color getNowColor() {
		return Color.white;
	}
}
