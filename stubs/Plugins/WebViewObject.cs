// Stand-in for the unity-webview plug-in (WebViewObject, with this game's additions GetResult, IsGoBack, GetTitle, GoBack). There is no browser: it holds the pages asked for, the visibility and the margins, and logs each call.
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public delegate void Callback(string msg);

	public enum eResult
	{
		None,
		Cancel,
		Failed,
	}

	Callback callback;
	List<string> history = new List<string>();
	bool visibility = false;

	public void Init(Callback cb)
	{
		callback = cb;
		Debug.Log("[WebViewObject] Init");
	}

	public void LoadURL(string url)
	{
		history.Add(url);
		Debug.Log("[WebViewObject] LoadURL " + url);
	}

	public void SetVisibility(bool v)
	{
		visibility = v;
		Debug.Log("[WebViewObject] SetVisibility " + v);
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		Debug.Log("[WebViewObject] SetMargins " + left + "," + top + "," + right + "," + bottom);
	}

	public void EvaluateJS(string js)
	{
		Debug.Log("[WebViewObject] EvaluateJS (" + js.Length + " chars)");
	}

	/// <summary>
	/// No page ever fails or is cancelled here.
	/// </summary>
	public eResult GetResult()
	{
		return eResult.None;
	}

	public bool IsGoBack()
	{
		return history.Count > 1;
	}

	/// <summary>
	/// No page is fetched, so the title is the address shown.
	/// </summary>
	public string GetTitle()
	{
		return (history.Count > 0) ? history[history.Count - 1] : string.Empty;
	}

	public void GoBack()
	{
		if (history.Count > 1)
		{
			history.RemoveAt(history.Count - 1);
			Debug.Log("[WebViewObject] GoBack " + history[history.Count - 1]);
		}
	}
}
