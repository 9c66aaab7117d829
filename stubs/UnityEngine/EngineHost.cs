// Stand-in for the Unity engine: the player loop, driven by the host program (Player) and the tests.
//
// Host API (namespace UnityEngine, static class EngineHost):
//   Frame()                      runs one whole frame of 1/30 s game time: input edges, Start, FixedUpdate, Update,
//                                coroutines, LateUpdate, OnGUI, end-of-frame coroutines, then the pending Destroys.
//   Reset()                      destroys every object at once (OnDisable/OnDestroy run), drops pending coroutines,
//                                the Resources cache and the input, and puts time and frameCount back to 0 (for tests).
//   DataPath                     folder for Application.persistentDataPath/dataPath (the Player's --data).
//   DeviceId                     SystemInfo.deviceUniqueIdentifier (the Player's --device).
//   ResourcesRoot                folder Resources.Load reads text assets from (default <base dir>/Resources).
//   QuitRequested                set by Application.Quit; the host reads it and ends. At the end of the frame in which
//                                it was set, OnApplicationQuit goes to every active behaviour (ResourceManager stops
//                                its threads there), so a host that ends for another reason calls Application.Quit()
//                                and runs one more Frame().
//   SetMouse(held, position)     mouse button 0 state and position; each call is taken by one frame, in order, and
//                                GetMouseButtonDown/Up are the edges between frames.
//   PressKey(key)                Input.GetKeyDown(key) is true during the next frame.
//   TouchCount                   Input.touchCount.
//   PendingGuiClick              label of a GUI.Button that reports pressed once (cleared at frame end).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		public static string DataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PlayerData");
		public static string DeviceId = "standin-device-0001";
		public static string ResourcesRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
		public static bool QuitRequested;
		public static int TouchCount;
		public static string PendingGuiClick;

		internal const float FrameSeconds = 1f / 30f;

		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<Object> s_destroyQueue = new List<Object>();

		internal static int s_frame;
		internal static double s_time;
		internal static float s_timeScale = 1f;
		internal static float s_deltaTime;
		static bool s_inEndOfFrame;
		static bool s_quitSent;

		// Input state for the current frame.
		static readonly Queue<KeyValuePair<bool, Vector3>> s_mouseFeed = new Queue<KeyValuePair<bool, Vector3>>();
		internal static bool s_mouseHeld, s_mouseDown, s_mouseUp;
		internal static Vector3 s_mousePosition;
		static HashSet<KeyCode> s_keysPending = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();

		public static void SetMouse(bool held, Vector3 position)
		{
			s_mouseFeed.Enqueue(new KeyValuePair<bool, Vector3>(held, position));
		}

		public static void PressKey(KeyCode key)
		{
			s_keysPending.Add(key);
		}

		public static void Frame()
		{
			s_frame++;
			s_deltaTime = FrameSeconds * s_timeScale;
			s_time += s_deltaTime;

			bool wasHeld = s_mouseHeld;
			if (s_mouseFeed.Count > 0)
			{
				KeyValuePair<bool, Vector3> m = s_mouseFeed.Dequeue();
				s_mouseHeld = m.Key;
				s_mousePosition = m.Value;
			}
			s_mouseDown = s_mouseHeld && !wasHeld;
			s_mouseUp = !s_mouseHeld && wasHeld;
			s_keysDown = s_keysPending;
			s_keysPending = new HashSet<KeyCode>();

			s_behaviours.RemoveAll(b => b.m_destroyed);
			MonoBehaviour[] list = s_behaviours.ToArray();
			foreach (MonoBehaviour mb in list)
			{
				if (Runnable(mb) && !mb.m_started)
				{
					mb.m_started = true;
					mb.CallMessage("Start");
				}
			}
			RunPhase(list, "FixedUpdate");
			RunPhase(list, "Update");
			ResumeCoroutines(false);
			RunPhase(list, "LateUpdate");
			RunPhase(list, "OnGUI");
			s_inEndOfFrame = true;
			ResumeCoroutines(true);
			s_inEndOfFrame = false;
			ProcessDestroyQueue();
			PendingGuiClick = null;
			if (QuitRequested && !s_quitSent)
			{
				s_quitSent = true;
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
				{
					if (!mb.m_destroyed && mb.m_awoken && mb.m_gameObject.activeInHierarchy) mb.CallMessage("OnApplicationQuit");
				}
			}
		}

		static bool Runnable(MonoBehaviour mb)
		{
			return !mb.m_destroyed && mb.m_enabled && mb.m_awoken && mb.m_gameObject.activeInHierarchy;
		}

		static void RunPhase(MonoBehaviour[] list, string message)
		{
			foreach (MonoBehaviour mb in list)
			{
				if (mb.m_started && Runnable(mb)) mb.CallMessage(message);
			}
		}

		public static void Reset()
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.m_destroyed && go.m_transform.m_parent == null) DestroyNow(go);
			}
			foreach (Coroutine c in s_coroutines) c.m_stopped = true;
			s_coroutines.Clear();
			s_objects.Clear();
			s_behaviours.Clear();
			s_destroyQueue.Clear();
			Resources.ClearCache();
			s_frame = 0;
			s_time = 0;
			s_timeScale = 1f;
			Random.seed = 1;		// a reset world draws the same random numbers each time
			s_deltaTime = 0;
			s_mouseFeed.Clear();
			s_mouseHeld = s_mouseDown = s_mouseUp = false;
			s_mousePosition = Vector3.zero;
			s_keysPending.Clear();
			s_keysDown.Clear();
			TouchCount = 0;
			PendingGuiClick = null;
			QuitRequested = false;
			s_quitSent = false;
		}

		// ---- objects ----

		internal static void Register(GameObject go)
		{
			s_objects.Add(go);
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			s_objects.RemoveAll(g => g.m_destroyed);
			return s_objects.ToArray();
		}

		// The object whose behaviour is in Awake now.
		static GameObject s_waking;

		static void CallAwake(MonoBehaviour mb)
		{
			GameObject prev = s_waking;
			s_waking = mb.m_gameObject;
			try
			{
				mb.CallMessage("Awake");
			}
			finally
			{
				s_waking = prev;
			}
		}

		// A panel prefab's script finds the objects of its own prefab by name as it wakes (GameObject.Find from a
		// placeholder's Awake); on a placeholder such a child is made blank, as Transform.Find makes it.
		internal static GameObject FindInWakingPlaceholder(string name)
		{
			if (s_waking == null || !s_waking.m_placeholder || s_waking.m_destroyed) return null;
			Transform t = s_waking.transform.Find(name);
			return t != null ? t.gameObject : null;
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || c.m_isAsset) return;
			s_behaviours.Add(mb);
			GameObject go = c.m_gameObject;
			if (!go.activeInHierarchy) return;
			mb.m_awoken = true;
			CallAwake(mb);
			if (!mb.m_destroyed && mb.m_enabled && go.activeInHierarchy) mb.CallMessage("OnEnable");
		}

		// The object's activeInHierarchy changed: Awake/OnEnable or OnDisable down the tree, coroutines die on deactivation.
		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (go.m_destroyed) return;
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_destroyed || mb.m_isAsset) continue;
				if (active)
				{
					if (!mb.m_awoken)
					{
						mb.m_awoken = true;
						CallAwake(mb);
					}
					if (!mb.m_destroyed && mb.m_enabled && go.activeInHierarchy) mb.CallMessage("OnEnable");
				}
				else
				{
					if (mb.m_awoken && mb.m_enabled) mb.CallMessage("OnDisable");
					StopCoroutines(mb, null);
				}
			}
			foreach (Transform child in go.m_transform.m_children.ToArray())
			{
				if (child.m_gameObject.m_activeSelf) ActivationChanged(child.m_gameObject, active);
			}
		}

		internal static void QueueDestroy(Object obj)
		{
			if (obj.m_isAsset && (obj is GameObject || obj is Component))
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
				return;
			}
			if (!s_destroyQueue.Contains(obj)) s_destroyQueue.Add(obj);
		}

		static void ProcessDestroyQueue()
		{
			while (s_destroyQueue.Count > 0)
			{
				Object[] batch = s_destroyQueue.ToArray();
				s_destroyQueue.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				Transform parent = go.m_transform.m_parent;
				if (parent != null) parent.m_children.Remove(go.m_transform);
				DestroyTree(go);
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Destroying the transform component is not allowed.");
					return;
				}
				DestroyComponent(c);
				c.m_gameObject.m_components.Remove(c);
				return;
			}
			obj.m_destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			bool active = go.activeInHierarchy;
			foreach (Component c in go.m_components.ToArray())
			{
				if (!(c is Transform)) DestroyComponent(c, active);
			}
			foreach (Transform child in go.m_transform.m_children.ToArray())
			{
				if (!child.m_gameObject.m_destroyed) DestroyTree(child.m_gameObject);
			}
			go.m_transform.m_destroyed = true;
			go.m_destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			DestroyComponent(c, c.m_gameObject.activeInHierarchy);
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c.m_destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !mb.m_isAsset)
			{
				if (active && mb.m_awoken && mb.m_enabled) mb.CallMessage("OnDisable");
				if (mb.m_awoken) mb.CallMessage("OnDestroy");
				StopCoroutines(mb, null);
			}
			c.m_destroyed = true;
		}

		// ---- messages ----

		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_methodCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		// Methods of that name on the type, most derived first, any access level, up to MonoBehaviour.
		static MethodInfo[] MethodsNamed(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			MethodInfo[] found;
			lock (s_methodCache)
			{
				if (!s_methodCache.TryGetValue(type, out byName))
				{
					byName = new Dictionary<string, MethodInfo[]>();
					s_methodCache[type] = byName;
				}
				if (byName.TryGetValue(name, out found)) return found;
			}
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
				}
			}
			found = list.ToArray();
			lock (s_methodCache)
			{
				byName[name] = found;
			}
			return found;
		}

		internal static MethodInfo FindMessage(Type type, string name, object value, bool hasValue)
		{
			MethodInfo none = null;
			foreach (MethodInfo m in MethodsNamed(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					if (none == null) none = m;
					continue;
				}
				if (!hasValue) continue;
				Type pt = ps[0].ParameterType;
				if (value == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(value)) return m;
			}
			return none;
		}

		internal static void LogException(Exception e)
		{
			string where = "";
			if (e.StackTrace != null)
			{
				string[] lines = e.StackTrace.Split('\n');
				if (lines.Length > 0) where = " " + lines[0].Trim();
			}
			Console.Out.WriteLine("Exception: " + e.GetType().Name + ": " + OneLine(e.Message) + where);
			Console.Error.WriteLine(e.ToString());
		}

		internal static string OneLine(string s)
		{
			return s == null ? "" : s.Replace("\r", "").Replace("\n", " | ");
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = asm.GetType(name, false);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (owner.m_destroyed || !owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.m_owner = owner;
			c.m_routine = routine;
			c.m_methodName = methodName;
			s_coroutines.Add(c);
			c.m_starting = true;
			Step(c);
			c.m_starting = false;
			return c;
		}

		// Runs the coroutine to its next yield and records what it waits for.
		static void Step(Coroutine c)
		{
			if (c.m_stopped || c.m_done) return;
			bool more;
			try
			{
				more = c.m_routine.MoveNext();
			}
			catch (Exception e)
			{
				LogException(e);
				more = false;
			}
			if (c.m_stopped) return;
			if (!more)
			{
				Finish(c);
				return;
			}
			object y = c.m_routine.Current;
			c.m_wait = Coroutine.WaitFrame;
			c.m_readyFrame = s_frame + 1;
			if (y is IEnumerator)
			{
				y = StartCoroutine(c.m_owner, (IEnumerator)y, null);
				if (c.m_stopped) return;
			}
			Coroutine other = y as Coroutine;
			if (other != null)
			{
				if (!other.m_done)
				{
					c.m_wait = Coroutine.WaitCoroutine;
					if (other.m_waiters == null) other.m_waiters = new List<Coroutine>();
					other.m_waiters.Add(c);
				}
				return;
			}
			WaitForSeconds ws = y as WaitForSeconds;
			if (ws != null)
			{
				c.m_wait = Coroutine.WaitSeconds;
				c.m_until = s_time + ws.m_seconds;
				return;
			}
			if (y is WaitForEndOfFrame)
			{
				c.m_wait = Coroutine.WaitEndOfFrame;
				c.m_readyFrame = s_inEndOfFrame || s_frame == 0 ? s_frame + 1 : s_frame;
			}
		}

		// A finished coroutine lets the ones waiting on it go on at once.
		static void Finish(Coroutine c)
		{
			c.m_done = true;
			s_coroutines.Remove(c);
			if (c.m_waiters == null) return;
			foreach (Coroutine w in c.m_waiters.ToArray())
			{
				if (!w.m_stopped && !w.m_done && w.m_wait == Coroutine.WaitCoroutine) Step(w);
			}
			c.m_waiters = null;
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_stopped || c.m_done || c.m_readyFrame > s_frame) continue;
				switch (c.m_wait)
				{
				case Coroutine.WaitFrame:
					if (endOfFrame) continue;
					break;
				case Coroutine.WaitSeconds:
					if (endOfFrame || s_time < c.m_until - 1e-6) continue;
					break;
				case Coroutine.WaitEndOfFrame:
					if (!endOfFrame) continue;
					break;
				default:
					continue;
				}
				Step(c);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName, IEnumerator routine = null)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_owner == (object)owner && (methodName == null || c.m_methodName == methodName) && !(methodName != null && c.m_starting)
					&& (routine == null || c.m_routine == routine))
				{
					c.m_stopped = true;
					s_coroutines.Remove(c);
				}
			}
		}
	}
}
