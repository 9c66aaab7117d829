using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// The game's HTTP client. One request at a time: initRequest, addPostParameter..., sendRequest.
/// The request is a form POST sent on a worker thread; Update finishes it on the main thread and
/// raises DoneCB (or TimeOutCB), which Main turns into IsDoneNetwork / IsLastNetworkError.
/// Every answer is JSON with a top-level "error_id" (0 = OK); an error answer may carry
/// "dialog_title" and "dialog_message", the access_token answer carries "appli_versions",
/// "guide_url" and "access_token", which is posted back with every later request.
/// </summary>
public class WWWManager : Singleton<WWWManager>
{
	public delegate void DoneCallback(string url, int http_status, string response_body);
	public delegate void TimeOutCallback(string url, Dictionary<string,string> post_params);
	public delegate void StartCallback();

	public DoneCallback DoneCB;
	public TimeOutCallback TimeOutCB;
	public StartCallback StartCB;

	public static Libs.SetBoolCB NowLoadingCB = null;

	public static string[] appli_versions = null;
	public static string guide_url = string.Empty;
	public static int data_version = 0;
	// Local time at which the last answer came in (the server time's counterpart).
	public static DateTime lastMachineTime = DateTime.Now;

	// Debug switches (DebugMenuCommon / DebugMenuNetwork)
	public static bool IsDrawLog = false;
	public static bool Debug_IsForceTimeOut = false;
	public static bool Debug_IsForceNetworkError = false;
	public static int Debug_ForceNetworkErrorID = 0;

	// Seconds of real time before a request counts as timed out.
	private const double TIMEOUT_SEC = 30.0;
	// getError for a request that got no answer at all.
	private const int TRANSPORT_ERROR_ID = -1;

	class Request
	{
		public string url;
		public byte[] body;
		public int http_status = 0;
		public string response = null;
		public string error = null;
		public volatile bool done = false;
		public HttpWebRequest webreq = null;

		public void run()
		{
			try {
				webreq = (HttpWebRequest)WebRequest.Create(new Uri(url));
				webreq.Method = "POST";
				webreq.ContentType = "application/x-www-form-urlencoded";
				webreq.ContentLength = body.Length;
				using (Stream s = webreq.GetRequestStream()) {
					s.Write(body, 0, body.Length);
				}
				HttpWebResponse res;
				try {
					res = (HttpWebResponse)webreq.GetResponse();
				} catch (WebException e) {
					// An HTTP error status still has an answer to read.
					res = e.Response as HttpWebResponse;
					if (res == null) {
						throw;
					}
				}
				using (res) {
					http_status = (int)res.StatusCode;
					using (StreamReader r = new StreamReader(res.GetResponseStream(), Encoding.UTF8)) {
						response = r.ReadToEnd();
					}
				}
			} catch (Exception e) {
				error = e.Message;
			}
			done = true;
		}
	}

	private Dictionary<string,string> post_params_ = new Dictionary<string,string>();
	private string user_id_ = string.Empty;
	private string access_token_ = string.Empty;

	private string last_url_ = string.Empty;
	private bool last_retry_ = false;
	private Dictionary<string,string> last_post_ = new Dictionary<string,string>();
	private Request now_request_ = null;
	private DateTime start_time_;
	private bool is_auto_retried_ = false;

	private string response_body_ = string.Empty;
	private int error_id_ = 0;
	private string message_ = string.Empty;
	private string dialog_title_ = string.Empty;
	private string dialog_message_ = string.Empty;

	public void initRequest()
	{
		post_params_ = new Dictionary<string,string>();
	}

	/// <summary>
	/// The account name of the access_token request; the server knows the player by device_id and
	/// then by the access_token it answers.
	/// </summary>
	public void setUserId(string user_id)
	{
		user_id_ = user_id;
	}

	/// <summary>
	/// A key added twice keeps the last value.
	/// </summary>
	public void addPostParameter(string key, string value)
	{
		post_params_[key] = value;
	}

	/// <summary>
	/// Sends the parameters added since initRequest. With retry, a request that got no answer at
	/// all is sent once more before it is reported.
	/// </summary>
	public void sendRequest(string url, bool retry = false)
	{
		last_url_ = url;
		last_retry_ = retry;
		last_post_ = post_params_;
		is_auto_retried_ = false;
		send();
	}

	/// <summary>
	/// Sends the last request again (the retry button of the network error dialogs).
	/// </summary>
	public void retrySendRequestUser()
	{
		is_auto_retried_ = false;
		send();
	}

	public bool isDone()
	{
		return now_request_ == null;
	}

	public string getResponseBody()
	{
		return response_body_;
	}

	public int getError()
	{
		return error_id_;
	}

	public string getMessage()
	{
		return message_;
	}

	public string getDialogTitle()
	{
		return dialog_title_;
	}

	public string getDialogMessage()
	{
		return dialog_message_;
	}

