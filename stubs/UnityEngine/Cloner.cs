// Stand-in for Unity's object copying behind Instantiate: deep copy of a GameObject hierarchy with its components' field values, references into the copy re-pointed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static readonly Assembly s_Engine = typeof(Object).Assembly;

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject;
			if ((object)source == null && original is Component) source = ((Component)original).m_GameObject;
			if ((object)source == null) return CloneLoose(original);

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy;
			EngineLoop.s_Suspend++;
			try
			{
				copy = CopyStructure(source, null, map);
				copy.m_Name = source.name + "(Clone)";
				List<KeyValuePair<object, object>> pairs = new List<KeyValuePair<object, object>>(map);
				foreach (KeyValuePair<object, object> p in pairs)
				{
					Component src = p.Key as Component;
					if ((object)src != null && !(src is Transform)) CopyFields(src, p.Value, map);
				}
				Transform t = copy.m_Transform;
				Transform st = source.m_Transform;
				if ((object)parent != null) t.SetParent(parent, false);
				if (position.HasValue)
				{
					t.position = position.Value;
					t.rotation = rotation.Value;
				}
				else if ((object)parent == null || worldPositionStays)
				{
					t.position = st.position;
					t.rotation = st.rotation;
				}
			}
			finally
			{
				EngineLoop.s_Suspend--;
			}
			EngineLoop.RefreshActivation(copy);
			return original is GameObject ? copy : (Object)map[original];
		}

		static GameObject CopyStructure(GameObject src, Transform parentCopy, Dictionary<object, object> map)
		{
			GameObject g = new GameObject(src.name, false, src.m_Transform is RectTransform ? new Type[] { typeof(RectTransform) } : null);
			g.m_ActiveSelf = src.m_ActiveSelf;
			g.tag = src.tag;
			g.layer = src.layer;
			map[src] = g;
			Transform st = src.m_Transform, gt = g.m_Transform;
			map[st] = gt;
			gt.m_LocalPosition = st.m_LocalPosition;
			gt.m_LocalRotation = st.m_LocalRotation;
			gt.m_LocalScale = st.m_LocalScale;
			RectTransform sr = st as RectTransform, gr = gt as RectTransform;
			if ((object)sr != null)
			{
				gr.m_AnchorMin = sr.m_AnchorMin;
				gr.m_AnchorMax = sr.m_AnchorMax;
				gr.m_SizeDelta = sr.m_SizeDelta;
				gr.m_Pivot = sr.m_Pivot;
			}
			if ((object)parentCopy != null)
			{
				gt.m_Parent = parentCopy;
				parentCopy.m_Children.Add(gt);
			}
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component cc = (Component)EngineLoop.CreateComponentInstance(c.GetType());
				cc.m_GameObject = g;
				Behaviour b = c as Behaviour;
				if ((object)b != null) ((Behaviour)cc).m_Enabled = b.m_Enabled;
				g.m_Components.Add(cc);
				EngineLoop.RegisterComponent(cc);
				map[c] = cc;
			}
			foreach (Transform child in src.m_Transform.m_Children)
				if (!child.m_Destroyed) CopyStructure(child.m_GameObject, gt, map);
			return g;
		}

		// Fields of the core classes (identity, hierarchy, life cycle) are never copied.
		static bool IsCoreType(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(object);
		}

		// Unity copies what it serializes: public or [SerializeField] fields of serializable types. Engine stand-ins keep all their state.
		static bool IsCopied(FieldInfo f)
		{
			if (f.IsLiteral || f.IsStatic) return false;
			if (f.DeclaringType.Assembly == s_Engine) return true;
			if (f.IsInitOnly || f.IsNotSerialized) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return IsSerializableType(f.FieldType, 0);
		}

		static bool IsSerializableType(Type t, int depth)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && depth == 0 && IsSerializableType(t.GetElementType(), depth + 1);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return depth == 0 && IsSerializableType(t.GetGenericArguments()[0], depth + 1);
			if (t.Assembly == s_Engine) return true;
			if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && !IsCoreType(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsCopied(f)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
				}
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			// A null stays null, whereas Unity's serializer, which has no null for fields of
			// custom serializable classes, gives the copy a new instance.
			if (v == null) return null;
			object mapped;
			// Objects already copied come back from the map, so a plain object shared by two
			// fields stays shared in the copy; Unity's serializer gives each field its own copy.
			if (map.TryGetValue(v, out mapped)) return mapped;
			if (v is Object || v is string || v is Delegate) return v;
			Type t = v.GetType();
			if (t.IsValueType) return v;
			if (depth > 8) return v;
			Array a = v as Array;
			if (a != null)
			{
				if (a.Rank != 1) return v;
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (object e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
				return nl;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				IDictionary nd = (IDictionary)Activator.CreateInstance(t);
				map[v] = nd;
				foreach (DictionaryEntry e in (IDictionary)v) nd[e.Key] = CopyValue(e.Value, map, depth + 1);
				return nd;
			}
			bool copyable = t.Assembly == s_Engine || (t.IsDefined(typeof(SerializableAttribute), false) && (t.Namespace == null || !t.Namespace.StartsWith("System")));
			if (!copyable) return v;
			object clone = s_MemberwiseClone.Invoke(v, null);
			map[v] = clone;
			// Every instance field of a nested class is copied here, private ones too, whereas
			// Unity copies only the fields it would serialize.
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(clone, CopyValue(f.GetValue(v), map, depth + 1));
			return clone;
		}

		// A copy of an object that is not part of a GameObject (ScriptableObject, material, texture ...).
		static Object CloneLoose(Object original)
		{
			Object copy = (Object)s_MemberwiseClone.Invoke(original, null);
			copy.m_InstanceID = new Object().m_InstanceID;
			copy.m_Destroyed = false;
			copy.m_DestroyQueued = false;
			copy.m_Name = original.name + "(Clone)";
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			map[original] = copy;
			// Every writable field is copied, private ones too, and read-only fields keep the
			// references from the memberwise clone; Unity copies only a ScriptableObject's
			// serialized fields.
			for (Type t = original.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(copy, CopyValue(f.GetValue(original), map, 0));
			return copy;
		}
	}
}
