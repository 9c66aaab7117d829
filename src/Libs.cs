using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The game's general helpers: hierarchy lookups, activation, transforms, memory, callbacks.
/// Several are also called as extension methods (go.attachComponent&lt;T&gt;(), t.getChildComponent&lt;T&gt;(path)).
/// </summary>
public static class Libs
{
	#region delegates
	public delegate void CB();
	public delegate void SelectCB(int idx);
	public delegate void GetCB(object o);
	public delegate void SetBoolCB(bool flag);
	#endregion

	#region SortedArray
	/// <summary>
	/// A list kept sorted by key, searched by bisection. comp(item, key) answers item's key minus key.
	/// </summary>
	public class SortedArray<TKey, TVal>
	{
		private List<TVal> items_;

		public SortedArray(int capacity)
		{
			items_ = new List<TVal>(capacity);
		}

		public void Insert(TVal val, TKey key, Func<TVal, TKey, long> comp)
		{
			// Goes after any items with the same key.
			int lo = 0;
			int hi = items_.Count;
			while (lo < hi)
			{
				int mid = (lo + hi) / 2;
				if (comp(items_[mid], key) <= 0)
				{
					lo = mid + 1;
				}
				else
				{
					hi = mid;
				}
			}
			items_.Insert(lo, val);
		}

		/// <summary>
		/// Returns the item with the key, or default (null) when there is none.
		/// </summary>
		public TVal Find(TKey key, Func<TVal, TKey, long> comp)
		{
			int lo = 0;
			int hi = items_.Count - 1;
			while (lo <= hi)
			{
				int mid = (lo + hi) / 2;
				long c = comp(items_[mid], key);
				if (c == 0)
				{
					return items_[mid];
				}
				if (c < 0)
				{
					lo = mid + 1;
				}
				else
				{
					hi = mid - 1;
				}
			}
			return default(TVal);
		}
	}
	#endregion

	#region hierarchy
	/// <summary>
	/// The component T on the child at path ("a/b" allowed) under parent; null when either is missing.
	/// </summary>
	public static T getChildComponent<T>(this Transform parent, string path) where T : Component
	{
		Transform child = parent.Find(path);
		if (child == null)
		{
			return null;
		}
		return child.GetComponent<T>();
	}

	/// <summary>
	/// Every T on the child at path and below it (inactive ones included); empty when the child is missing.
	/// </summary>
	public static T[] getChildComponents<T>(this Transform parent, string path) where T : Component
	{
		Transform child = parent.Find(path);
		if (child == null)
		{
			return new T[0];
		}
		return child.GetComponentsInChildren<T>(true);
	}

	public static GameObject getChildGameObject(this Transform parent, string path)
	{
		Transform child = parent.Find(path);
		if (child == null)
		{
			return null;
		}
		return child.gameObject;
	}

	/// <summary>
	/// The T already on go, else a new one added to it.
	/// </summary>
	public static T attachComponent<T>(this GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		return comp;
	}

	public static Component attachComponent(Type type, GameObject go)
	{
		Component comp = go.GetComponent(type);
		if (comp == null)
		{
			comp = go.AddComponent(type);
		}
		return comp;
	}
	#endregion

	#region activation
	public static void SetActive(GameObject go, bool active)
	{
		if (go == null)
		{
			return;
		}
		go.SetActive(active);
	}

	public static bool GetActive(GameObject go)
	{
		if (go == null)
		{
			return false;
		}
		return go.activeSelf;
	}

	public static void SetActiveSelf(GameObject go, bool active)
	{
		SetActive(go, active);
	}
	#endregion

	#region transform
	/// <summary>
	/// Puts child under parent keeping its local position, rotation and scale (the prefab's layout).
	/// </summary>
	public static void bindTransform(this Transform parent, Transform child)
	{
		Vector3 pos = child.localPosition;
		Quaternion rot = child.localRotation;
		Vector3 scale = child.localScale;
		child.parent = parent;
		child.localPosition = pos;
		child.localRotation = rot;
		child.localScale = scale;
	}

	public static void clearLocalTransform(Transform t)
	{
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}

	public static void clearCloneName(Transform t)
	{
		t.name = t.name.Replace("(Clone)", string.Empty);
	}

	/// <summary>
	/// Sets the layer of go and of everything below it.
	/// </summary>
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
		{
			SetLayer(child.gameObject, layer);
		}
	}

	/// <summary>
	/// Sets every animation under go to the end of its clips.
	/// </summary>
	public static void skipAnimationAllChild(GameObject go)
	{
		foreach (Animation anim in go.GetComponentsInChildren<Animation>(true))
		{
			foreach (AnimationState state in anim)
			{
				state.time = state.length;
			}
			anim.Sample();
		}
	}
	#endregion

	#region memory
	/// <summary>
	/// Coroutine: unloads unused assets, then collects the managed heap.
	/// </summary>
	public static IEnumerator GC()
	{
		yield return Resources.UnloadUnusedAssets();
		System.GC.Collect();
		yield return null;
	}

	public static void LightGC()
	{
		System.GC.Collect();
	}

	public static void VeryLightGC()
	{
		System.GC.Collect(0);
	}
	#endregion

	#region misc
	/// <summary>
	/// Coroutine: ends on the release of the next tap (the game's Input, so it waits while input is off).
	/// </summary>
	public static IEnumerator clickCoroutine()
	{
		// The frame that started the wait does not count.
		yield return null;
		while (!Input.GetMouseButtonUp(0))
		{
			yield return null;
		}
	}

	/// <summary>
	/// True for null, empty or blank text.
	/// </summary>
	public static bool isStringNone(string str)
	{
		return string.IsNullOrWhiteSpace(str);
	}

	/// <summary>
	/// The decimal digits of num, highest first: 120 gives {1,2,0}.
	/// </summary>
	public static int[] separateNum(int num)
	{
		return digitsOf(Math.Abs((long)num).ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// The digits of num rounded to decimals places, with -1 standing for the decimal point:
	/// 12.345 with 2 gives {1,2,-1,3,5}.
	/// </summary>
	public static int[] separateNumF(float num, int decimals)
	{
		return digitsOf(Math.Abs(num).ToString("F" + Math.Max(decimals, 0), CultureInfo.InvariantCulture));
	}

	private static int[] digitsOf(string text)
	{
		int[] ret = new int[text.Length];
		for (int i = 0; i < text.Length; i++)
		{
			ret[i] = text[i] == '.' ? -1 : text[i] - '0';
		}
		return ret;
	}

	/// <summary>
	/// The list's items in reverse order.
	/// </summary>
	public static T[] getInverceList<T>(List<T> list)
	{
		T[] ret = list.ToArray();
		Array.Reverse(ret);
		return ret;
	}

	/// <summary>
	/// Calls the static method of type named prefix + id padded to digits (prefix "check_", id 1,
	/// 4 digits: check_0001) with args, and returns its result; null when there is no such method.
	/// </summary>
	public static object invokeSimpleMethod(Type type, string prefix, int id, object[] args, int digits)
	{
		string name = prefix + id.ToString(CultureInfo.InvariantCulture).PadLeft(digits, '0');
		MethodInfo method = type.GetMethod(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
		if (method == null)
		{
			Debug.LogWarning("Libs.invokeSimpleMethod : no method " + type.Name + "." + name);
			return null;
		}
		return method.Invoke(null, args);
	}
	#endregion
}
