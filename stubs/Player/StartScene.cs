// Stand-in for the host program (the Unity player): the objects of the game's start scene, and the frame loop.
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;

/// <summary>
/// Builds what the engine's start scene holds, the objects Main and the scenes look up by tag or
/// name, and runs frames. Shared by the Player and the tests.
/// </summary>
public static class StartScene
{
	// After each command frames run until the game has been idle this many frames in a row.
	public const int IDLE_FRAMES = 60;
	// At most this many frames for one command, so a game stuck waiting can't hold the host.
	public const int MAX_FRAMES = 3000;

	/// <summary>
	/// Points the game at the server ("127.0.0.1:PORT"), trusts that server's self-signed
	/// certificate, sets the device and data folder and makes the start scene's objects.
	/// </summary>
	public static void Build(string server, string device, string data_dir, string tool_scene = null)
	{
		URL.API_ADDR_BASE = server.TrimEnd('/') + "/";
		trustLocalServer();
		if (device != null) {
			EngineHost.DeviceId = device;
		}
		if (data_dir != null) {
			EngineHost.DataPath = data_dir;
		}
		System.IO.Directory.CreateDirectory(EngineHost.DataPath);

		// 2D UI: the MenuRoot-tagged root, with the StaticUI holder and the fade position.
		GameObject ui_root = new GameObject("UI Root");
		GameObject cam2d = new GameObject("Camera");
		cam2d.tag = "MainCamera";
		cam2d.AddComponent<Camera>();
		cam2d.transform.parent = ui_root.transform;
		GameObject menu_root = new GameObject("MenuRoot");
		menu_root.tag = "MenuRoot";
		menu_root.transform.parent = cam2d.transform;
		new GameObject("StaticUI").transform.parent = menu_root.transform;
		new GameObject("Global_FadePos").transform.parent = menu_root.transform;

		// 3D: the MenuRoot3D root under the parent whose Animation plays the root animations.
		GameObject root3d = new GameObject("3D Root");
		GameObject cam3d = new GameObject("Camera3D");
		cam3d.tag = "Camera3D";
		cam3d.AddComponent<Camera>();
		// StaticUI.Setup sets the 3D camera's base screen size on the scene's AspectRatioController.
		cam3d.AddComponent<AspectRatioController>();
		cam3d.transform.parent = root3d.transform;
		GameObject anim_root = new GameObject("MenuRoot3D_Anim");
		anim_root.AddComponent<Animation>();
		anim_root.transform.parent = cam3d.transform;
		GameObject menu_root3d = new GameObject("MenuRoot3D");
		menu_root3d.tag = "MenuRoot3D";
		menu_root3d.transform.parent = anim_root.transform;

		// A non-release build, so no server list is fetched.
		GameObject url_obj = new GameObject("URLObject");
		url_obj.AddComponent<URLObject>().build_type_ = URLObject.eBuildType.MTX;
		// A development build's scene also holds the debug menu's opener and the device monitor.
		GameObject debug_menu = new GameObject("DebugMenuFactory");
		debug_menu.AddComponent<GUIText>();
		debug_menu.AddComponent<DebugMenuFactory>();
		debug_menu.AddComponent<DeviceMonitor>();

		// The fade prefab of FadeSystem.Instance is a blank placeholder here, without the
		// FadeSystem it carries in the game: the scene holds one instead. Its serialized fields
		// are filled before it wakes, as the scene's would be.
		GameObject fade = new GameObject("FadeSystem");
		fade.SetActive(false);
		FadeSystem fade_system = fade.AddComponent<FadeSystem>();
		for (int i = 0; i < fade_system.fadeInfos.Length; i++) {
			fade_system.fadeInfos[i] = new FadeSystem.FadeInfo();
		}
		fade.SetActive(true);

		new GameObject("CoroutinePlayer").AddComponent<CoroutinePlayer>();

		// No clips: the sounds are loaded by name (and play silently).
		GameObject sound = new GameObject("Sound");
		sound.SetActive(false);
		Sound sound_system = sound.AddComponent<Sound>();
		sound_system.bgm_clip = new System.Collections.Generic.List<Sound.Data>();
		sound_system.se_clip = new System.Collections.Generic.List<Sound.Data>();
		// The scene's clip lists, in the order of the game's names: a placeholder clip each, so a
		// played BGM is the last playing one (BattleState_Win sets its volume by that name).
		foreach (string name in System.Enum.GetNames(typeof(Sound.eBGMRoot))) {
			sound_system.bgm_clip.Add(new Sound.Data((AudioClip)Resources.Load("Sound/BGM/" + name, typeof(AudioClip))));
		}
		sound.SetActive(true);
		new GameObject("WWWManager").AddComponent<WWWManager>();
		new GameObject("ResourceManager").AddComponent<ResourceManager>();
		// A tool's own scene (the Player's --scene) holds the tool where the game's start scene holds Main.
		if (tool_scene != null && ToolScene.Build(tool_scene)) {
			return;
		}
		new GameObject("Main").AddComponent<Main>();
	}

