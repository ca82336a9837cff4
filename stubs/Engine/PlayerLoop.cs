// Stand-in for UnityEngine: the player loop (host API), object lifecycle, messages, coroutines, Invoke, Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Host API of the engine stand-in: the start program and the tests drive the game through it.
	/// RunFrame order: input, Start of new scripts, FixedUpdate + physics + WaitForFixedUpdate coroutines for
	/// each fixed step due, Update, Invokes and coroutines, LateUpdate, OnGUI, WaitForEndOfFrame coroutines,
	/// due Destroys, pending level load.
	/// </summary>
	public static class PlayerLoop
	{
		/// <summary>Game time of one frame, in seconds (default 1/30).</summary>
		public static float frameTime = 1f / 30f;
		/// <summary>Set by Quit() and Application.Quit().</summary>
		public static bool quitRequested;
		/// <summary>Real seconds RunFrame waits at most for WWW and Ping requests in flight (so web replies take one frame of game time). 0 = don't wait.</summary>
		public static float webWaitSeconds = 10f;
		public static bool isPaused { get; private set; }
		public static bool inFrame { get; private set; }

		/// <summary>All live (non-asset) GameObjects that are not destroyed.</summary>
		public static GameObject[] objects { get { return Lifecycle.LiveObjects().ToArray(); } }
		/// <summary>Live root GameObjects (no parent).</summary>
		public static GameObject[] rootObjects
		{
			get { List<GameObject> l = new List<GameObject>(); foreach (GameObject g in Lifecycle.LiveObjects()) if (g.transform.parent == null) l.Add(g); return l.ToArray(); }
		}

		/// <summary>Destroys everything, clears coroutines, Invokes, input, GUI and resets time. Loaded resources stay, as
		/// Unity keeps assets loaded for the application's life.</summary>
		public static void Reset()
		{
			foreach (GameObject go in Lifecycle.LiveObjects().ToArray())
				if (go && go.transform.parent == null) Lifecycle.DestroyNow(go);
			Lifecycle.ResetAll();
			Coroutines.Reset();
			Invokes.Reset();
			Physics.Reset();
			Time.Reset();
			Input.Reset();
			GUI.Reset();
			Application.ResetLevel();
			quitRequested = false;
			isPaused = false;
		}

		/// <summary>Runs one frame of frameTime game seconds.</summary>
		public static void RunFrame()
		{
			if (inFrame) throw new InvalidOperationException("PlayerLoop.RunFrame called from inside a frame");
			inFrame = true;
			try
			{
				Time.BeginFrame(frameTime);
				Input.BeginFrame();
				Web.WaitForPending(webWaitSeconds);
				Lifecycle.RunStarts();
				// Fixed steps for the game time elapsed.
				while (Time.timeScale > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1E-05f)
				{
					Time.BeginFixed();
					Lifecycle.CallAll("FixedUpdate");
					Physics.Step(Time.fixedDeltaTime);
					Coroutines.Resume(Coroutines.KindFixed);
					Time.EndFixed();
					Lifecycle.RunStarts();
				}
				Lifecycle.CallAll("Update");
				Invokes.Run();
				Coroutines.Resume(Coroutines.KindFrame);
				Lifecycle.RunStarts();
				Lifecycle.CallAll("LateUpdate");
				GUI.BeginFrame();
				Lifecycle.CallAll("OnGUI");
				GUI.EndFrame();
				Coroutines.Resume(Coroutines.KindEndOfFrame);
				Lifecycle.RunDueDestroys();
				Application.RunPendingLevelLoad();
				Input.EndFrame();
			}
			finally { inFrame = false; }
		}
		public static void RunFrames(int n) { for (int i = 0; i < n && !quitRequested; i++) RunFrame(); }
		/// <summary>Runs frames until condition holds (checked before each frame); false if maxFrames ran out or quit was requested.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				if (quitRequested) return false;
				RunFrame();
			}
			return condition();
		}
		/// <summary>Runs frames for the given game seconds.</summary>
		public static void RunSeconds(float seconds) { float end = Time.time + seconds; while (Time.time < end - 1E-05f && !quitRequested) RunFrame(); }
		/// <summary>Sends OnApplicationPause(paused) to every live script.</summary>
		public static void Pause(bool paused)
		{
			isPaused = paused;
			Lifecycle.CallAll("OnApplicationPause", paused);
			if (paused) PlayerPrefs.Save();
		}
		/// <summary>Sends OnApplicationQuit to every live script and sets quitRequested.</summary>
		public static void Quit()
		{
			Lifecycle.CallAll("OnApplicationQuit");
			PlayerPrefs.Save();
			quitRequested = true;
		}
		/// <summary>Loads the scene resource Scenes/name now (not at the end of a frame).</summary>
		public static void LoadLevelNow(string name) { Application.LoadLevelImmediate(name, false); }
	}

	/// <summary>Object registry and lifecycle calls (internal).</summary>
	internal static class Lifecycle
	{
		internal static int s_BuildingAssets;
		internal static int s_Quiet;
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Object> s_Assets = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();

		internal static void ResetAll()
		{
			s_Objects.Clear(); s_Behaviours.Clear(); s_PendingDestroy.Clear(); s_Assets.Clear();
			s_BuildingAssets = 0; s_Quiet = 0;
		}

		internal static List<GameObject> LiveObjects()
		{
			s_Objects.RemoveAll(g => g.m_Destroyed);
			return new List<GameObject>(s_Objects);
		}
		internal static void RegisterObject(GameObject go) { if (!go.m_IsAsset) s_Objects.Add(go); }
		internal static bool IsLive(Component c) { return c.m_GameObject != null && !c.m_GameObject.m_IsAsset && !c.m_Destroyed; }

		internal static GameObject FindGameObject(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.IndexOf('/') >= 0)
			{
				// A path: "/Root/Child" from a root object; "A/B" from any object named A.
				bool fromRoot = name[0] == '/';
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in LiveObjects())
				{
					if (go.name != first || (fromRoot && go.transform.parent != null)) continue;
					Transform t = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in LiveObjects()) if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		internal static List<Object> FindObjects(Type type, bool includeInactive)
		{
			List<Object> r = new List<Object>();
			if (typeof(GameObject).IsAssignableFrom(type) || type == typeof(Object))
				foreach (GameObject go in LiveObjects()) if (includeInactive || go.activeInHierarchy) r.Add(go);
			if (typeof(Component).IsAssignableFrom(type) || type == typeof(Object) || type.IsInterface)
				foreach (GameObject go in LiveObjects())
					if (includeInactive || go.activeInHierarchy)
						foreach (Component c in go.m_Components) if (type.IsInstanceOfType(c)) r.Add(c);
			if (!typeof(Component).IsAssignableFrom(type) && !typeof(GameObject).IsAssignableFrom(type))
			{
				s_Assets.RemoveAll(a => a.m_Destroyed);
				foreach (Object a in s_Assets) if (type.IsInstanceOfType(a)) r.Add(a);
			}
			return r;
		}

		/// <summary>Registers a ScriptableObject (or other asset) and sends it Awake and OnEnable.</summary>
		internal static void InitAsset(Object asset)
		{
			s_Assets.Add(asset);
			if (asset is ScriptableObject)
			{
				Messages.Call(asset, "Awake");
				Messages.Call(asset, "OnEnable");
			}
		}
		internal static void RegisterAsset(Object asset) { s_Assets.Add(asset); }

		internal static Component AddComponent(GameObject go, Type type, bool lifecycle)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: invalid component type " + (type == null ? "null" : type.FullName));
				return null;
			}
			if (type == typeof(Transform)) return go.transform;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && !req.IsAbstract && go.GetComponent(req) == null) AddComponent(go, req, lifecycle);
			Component c;
			s_Quiet++;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
			finally { s_Quiet--; }
			c.m_GameObject = go;
			go.m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !go.m_IsAsset)
			{
				s_Behaviours.Add(mb);
				if (lifecycle && s_Quiet == 0 && go.activeInHierarchy) Activate(mb);
			}
			return c;
		}

		/// <summary>Creates and attaches a component without lifecycle calls or RequireComponent (Cloner, Resources).</summary>
		internal static Component AttachNew(GameObject go, Type type)
		{
			Component c;
			s_Quiet++;
			try { c = (Component)Serialization.CreateInstance(type); }
			finally { s_Quiet--; }
			c.m_GameObject = go;
			go.m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !go.m_IsAsset) s_Behaviours.Add(mb);
			return c;
		}

		static void Activate(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || !IsLive(mb) || !mb.m_GameObject.activeInHierarchy) return;
			if (!mb.m_Awoken) { mb.m_Awoken = true; Messages.Call(mb, "Awake"); }
			if (mb.m_Enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
			{
				mb.m_OnEnableCalled = true;
				Messages.Call(mb, "OnEnable");
			}
		}
		static void Deactivate(MonoBehaviour mb, bool stopCoroutines)
		{
			if (mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; Messages.Call(mb, "OnDisable"); }
			if (stopCoroutines) Coroutines.Stop(mb, c => true);
		}

		static void CollectTree(GameObject go, List<GameObject> list, bool onlyActiveSelf)
		{
			list.Add(go);
			foreach (Transform c in go.transform.m_Children.ToArray())
				if (!onlyActiveSelf || c.m_GameObject.m_ActiveSelf) CollectTree(c.m_GameObject, list, onlyActiveSelf);
		}

		/// <summary>Awake/OnEnable for every script of the tree that is active in the hierarchy.</summary>
		internal static void ActivateTree(GameObject root)
		{
			if (root.m_IsAsset || !root.activeInHierarchy) return;
			List<GameObject> list = new List<GameObject>();
			CollectTree(root, list, true);
			foreach (GameObject go in list)
				foreach (Component c in go.m_Components.ToArray())
					if (c is MonoBehaviour) Activate((MonoBehaviour)c);
		}
		static void DeactivateTree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			CollectTree(root, list, true);
			foreach (GameObject go in list)
				foreach (Component c in go.m_Components.ToArray())
					if (c is MonoBehaviour) Deactivate((MonoBehaviour)c, true);
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.m_ActiveSelf == value) return;
			bool was = go.activeInHierarchy;
			go.m_ActiveSelf = value;
			HierarchyActiveChanged(go, was);
		}
		internal static void HierarchyActiveChanged(GameObject go, bool wasActive)
		{
			if (go.m_IsAsset || go.m_Destroyed) return;
			bool now = go.activeInHierarchy;
			if (now == wasActive) return;
			if (now) ActivateTree(go); else DeactivateTree(go);
		}
		internal static void OnEnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !IsLive(mb) || !mb.m_GameObject.activeInHierarchy) return;
			if (b.m_Enabled) Activate(mb); else Deactivate(mb, false);
		}

		internal static void RunStarts()
		{
			for (int i = 0; i < s_Behaviours.Count; i++)
			{
				MonoBehaviour mb = s_Behaviours[i];
				if (mb.m_Started || !mb.m_Awoken || mb.m_Destroyed || !mb.m_Enabled || !mb.m_GameObject.activeInHierarchy) continue;
				mb.m_Started = true;
				Messages.Call(mb, "Start");
			}
		}

		/// <summary>Calls a message on every live, active and enabled script (Update and friends need Start done).</summary>
		internal static void CallAll(string method, params object[] args)
		{
			bool needsStart = method == "Update" || method == "LateUpdate" || method == "FixedUpdate";
			MonoBehaviour[] snapshot = s_Behaviours.ToArray();
			foreach (MonoBehaviour mb in snapshot)
			{
				if (mb.m_Destroyed || !mb.m_Awoken) continue;
				if (needsStart && !mb.m_Started) continue;
				bool app = method.StartsWith("OnApplication", StringComparison.Ordinal) || method == "OnLevelWasLoaded";
				if (!app && (!mb.m_Enabled || !mb.m_GameObject.activeInHierarchy)) continue;
				if (app && !mb.m_GameObject.activeInHierarchy) continue;
				Messages.Call(mb, method, args);
			}
			s_Behaviours.RemoveAll(m => m.m_Destroyed);
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Mathf.Max(0f, t)));
		}
		internal static void RunDueDestroys()
		{
			if (s_PendingDestroy.Count == 0) return;
			List<KeyValuePair<Object, float>> due = new List<KeyValuePair<Object, float>>();
			float now = Time.time + 1E-05f;
			s_PendingDestroy.RemoveAll(p => { if (p.Value <= now) { due.Add(p); return true; } return false; });
			foreach (KeyValuePair<Object, float> p in due) if (p.Key) DestroyNow(p.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null) { DestroyGameObject(go); return; }
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform) { Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead."); return; }
				DestroyComponent(c);
				return;
			}
			if (obj is ScriptableObject) { Messages.Call(obj, "OnDisable"); Messages.Call(obj, "OnDestroy"); }
			obj.m_Destroyed = true;
			s_Assets.Remove(obj);
		}
		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Deactivate(mb, true);
				if (mb.m_Awoken) Messages.Call(mb, "OnDestroy");
				Invokes.Cancel(mb, null);
			}
			// Removed while still alive: Equals treats a destroyed object as null, so Remove would miss it.
			if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
			c.m_Destroyed = true;
		}
		static readonly HashSet<GameObject> s_Destroying = new HashSet<GameObject>();
		static void DestroyGameObject(GameObject root)
		{
			if (!s_Destroying.Add(root)) return;
			try { DestroyTree(root); }
			finally { s_Destroying.Remove(root); }
		}
		static void DestroyTree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			CollectTree(root, list, false);
			if (root.activeInHierarchy) DeactivateTree(root);
			foreach (GameObject go in list)
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.m_Destroyed)
					{
						Coroutines.Stop(mb, x => true);
						if (mb.m_Awoken) Messages.Call(mb, "OnDestroy");
						Invokes.Cancel(mb, null);
					}
				}
			Transform p = root.transform.m_Parent;
			if (p != null) { p.m_Children.Remove(root.transform); root.transform.m_Parent = null; }
			foreach (GameObject go in list)
			{
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
				go.m_Destroyed = true;
			}
			s_Objects.RemoveAll(g => g.m_Destroyed);
		}
	}

	/// <summary>Finds message methods by reflection (any visibility, base classes included) and calls them.</summary>
	internal static class Messages
	{
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		static readonly Assembly s_Engine = typeof(Object).Assembly;

		internal static MethodInfo[] Find(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_Cache.TryGetValue(type, out byName)) s_Cache[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] r;
			if (byName.TryGetValue(name, out r)) return r;
			List<MethodInfo> l = new List<MethodInfo>();
			for (Type t = type; t != null && t.Assembly != s_Engine; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
					{
						bool overridden = false;
						foreach (MethodInfo e in l) if (e.GetBaseDefinition() == m.GetBaseDefinition() || SameSig(e, m)) { overridden = true; break; }
						if (!overridden) l.Add(m);
					}
			r = l.ToArray();
			byName[name] = r;
			return r;
		}
		static bool SameSig(MethodInfo a, MethodInfo b)
		{
			ParameterInfo[] x = a.GetParameters(), y = b.GetParameters();
			if (x.Length != y.Length) return false;
			for (int i = 0; i < x.Length; i++) if (x[i].ParameterType != y[i].ParameterType) return false;
			return true;
		}
		/// <summary>Picks the method for the given arguments (a 1-parameter method for an argument, else a parameterless one).</summary>
		static MethodInfo Pick(MethodInfo[] ms, object[] args, out object[] callArgs)
		{
			callArgs = null;
			bool hasArg = args != null && args.Length > 0;
			object arg = hasArg ? args[0] : null;
			if (hasArg)
				foreach (MethodInfo m in ms)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length != 1) continue;
					Type pt = ps[0].ParameterType;
					if (arg == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(arg)) { callArgs = new object[] { arg }; return m; }
				}
			foreach (MethodInfo m in ms) if (m.GetParameters().Length == 0) { callArgs = new object[0]; return m; }
			if (!hasArg)
				foreach (MethodInfo m in ms)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && ps[0].IsOptional) { callArgs = new object[] { ps[0].DefaultValue }; return m; }
				}
			return null;
		}

		static object Invoke(MethodInfo m, object target, object[] callArgs)
		{
			try { return m.Invoke(target, callArgs); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		/// <summary>Calls the named method on target if it has one; true if called. An IEnumerator result starts a coroutine.</summary>
		internal static bool Call(object target, string name, params object[] args)
		{
			MethodInfo[] ms = Find(target.GetType(), name);
			if (ms.Length == 0) return false;
			object[] callArgs;
			MethodInfo m = Pick(ms, args, out callArgs);
			if (m == null) return false;
			object r = Invoke(m, target, callArgs);
			IEnumerator e = r as IEnumerator;
			MonoBehaviour mb = target as MonoBehaviour;
			if (e != null && mb != null) Coroutines.Start(mb, e, name);
			return true;
		}

		internal static IEnumerator InvokeForEnumerator(MonoBehaviour mb, string name, object value)
		{
			MethodInfo[] ms = Find(mb.GetType(), name);
			object[] callArgs;
			MethodInfo m = Pick(ms, value == null ? null : new object[] { value }, out callArgs);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) return null;
			return Invoke(m, mb, callArgs) as IEnumerator;
		}

		/// <summary>SendMessage to every component of one GameObject; returns the number of receivers.</summary>
		internal static int SendToObject(GameObject go, string name, object value)
		{
			if (go == null || go.m_Destroyed) return 0;
			int n = 0;
			object[] args = value == null ? new object[] { null } : new object[] { value };
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c.m_Destroyed) continue;
				if (Call(c, name, args)) n++;
			}
			return n;
		}
		internal static void NoReceiver(GameObject go, string name)
		{
			Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
		}
	}

	/// <summary>Coroutine scheduler (internal).</summary>
	internal static class Coroutines
	{
		internal const int KindFrame = 0, KindSeconds = 1, KindFixed = 2, KindEndOfFrame = 3, KindCoroutine = 4, KindWeb = 5;
		static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal static void Reset() { s_Running.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (owner.m_Destroyed) return null;
			if (Lifecycle.IsLive(owner) && !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_Owner = owner; co.m_Routine = routine; co.m_MethodName = methodName;
			s_Running.Add(co);
			Step(co);
			return co;
		}

		internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (Coroutine co in s_Running.ToArray())
				if (ReferenceEquals(co.m_Owner, owner) && !co.m_Done && match(co)) Finish(co, false);
		}

		static void Finish(Coroutine co, bool resumeWaiters)
		{
			co.m_Done = true;
			s_Running.Remove(co);
			foreach (Coroutine w in s_Running.ToArray())
				if (resumeWaiters && !w.m_Done && w.m_WaitKind == KindCoroutine && ReferenceEquals(w.m_WaitOn, co)) Step(w);
		}

		static void Step(Coroutine co)
		{
			if (co.m_Done) return;
			bool more;
			try { more = co.m_Routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more || co.m_Owner.m_Destroyed) { Finish(co, true); return; }
			object y = co.m_Routine.Current;
			co.m_YieldFrame = Time.frameCount;
			co.m_WaitOn = y;
			if (y is WaitForSeconds) { co.m_WaitKind = KindSeconds; co.m_WaitUntil = Time.time + ((WaitForSeconds)y).m_Seconds; }
			else if (y is WaitForFixedUpdate) co.m_WaitKind = KindFixed;
			else if (y is WaitForEndOfFrame) co.m_WaitKind = KindEndOfFrame;
			else if (y is Coroutine)
			{
				co.m_WaitKind = KindCoroutine;
				if (((Coroutine)y).m_Done) co.m_WaitKind = KindFrame;
			}
			else if (y is WWW || y is AsyncOperation) co.m_WaitKind = KindWeb;
			else if (y is IEnumerator && !(y is IEnumerable))
			{
				Coroutine inner = Start(co.m_Owner, (IEnumerator)y, null);
				co.m_WaitOn = inner;
				co.m_WaitKind = inner != null && !inner.m_Done ? KindCoroutine : KindFrame;
				if (inner != null && inner.m_Done) { co.m_YieldFrame = -1; }
			}
			else co.m_WaitKind = KindFrame;
		}

		static bool Ready(Coroutine co, int phase)
		{
			switch (co.m_WaitKind)
			{
				case KindFrame: return phase == KindFrame && co.m_YieldFrame < Time.frameCount;
				case KindSeconds: return phase == KindFrame && Time.time >= co.m_WaitUntil - 1E-05f && co.m_YieldFrame < Time.frameCount;
				case KindFixed: return phase == KindFixed;
				case KindEndOfFrame: return phase == KindEndOfFrame;
				case KindCoroutine: return phase == KindFrame && (co.m_WaitOn == null || ((Coroutine)co.m_WaitOn).m_Done);
				case KindWeb:
					if (phase != KindFrame || co.m_YieldFrame >= Time.frameCount) return false;
					WWW w = co.m_WaitOn as WWW;
					if (w != null) return w.isDone;
					AsyncOperation a = co.m_WaitOn as AsyncOperation;
					return a == null || a.isDone;
			}
			return false;
		}

		internal static void Resume(int phase)
		{
			foreach (Coroutine co in s_Running.ToArray())
			{
				if (co.m_Done) continue;
				if (co.m_Owner.m_Destroyed) { Finish(co, false); continue; }
				if (Ready(co, phase)) Step(co);
			}
		}
		internal static bool HasRunning(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_Running) if (ReferenceEquals(co.m_Owner, owner)) return true;
			return false;
		}
	}

	/// <summary>Invoke / InvokeRepeating (internal).</summary>
	internal static class Invokes
	{
		class Entry { public MonoBehaviour mb; public string name; public float time; public float rate; public bool dead; }
		static readonly List<Entry> s_Entries = new List<Entry>();
		internal static void Reset() { s_Entries.Clear(); }
		internal static void Add(MonoBehaviour mb, string name, float time, float rate)
		{
			s_Entries.Add(new Entry { mb = mb, name = name, time = Time.time + Mathf.Max(0f, time), rate = rate });
		}
		internal static void Cancel(MonoBehaviour mb, string name)
		{
			foreach (Entry e in s_Entries) if (ReferenceEquals(e.mb, mb) && (name == null || e.name == name)) e.dead = true;
			s_Entries.RemoveAll(e => e.dead);
		}
		internal static bool IsInvoking(MonoBehaviour mb, string name)
		{
			foreach (Entry e in s_Entries) if (!e.dead && ReferenceEquals(e.mb, mb) && (name == null || e.name == name)) return true;
			return false;
		}
		internal static void Run()
		{
			foreach (Entry e in s_Entries.ToArray())
			{
				if (e.dead) continue;
				if (e.mb.m_Destroyed) { e.dead = true; continue; }
				if (Time.time + 1E-05f < e.time) continue;
				if (Lifecycle.IsLive(e.mb) && !e.mb.m_GameObject.activeInHierarchy) continue;
				if (e.rate > 0f) e.time += e.rate; else e.dead = true;
				if (!Messages.Call(e.mb, e.name)) Debug.LogError("Trying to Invoke method: " + e.mb.GetType().Name + "." + e.name + " couldn't be called.");
			}
			s_Entries.RemoveAll(x => x.dead);
		}
	}

	/// <summary>Game time, advanced by the player loop. realtimeSinceStartup is the unscaled simulated time (deterministic).</summary>
	public static class Time
	{
		static float s_Time, s_DeltaTime, s_FixedTime, s_Unscaled, s_UnscaledDelta, s_LevelLoadTime;
		static bool s_InFixed;
		static int s_FrameCount;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float maximumDeltaTime = 0.3333333f;
		public static float time { get { return s_InFixed ? s_FixedTime : s_Time; } }
		public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : s_DeltaTime; } }
		/// <summary>
		/// In this stub smoothDeltaTime is just the current frame's delta. Unity instead smooths it
		/// over recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return s_DeltaTime; } }
		public static float fixedTime { get { return s_FixedTime; } }
		public static float unscaledTime { get { return s_Unscaled; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDelta; } }
		/// <summary>
		/// Unity takes realtimeSinceStartup from the wall clock, so it keeps counting real seconds
		/// however frames are paced. Here it moves only by the frameTime passed to each RunFrame.
		/// </summary>
		public static float realtimeSinceStartup { get { return s_Unscaled; } }
		public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoadTime; } }
		public static int frameCount { get { return s_FrameCount; } }
		public static int renderedFrameCount { get { return s_FrameCount; } }
		/// <summary>
		/// This stub stores captureFramerate, but BeginFrame ignores it. In Unity a nonzero value
		/// makes each frame advance game time by exactly 1 / captureFramerate seconds.
		/// </summary>
		public static int captureFramerate { get; set; }

		internal static void Reset() { s_Time = s_DeltaTime = s_FixedTime = s_Unscaled = s_UnscaledDelta = s_LevelLoadTime = 0f; s_FrameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f; s_InFixed = false; }
		internal static void BeginFrame(float dt)
		{
			s_FrameCount++;
			s_UnscaledDelta = dt; s_Unscaled += dt;
			s_DeltaTime = Mathf.Min(dt, maximumDeltaTime) * timeScale;
			s_Time += s_DeltaTime;
		}
		internal static void BeginFixed() { s_FixedTime += fixedDeltaTime; s_InFixed = true; }
		internal static void EndFixed() { s_InFixed = false; }
		internal static void LevelLoaded() { s_LevelLoadTime = s_Time; }
	}
}
