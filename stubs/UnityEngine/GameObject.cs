// Stand-in for Unity's GameObject: components, active state with Awake/OnEnable/OnDisable, tags, layers, Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Components are matched in the order they were added, with the Transform always first. Unlike
	/// Unity, tags and layers here accept any value without checks.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_ActivationSent;   // Awake/OnEnable delivered for the current active state
		internal bool m_IsAsset;          // a loaded prefab: not in any scene, never runs
		internal bool m_DontDestroy;      // root kept across scene loads
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false, null) { }
		public GameObject(string name, params Type[] components) : this(name, false, components) { }

		internal GameObject(string name, bool asset, Type[] components)
		{
			m_Name = name;
			m_IsAsset = asset;
			bool rect = false;
			if (components != null)
				foreach (Type t in components) if (t == typeof(RectTransform)) rect = true;
			m_Transform = rect ? new RectTransform() : new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			EngineLoop.Register(this);
			if (components != null)
				foreach (Type t in components)
					if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
			EngineLoop.RefreshActivation(this);
		}

		public override string name { get { return m_Name ?? string.Empty; } set { m_Name = value; } }

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }

		/// <summary>
		/// Any string is kept as the tag, and null becomes "Untagged"; Unity throws for a tag that
		/// is not defined in the project.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
		/// <summary>
		/// Any number is kept here; Unity logs an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool CompareTag(string tag) { return m_Tag == tag; }

		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_IsAsset || m_Destroyed) return false;
				for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			// On a destroyed object this returns quietly, whereas Unity throws
			// MissingReferenceException.
			if (m_Destroyed || m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			EngineLoop.RefreshActivation(this);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (m_Destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			if (componentType == typeof(RectTransform))
			{
				if (m_Transform is RectTransform) return m_Transform;
				RectTransform rt = new RectTransform();
				rt.TakeOver(m_Transform);
				m_Components[0] = rt;
				m_Transform = rt;
				return rt;
			}
			if (componentType == typeof(Transform)) return m_Transform;
			if (componentType.IsAbstract || componentType.IsInterface)
				throw new ArgumentException("Cannot add component of abstract type " + componentType.Name);
			foreach (object attr in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				RequireComponent req = (RequireComponent)attr;
				foreach (Type r in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (r != null && (object)GetComponent(r) == null && !r.IsAbstract) AddComponent(r);
			}
			Component c = (Component)EngineLoop.CreateComponentInstance(componentType);
			c.m_GameObject = this;
			m_Components.Add(c);
			EngineLoop.RegisterComponent(c);
			if (m_ActivationSent && !m_IsAsset) EngineLoop.ActivateComponent(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			for (int i = 0; i < m_Components.Count; i++)
				if (type.IsInstanceOfType(m_Components[i])) return m_Components[i];
			return null;
		}
		public Component GetComponent(string type)
		{
			for (int i = 0; i < m_Components.Count; i++)
				if (m_Components[i].GetType().Name == type) return m_Components[i];
			return null;
		}

		public T[] GetComponents<T>() { return Cast<T>(CollectSelf(typeof(T))); }
		public Component[] GetComponents(Type type) { return CollectSelf(type).ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			Collect(this, type, includeInactive, list, true);
			return list.Count > 0 ? list[0] : null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<Component> list = new List<Component>();
			Collect(this, typeof(T), includeInactive, list, false);
			return Cast<T>(list);
		}
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			Collect(this, type, includeInactive, list, false);
			return list.ToArray();
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy) continue;
				Component c = t.m_GameObject.GetComponent(type);
				if ((object)c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
			{
				if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
				list.AddRange(t.m_GameObject.CollectSelf(typeof(T)));
			}
			return Cast<T>(list);
		}

		List<Component> CollectSelf(Type type)
		{
			List<Component> list = new List<Component>();
			for (int i = 0; i < m_Components.Count; i++)
				if (type.IsInstanceOfType(m_Components[i])) list.Add(m_Components[i]);
			return list;
		}

		static bool Collect(GameObject go, Type type, bool includeInactive, List<Component> list, bool firstOnly)
		{
			if (!includeInactive && !go.activeInHierarchy) return false;
			for (int i = 0; i < go.m_Components.Count; i++)
				if (type.IsInstanceOfType(go.m_Components[i]))
				{
					list.Add(go.m_Components[i]);
					if (firstOnly) return true;
				}
			List<Transform> children = go.m_Transform.m_Children;
			for (int i = 0; i < children.Count; i++)
				if (Collect(children[i].m_GameObject, type, includeInactive, list, firstOnly) && firstOnly) return true;
			return false;
		}

		static T[] Cast<T>(List<Component> list)
		{
			T[] result = new T[list.Count];
			for (int i = 0; i < result.Length; i++) result[i] = (T)(object)list[i];
			return result;
		}

		// ---- messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!EngineLoop.SendMessageTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- finding ----
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			string[] parts = name.Split('/');
			bool rooted = name.StartsWith("/");
			List<string> path = new List<string>();
			foreach (string p in parts) if (p.Length > 0) path.Add(p);
			if (path.Count == 0) return null;
			foreach (GameObject go in EngineLoop.SceneObjects())
			{
				if (!go.activeInHierarchy || go.name != path[path.Count - 1]) continue;
				Transform t = go.m_Transform;
				bool ok = true;
				for (int i = path.Count - 2; i >= 0; i--)
				{
					t = t.m_Parent;
					if ((object)t == null || t.m_GameObject.name != path[i]) { ok = false; break; }
				}
				if (ok && rooted && (object)t.m_Parent != null) ok = false;
				if (ok) return go;
			}
			return null;
		}

	}
}
