/*
 * Loads the text at Data/revision once in Awake and reports it as "Revision : " plus that text, or
 * "unknown revision" when the load returns null, always in white.
 */
using UnityEngine;

//
// リビジョン表示
//
public class GameInfo_Revision : GameInfoBase
{
	string	last_info_	= string.Empty;
	
	public override string getInfo() {
		return last_info_;
	}
	public override Color getNowColor() {
		return Color.white;
	}
	
	void Awake()
	{
		string	rev;
		rev = ResourceManager.loadText( "Data/revision" );

		if( rev != null ) {
			last_info_ = "Revision : "+rev;
		} else  {
			last_info_ = "unknown revision";
		}
	}
}
