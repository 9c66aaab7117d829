using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the scenes: loads resources under a key, makes instances of them, and lets them go
/// again by key or all at once (SceneBase calls clearLoadedObjects when the scene ends).
/// </summary>
public abstract class LoadObjectsHolder : MonoBehaviour
{
	private class LoadedObject
	{
		public string path;
		public Object asset;
		public List<GameObject> instances = new List<GameObject>();
	}

	private Dictionary<int, LoadedObject> loaded_ = new Dictionary<int, LoadedObject>();
	private int next_key_ = 0;

	/// <summary>
	/// Resources.Load of path as type, kept under the returned key. With is_share an asset this
	/// holder already keeps for the same path is handed out again under its key.
	/// </summary>
	public int loadObject(string path, System.Type type, bool is_share = true)
	{
		if (is_share)
		{
			foreach (KeyValuePair<int, LoadedObject> itr in loaded_)
			{
				if (itr.Value.path == path)
				{
					return itr.Key;
				}
			}
		}
		LoadedObject obj = new LoadedObject();
		obj.path = path;
		obj.asset = Resources.Load(path, type);
		int key = next_key_++;
		loaded_.Add(key, obj);
		return key;
	}

	/// <summary>
	/// An instance of the asset under key. With is_hold it goes when its key is cleared; with is_bind it
	/// is put under the menu root (SceneBase.bindMenuRoot). Null for an unknown key or a missing asset.
	/// </summary>
	public GameObject instantiateObject(int key, bool is_hold = true, bool is_bind = true)
	{
		LoadedObject obj;
		if (!loaded_.TryGetValue(key, out obj) || obj.asset == null)
		{
			return null;
		}
		GameObject go = Instantiate(obj.asset) as GameObject;
		if (go == null)
		{
			return null;
		}
		if (is_bind)
		{
			SceneBase.bindMenuRoot(go);
		}
		if (is_hold)
		{
			obj.instances.Add(go);
		}
		return go;
	}

	/// <summary>
	/// Destroys the held instances of key and forgets its asset.
	/// </summary>
	public void clearLoadedObject(int key)
	{
		LoadedObject obj;
		if (!loaded_.TryGetValue(key, out obj))
		{
			return;
		}
		foreach (GameObject go in obj.instances)
		{
			if (go != null)
			{
				Destroy(go);
			}
		}
		loaded_.Remove(key);
	}

	public void clearLoadedObjects()
	{
		foreach (int key in new List<int>(loaded_.Keys))
		{
			clearLoadedObject(key);
		}
	}
}
