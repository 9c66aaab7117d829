/*
 * Loads per-language message resource texts into a static cache, one slot per eMessageResource
 * value, and looks up a message's text by numeric ID. load fills a slot from
 * GetMessageResourceFuncCB when that returns anything other than an empty string, and otherwise
 * from a TextAsset under Resources at "Data/" plus the language prefix and file name. getMessage
 * loads a slot lazily on first use, so loadAll and setLanguage only preload, or refill every slot
 * after a language switch.
 */
using UnityEngine;

/// <summary>
/// 2016/05/20
/// プロジェクトテキスト内容を取得する
/// </summary>
public class Message
{
	public const string INVALID_MSG = "____Invalid";
	
	public enum eLanguage
	{
		JP	= 0
	}
	
	public enum eMessageResource
	{
		Base	= 0,
		Common,
		Card,
		Skill,
		Menu,
		Quest,
		MAX,
	}
	
	/// <summary> 取得処理CB. </summary>
	public delegate string GetMessageResourceFunc( eMessageResource msg_id );
	/// <summary> ダウンロードのCB. </summary>
	public static GetMessageResourceFunc GetMessageResourceFuncCB = null;

	/// <summary>
	/// Raw text of each resource, indexed by its eMessageResource value; a slot stays null until
	/// load succeeds for it.
	/// </summary>
	private static string[] textAsset = new string[(int)eMessageResource.MAX];
	private static eLanguage g_language = eLanguage.JP;

	/// <summary>
	/// すべてのメッセージ情報を事前取得する.
	/// </summary>
	public static void loadAll()
	{
		for (int i = 0; i < (int)eMessageResource.MAX; i++)
		{	load(i);	}
	}

	/// <summary>
	/// 指定したID文字列を取得する.
	/// </summary>
	/// <returns>The message.</returns>
	/// <param name="msgID">Message I.</param>
	public static string getMessage(int msgID)
	{
		// Resources are searched in enum order with Base first, so when an ID appears in several
		// resources the earliest one wins; a resource that fails to load is skipped.
		for(int i=0;i<(int)eMessageResource.MAX;i++)
		{
			string msg = getMessage(msgID,i);
			if(msg != null)
			{	return msg;	}
		}
		// Unlike the two-argument overload, a miss here ends in INVALID_MSG rather than null.
		return INVALID_MSG;
	}

	/// <summary>
	/// 言語系統を切り替える.
	/// </summary>
	/// <param name="lang">Lang.</param>
	public static void setLanguage(eLanguage lang)
	{
		g_language = lang;
		
		//言語切り替え時は事前読み込みする.
		loadAll();
	}
	
	/// <summary>
	/// 指定したID文字列を取得する.
	/// </summary>
	/// <returns>The message.</returns>
	/// <param name="msgID">Message I.</param>
	public static string getMessage(int msgID, int msgResourceID)
	{
		if (textAsset[msgResourceID] == null)
		{
			//配列情報にまだ情報が無ければ読み込む.
			if (load(msgResourceID) == false)
			{	return null;	}
		}

		string lineBreak = "\n";
		// An entry is the ID on its own line, a line holding "[", the text, then a line starting
		// with "]". For ID 12, findID is "\n12\n[\n", so "...\n12\n[\nHello\n]" yields "Hello".
		// The line break before the ID keeps 12 from matching inside 112, and it means the ID must
		// be preceded by a line break.
		string findID = lineBreak + msgID.ToString() + lineBreak + "[" + lineBreak;
		int getID = textAsset[msgResourceID].IndexOf(findID);
		if (getID == -1)
		{	return null;	}

		int strPos  = getID + findID.Length;
		// The end marker is searched from the start of the text, so a message may span several
		// lines; the line break before "]" is not part of the result.
		int msgLast = textAsset[msgResourceID].IndexOf( lineBreak + "]" ,strPos);
		if (msgLast == -1)
		{	return null;	}

		return textAsset[msgResourceID].Substring( strPos,msgLast - strPos);

	}

	/// <summary>
	/// メッセージデータ情報を読み込む.
	/// </summary>
	/// <param name="msgResourceID">Message resource ID.</param>
	private static bool load(int msgResourceID)
	{
        string msg = string.Empty;

        // ローカルキャッシュのメッセージを優先させる
        if (GetMessageResourceFuncCB != null)
        {   msg = GetMessageResourceFuncCB((eMessageResource)msgResourceID);    }

        // Anything the callback returns other than an empty string is stored, and Resources is not
        // consulted.
        if (msg != string.Empty)
        {
            textAsset[msgResourceID] = msg;
            return true;
        }

		//ローカルからロードする.
		string msg_filename = getMessageResourceName( (eMessageResource)msgResourceID );
		// With the JP prefix "J_", Card resolves to "Data/J_msg_card".
		string loadPath = "Data/" + msg_filename;
		TextAsset text = (TextAsset)Resources.Load(loadPath ,typeof(TextAsset));
		if (text == null)
		{	return false;	}

		textAsset[msgResourceID] = text.text;

		if (textAsset[msgResourceID] != null)
		{	Debug.Log("[load - message resource] " + loadPath);	}

		return true;
	}

	/// <summary>
	/// 言語コードを取得する.
	/// </summary>
	/// <returns>The language code.</returns>
	public static string getLanguageCode()
	{
		switch(g_language)
		{
		case eLanguage.JP:
			return "J_";
		}
		return null;
	}

	/// <summary>
	/// 言語ごとのメッセージファイル名を取得する.
	/// </summary>
	/// <returns>The message resource name.</returns>
	/// <param name="msgRes">Message resource.</param>
	public static string getMessageResourceName(eMessageResource msgRes)
	{
		string lang = getLanguageCode();
		
		string resource_name = string.Empty;
		switch(msgRes)
		{
		case eMessageResource.Base:
			resource_name = "msg_base";
			break;
		case eMessageResource.Common:
			resource_name = "msg_common";
			break;
		case eMessageResource.Card:
			resource_name = "msg_card";
			break;
		case eMessageResource.Skill:
			resource_name = "msg_skill";
			break;
		case eMessageResource.Menu:
			resource_name = "msg_menu";
			break;
		case eMessageResource.Quest:
			resource_name = "msg_quest";
			break;
		}
		return lang + resource_name;
	}
}
