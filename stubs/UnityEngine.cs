// Stand-in for the Unity engine (UnityEngine), which can't run here: only the members that src/ uses,
// plus Engine, Input's setters and Screen's fields, with which the start plays the host's part.
// Parenting keeps local values, and scale is not passed down to children.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Numerics = System.Numerics;

namespace UnityEngine
{
	public enum Space
	{
		World,
		Self
	}

	public enum KeyCode
	{
		Q,
		W,
		E,
		Escape
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero => new Vector2(0, 0);
		public static Vector2 one => new Vector2(1, 1);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x*d, a.y*d, a.z*d);
		public static float Dot(Vector3 a, Vector3 b) => a.x*b.x + a.y*b.y + a.z*b.z;
		public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y*b.z - a.z*b.y, a.z*b.x - a.x*b.z, a.x*b.y - a.y*b.x);

		// Two decimals, with -0.00 shown as 0.00.
		public override string ToString() => $"({Show(x)}, {Show(y)}, {Show(z)})";
		private static string Show(float v) => (MathF.Round(v, 2) + 0f).ToString("F2");
	}

	public struct Quaternion
	{
		private Numerics.Quaternion m_q;

		private Quaternion(Numerics.Quaternion q)
		{
			m_q = q;
		}

		public static Quaternion identity => new Quaternion(Numerics.Quaternion.Identity);

		// Unity's order: z, then x, then y.
		public static Quaternion Euler(Vector3 euler) => new Quaternion(Numerics.Quaternion.CreateFromYawPitchRoll(euler.y*Mathf.Deg2Rad, euler.x*Mathf.Deg2Rad, euler.z*Mathf.Deg2Rad));
		public static Quaternion AngleAxis(float angle, Vector3 axis) => new Quaternion(Numerics.Quaternion.CreateFromAxisAngle(Numerics.Vector3.Normalize(new Numerics.Vector3(axis.x, axis.y, axis.z)), angle*Mathf.Deg2Rad));
		public static Quaternion Inverse(Quaternion q) => new Quaternion(Numerics.Quaternion.Inverse(q.m_q));
		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.m_q*b.m_q);

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Numerics.Vector3 r = Numerics.Vector3.Transform(new Numerics.Vector3(v.x, v.y, v.z), q.m_q);
			return new Vector3(r.X, r.Y, r.Z);
		}

		// Read back from the turned axes, each angle within 0..360.
		public Vector3 eulerAngles
		{
			get
			{
				Vector3 f = this*Vector3.forward, r = this*Vector3.right, u = this*Vector3.up;
				float x = MathF.Asin(Math.Clamp(-f.y, -1f, 1f));
				Vector3 e = MathF.Abs(f.y) < 0.9999f ? new Vector3(x, MathF.Atan2(f.x, f.z), MathF.Atan2(r.y, u.y)) : new Vector3(x, MathF.Atan2(-r.z, r.x), 0);
				return new Vector3((e.x*Mathf.Rad2Deg + 360) % 360, (e.y*Mathf.Rad2Deg + 360) % 360, (e.z*Mathf.Rad2Deg + 360) % 360);
			}
		}
	}

	public static class Mathf
	{
		public const float Deg2Rad = MathF.PI/180;
		public const float Rad2Deg = 180/MathF.PI;
		public static float Sqrt(float f) => MathF.Sqrt(f);
		public static float Abs(float f) => MathF.Abs(f);
		public static float Asin(float f) => MathF.Asin(f);
		public static float Clamp01(float f) => Math.Clamp(f, 0f, 1f);
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public static class Screen
	{
		/// <summary>
		/// Plain fields that the start may change; in Unity, Screen.width and height are read-only
		/// and report the real display.
		/// </summary>
		public static int width = 1024;
		public static int height = 768;
	}

	public static class Application
	{
		/// <summary>
		/// A settable field here so the start can switch editor behaviour on and off; Unity's
		/// Application.isEditor is read-only.
		/// </summary>
		public static bool isEditor;
		public static bool hasQuit { get; internal set; }

		/// <summary>
		/// Only records hasQuit and the run continues, whereas Unity closes the player.
		/// </summary>
		public static void Quit()
		{
			hasQuit = true;
		}
	}

	public static class Debug
	{
		// The engine's log goes to standard error.
		public static void Log(object message) => Console.Error.WriteLine(message);
	}

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
		public Vector2 deltaPosition;
	}

	public class Gyroscope
	{
		public bool enabled;
		private Vector3 m_rotationRate;

		// Radians a second about the phone's axes; nothing is measured while it is off.
		public Vector3 rotationRate
		{
			get => enabled ? m_rotationRate : Vector3.zero;
			set => m_rotationRate = value;
		}
	}

	public static class Input
	{
		private static Touch[] s_touches = new Touch[0];
		public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static readonly Gyroscope gyro = new Gyroscope();

		// The mouse follows the first touch and stays where it was lifted.
		public static Vector3 mousePosition { get; private set; }
		public static int touchCount => s_touches.Length;

		public static Touch[] touches
		{
			get => s_touches;
			set
			{
				s_touches = value;
				if (value.Length > 0)
				{
					mousePosition = value[0].position;
				}
			}
		}

		public static Touch GetTouch(int index) => s_touches[index];
		public static bool GetKey(KeyCode key) => keys.Contains(key);
	}

	public class Object
	{
		internal static readonly List<Object> s_objects = new List<Object>();
		public virtual string name { get; set; }

		public Object()
		{
			s_objects.Add(this);
		}

		/// <summary>
		/// Only null converts to false here; Unity also gives false for an object that has been
		/// destroyed.
		/// </summary>
		public static implicit operator bool(Object o) => o != null;

		// Components of inactive objects are not found.
		public static T[] FindObjectsOfType<T>() where T : Object => s_objects.OfType<T>().Where(o => !(o is Component c) || c.gameObject.activeInHierarchy).ToArray();
	}

	public class GameObject : Object
	{
		private readonly List<Component> m_components = new List<Component>();
		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
		}

		/// <summary>
		/// Unity sends Awake and OnEnable from AddComponent on an active object; this sends
		/// nothing. Behaviours added before Engine.Load wake there, and later ones wake only when
		/// their enabled state or their object's activity changes.
		/// </summary>
		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			m_components.Add(component);
			return component;
		}

		// Behaviours that turn on or off with this change hear OnEnable or OnDisable.
		public void SetActive(bool value)
		{
			Behaviour[] all = GetComponentsInChildren<Behaviour>(true);
			bool[] before = all.Select(b => b.isActiveAndEnabled).ToArray();
			activeSelf = value;
			for (int i = 0; i < all.Length; i++)
			{
				if (all[i].isActiveAndEnabled != before[i])
				{
					all[i].Changed(!before[i]);
				}
			}
		}

		public T GetComponent<T>() where T : Component => m_components.OfType<T>().FirstOrDefault();
		public T GetComponentInChildren<T>(bool includeInactive = false) where T : Component => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T GetComponentInParent<T>() where T : Component => GetComponent<T>() ?? transform.parent?.gameObject.GetComponentInParent<T>();

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			IEnumerable<T> own = includeInactive || activeInHierarchy ? m_components.OfType<T>() : Enumerable.Empty<T>();
			return own.Concat(transform.m_children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) where T : Component => gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component => gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() where T : Component => gameObject.GetComponentInParent<T>();
	}

	public class Transform : Component
	{
		internal readonly List<Transform> m_children = new List<Transform>();
		private Transform m_parent;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get => m_parent;
			set
			{
				m_parent?.m_children.Remove(this);
				m_parent = value;
				value?.m_children.Add(this);
			}
		}

		public Vector3 position
		{
			// A parent's scale is left out of world position here, while in Unity it stretches its
			// children's offsets.
			get => parent == null ? localPosition : parent.position + parent.rotation*localPosition;
			set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation)*(value - parent.position);
		}

		public Quaternion rotation
		{
			get => parent == null ? localRotation : parent.rotation*localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation)*value;
		}

		public Vector3 eulerAngles
		{
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value);
		}

		public Vector3 right => rotation*Vector3.right;
		public Vector3 up => rotation*Vector3.up;
		public Vector3 forward => rotation*Vector3.forward;

		// A Self axis is in the object's own axes.
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			rotation = relativeTo == Space.World ? turn*rotation : rotation*turn;
		}

		public void Rotate(Vector3 eulers)
		{
			localRotation = localRotation*Quaternion.Euler(eulers);
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			position = point + turn*(position - point);
			rotation = turn*rotation;
		}
	}

	public class Behaviour : Component
	{
		private bool m_enabled = true;

		public bool enabled
		{
			get => m_enabled;
			set
			{
				if (m_enabled != value)
				{
					m_enabled = value;
					if (gameObject.activeInHierarchy)
					{
						Changed(value);
					}
				}
			}
		}

		public bool isActiveAndEnabled => m_enabled && gameObject.activeInHierarchy;

		internal virtual void Changed(bool on)
		{
		}
	}

	public class MonoBehaviour : Behaviour
	{
		private bool m_awake;
		private bool m_started;

		public void Invoke(string methodName, float time)
		{
			Engine.s_invokes.Add((this, methodName, Time.time + time));
		}

		internal override void Changed(bool on)
		{
			if (!Engine.s_loaded)
			{
				return;
			}
			if (on && !m_awake)
			{
				m_awake = true;
				Send("Awake");
			}
			Send(on ? "OnEnable" : "OnDisable");
		}

		// Start comes once, before the first update.
		internal void Tick(string message)
		{
			if (!m_started)
			{
				m_started = true;
				Send("Start");
			}
			if (isActiveAndEnabled)
			{
				Send(message);
			}
		}

		internal void Send(string message)
		{
			GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
		}
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// Takes the first enabled camera of any object, where Unity picks the first enabled camera
		/// tagged MainCamera.
		/// </summary>
		public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);
	}

	public class Renderer : Behaviour
	{
	}

	public class Collider : Behaviour
	{
	}

	public class Texture : Object
	{
	}

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public class AudioSource : Behaviour
	{
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public class Animator : Behaviour
	{
		private readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();

		public void SetBool(string name, bool value)
		{
			m_bools[name] = value;
		}

		public bool GetBool(string name) => m_bools.GetValueOrDefault(name);
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}
	}

	/// <summary>
	/// The host's part: loads the scene, then runs it frame by frame.
	/// </summary>
	public static class Engine
	{
		internal static bool s_loaded;
		internal static readonly List<(MonoBehaviour target, string method, float time)> s_invokes = new List<(MonoBehaviour, string, float)>();

		// A new run: no objects, no input, time at zero.
		public static void Reset()
		{
			Object.s_objects.Clear();
			s_invokes.Clear();
			s_loaded = false;
			Time.time = 0;
			Input.touches = new Touch[0];
			Input.keys.Clear();
			Input.gyro.enabled = false;
			Input.gyro.rotationRate = Vector3.zero;
			Application.hasQuit = false;
		}

		// With every field set, each active and enabled behaviour wakes and is enabled.
		public static void Load()
		{
			s_loaded = true;
			foreach (MonoBehaviour behaviour in Behaviours())
			{
				if (behaviour.isActiveAndEnabled)
				{
					behaviour.Changed(true);
				}
			}
		}

		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Each("FixedUpdate");
			Each("Update");
			foreach (var call in s_invokes.Where(c => c.time <= Time.time + 0.0001f).ToList())
			{
				s_invokes.Remove(call);
				call.target.Send(call.method);
			}
		}

		private static void Each(string message)
		{
			foreach (MonoBehaviour behaviour in Behaviours())
			{
				if (behaviour.isActiveAndEnabled)
				{
					behaviour.Tick(message);
				}
			}
		}

		private static List<MonoBehaviour> Behaviours() => Object.s_objects.OfType<MonoBehaviour>().ToList();
	}
}
