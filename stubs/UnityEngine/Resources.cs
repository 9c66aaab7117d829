// Stand-in for the Unity engine: Resources (text assets from the Resources folder, blank placeholders for the rest), TextAsset, AssetBundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static partial class Resources
	{
		static readonly string[] s_textExtensions = { ".txt", ".bytes", ".json", ".csv" };
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		// A TextAsset is read from EngineHost.ResourcesRoot; any other asset is a blank placeholder of the asked
		// type (a GameObject placeholder when no type is given). The same path and type give the same object.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			string key = path + "|" + type.FullName;
			Object cached;
			lock (s_cache)
			{
				if (s_cache.TryGetValue(key, out cached) && cached != null) return cached;
			}
			Object result = Make(path, type);
			if (result != null)
			{
				lock (s_cache)
				{
					s_cache[key] = result;
				}
			}
			return result;
		}

		static Object Make(string path, Type type)
		{
			string name = Path.GetFileName(path);
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				PrefabHook.Instance.Loading(path);
				string file = FindTextFile(path);
				if (file != null)
				{
					TextAsset ta = new TextAsset(File.ReadAllBytes(file));
					ta.name = name;
					ta.m_isAsset = true;
					return ta;
				}
				if (type == typeof(TextAsset)) return null;
			}
			if (type == typeof(Object) || type == typeof(GameObject))
			{
				GameObject go = new GameObject(name, true);
				go.m_placeholder = true;
				return go;
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = new GameObject(name, true);
				go.m_placeholder = true;
				return go.GetComponent(type);
			}
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			asset.m_isAsset = true;
			return asset;
		}

		static string FindTextFile(string path)
		{
			foreach (string ext in s_textExtensions)
			{
				string file = Path.Combine(EngineHost.ResourcesRoot, path + ext);
				if (File.Exists(file)) return file;
			}
			return null;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			lock (s_cache)
			{
				foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(s_cache))
				{
					if (ReferenceEquals(kv.Value, assetToUnload)) s_cache.Remove(kv.Key);
				}
			}
		}

		/// <summary>
		/// Nothing is unloaded here and the operation is done at once, unlike Unity, where
		/// unloading runs over later frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation();
		}

		internal static void ClearCache()
		{
			lock (s_cache)
			{
				s_cache.Clear();
			}
		}
	}

	public partial class TextAsset : Object
	{
		byte[] m_bytes = new byte[0];

		internal TextAsset() { }

		internal TextAsset(byte[] bytes)
		{
			m_bytes = bytes;
		}

		public byte[] bytes { get { return m_bytes; } }

		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(m_bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
	}

	public partial class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Always done with full progress, unlike Unity, where these change while the operation
		/// runs.
		/// </summary>
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
	}

	// Bundles made from downloaded bytes: nothing is downloaded here, so they hold no assets.
	public partial class AssetBundle : Object
	{
		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			AssetBundleCreateRequest r = new AssetBundleCreateRequest();
			r.m_bundle = new AssetBundle();
			return r;
		}

		public Object[] LoadAll(Type type)
		{
			return new Object[0];
		}

		public AssetBundleRequest LoadAsync(string name, Type type)
		{
			return new AssetBundleRequest();
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}

	public partial class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle m_bundle;
		public AssetBundle assetBundle { get { return m_bundle; } }
	}

	public partial class AssetBundleRequest : AsyncOperation
	{
		internal Object m_asset;
		public Object asset { get { return m_asset; } }
	}
}
