// Stand-in for the Unity engine: GameObject (components, active states, messages, find, placeholder prefabs).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		// A placeholder stands for a prefab made for this code: missing children and components appear on demand.
		internal bool m_placeholder;
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool isAsset)
		{
			this.name = name;
			m_isAsset = isAsset;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_transform.m_isAsset = isAsset;
			m_components.Add(m_transform);
			if (!isAsset) EngineHost.Register(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }

		public string tag
		{
			get { return m_tag; }
			set { m_tag = value ?? "Untagged"; }
		}

		public int layer { get; set; }

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed || m_isAsset || !m_activeSelf) return false;
				Transform p = m_transform.m_parent;
				return p == null || p.m_gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			bool now = activeInHierarchy;
			if (was != now) EngineHost.ActivationChanged(this, now);
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }

		Component Lookup(Type type)
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		// Set by LookupOrAdd for the one component it adds next, whose prefab fields are set before it wakes.
		[ThreadStatic] static bool s_fillPrefabFields;

		// On a placeholder a missing component is added: the type asked for, or for an abstract one (UITweener,
		// Collider) its first concrete subclass by name in the same assembly.
		Component LookupOrAdd(Type type)
		{
			Component c = Lookup(type);
			if (c != null || !m_placeholder || m_destroyed) return c;
			if (type.IsAbstract || type == typeof(Collider)) type = ConcreteSubclass(type);
			if (type == null || type.IsInterface || type.ContainsGenericParameters || !typeof(Component).IsAssignableFrom(type) || !PrefabHook.Instance.MadeOnDemand(type)) return null;
			s_fillPrefabFields = true;
			return AddComponent(type);
		}

		static Type ConcreteSubclass(Type type)
		{
			Type best = null;
			foreach (Type t in type.Assembly.GetTypes())
			{
				if (t.IsAbstract || t.ContainsGenericParameters || !type.IsAssignableFrom(t) || t == type) continue;
				if (best == null || string.CompareOrdinal(t.Name, best.Name) < 0) best = t;
			}
			return best;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)LookupOrAdd(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			return LookupOrAdd(type);
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T found = FindInChildren<T>(this);
			if (found == null && m_placeholder) found = (T)LookupOrAdd(typeof(T));
			return found;
		}

		static T FindInChildren<T>(GameObject go) where T : Component
		{
			if (!go.m_isAsset && !go.activeInHierarchy) return null;
			Component c = go.Lookup(typeof(T));
			if (c != null) return (T)c;
			foreach (Transform child in go.m_transform.m_children)
			{
				T r = FindInChildren<T>(child.m_gameObject);
				if (r != null) return r;
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && c is T) list.Add((T)c);
			}
			// A placeholder has the component asked for, as with GetComponent.
			if (list.Count == 0 && m_placeholder)
			{
				Component added = LookupOrAdd(typeof(T));
				if (added != null) list.Add((T)added);
			}
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> list = new List<T>();
			CollectInChildren(this, includeInactive, list);
			// A placeholder has the component asked for, as with GetComponentInChildren; of an abstract
			// type (UITweener) it can't tell which kinds, if any, the prefab holds.
			T added = list.Count == 0 && m_placeholder && !typeof(T).IsAbstract ? (T)LookupOrAdd(typeof(T)) : null;
			if (added != null) list.Add(added);
			return list.ToArray();
		}

		static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list) where T : Component
		{
			if (!includeInactive && !go.m_isAsset && !go.activeInHierarchy) return;
			foreach (Component c in go.m_components)
			{
				if (!c.m_destroyed && c is T) list.Add((T)c);
			}
			foreach (Transform child in go.m_transform.m_children.ToArray())
			{
				CollectInChildren(child.m_gameObject, includeInactive, list);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (type == null) throw new ArgumentNullException("type");
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			c.m_isAsset = m_isAsset;
			m_components.Add(c);
			if (s_fillPrefabFields) { s_fillPrefabFields = false; PrefabHook.Instance.Fill(c); }
			EngineHost.ComponentAdded(c);
			return c;
		}

		// The type is found by its name in the loaded assemblies, as Unity finds script classes.
		public Component AddComponent(string className)
		{
			Type type = EngineHost.FindType(className);
			if (type == null)
			{
				Debug.LogError("AddComponent: no script named " + className);
				return null;
			}
			return AddComponent(type);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Deliver(methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// Calls the method on every MonoBehaviour of this object (messages don't reach inactive objects).
		bool Deliver(string methodName, object value)
		{
			if (!activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_destroyed) continue;
				if (mb.CallMessage(methodName, value, true)) received = true;
			}
			return received;
		}

		// Active scene objects only; "a/b" names a path from a root.
		public static GameObject Find(string name)
		{
			if (name.IndexOf('/') >= 0)
			{
				// As in Unity, a leading '/' asks for a root; otherwise the path's first object may have a parent.
				bool root = name.StartsWith("/");
				string[] parts = name.Trim('/').Split(new char[] { '/' }, 2);
				foreach (GameObject go in EngineHost.SceneObjects())
				{
					if ((root && go.m_transform.m_parent != null) || go.name != parts[0]) continue;
					Transform t = go.m_transform.FindExisting(parts[1]);
					if (t != null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
				}
				return null;
			}
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (go.name == name && go.activeInHierarchy) return go;
			}
			return EngineHost.FindInWakingPlaceholder(name);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (go.m_tag == tag && go.activeInHierarchy) return go;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (go.m_tag == tag && go.activeInHierarchy) list.Add(go);
			}
			return list.ToArray();
		}
	}
}
