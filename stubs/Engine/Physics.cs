// Stand-in for UnityEngine: Rigidbody, colliders (sphere, box), a small physics step (integration and trigger contacts), Camera, Gizmos, Debug.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	/// <summary>A body moved by the physics step: velocity, forces (with torque from off-centre forces), drag, gravity.</summary>
	public sealed class Rigidbody : Component
	{
		Vector3 m_Velocity, m_AngularVelocity, m_Force, m_Torque, m_CenterOfMass;
		public float mass = 1f;
		public float drag = 0f;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic = false;
		public bool freezeRotation;
		public float maxAngularVelocity = 7f;

		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
		public Vector3 centerOfMass { get { return m_CenterOfMass; } set { m_CenterOfMass = value; } }
		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(m_CenterOfMass); } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		/// <summary>
		/// This stub moves the transform at once. Unity applies the move during the next physics
		/// step.
		/// </summary>
		public void MovePosition(Vector3 p) { transform.position = p; }
		public void MoveRotation(Quaternion r) { transform.rotation = r; }

		Vector3 ToVelocityChange(Vector3 f, ForceMode mode, float dt)
		{
			switch (mode)
			{
				case ForceMode.Force: return f * (dt / Mathf.Max(mass, 1E-06f));
				case ForceMode.Acceleration: return f * dt;
				case ForceMode.Impulse: return f / Mathf.Max(mass, 1E-06f);
				default: return f;
			}
		}
		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode) { if (!isKinematic) m_Velocity += ToVelocityChange(force, mode, Time.fixedDeltaTime); }
		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		/// <summary>
		/// Torque goes through ToVelocityChange, so this stub divides it by mass. Unity divides by
		/// the body's inertia tensor.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode) { if (!isKinematic && !freezeRotation) m_AngularVelocity += ToVelocityChange(torque, mode, Time.fixedDeltaTime); }
		public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForceAtPosition(force, position, ForceMode.Force); }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}
		public Vector3 GetPointVelocity(Vector3 worldPoint) { return m_Velocity + Vector3.Cross(m_AngularVelocity, worldPoint - worldCenterOfMass); }

		internal void Step(float dt)
		{
			if (isKinematic) return;
			if (useGravity) m_Velocity += Physics.gravity * dt;
			m_Velocity *= Mathf.Clamp01(1f - drag * dt);
			m_AngularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
			if (m_AngularVelocity.magnitude > maxAngularVelocity) m_AngularVelocity = m_AngularVelocity.normalized * maxAngularVelocity;
			Transform t = transform;
			t.position = t.position + m_Velocity * dt;
			float w = m_AngularVelocity.magnitude;
			if (w > 1E-06f && !freezeRotation) t.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, m_AngularVelocity / w) * t.rotation;
		}
	}

	/// <summary>Base of the colliders; contacts with triggers send OnTriggerEnter/Stay/Exit(Collider).</summary>
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger = false;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal virtual float WorldRadius() { Vector3 e = bounds.extents; return e.magnitude; }
	}
	public sealed class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal override float WorldRadius() { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
		public override Bounds bounds { get { float r = WorldRadius(); return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r)); } }
	}
	public sealed class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(transform.lossyScale, size); s = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
				Quaternion r = transform.rotation;
				Vector3 ax = r * new Vector3(s.x, 0, 0), ay = r * new Vector3(0, s.y, 0), az = r * new Vector3(0, 0, s.z);
				Vector3 ext = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
				return new Bounds(transform.TransformPoint(center), ext);
			}
		}
	}
	/// <summary>The physics step: integrates bodies, then finds trigger contacts by bounds overlap.</summary>
	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		static readonly HashSet<long> s_Contacts = new HashSet<long>();
		static readonly Dictionary<long, Collider[]> s_Pairs = new Dictionary<long, Collider[]>();

		internal static void Reset() { s_Contacts.Clear(); s_Pairs.Clear(); }

		internal static void Step(float dt)
		{
			List<Rigidbody> bodies = new List<Rigidbody>();
			List<Collider> colliders = new List<Collider>();
			foreach (GameObject go in Lifecycle.LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
				{
					if (c is Rigidbody) bodies.Add((Rigidbody)c);
					else if (c is Collider && ((Collider)c).enabled) colliders.Add((Collider)c);
				}
			}
			foreach (Rigidbody b in bodies) b.Step(dt);

			HashSet<long> now = new HashSet<long>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					// Pairs of two solid colliders are skipped, so bodies pass through each other
					// and no OnCollision messages are sent, unlike Unity. Trigger pairs also fire
					// here when neither object has a Rigidbody, while Unity needs one on either
					// side.
					if (!a.isTrigger && !b.isTrigger) continue;
					if (ReferenceEquals(a.gameObject, b.gameObject)) continue;
					if (!Overlap(a, b)) continue;
					long key = Key(a, b);
					now.Add(key);
					s_Pairs[key] = new Collider[] { a, b };
				}
			foreach (long key in now)
			{
				Collider[] p = s_Pairs[key];
				string msg = s_Contacts.Contains(key) ? "OnTriggerStay" : "OnTriggerEnter";
				Send(p[0], p[1], msg); Send(p[1], p[0], msg);
			}
			foreach (long key in s_Contacts)
			{
				if (now.Contains(key)) continue;
				Collider[] p = s_Pairs[key];
				if (p[0]) Send(p[0], p[1], "OnTriggerExit");
				if (p[1]) Send(p[1], p[0], "OnTriggerExit");
				s_Pairs.Remove(key);
			}
			s_Contacts.Clear();
			foreach (long k in now) s_Contacts.Add(k);
		}
		static long Key(Collider a, Collider b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			if (x > y) { int t = x; x = y; y = t; }
			return ((long)x << 32) | (uint)y;
		}
		static void Send(Collider self, Collider other, string msg)
		{
			if (!self || !other) return;
			Messages.SendToObject(self.gameObject, msg, other);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && !ReferenceEquals(rb.gameObject, self.gameObject)) Messages.SendToObject(rb.gameObject, msg, other);
		}
		static bool Overlap(Collider a, Collider b)
		{
			SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
			if (sa != null && sb != null)
			{
				float r = sa.WorldRadius() + sb.WorldRadius();
				return (sa.bounds.center - sb.bounds.center).sqrMagnitude <= r * r;
			}
			// Any pair that is not two spheres is tested by world-aligned bounds. A rotated box,
			// or a box against a sphere, can therefore report contact where Unity's exact shape
			// test would not.
			return a.bounds.Intersects(b.bounds);
		}
	}

	/// <summary>A camera: perspective or orthographic projection between world, viewport and screen.</summary>
	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic = false;
		public float orthographicSize = 5f;
		public float depth = 0f;
		public int cullingMask = -1;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The first enabled camera tagged "MainCamera"; otherwise the first enabled camera (lenient).</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in allCameras)
				{
					if (c.gameObject.tag == "MainCamera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}
		/// <summary>
		/// This stub returns the main camera. In Unity, this is the camera currently rendering, and
		/// it is null outside rendering.
		/// </summary>
		public static Camera current { get { return main; } }
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> l = new List<Camera>();
				foreach (GameObject go in Lifecycle.LiveObjects())
					if (go.activeInHierarchy) foreach (Component c in go.m_Components) { Camera cam = c as Camera; if (cam != null && cam.enabled) l.Add(cam); }
				return l.ToArray();
			}
		}

		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }
		/// <summary>
		/// The setter ignores its value in this stub. In Unity, setting aspect overrides the value
		/// taken from the screen size.
		/// </summary>
		public float aspect { get { float h = pixelHeight; return h > 0f ? pixelWidth / h : 1f; } set { } }

		float HalfHeightAt(float z) { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z; }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 l = Quaternion.Inverse(t.rotation) * (position - t.position);
			float h = HalfHeightAt(l.z);
			if (Mathf.Abs(h) < 1E-08f) return new Vector3(0.5f, 0.5f, l.z);
			return new Vector3(l.x / (2f * h * aspect) + 0.5f, l.y / (2f * h) + 0.5f, l.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Transform t = transform;
			float h = HalfHeightAt(position.z);
			Vector3 l = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
			return t.position + t.rotation * l;
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
		public Vector3 ViewportToScreenPoint(Vector3 p) { Rect r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
		public Vector3 ScreenToViewportPoint(Vector3 p) { Rect r = pixelRect; return new Vector3(r.width != 0f ? (p.x - r.x) / r.width : 0f, r.height != 0f ? (p.y - r.y) / r.height : 0f, p.z); }
		public Ray ViewportPointToRay(Vector3 p)
		{
			Transform t = transform;
			if (orthographic) return new Ray(ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), t.forward);
			Vector3 far = ViewportToWorldPoint(new Vector3(p.x, p.y, 1f));
			// The perspective ray starts at the camera position in this stub. In Unity, it starts
			// on the near clip plane.
			return new Ray(t.position, far - t.position);
		}
		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
	}

	/// <summary>Gizmos draw nothing here.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawRay(Ray r) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	/// <summary>Log printed to stdout as "[Log] msg", "[Warning] msg", "[Error] msg", "[Exception] ...".</summary>
	public static class Debug
	{
		/// <summary>Host hook: every message (text, stack or "", type).</summary>
		public static event Action<string, string, LogType> onLog;
		public static bool echoToConsole = true;
		/// <summary>
		/// This stub always returns true. In Unity, it is false in release builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }
		static readonly object s_Lock = new object();

		internal static void Write(LogType type, string text, string stack)
		{
			string tag = type == LogType.Log ? "Log" : type == LogType.Warning ? "Warning" : type == LogType.Exception ? "Exception" : "Error";
			lock (s_Lock)
			{
				if (echoToConsole) Console.WriteLine("[" + tag + "] " + text);
			}
			Action<string, string, LogType> h = onLog;
			if (h != null) h(text, stack ?? "", type);
		}
		static string Str(object m) { return m == null ? "Null" : m.ToString(); }
		public static void Log(object message) { Write(LogType.Log, Str(message), null); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, Str(message), null); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, Str(message), null); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception == null ? "Null" : exception.ToString(), exception != null ? exception.StackTrace : null); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f) { }
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Str(message), null); }
	}
}
