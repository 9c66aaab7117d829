/*
 * A Unity component that downloads a URL on a background thread and exposes the bytes, error text
 * and a decoded texture. create makes a GameObject, attaches the component and starts the run
 * coroutine, which launches UserThread.run on a new Thread and polls it each frame. When the
 * thread ends, its out_data and error are copied into the component and isDone is set. Callers
 * poll isDone before reading data, error or texture. Abort, also reached through OnDestroy, closes
 * the request and destroys the GameObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Net;

using UnityEngine;

public class WWW2 : MonoBehaviour
{
	public bool isDone = false;
	public string error = null;
	public byte[] data = null;
	public string UserAgent = string.Empty;
	/// <summary>
	/// Each access decodes data into a new ARGB32 texture without mipmaps, which the caller must
	/// destroy. It returns null when there is no data or LoadImage fails.
	/// </summary>
	public Texture2D texture
	{
		get
		{
			if (this.data == null) return null;

			Texture2D _tex1 = new Texture2D(4, 4);
			if (_tex1.LoadImage(this.data) == false) {
				Destroy(_tex1);
				_tex1 = null;
				return null;
			}

			Texture2D _tex = new Texture2D(_tex1.width, _tex1.height, TextureFormat.ARGB32, false);
			_tex.SetPixels32(_tex1.GetPixels32());
			// The second argument makes the texture non-readable, freeing its CPU copy.
			_tex.Apply(false, true);
			Destroy(_tex1);
			_tex1 = null;

			return _tex;
		}
	}

	class UserThread
	{
		const int READ_BUF_SIZE = 1024 * 10;

		public string url = null;
		public byte [] out_data = null;
		public string error = null;
		public HttpWebRequest webreq = null;
		public HttpWebResponse webres = null;
		public string UserAgent = string.Empty;
		public UserThread(string url){
			this.url = url;
		}

		public void abort()
		{
			if (this.webreq != null) {
				this.webreq.Abort();
				this.webreq = null;
			}

			if (this.webres != null) {
				this.webres.Close();
				this.webres = null;
			}
		}
		public void run(){
			error = null;

			try{

				var uri = new Uri(url, UriKind.RelativeOrAbsolute);

				webreq = (HttpWebRequest)WebRequest.Create(uri);
				// An empty string keeps the request's default user agent.
				if(UserAgent != string.Empty) {
					webreq.UserAgent = UserAgent;
				}
				webres = (HttpWebResponse)webreq.GetResponse();

				var stream = webres.GetResponseStream();

				var buf = new byte[READ_BUF_SIZE];
				var ms = new MemoryStream();

				while (true) {
					var size = stream.Read(buf, 0, READ_BUF_SIZE);
					if (size <= 0) break;
					ms.Write(buf, 0, size);
				}

				ms.Dispose();
				ms.Close();

				stream.Dispose();
				stream.Close();

				// MemoryStream.ToArray still returns the buffered bytes after the stream is
				// closed.
				this.out_data = ms.ToArray();

				buf = null;
				ms = null;
				stream = null;


			} catch(Exception e){
				// On failure out_data stays null and error holds the full exception text.
				error = e.ToString();
			}

			// Runs on both success and failure, releasing the request and response.
			abort();
		}
	}

	private UserThread thread_ = null;
	private Thread now_sys_thread_ = null;

	public static WWW2 create(string url, string user_agent = "")
	{
	    var g = new GameObject("www");

	    var ret = Libs.attachComponent<WWW2>(g);
	    ret.UserAgent = user_agent;
	    ret.StartCoroutine(ret.run(url));

	    return ret;
	}

	private void Awake()
	{
		this.isDone = false;

		this.data = null;
		this.error = null;

		this.now_sys_thread_ = null;
		this.thread_ = null;
	}

	public void Abort()
	{
		if (this.thread_ != null) {
			this.thread_.abort();
			this.thread_ = null;
		}

		if (this.now_sys_thread_ != null) {
			this.now_sys_thread_.Abort();
		}
		this.now_sys_thread_ = null;

		if (this != null && this.gameObject != null) {
			GameObject.Destroy(this.gameObject);
		}
    }

	private void OnDestroy()
	{
		this.Abort();
	}

	private IEnumerator run(string url){

		this.isDone = false;

		this.thread_ = new UserThread(url);
		this.thread_.UserAgent = UserAgent;

		Thread t = new Thread(this.thread_.run);
		this.now_sys_thread_ = t;

		t.Start();

		yield return null;

		// isDone stays false until the worker thread has finished.
		while(t.IsAlive){
			yield return null;
		}

		yield return null;
		t.Abort();
		yield return null;

		if(this.thread_ != null){
			this.thread_.abort();

			this.error = this.thread_.error;
			this.data = this.thread_.out_data;

			this.thread_.out_data = null;
			this.thread_.error = null;
		}

		this.thread_ = null;
		t = null;
		this.now_sys_thread_ = null;

		this.isDone = true;
	}
}
