// Stand-in for the Unity engine: static services (Time, Screen, Application, SystemInfo, Debug, Input, Physics, Gizmos, Android bridge).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	// Fixed frames of 1/30 s; EngineHost.Frame advances them.
	public static partial class Time
	{
		public static float time { get { return (float)EngineHost.s_time; } }
		public static float deltaTime { get { return EngineHost.s_deltaTime; } }

		public static float timeScale
		{
			get { return EngineHost.s_timeScale; }
			set { EngineHost.s_timeScale = value < 0 ? 0 : value; }
		}
	}

	// A phone-sized portrait screen.
	public static partial class Screen
	{
		public static int width { get { return 640; } }
		public static int height { get { return 960; } }
	}

	public static partial class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string dataPath { get { return DataFolder(); } }
		public static string persistentDataPath { get { return DataFolder(); } }

		// The folder exists whenever the game asks for it, as on a device.
		static string DataFolder()
		{
			System.IO.Directory.CreateDirectory(EngineHost.DataPath);
			return EngineHost.DataPath;
		}

		public static int targetFrameRate { get; set; }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		public static void OpenURL(string url)
		{
			Console.Out.WriteLine("Application.OpenURL: " + url);
		}

		public static void Quit()
		{
			EngineHost.QuitRequested = true;
		}
	}

	public static partial class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return EngineHost.DeviceId; } }
		public static string deviceModel { get { return "Desktop Player"; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
	}

	// One line per call on standard output.
	public sealed partial class Debug
	{
		public static bool isDebugBuild { get { return false; } }

		static void Write(string kind, object message)
		{
			Console.Out.WriteLine(kind + EngineHost.OneLine(message == null ? "Null" : message.ToString()));
		}

		public static void Log(object message) { Write("Log: ", message); }
		public static void Log(object message, Object context) { Write("Log: ", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
	}

	// Fed by the host through EngineHost.SetMouse/PressKey/TouchCount.
	public static partial class Input
	{
		public static bool multiTouchEnabled { get; set; }
		public static Vector3 mousePosition { get { return EngineHost.s_mousePosition; } }
		public static int touchCount { get { return EngineHost.TouchCount; } }

		public static bool GetMouseButton(int button) { return button == 0 && EngineHost.s_mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && EngineHost.s_mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && EngineHost.s_mouseUp; }
		public static bool GetKeyDown(KeyCode key) { return EngineHost.s_keysDown.Contains(key); }
	}

	// Rays are tested against the enabled box colliders of active objects (world-space boxes).
	public static partial class Physics
	{
		const int DefaultRaycastLayers = -5;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			float best = distance;
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.m_components)
				{
					Collider col = c as Collider;
					if (col == null || col.m_destroyed || !col.enabled) continue;
					float d;
					if (col.bounds.IntersectRay(ray, out d) && d <= best)
					{
						best = d;
						found = true;
						hitInfo.m_collider = col;
					}
				}
			}
			return found;
		}
	}

	public static partial class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public partial class TouchScreenKeyboard
	{
		public string text { get; set; }
		bool m_active;

		// Open until the host types a text (EngineHost.PendingGuiText, the Player's `type` on no object), which it takes.
		public bool active
		{
			get
			{
				if (m_active && EngineHost.PendingGuiText != null)
				{
					text = EngineHost.PendingGuiText;
					EngineHost.PendingGuiText = null;
					m_active = false;
				}
				return m_active;
			}
			set { m_active = value; }
		}

		// The desktop player has no on-screen keyboard: it opens with the text and waits for the host's.
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline)
		{
			TouchScreenKeyboard k = new TouchScreenKeyboard();
			k.text = text;
			k.active = true;
			return k;
		}
	}

	// The Android SDKs aren't here: every call is logged and answers the default value.
	public partial class AndroidJavaObject : IDisposable
	{
		internal string m_className;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_className = className;
			Log("new", args);
		}

		internal void Log(string method, object[] args)
		{
			StringBuilder sb = new StringBuilder();
			if (args != null)
			{
				foreach (object a in args)
				{
					if (sb.Length > 0) sb.Append(", ");
					sb.Append(a == null ? "null" : a.ToString());
				}
			}
			Console.Out.WriteLine("AndroidJava " + m_className + "." + method + "(" + EngineHost.OneLine(sb.ToString()) + ")");
		}

		// The Nakamap SDK's chat views: none is shown here, so each closes as it opens, and the SDK sends
		// the close observer's message (NakamapRegisterChatViewCloseObserver(object, method)) to that object.
		static object[] s_chatViewCloseObserver;

		public void CallStatic(string methodName, params object[] args)
		{
			Log(methodName, args);
			if (methodName == "NakamapRegisterChatViewCloseObserver") s_chatViewCloseObserver = args;
			if (methodName == "NakamapUnregisterChatViewCloseObserver") s_chatViewCloseObserver = null;
			if ((methodName == "NakamapChatView" || methodName.StartsWith("NakamapOpenChat")) && s_chatViewCloseObserver != null)
			{
				GameObject observer = GameObject.Find((string)s_chatViewCloseObserver[0]);
				if (observer != null) observer.SendMessage((string)s_chatViewCloseObserver[1], "", SendMessageOptions.DontRequireReceiver);
			}
		}
		public T CallStatic<T>(string methodName, params object[] args) { Log(methodName, args); return default(T); }
		public void Dispose() { }
	}

	public partial class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
