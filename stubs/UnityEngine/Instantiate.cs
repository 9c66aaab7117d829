// Stand-in for the Unity engine: Instantiate (clones a hierarchy with its components and their field values).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public partial class Object
	{
		internal Object ShallowClone()
		{
			return (Object)MemberwiseClone();
		}
	}

	public static partial class EngineHost
	{
		internal static Object Clone(Object original)
		{
			GameObject srcGo = original as GameObject;
			Component srcComp = original as Component;
			if (srcComp != null) srcGo = srcComp.m_gameObject;
			if (srcGo == null)
			{
				// A clone made here is a memberwise copy, so its lists and arrays stay shared with
				// the original. Unity copies the serialized data of such an object instead.
				Object copy = original.ShallowClone();
				copy.m_isAsset = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(srcGo, map, pairs);
			root.name = srcGo.name + "(Clone)";
			root.m_transform.m_localPosition = srcGo.m_transform.position;
			root.m_transform.m_localRotation = srcGo.m_transform.rotation;
			foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
			foreach (KeyValuePair<Component, Component> p in pairs)
			{
				MonoBehaviour mb = p.Value as MonoBehaviour;
				if (mb != null) s_behaviours.Add(mb);
			}
			if (root.activeInHierarchy) ActivationChanged(root, true);
			return srcComp != null ? map[srcComp] : root;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject dst = new GameObject(src.name, false);
			dst.m_placeholder = src.m_placeholder;
			dst.m_activeSelf = src.m_activeSelf;
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.hideFlags = src.hideFlags;
			map[src] = dst;
			map[src.m_transform] = dst.m_transform;
			dst.m_transform.m_localPosition = src.m_transform.m_localPosition;
			dst.m_transform.m_localRotation = src.m_transform.m_localRotation;
			dst.m_transform.m_localScale = src.m_transform.m_localScale;
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_gameObject = dst;
				dst.m_components.Add(n);
				map[c] = n;
				pairs.Add(new KeyValuePair<Component, Component>(c, n));
			}
			foreach (Transform child in src.m_transform.m_children)
			{
				if (child.m_destroyed) continue;
				GameObject cc = CloneTree(child.m_gameObject, map, pairs);
				cc.m_transform.m_parent = dst.m_transform;
				dst.m_transform.m_children.Add(cc.m_transform);
			}
			return dst;
		}

		static readonly HashSet<string> s_standInAssemblies = new HashSet<string> { "UnityEngine", "NGUI", "Plugins" };

		// Game scripts keep Unity's serialized fields (public or [SerializeField], of a serializable type); the
		// stand-ins' own components keep all their fields. Lists and arrays are copied; references to objects of the
		// cloned hierarchy point to their clones.
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			Behaviour b = src as Behaviour;
			if (b != null) ((Behaviour)dst).m_enabled = b.m_enabled;
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool standIn = s_standInAssemblies.Contains(t.Assembly.GetName().Name);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!standIn && !IsSerializedField(f)) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, standIn, 0));
				}
			}
		}

		static bool IsSerializedField(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (!f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0) return false;
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
			if (t.IsGenericType || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
			return t.IsSerializable;
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, bool standIn, int depth)
		{
			// A null field of a serializable class stays null in the clone. Unity's serializer
			// does not keep nulls for such classes, so there the clone gets a new instance.
			if (v == null) return null;
			Object o = v as Object;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || t.IsValueType || v is string) return v;
			if (v is Delegate) return null;
			if (depth > 7) return v;
			Array arr = v as Array;
			if (arr != null)
			{
				if (arr.Rank != 1) return arr.Clone();
				Array na = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, standIn, depth + 1), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) nl.Add(CopyValue(e, map, standIn, depth + 1));
				return nl;
			}
			if (standIn)
			{
				// Other collections of the stand-ins get their own copy, so the clone doesn't share state.
				try
				{
					if (v is IEnumerable && t.GetConstructor(new Type[] { t }) != null) return Activator.CreateInstance(t, v);
				}
				catch (Exception)
				{
				}
				return v;
			}
			if (t.IsSerializable && !t.IsGenericType && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				object n = Activator.CreateInstance(t, true);
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				{
					foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (IsSerializedField(f)) f.SetValue(n, CopyValue(f.GetValue(v), map, false, depth + 1));
					}
				}
				return n;
			}
			return v;
		}
	}
}
