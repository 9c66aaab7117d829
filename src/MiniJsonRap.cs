/*
 * Static helpers that read one value by key from a non-generic dictionary of parsed JSON and
 * convert it to bytes, a number, a bool, a list or a string. Each method first checks the
 * dictionary and then the looked-up value for null, returning a fallback (null, -1, false or an
 * empty string) instead of throwing. Values that are present but of the wrong type or format throw
 * from the cast or parse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;

public class MiniJsonRap
{
	public MiniJsonRap()
	{
	
	}
	
	// ============================================================
	// GET BASE64 - URL DECODE
	// ============================================================

	/// <summary>
	/// 【URLセーフ対応】JSONの指定したキーから取得したBASE64文字列をバイト配列に変換する
	/// 変換元の文字列に含まれるハイフンとアンダースコアを、対応する標準のBASE64文字に置き換えます。
	/// </summary>
	/// <param name="jsonObj">JSONの辞書</param>
	/// <param name="key">文字列を取得するキー</param>
	/// <returns>キーから取得したバイト配列</returns>
	public static byte[] getBase64URLBytes(IDictionary jsonObj, string key)
	{
		// A null dictionary gives the same null result as a null entry.
		if (jsonObj == null) { return null; }
		
		object jsonVal = jsonObj[key];
		if (jsonVal == null) { return null; }
		// The value is mapped to the standard alphabet before decoding, e.g. "ab-_" becomes
		// "ab+/". No padding is added, so a string whose length is not a multiple of four throws
		// FormatException. A non-string value throws InvalidCastException.
		return Convert.FromBase64String(((string)jsonVal).Replace('-', '+').Replace('_', '/'));
	}
	
	/// <summary>
	/// JSONの指定したキーから取得したBASE64文字列をバイト配列に変換する
	/// </summary>
	/// <param name="jsonObj">JSONの辞書</param>
	/// <param name="key">文字列を取得するキー</param>
	/// <returns>キーから取得したバイト配列</returns>
	public static byte[] getBase64Bytes(IDictionary jsonObj, string key)
	{
		if (jsonObj == null) { return null; }
		object jsonVal = jsonObj[key];
		if (jsonVal == null) { return null; }
		// A non-string value fails the cast, and malformed Base64 throws FormatException.
		return Convert.FromBase64String((string)jsonVal);
	}
	
	// ============================================================
	// GET base TYPE
	// ============================================================
	
	/// <summary>
	/// JSONの指定したキーから取得した数値型を整数に変換して返す
	/// </summary>
	/// <param name="jsonObj">JSONの辞書</param>
	/// <param name="key">文字列を取得するキー</param>
	/// <returns>キーから取得した整数</returns>
	public static int getInt(IDictionary jsonObj, string key)
	{
		// The -1 fallback cannot be told apart from a stored value of -1.
		if (jsonObj == null) { return -1; }
		object jsonVal = jsonObj[key];
		if (jsonVal == null) { return -1; }
		// Going through ToString accepts both numeric and string values. A value such as 3.5 gives
		// "3.5" and throws FormatException, and values outside int range throw OverflowException.
		return int.Parse(jsonVal.ToString());
	}
	
	/// <summary>
	/// JSONの指定したキーから取得した数値型をfloatに変換して返す
	/// </summary>
	/// <param name="jsonObj">JSONの辞書</param>
	/// <param name="key">文字列を取得するキー</param>
	/// <returns>キーから取得したfloat</returns>
	public static float getFloat(IDictionary jsonObj, string key)
	{
		if (jsonObj == null) { return -1; }
		object jsonVal = jsonObj[key];
		if (jsonVal == null) { return -1; }
		// ToString and float.Parse both follow the current culture's decimal separator.
		return float.Parse(jsonVal.ToString());
	}
	
	/// <summary>
	/// JSONの指定したキーから取得した論理型をboolに変換して返す
	/// </summary>
	/// <param name="jsonObj">JSONの辞書</param>
	/// <param name="key">文字列を取得するキー</param>
	/// <returns>キーから取得したbool</returns>
	public static bool getBool(IDictionary jsonObj, string key)
	{
		if (jsonObj == null) { return false; }
		object jsonVal = jsonObj[key];
		if (jsonVal == null) { return false; }
		string str = jsonVal.ToString();
		// A boxed bool true prints as "True", so both real booleans and these text forms match.
		// Anything else, such as "yes" or "1", gives false.
		if (str == "True" || str == "T" || str == "true" || str == "t" || str == "TRUE")
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// JSONの指定したキーから取得したarrayをArrayListに変換して返す
	/// </summary>
	/// <param name="jsonObj">JSONの辞書</param>
	/// <param name="key">文字列を取得するキー</param>
	/// <returns>キーから取得したarray</returns>
	public static ArrayList getArrayList(IDictionary jsonObj, string key)
	{
		if (jsonObj == null) { return null; }
		object jsonVal = jsonObj[key];
		if (jsonVal == null) { return null; }
		// Only an actual ArrayList passes this cast. getIList accepts any IList.
		return (ArrayList)jsonVal;
	}
	
	/// <summary>
	/// JSONの指定したキーから取得したarrayをIList型に変換して返す
	/// </summary>
	/// <param name="jsonObj">JSONの辞書</param>
	/// <param name="key">文字列を取得するキー</param>
	/// <returns>キーから取得したIList</returns>
	public static IList getIList(IDictionary jsonObj, string key)
	{
		if (jsonObj == null) { return null; }
		object jsonVal = jsonObj[key];
		if (jsonVal == null) { return null; }
		return (IList)jsonVal;
	}

	/// <summary>
	/// JSONの指定したキーから取得したstringを返す
	/// </summary>
	/// <param name="jsonObj">JSONの辞書</param>
	/// <param name="key">文字列を取得するキー</param>
	/// <returns>キーから取得した文字列</returns>
	public static string getString(IDictionary jsonObj, string key, bool isHtmlUnicode = true)
	{
		if (jsonObj == null) { return string.Empty; }
		object jsonVal = jsonObj[key];
		// An empty string is returned for absence, so a missing key looks the same as a stored "".
		if (jsonVal == null) { return string.Empty; }

		// Non-string values become their text form, e.g. the number 5 becomes "5".
		string s = jsonVal.ToString();
		
		return s;
	}
}
