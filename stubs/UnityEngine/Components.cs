// Stand-in for the Unity engine: built-in components and assets (camera, renderer, material, textures, colliders, animation, audio, particles).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Orthographic projection along z, ignoring the camera's rotation (the game's cameras look straight ahead).
	public partial class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 1f;
		public TransparencySortMode transparencySortMode { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

		public Rect pixelRect
		{
			get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}

		// The enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					foreach (Component c in go.m_components)
					{
						Camera cam = c as Camera;
						if (cam != null && !cam.m_destroyed && cam.enabled) return cam;
					}
				}
				return null;
			}
		}

		float UnitsPerPixel
		{
			get
			{
				Rect pr = pixelRect;
				return pr.height > 0 ? orthographicSize * 2f / pr.height : 0;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect pr = pixelRect;
			float u = UnitsPerPixel;
			Vector3 c = transform.position;
			return new Vector3(c.x + (position.x - pr.x - pr.width / 2f) * u, c.y + (position.y - pr.y - pr.height / 2f) * u, c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Rect pr = pixelRect;
			float u = UnitsPerPixel;
			Vector3 c = transform.position;
			if (u == 0) return Vector3.zero;
			return new Vector3((position.x - c.x) / u + pr.x + pr.width / 2f, (position.y - c.y) / u + pr.y + pr.height / 2f, position.z - c.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 p = ScreenToWorldPoint(new Vector3(position.x, position.y, 0));
			return new Ray(p, Vector3.forward);
		}
	}

	public partial class Renderer : Component
	{
		Material m_material;

		public Material material
		{
			get
			{
				if (m_material == null) m_material = new Material((Shader)null);
				return m_material;
			}
			set { m_material = value; }
		}

		public Material sharedMaterial
		{
			// Both share one field here, so changing material changes sharedMaterial. Unity
			// instead copies the shared material the first time material is read.
			get { return material; }
			set { m_material = value; }
		}
	}

	public partial class Shader : Object
	{
		internal Shader() { }

		public static Shader Find(string name)
		{
			// Never null in this stub, even for an unknown name. Unity returns null when no shader
			// is found.
			Shader s = new Shader();
			s.name = name;
			return s;
		}
	}

	public partial class Material : Object
	{
		internal Material() { }

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureOffset { get; set; }
	}

	public partial class Texture : Object
	{
		internal int m_width = 2, m_height = 2;

		public virtual int width { get { return m_width; } set { m_width = value; } }
		public virtual int height { get { return m_height; } set { m_height = value; } }
		public TextureWrapMode wrapMode { get; set; }
	}

	public partial class Texture2D : Texture
	{
		Color32[] m_pixels;

		internal Texture2D() : this(2, 2) { }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, false) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width;
			m_height = height;
			this.format = format;
			m_pixels = new Color32[width * height];
		}

		public TextureFormat format { get; private set; }

		// Takes the size from a PNG header; the pixels stay blank.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
			{
				m_width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				m_height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			}
			m_pixels = new Color32[m_width * m_height];
			return true;
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_width || y >= m_height) return;
			m_pixels[y * m_width + x] = color;
		}

		public Color32[] GetPixels32()
		{
			return (Color32[])m_pixels.Clone();
		}

		public void SetPixels32(Color32[] colors)
		{
			if (colors == null || colors.Length != m_width * m_height) throw new ArgumentException("Array size must be width*height");
			m_pixels = (Color32[])colors.Clone();
		}

		public void Apply() { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		// Nothing is rendered: the screen reads back blank.
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}
	}

	public partial class Collider : Component
	{
		public bool enabled { get; set; } = true;

		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	public partial class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		// World-space box of the collider (rotation ignored).
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector3 ws = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z));
				return new Bounds(transform.TransformPoint(center), ws);
			}
		}
	}

	public partial class TrackedReference
	{
		public static bool operator ==(TrackedReference x, TrackedReference y)
		{
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(TrackedReference x, TrackedReference y)
		{
			return !ReferenceEquals(x, y);
		}

		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

	}

	public partial class AnimationClip : Object
	{
		internal AnimationClip() { }

		public float length { get; set; }
	}

	public partial class AnimationState : TrackedReference
	{
		internal AnimationClip m_clip;

		public string name { get; internal set; }
		public float length { get { return m_clip != null ? m_clip.length : 0f; } }
		public float time { get; set; }
	}

	// Clips here are placeholders: a clip plays for its length in game time, and at least until the next frame.
	public partial class Animation : Behaviour, System.Collections.IEnumerable
	{
		readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		readonly Dictionary<string, double> m_playingUntil = new Dictionary<string, double>();
		readonly Dictionary<string, int> m_playFrame = new Dictionary<string, int>();

		public AnimationClip clip { get; set; }

		public AnimationState this[string name]
		{
			// An unknown name makes an empty state here. Unity returns null.
			get { return State(name); }
		}

		AnimationState State(string name)
		{
			AnimationState s;
			if (!m_states.TryGetValue(name, out s))
			{
				s = new AnimationState();
				s.name = name;
				if (clip != null && clip.name == name) s.m_clip = clip;
				m_states[name] = s;
			}
			return s;
		}

		string DefaultName { get { return clip != null ? clip.name : ""; } }

		public bool Play()
		{
			return Play(DefaultName);
		}

		public bool Play(string animation)
		{
			// Returns true even without a clip, playing for zero length. Unity returns false when
			// the animation cannot be played.
			AnimationState s = State(animation);
			s.time = 0;
			m_playingUntil[animation] = EngineHost.s_time + s.length;
			m_playFrame[animation] = EngineHost.s_frame;
			return true;
		}


		public bool IsPlaying(string name)
		{
			double until;
			if (!m_playingUntil.TryGetValue(name, out until)) return false;
			if (EngineHost.s_frame <= m_playFrame[name] || EngineHost.s_time < until - 1e-6) return true;
			m_playingUntil.Remove(name);
			return false;
		}

		public bool isPlaying
		{
			get
			{
				foreach (string n in new List<string>(m_playingUntil.Keys))
				{
					if (IsPlaying(n)) return true;
				}
				return false;
			}
		}

		public void Stop()
		{
			m_playingUntil.Clear();
		}

		public void Stop(string name)
		{
			m_playingUntil.Remove(name);
		}

		public void Sample() { }

		public AnimationClip GetClip(string name)
		{
			AnimationState s;
			return m_states.TryGetValue(name, out s) ? s.m_clip : null;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			State(newName).m_clip = clip;
		}

		public void RemoveClip(AnimationClip clip)
		{
			foreach (KeyValuePair<string, AnimationState> kv in new List<KeyValuePair<string, AnimationState>>(m_states))
			{
				if (kv.Value.m_clip == clip)
				{
					m_states.Remove(kv.Key);
					m_playingUntil.Remove(kv.Key);
				}
			}
		}


		public System.Collections.IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(m_states.Values).GetEnumerator();
		}
	}

	public partial class AudioClip : Object
	{
		internal AudioClip() { }

		public float length { get; set; }
	}

	// Plays silently, for the clip's length in game time (at least until the next frame) or until stopped when looping.
	public partial class AudioSource : Behaviour
	{
		bool m_playing;
		double m_start;
		int m_startFrame;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;

		public float time
		{
			// When looping, time keeps growing past the clip's length here. Unity's time stays
			// within the clip.
			get { return m_playing ? (float)(EngineHost.s_time - m_start) : 0f; }
			set { m_start = EngineHost.s_time - value; }
		}

		public bool isPlaying
		{
			get
			{
				if (!m_playing) return false;
				if (loop || EngineHost.s_frame <= m_startFrame) return true;
				float len = clip != null ? clip.length : 0f;
				if (EngineHost.s_time - m_start < len) return true;
				m_playing = false;
				return false;
			}
		}

		public void Play()
		{
			m_playing = true;
			m_start = EngineHost.s_time;
			m_startFrame = EngineHost.s_frame;
		}

		public void Stop() { m_playing = false; }
		public void Pause() { m_playing = false; }
	}

	public partial class ParticleSystem : Component
	{
		bool m_playing;

		public void Play(bool withChildren) { m_playing = true; }
		public void Simulate(float t) { }
	}

	public partial class GUIText : Behaviour
	{
		public string text { get; set; }
		// As in Unity, a GUIText has a material of its own (its font's) until one is set.
		Material m_material;
		public Material material { get { return m_material ?? (m_material = new Material()); } set { m_material = value; } }
	}
}