	/// <summary>
	/// The server stand-in makes its certificate at start: accept it for 127.0.0.1 only.
	/// </summary>
	static void trustLocalServer()
	{
		ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
		ServicePointManager.ServerCertificateValidationCallback = delegate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors) {
			if (errors == SslPolicyErrors.None) {
				return true;
			}
			HttpWebRequest req = sender as HttpWebRequest;
			return req != null && req.RequestUri.Host == "127.0.0.1";
		};
	}

	/// <summary>
	/// True while the game is on its way somewhere: a request in flight, downloads running, a scene
	/// change, or the touch lock on. A live battle's polls (every second, in the Battle scene) are
	/// no errand: a person taps on meanwhile, as the turn's time runs.
	/// </summary>
	public static bool IsBusy()
	{
		WWWManager mng = WWWManager.Instance;
		if (mng != null && !mng.isDone() && !(SceneBase.NowScene is Scene_Battle && BattleManager.isPvP())) {
			return true;
		}
		ResourceManager res = ResourceManager.Instance;
		if (res != null && res.IsDownloadNow) {
			return true;
		}
		return SceneBase.IsTransitScene || !Input.enable;
	}

	/// <summary>
	/// Runs frames until the game has been idle for IDLE_FRAMES frames in a row (at most
	/// MAX_FRAMES). Returns false if the game asked to quit.
	/// </summary>
	public static bool RunIdle()
	{
		int idle = 0;
		for (int i = 0; i < MAX_FRAMES && idle < IDLE_FRAMES; i++) {
			if (EngineHost.QuitRequested) {
				return false;
			}
			if (IsBusy()) {
				idle = 0;
				// An answer comes on a worker thread: give it real time.
				System.Threading.Thread.Sleep(1);
			}
			else {
				idle++;
			}
			EngineHost.Frame();
		}
		return !EngineHost.QuitRequested;
	}

	/// <summary>
	/// Runs frames until the condition holds (or max frames, not counting those spent waiting for an
	/// answer), sleeping a little per frame so network answers arrive. Returns whether the condition held.
	/// </summary>
	public static bool RunUntil(System.Func<bool> condition, int max_frames)
	{
		System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
		for (int i = 0; i < max_frames; i++) {
			if (condition()) {
				return true;
			}
			if (EngineHost.QuitRequested) {
				return false;
			}
			if (IsBusy()) {
				System.Threading.Thread.Sleep(1);
				// The frames spent waiting for an answer (on a slow machine) don't count, for a minute.
				WWWManager mng = WWWManager.Instance;
				if (mng != null && !mng.isDone() && watch.Elapsed.TotalSeconds < 60) {
					i--;
				}
			}
			EngineHost.Frame();
		}
		return condition();
	}
}
