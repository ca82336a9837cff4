// Stand-in for UnityEngine: Object, Component, Behaviour, ScriptableObject, assets (TextAsset, Texture, Texture2D,
// AudioClip, Font, Material, Sprite: blank placeholders), AudioSource (plays nothing), attributes, SendMessageOptions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
		public UnityException(string message, Exception inner) : base(message, inner) { }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type a, Type b) { m_Type0 = a; m_Type1 = b; }
		public RequireComponent(Type a, Type b, Type c) { m_Type0 = a; m_Type1 = b; m_Type2 = c; }
	}
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { componentMenu = menuName; }
		public AddComponentMenu(string menuName, int order) { componentMenu = menuName; componentOrder = order; }
		public string componentMenu { get; private set; }
		public int componentOrder { get; private set; }
	}
	/// <summary>Base of everything the engine keeps. A destroyed object compares equal to null.</summary>
	public class Object
	{
		static int s_NextId;
		internal bool m_Destroyed;
		internal int m_Id = System.Threading.Interlocked.Increment(ref s_NextId);
		internal bool m_DontDestroyOnLoad;
		string m_Name = "";

		internal void NewId() { m_Id = System.Threading.Interlocked.Increment(ref s_NextId); m_Destroyed = false; m_DontDestroyOnLoad = false; }
		public virtual string name { get { return m_Name; } set { m_Name = value ?? ""; } }
		public int GetInstanceID() { return m_Id; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !IsNull(exists); }
		public override bool Equals(object o)
		{
			if (o == null) return IsNull(this);
			Object other = o as Object;
			return other != null ? this == other : false;
		}
		public override int GetHashCode() { return m_Id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Lifecycle.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Lifecycle.DestroyNow(obj); }
		/// <summary>
		/// The allowDestroyingAssets flag is ignored in this stub. In Unity, an asset is destroyed
		/// only when that flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }
		public static void DestroyObject(Object obj) { Destroy(obj); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true; else target.m_DontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation, null); }
		public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, null, null, parent); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, position, rotation, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, null, null, parent); }

		public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type) { return Lifecycle.FindObjects(type, false).ToArray(); }
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<Object> l = Lifecycle.FindObjects(typeof(T), false);
			T[] r = new T[l.Count]; for (int i = 0; i < r.Length; i++) r[i] = (T)l[i]; return r;
		}
		public static Object[] FindObjectsOfTypeAll(Type type) { return Lifecycle.FindObjects(type, true).ToArray(); }
	}

	/// <summary>Base of data assets. CreateInstance calls Awake and OnEnable.</summary>
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Lifecycle.InitAsset(so);
			return so;
		}
		public static ScriptableObject CreateInstance(string className) { Type t = TypeFinder.Find(className); return t == null ? null : CreateInstance(t); }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		/// <summary>
		/// This stub does nothing here. Unity marks the object as changed so the editor saves it.
		/// </summary>
		public void SetDirty() { }
	}

	public class TextAsset : Object
	{
		string m_Text; byte[] m_Bytes;
		public TextAsset() { m_Text = ""; }
		public TextAsset(string text) { m_Text = text ?? ""; }
		public string text { get { return m_Text ?? (m_Bytes != null ? System.Text.Encoding.UTF8.GetString(m_Bytes) : ""); } }
		public byte[] bytes { get { return m_Bytes ?? System.Text.Encoding.UTF8.GetBytes(m_Text ?? ""); } }
		internal void SetBytes(byte[] b) { m_Bytes = b; m_Text = null; }
		public override string ToString() { return text; }
	}

	/// <summary>Blank placeholder texture.</summary>
	public class Texture : Object
	{
		protected int m_Width, m_Height;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public sealed class Texture2D : Texture
	{
		internal byte[] m_Data;
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
		/// <summary>
		/// This stub does nothing here. Unity uploads the changed pixels to the graphics card.
		/// </summary>
		public void Apply() { }
		/// <summary>
		/// This stub changes only the size fields, and m_Data keeps its old bytes. Unity
		/// reallocates the pixel data.
		/// </summary>
		public bool Resize(int w, int h) { m_Width = w; m_Height = h; return true; }
		/// <summary>Keeps the bytes; reads the size from a PNG header.</summary>
		public bool LoadImage(byte[] data)
		{
			m_Data = data;
			// Only the first two PNG signature bytes are checked, so JPEG data returns false in
			// this stub, while Unity decodes it. m_Data keeps the bytes even when the call fails.
			// Width and height are read as big-endian 32-bit numbers at offsets 16 and 20, the
			// IHDR fields.
			if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != 0x50) return false;
			m_Width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			m_Height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
		/// <summary>
		/// This stub returns the bytes last given to LoadImage, or an empty array. Unity encodes
		/// the texture's current pixels.
		/// </summary>
		public byte[] EncodeToPNG() { return m_Data ?? new byte[0]; }
	}

	public sealed class AudioClip : Object { public float length { get; set; } }
	public class Font : Object { }
	public class Material : Object { }
	public class Sprite : Object { public Texture2D texture { get; set; } }

	/// <summary>Base of everything attached to a GameObject.</summary>
	public class Component : Object
	{
		internal GameObject m_GameObject;
		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject != null ? m_GameObject.transform : null; } }
		public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
		public string tag { get { return m_GameObject != null ? m_GameObject.tag : "Untagged"; } set { if (m_GameObject != null) m_GameObject.tag = value; } }
		public bool CompareTag(string t) { return tag == t; }
		// Unity 4 shortcut properties.
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public Component GetComponent(Type type) { return m_GameObject != null ? m_GameObject.GetComponent(type) : null; }
		public Component GetComponent(string type) { return m_GameObject != null ? m_GameObject.GetComponent(type) : null; }
		public T GetComponent<T>() where T : Component { return m_GameObject != null ? m_GameObject.GetComponent<T>() : null; }
		public Component[] GetComponents(Type type) { return m_GameObject != null ? m_GameObject.GetComponents(type) : new Component[0]; }
		public T[] GetComponents<T>() where T : Component { return m_GameObject != null ? m_GameObject.GetComponents<T>() : new T[0]; }
		public Component GetComponentInChildren(Type type) { return m_GameObject != null ? m_GameObject.GetComponentInChildren(type) : null; }
		public T GetComponentInChildren<T>() where T : Component { return m_GameObject != null ? m_GameObject.GetComponentInChildren<T>() : null; }
		public T GetComponentInChildren<T>(bool includeInactive) where T : Component { return m_GameObject != null ? m_GameObject.GetComponentInChildren<T>(includeInactive) : null; }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return m_GameObject != null ? m_GameObject.GetComponentsInChildren(type, includeInactive) : new Component[0]; }
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return m_GameObject != null ? m_GameObject.GetComponentsInChildren<T>(includeInactive) : new T[0]; }
		public Component GetComponentInParent(Type type) { return m_GameObject != null ? m_GameObject.GetComponentInParent(type) : null; }
		public T GetComponentInParent<T>() where T : Component { return m_GameObject != null ? m_GameObject.GetComponentInParent<T>() : null; }
		public T[] GetComponentsInParent<T>() where T : Component { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive) where T : Component { return m_GameObject != null ? m_GameObject.GetComponentsInParent<T>(includeInactive) : new T[0]; }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { if (m_GameObject != null) m_GameObject.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { if (m_GameObject != null) m_GameObject.SendMessageUpwards(methodName, value, options); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { if (m_GameObject != null) m_GameObject.BroadcastMessage(methodName, parameter, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
	}

	/// <summary>A component that can be enabled or disabled.</summary>
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set { if (m_Enabled == value) return; m_Enabled = value; Lifecycle.OnEnabledChanged(this); }
		}
		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy && !m_Destroyed; } }
	}

	/// <summary>Plays nothing; keeps what is set.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop, mute, playOnAwake = true;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// In this stub, isPlaying becomes true whenever a clip is set and stays true until Stop or
		/// Pause. In Unity, it turns false once a non-looping clip ends.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void PlayOneShot(AudioClip c, float volumeScale = 1f) { }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume = 1f) { }
	}
}
