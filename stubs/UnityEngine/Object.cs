// Stand-in for Unity's Object: names, instance ids, destroyed-equals-null semantics, Destroy, Instantiate (deep copy), FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Instance ids count down from -1, one for each object created. Destruction, copying and
	/// finding are handed on to EngineLoop and Cloner.
	/// </summary>
	public class Object
	{
		static int s_nextId = 0;
		internal int m_InstanceID;
		internal string m_Name;
		internal bool m_Destroyed;
		internal bool m_DestroyQueued;

		public Object()
		{
			m_InstanceID = --s_nextId;
		}

		public virtual string name
		{
			get { return m_Name ?? string.Empty; }
			set { m_Name = value; }
		}

		public int GetInstanceID() { return m_InstanceID; }

		internal static bool IsAlive(Object o) { return (object)o != null && !o.m_Destroyed; }

		public static implicit operator bool(Object exists) { return IsAlive(exists); }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null, yNull = (object)y == null;
			if (xNull && yNull) return true;
			if (yNull) return x.m_Destroyed;
			if (xNull) return y.m_Destroyed;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null && !(other is Object)) return false;
			return this == o;
		}
		public override int GetHashCode() { return m_InstanceID; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// ---- destruction ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj)) return;
			EngineLoop.QueueDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }
		/// <summary>
		/// allowDestroyingAssets is ignored here; Unity refuses to destroy an asset unless it is
		/// true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { EngineLoop.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			if (!IsAlive(target)) return;
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).gameObject;
			if ((object)go == null) return;
			if ((object)go.transform.parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.m_DontDestroy = true;
		}

		// ---- copies ----
		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, null, null); }
		public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, null, null); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Clone(original, parent, instantiateInWorldSpace, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, true, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Clone(original, parent, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Clone(original, parent, worldPositionStays, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, null, true, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, true, position, rotation); }

		// ---- finding ----
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T FindObjectOfType<T>(bool includeInactive) where T : Object { return (T)FindObjectOfType(typeof(T), includeInactive); }
		public static Object FindObjectOfType(Type type) { return FindObjectOfType(type, false); }
		public static Object FindObjectOfType(Type type, bool includeInactive)
		{
			List<Object> found = EngineLoop.FindObjects(type, includeInactive, true);
			return found.Count > 0 ? found[0] : null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }
		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
		{
			List<Object> found = EngineLoop.FindObjects(typeof(T), includeInactive, false);
			T[] result = new T[found.Count];
			for (int i = 0; i < result.Length; i++) result[i] = (T)found[i];
			return result;
		}
		public static Object[] FindObjectsOfType(Type type) { return EngineLoop.FindObjects(type, false, false).ToArray(); }
		public static Object[] FindObjectsOfType(Type type, bool includeInactive) { return EngineLoop.FindObjects(type, includeInactive, false).ToArray(); }
	}
}
