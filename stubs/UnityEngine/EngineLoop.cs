// Stand-in for Unity's player loop (stand-in-only API): runs frames (Awake/OnEnable/Start/FixedUpdate/Update/coroutines/Invoke/LateUpdate/end of frame/destroys) without real waiting, and the focus messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class EngineLoop
	{
		// Raised at the start of every frame, after Time advanced (networking dispatch, platform callbacks, tweens hook here).
		public static event Action onFrameStart;
		// Set by Application.Quit: the start program ends its loop.
		public static bool quitRequested;

		internal static int s_Suspend;     // > 0 while a scene or a copy is being built: Awake/OnEnable wait
		static bool s_InFrame;
		static float s_FixedAccumulator;

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_MethodCache = new Dictionary<(Type, string, int), MethodInfo>();

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public float rate;
			public bool cancelled;
		}

		internal static bool InFrame { get { return s_InFrame; } }

		// ================= frames =================

		// Runs exactly one frame.
		public static void Frame()
		{
			s_InFrame = true;
			try
			{
				Time.s_FrameCount++;
				// Game time advances by one fixed step per frame, scaled by timeScale, and
				// unscaled time by 1/60 s, no matter how much real time passed. In Unity,
				// deltaTime follows the real time between frames.
				Time.s_DeltaTime = Time.FrameStep * Time.s_TimeScale;
				Time.s_TimeExact += Time.s_TimeScale / 60.0;
				Time.s_UnscaledExact += 1.0 / 60.0;
				Time.s_Time = (float)Time.s_TimeExact;
				Time.s_UnscaledTime = (float)Time.s_UnscaledExact;
				Input.BeginFrame();

				if (onFrameStart != null)
					foreach (Delegate d in onFrameStart.GetInvocationList())
					{
						try { ((Action)d)(); }
						catch (Exception e) { Debug.LogException(e); }
					}

				RunStarts();

				s_FixedAccumulator += Time.s_DeltaTime;
				int fixedSteps = 0;
				// FixedUpdate uses the same FrameStep as the frame itself and runs at most three
				// times a frame; when that cap is reached, the leftover time is dropped. Unity
				// instead uses its separate Time.fixedDeltaTime and limits catch-up with
				// Time.maximumDeltaTime.
				while (s_FixedAccumulator >= Time.FrameStep - 1E-06f && fixedSteps < 3)
				{
					s_FixedAccumulator -= Time.FrameStep;
					fixedSteps++;
					float dt = Time.s_DeltaTime;
					Time.s_DeltaTime = Time.FrameStep;
					CallAll("FixedUpdate");
					Time.s_DeltaTime = dt;
				}
				if (fixedSteps == 3) s_FixedAccumulator = 0f;

				CallAll("Update");
				RunInvokes();
				RunCoroutines(false);
				CallAll("LateUpdate");
				RunCoroutines(true);
				// Objects passed to Destroy are removed here, after the end-of-frame coroutines
				// have run. Unity removes them after the Update loop and before rendering, so a
				// WaitForEndOfFrame coroutine there no longer finds them.
				ProcessDestroys();
				Input.EndFrame();
			}
			finally
			{
				s_InFrame = false;
			}
			SceneManagement.SceneManager.LoadPending();
		}

		// Destroys every object, forgets the scene table, time back to 0 (for tests).
		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if ((object)go.transform.m_Parent == null) DestroyNow(go);
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_DestroyQueue.Clear();
			s_Suspend = 0;
			s_FixedAccumulator = 0f;
			Time.s_Time = 0f;
			Time.s_TimeExact = 0.0;
			Time.s_UnscaledExact = 0.0;
			Time.s_DeltaTime = 0f;
			Time.s_UnscaledTime = 0f;
			Time.s_FrameCount = 0;
			Time.s_TimeScale = 1f;
			quitRequested = false;
			Input.Clear();
			SceneManagement.SceneManager.ResetTable();
			Resources.ClearCache();
			PlayerPrefs.ClearCache();
		}

		static void RunStarts()
		{
			for (int round = 0; round < 10; round++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				{
					if (mb.m_Started || !mb.m_EnableSent || mb.m_Destroyed) continue;
					mb.m_Started = true;
					any = true;
					MethodInfo m = FindMethod(mb.GetType(), "Start", 0);
					if (m == null) continue;
					object r = Call(mb, m, null);
					IEnumerator routine = r as IEnumerator;
					if (routine != null && mb.m_GameObject.activeInHierarchy) StartCoroutine(mb, routine, null);
				}
				if (!any) break;
			}
		}

		// The player loses or gets back focus (the headset's dashboard opens or closes): OnApplicationFocus and OnApplicationPause on the scripts that have them.
		public static void ApplicationFocus(bool hasFocus)
		{
			if (hasFocus)
			{
				CallAll("OnApplicationPause", false);
				CallAll("OnApplicationFocus", true);
			}
			else
			{
				CallAll("OnApplicationFocus", false);
				CallAll("OnApplicationPause", true);
			}
		}

		static void CallAll(string message, object arg = null)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Started || !mb.m_EnableSent || mb.m_Destroyed) continue;
				MethodInfo m = FindMethod(mb.GetType(), message, arg == null ? 0 : 1);
				if (m != null) Call(mb, m, arg == null ? null : new object[] { arg });
			}
		}

		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}

		// First method of that name on the script's own classes (public or private), with the given parameter count (-1: any).
		internal static MethodInfo FindMethod(Type type, string name, int paramCount)
		{
			(Type, string, int) key = (type, name, paramCount);
			MethodInfo found;
			if (s_MethodCache.TryGetValue(key, out found)) return found;
			found = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (paramCount >= 0 ? n == paramCount : n <= 1) { found = m; break; }
				}
				if (found != null) break;
			}
			s_MethodCache[key] = found;
			return found;
		}

		// ================= registry =================

		internal static void Register(GameObject go)
		{
			if (!go.m_IsAsset) s_Objects.Add(go);
		}

		internal static void RegisterComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null && !c.m_GameObject.m_IsAsset) s_Behaviours.Add(mb);
		}

		internal static List<GameObject> SceneObjects()
		{
			List<GameObject> list = new List<GameObject>(s_Objects.Count);
			foreach (GameObject go in s_Objects) if (!go.m_Destroyed) list.Add(go);
			return list;
		}

		internal static List<Object> FindObjects(Type type, bool includeInactive, bool firstOnly)
		{
			List<Object> list = new List<Object>();
			bool wantGo = type.IsAssignableFrom(typeof(GameObject)) && type != typeof(object);
			foreach (GameObject go in s_Objects)
			{
				if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
				if (wantGo && type == typeof(GameObject)) { list.Add(go); if (firstOnly) return list; continue; }
				for (int i = 0; i < go.m_Components.Count; i++)
					if (type.IsInstanceOfType(go.m_Components[i]))
					{
						list.Add(go.m_Components[i]);
						if (firstOnly) return list;
					}
			}
			return list;
		}

		internal static object CreateComponentInstance(Type type)
		{
			try
			{
				return Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				return RuntimeHelpers.GetUninitializedObject(type);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		// ================= activation =================

		// Brings Awake/OnEnable/OnDisable up to date with the object's (and its children's) activeInHierarchy.
		internal static void RefreshActivation(GameObject go)
		{
			if (s_Suspend > 0 || go.m_IsAsset || go.m_Destroyed) return;
			bool now = go.activeInHierarchy;
			bool was = go.m_ActivationSent;
			go.m_ActivationSent = now;
			if (now)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					if (!go.m_ActivationSent) break;
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && !mb.m_Destroyed) Activate(mb);
				}
			}
			else if (was)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && !mb.m_Destroyed) Deactivate(mb);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				if (!child.m_Destroyed) RefreshActivation(child.m_GameObject);
		}

		// After building a scene or a copy: deliver the held-back Awake/OnEnable.
		internal static void ActivateAllRoots()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null) RefreshActivation(go);
		}

		internal static void ActivateComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb == null || s_Suspend > 0) return;
			Activate(mb);
		}

		static void Activate(MonoBehaviour mb)
		{
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				MethodInfo m = FindMethod(mb.GetType(), "Awake", 0);
				if (m != null) Call(mb, m, null);
			}
			if (mb.m_Destroyed || !mb.m_GameObject.m_ActivationSent) return;
			if (mb.m_Enabled && !mb.m_EnableSent)
			{
				mb.m_EnableSent = true;
				MethodInfo m = FindMethod(mb.GetType(), "OnEnable", 0);
				if (m != null) Call(mb, m, null);
			}
		}

		static void Deactivate(MonoBehaviour mb)
		{
			if (mb.m_EnableSent)
			{
				mb.m_EnableSent = false;
				MethodInfo m = FindMethod(mb.GetType(), "OnDisable", 0);
				if (m != null) Call(mb, m, null);
			}
			StopAllCoroutines(mb);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if ((object)mb == null || mb.m_Destroyed || s_Suspend > 0) return;
			if (!mb.m_GameObject.m_ActivationSent) return;
			if (mb.m_Enabled && !mb.m_EnableSent)
			{
				if (!mb.m_Awoken) { Activate(mb); return; }
				mb.m_EnableSent = true;
				MethodInfo m = FindMethod(mb.GetType(), "OnEnable", 0);
				if (m != null) Call(mb, m, null);
			}
			else if (!mb.m_Enabled && mb.m_EnableSent)
			{
				mb.m_EnableSent = false;
				MethodInfo m = FindMethod(mb.GetType(), "OnDisable", 0);
				if (m != null) Call(mb, m, null);
			}
		}

		// ================= destruction =================

		internal static void QueueDestroy(Object obj, float t)
		{
			s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.s_Time + Math.Max(0f, t)));
			if (t <= 0f) obj.m_DestroyQueued = true;
		}

		static void ProcessDestroys()
		{
			if (s_DestroyQueue.Count == 0) return;
			List<KeyValuePair<Object, float>> due = new List<KeyValuePair<Object, float>>();
			for (int i = s_DestroyQueue.Count - 1; i >= 0; i--)
				if (s_DestroyQueue[i].Value <= Time.s_Time + 1E-05f) { due.Insert(0, s_DestroyQueue[i]); s_DestroyQueue.RemoveAt(i); }
			foreach (KeyValuePair<Object, float> e in due) DestroyNow(e.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.IsAlive(obj)) return;
			GameObject go = obj as GameObject;
			if ((object)go != null) { DestroyGameObject(go); return; }
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			Component c = obj as Component;
			if ((object)c != null) { DestroyComponent(c); return; }
			obj.m_Destroyed = true;
		}

		static void Subtree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform c in go.m_Transform.m_Children) Subtree(c.m_GameObject, list);
		}

		static void DestroyGameObject(GameObject go)
		{
			List<GameObject> all = new List<GameObject>();
			Subtree(go, all);
			foreach (GameObject g in all)
			{
				if (!g.m_ActivationSent) continue;
				g.m_ActivationSent = false;
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && !mb.m_Destroyed) Deactivate(mb);
				}
			}
			foreach (GameObject g in all)
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && mb.m_Awoken && !mb.m_Destroyed)
					{
						MethodInfo m = FindMethod(mb.GetType(), "OnDestroy", 0);
						if (m != null) Call(mb, m, null);
					}
				}
			Transform parent = go.m_Transform.m_Parent;
			if ((object)parent != null) parent.m_Children.Remove(go.m_Transform);
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_Components)
				{
					c.m_Destroyed = true;
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null) Forget(mb);
				}
				g.m_Destroyed = true;
				s_Objects.Remove(g);
			}
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				if (mb.m_EnableSent)
				{
					mb.m_EnableSent = false;
					MethodInfo m = FindMethod(mb.GetType(), "OnDisable", 0);
					if (m != null) Call(mb, m, null);
				}
				if (mb.m_Awoken)
				{
					MethodInfo m = FindMethod(mb.GetType(), "OnDestroy", 0);
					if (m != null) Call(mb, m, null);
				}
				Forget(mb);
			}
			c.m_Destroyed = true;
			if ((object)c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
		}

		static void Forget(MonoBehaviour mb)
		{
			s_Behaviours.Remove(mb);
			StopAllCoroutines(mb);
			CancelInvoke(mb, null);
		}

		// Scene change: destroys every root object not kept by DontDestroyOnLoad.
		internal static void DestroySceneObjects()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null && !go.m_DontDestroy) DestroyNow(go);
			for (int i = s_DestroyQueue.Count - 1; i >= 0; i--)
				if (!Object.IsAlive(s_DestroyQueue[i].Key)) s_DestroyQueue.RemoveAt(i);
		}

		// ================= messages =================

		internal static bool SendMessageTo(GameObject go, string methodName, object value)
		{
			if (!Object.IsAlive(go) || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_Destroyed) continue;
				MethodInfo m = null;
				if (value != null)
				{
					m = FindMethod(mb.GetType(), methodName, 1);
					if (m != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(value)) m = null;
				}
				if (m == null) m = FindMethod(mb.GetType(), methodName, 0);
				if (m == null) m = FindMethod(mb.GetType(), methodName, 1);
				if (m == null) continue;
				received = true;
				object[] args = null;
				if (m.GetParameters().Length == 1)
				{
					Type pt = m.GetParameters()[0].ParameterType;
					object arg = value;
					if (arg == null && pt.IsValueType) arg = Activator.CreateInstance(pt);
					else if (arg != null && !pt.IsInstanceOfType(arg))
					{
						try { arg = Convert.ChangeType(arg, pt); } catch (Exception) { }
					}
					args = new object[] { arg };
				}
				Call(mb, m, args);
			}
			return received;
		}

		// ================= coroutines =================

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.m_GameObject.activeInHierarchy || owner.m_Destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_Owner = owner;
			co.m_Routine = routine;
			co.m_MethodName = methodName;
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			if (co.m_Running || co.m_Done) return;
			co.m_Running = true;
			try
			{
				while (!co.m_Done)
				{
					if (co.m_Stack.Count == 0) { Finish(co); break; }
					IEnumerator top = co.m_Stack.Peek();
					bool moved;
					try { moved = top.MoveNext(); }
					catch (Exception e) { Debug.LogException(e); Finish(co); break; }
					if (co.m_Done) break;
					if (!moved) { co.m_Stack.Pop(); continue; }
					object y = top.Current;
					IEnumerator nested = y as IEnumerator;
					if (nested != null) { co.m_Stack.Push(nested); continue; }
					co.m_Wait = y;
					co.m_WaitFrame = Time.s_FrameCount;
					WaitForSeconds w = y as WaitForSeconds;
					if (w != null) co.m_WaitUntil = Time.s_Time + w.m_Seconds;
					break;
				}
			}
			finally
			{
				co.m_Running = false;
			}
		}

		static void Finish(Coroutine co)
		{
			co.m_Done = true;
			co.m_Stack.Clear();
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done) continue;
				if (co.m_Owner.m_Destroyed) { Finish(co); continue; }
				object w = co.m_Wait;
				bool ready;
				if (w is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame) ready = false;
				else if (w is WaitForSeconds) ready = Time.s_Time + 1E-05f >= co.m_WaitUntil && Time.s_FrameCount > co.m_WaitFrame;
				else if (w is Coroutine) ready = ((Coroutine)w).m_Done;
				else ready = Time.s_FrameCount > co.m_WaitFrame;
				if (ready) Step(co);
			}
			// a coroutine waiting on one that finished in this pass goes on at once, as in Unity
			for (int round = 0; round < 10; round++)
			{
				bool any = false;
				foreach (Coroutine co in s_Coroutines.ToArray())
				{
					Coroutine child = co.m_Wait as Coroutine;
					if (co.m_Done || (object)child == null || !child.m_Done) continue;
					if (co.m_Owner.m_Destroyed) { Finish(co); continue; }
					any = true;
					Step(co);
				}
				if (!any) break;
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine, Coroutine coroutine, string methodName)
		{
			foreach (Coroutine co in s_Coroutines)
			{
				if (co.m_Done || !ReferenceEquals(co.m_Owner, owner)) continue;
				if ((routine != null && ReferenceEquals(co.m_Routine, routine)) || ((object)coroutine != null && ReferenceEquals(co, coroutine)) || (methodName != null && co.m_MethodName == methodName))
					Finish(co);
			}
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_Coroutines)
				if (ReferenceEquals(co.m_Owner, owner)) Finish(co);
		}

		// ================= Invoke =================

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			InvokeEntry e = new InvokeEntry();
			e.owner = owner;
			e.method = method;
			e.time = Time.s_Time + Math.Max(0f, time);
			e.rate = rate;
			s_Invokes.Add(e);
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in s_Invokes)
				if (ReferenceEquals(e.owner, owner) && (method == null || e.method == method)) e.cancelled = true;
			s_Invokes.RemoveAll(e => e.cancelled);
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in s_Invokes)
				if (!e.cancelled && ReferenceEquals(e.owner, owner) && (method == null || e.method == method)) return true;
			return false;
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (e.cancelled) continue;
				if (e.owner.m_Destroyed) { e.cancelled = true; continue; }
				if (Time.s_Time + 1E-05f < e.time) continue;
				if (e.rate > 0f) e.time += e.rate; else e.cancelled = true;
				MethodInfo m = FindMethod(e.owner.GetType(), e.method, 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
				else Call(e.owner, m, null);
			}
			s_Invokes.RemoveAll(e => e.cancelled);
		}
	}
}