	private void send()
	{
		if (StartCB != null) {
			StartCB();
		}
		if (NowLoadingCB != null) {
			NowLoadingCB(true);
		}

		Dictionary<string,string> post = new Dictionary<string,string>(last_post_);
		if (access_token_ != string.Empty && !post.ContainsKey("access_token")) {
			post["access_token"] = access_token_;
		}
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<string,string> itr in post) {
			if (sb.Length > 0) {
				sb.Append('&');
			}
			sb.Append(WebUtility.UrlEncode(itr.Key));
			sb.Append('=');
			sb.Append(WebUtility.UrlEncode(itr.Value ?? string.Empty));
		}
		if (IsDrawLog) {
			Debug.Log("[WWWManager] send " + last_url_ + " " + sb.ToString());
		}

		Request req = new Request();
		req.url = last_url_;
		req.body = Encoding.UTF8.GetBytes(sb.ToString());
		now_request_ = req;
		start_time_ = DateTime.Now;
		Thread t = new Thread(req.run);
		t.IsBackground = true;
		t.Start();
	}

	void Update()
	{
		Request req = now_request_;
		if (req == null) {
			return;
		}

		if (Debug_IsForceTimeOut || (!req.done && (DateTime.Now - start_time_).TotalSeconds >= TIMEOUT_SEC)) {
			// The late answer, if any, is dropped with the request.
			now_request_ = null;
			if (req.webreq != null) {
				req.webreq.Abort();
			}
			finishLoading();
			Debug.LogWarning("[WWWManager] timeout " + last_url_);
			if (TimeOutCB != null) {
				TimeOutCB(last_url_, last_post_);
			}
			return;
		}
		if (!req.done) {
			return;
		}
		now_request_ = null;

		if (req.response == null && last_retry_ && !is_auto_retried_) {
			is_auto_retried_ = true;
			Debug.LogWarning("[WWWManager] resend " + last_url_ + " : " + req.error);
			send();
			return;
		}

		readAnswer(req);
		finishLoading();
		if (IsDrawLog) {
			Debug.Log("[WWWManager] done " + last_url_ + " status=" + req.http_status + " error=" + error_id_ + " " + response_body_);
		}
		if (DoneCB != null) {
			DoneCB(last_url_, req.http_status, response_body_);
		}
	}

	private void finishLoading()
	{
		if (NowLoadingCB != null) {
			NowLoadingCB(false);
		}
	}

	private void readAnswer(Request req)
	{
		response_body_ = req.response ?? string.Empty;
		dialog_title_ = string.Empty;
		dialog_message_ = string.Empty;

		if (req.response == null) {
			error_id_ = TRANSPORT_ERROR_ID;
			message_ = req.error ?? string.Empty;
		}
		else {
			lastMachineTime = DateTime.Now;
			error_id_ = 0;
			message_ = req.http_status >= 400 ? ("HTTP " + req.http_status) : string.Empty;
			IDictionary answer = null;
			try {
				answer = MiniJSON.Json.Deserialize(response_body_) as IDictionary;
			} catch (Exception) {
				answer = null;
			}
			if (answer != null) {
				if (answer.Contains("error_id") && answer["error_id"] != null) {
					error_id_ = Convert.ToInt32(answer["error_id"]);
				}
				dialog_title_ = answer.Contains("dialog_title") ? (answer["dialog_title"] as string ?? string.Empty) : string.Empty;
				dialog_message_ = answer.Contains("dialog_message") ? (answer["dialog_message"] as string ?? string.Empty) : string.Empty;
				if (answer.Contains("appli_versions") && answer["appli_versions"] is IList) {
					IList versions = (IList)answer["appli_versions"];
					appli_versions = new string[versions.Count];
					for (int i = 0; i < versions.Count; i++) {
						appli_versions[i] = versions[i] as string;
					}
				}
				if (answer.Contains("guide_url")) {
					guide_url = answer["guide_url"] as string ?? string.Empty;
				}
				if (answer.Contains("access_token") && answer["access_token"] is string) {
					access_token_ = (string)answer["access_token"];
				}
			}
		}

		if (Debug_IsForceNetworkError) {
			error_id_ = Debug_ForceNetworkErrorID;
		}
	}

	public static string md5(string text)
	{
		return md5(Encoding.UTF8.GetBytes(text));
	}

	/// <summary>
	/// Lowercase hex MD5, as the download list's hash.
	/// </summary>
	public static string md5(byte[] data)
	{
		using (System.Security.Cryptography.MD5 m = System.Security.Cryptography.MD5.Create()) {
			byte[] hash = m.ComputeHash(data);
			StringBuilder sb = new StringBuilder();
			foreach (byte b in hash) {
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// Base64 with '-' and '_' for '+' and '/'; the '=' padding is kept, as MiniJsonRap decodes it.
	/// </summary>
	public static string base64url_encode(byte[] data)
	{
		return Convert.ToBase64String(data).Replace('+', '-').Replace('/', '_');
	}

	public static byte[] base64url_decode(string text)
	{
		string s = text.Replace('-', '+').Replace('_', '/');
		switch (s.Length % 4) {
		case 2: s += "=="; break;
		case 3: s += "="; break;
		}
		return Convert.FromBase64String(s);
	}
}
