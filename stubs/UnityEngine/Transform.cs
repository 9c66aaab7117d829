// Stand-in for the Unity engine: Transform (tree, local and world position/rotation/scale, Find/FindChild).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { m_localRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
		}

		public Vector3 up { get { return rotation * Vector3.up; } }

		internal Vector3 TransformPoint(Vector3 p)
		{
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x != 0 ? local.x / s.x : 0, s.y != 0 ? local.y / s.y : 0, s.z != 0 ? local.z / s.z : 0);
		}

		public void LookAt(Transform target, Vector3 worldUp)
		{
			Vector3 dir = target.position - position;
			if (dir.sqrMagnitude < 1e-12f) return;
			rotation = Quaternion.LookRotation(dir, worldUp);
		}

		// Setting the parent keeps the world position, rotation and scale, as in Unity 4.
		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value); }
		}

		void SetParent(Transform newParent)
		{
			if (newParent == m_parent) return;
			for (Transform p = newParent; p != null; p = p.m_parent)
			{
				if (p == this) return;
			}
			Vector3 wp = position;
			Quaternion wr = rotation;
			Vector3 ws = lossyScale;
			bool was = m_gameObject.activeInHierarchy;
			if (m_parent != null) m_parent.m_children.Remove(this);
			m_parent = newParent;
			if (newParent != null) newParent.m_children.Add(this);
			position = wp;
			rotation = wr;
			Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
			m_localScale = new Vector3(ps.x != 0 ? ws.x / ps.x : ws.x, ps.y != 0 ? ws.y / ps.y : ws.y, ps.z != 0 ? ws.z / ps.z : ws.z);
			bool now = m_gameObject.activeInHierarchy;
			if (was != now) EngineHost.ActivationChanged(m_gameObject, now);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_parent != null) t = t.m_parent;
				return t;
			}
		}

		public int childCount { get { return m_children.Count; } }

		/// <summary>
		/// An index out of range throws ArgumentOutOfRangeException from the list here, unlike
		/// Unity, which throws UnityException.
		/// </summary>
		public Transform GetChild(int index) { return m_children[index]; }

		public IEnumerator GetEnumerator()
		{
			return m_children.ToArray().GetEnumerator();
		}

		// Finds a child by name or "a/b" path. On a placeholder a missing child is made blank.
		public Transform Find(string name)
		{
			if (name == null) return null;
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = t.DirectChild(part);
				// Unity gives null for a missing child; here a placeholder parent makes a blank
				// one when PrefabHook.Instance.Holds the name.
				if (next == null)
				{
					if (!t.m_gameObject.m_placeholder || t.m_gameObject.m_destroyed || !PrefabHook.Instance.Holds(part)) return null;
					next = t.MakePlaceholderChild(part);
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		// Existing children only, without placeholders made.
		internal Transform FindExisting(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				t = t.DirectChild(part);
				if (t == null) return null;
			}
			return t;
		}

		Transform DirectChild(string name)
		{
			foreach (Transform c in m_children)
			{
				if (!c.m_destroyed && c.m_gameObject.name == name) return c;
			}
			return null;
		}

		internal Transform MakePlaceholderChild(string name)
		{
			GameObject go = new GameObject(name, m_isAsset);
			go.m_placeholder = true;
			go.layer = m_gameObject.layer;
			Transform t = go.m_transform;
			t.m_parent = this;
			m_children.Add(t);
			PrefabHook.Instance.ChildMade(t);
			if (go.activeInHierarchy) EngineHost.ActivationChanged(go, true);
			return t;
		}
	}
}
