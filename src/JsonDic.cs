using System.Collections;
using MiniJSON;

/// <summary>
/// A JSON object (MiniJSON) with typed getters; see MiniJsonRap for the values of missing keys.
/// </summary>
public class JsonDic
{
	private IDictionary dic_;

	public JsonDic(string json)
	{
		dic_ = Json.Deserialize(json) as IDictionary;
	}

	internal JsonDic(IDictionary dic)
	{
		dic_ = dic;
	}

	/// <summary>
	/// -1 when the key is missing.
	/// </summary>
	public int getInt(string key)
	{
		return MiniJsonRap.getInt(dic_, key);
	}

	public string getString(string key, bool isHtmlUnicode)
	{
		return MiniJsonRap.getString(dic_, key, isHtmlUnicode);
	}

	/// <summary>
	/// The object under key; null when it is missing or not an object.
	/// </summary>
	public JsonDic getJsonDic(string key)
	{
		IDictionary dic = dic_ == null ? null : dic_[key] as IDictionary;
		return dic == null ? null : new JsonDic(dic);
	}

	/// <summary>
	/// The array under key; null when it is missing.
	/// </summary>
	public JsonList getJsonList(string key)
	{
		IList list = MiniJsonRap.getIList(dic_, key);
		return list == null ? null : new JsonList(list);
	}

	public byte[] getBase64URLBytes(string key)
	{
		return MiniJsonRap.getBase64URLBytes(dic_, key);
	}
}

/// <summary>
/// A JSON array (MiniJSON).
/// </summary>
public class JsonList
{
	private IList list_;

	internal JsonList(IList list)
	{
		list_ = list;
	}

	/// <summary>
	/// The object at index; null when index is out of range or the item is not an object.
	/// </summary>
	public JsonDic getJsonDic(int index)
	{
		if (index < 0 || index >= list_.Count)
		{
			return null;
		}
		IDictionary dic = list_[index] as IDictionary;
		return dic == null ? null : new JsonDic(dic);
	}
}
