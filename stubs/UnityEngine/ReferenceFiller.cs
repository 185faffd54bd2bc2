// Stand-in for Unity's scene and prefab files: fills the inspector references (public or [SerializeField] fields of a Component, GameObject or engine asset type) still unset on the game's components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class ReferenceFiller
	{
		const int MaxRounds = 8;
		static readonly Assembly s_Engine = typeof(Object).Assembly;

		// roots: the hierarchy to fill; inPrefab: a loaded prefab (game components come as children of the prefab, never from the scene).
		internal static void Fill(List<GameObject> roots, bool inPrefab)
		{
			HashSet<Component> done = new HashSet<Component>();
			for (int round = 0; round < MaxRounds; round++)
			{
				List<Component> todo = new List<Component>();
				foreach (GameObject root in roots)
					foreach (Component c in root.GetComponentsInChildren<Component>(true))
						if (c.GetType().Assembly != s_Engine && !done.Contains(c)) todo.Add(c);
				if (todo.Count == 0) break;
				foreach (Component c in todo)
				{
					done.Add(c);
					if (Object.IsAlive(c)) FillComponent(c, roots, inPrefab);
				}
			}
		}

		static void FillComponent(Component holder, List<GameObject> roots, bool inPrefab)
		{
			for (Type t = holder.GetType(); t != null && t.Assembly != s_Engine; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					Type ft = f.FieldType;
					if (f.GetValue(holder) != null) continue;
					if (ft.Assembly == s_Engine && typeof(Object).IsAssignableFrom(ft) && ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft))
					{
						// an engine asset (mixer snapshot, clip, material, sprite ...): a blank placeholder
						if (!ft.IsAbstract && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
							f.SetValue(holder, Activator.CreateInstance(ft, true));
						continue;
					}
					if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft)) continue;
					Object value = MakeValue(holder, f.Name, ft, roots, inPrefab);
					if ((object)value != null) f.SetValue(holder, value);
				}
		}

		static Object MakeValue(Component holder, string fieldName, Type ft, List<GameObject> roots, bool inPrefab)
		{
			if (ft == typeof(GameObject)) return Child(holder, fieldName);
			if (ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour)) return null;
			if (ft.Assembly == s_Engine)
			{
				if (ft == typeof(Transform)) return Child(holder, fieldName).transform;
				Type concrete = Concrete(ft);
				if (concrete == null) return null;
				GameObject go = Child(holder, fieldName);
				return go.AddComponent(concrete);
			}
			// the game's own type: the instance the scene already has, else a new one
			Component existing = FindExisting(ft, roots, inPrefab);
			if ((object)existing != null) return existing;
			if (ft.IsAbstract || ft.IsInterface) return null;
			GameObject carrier;
			if (inPrefab) carrier = Child(holder, fieldName);
			else
			{
				carrier = new GameObject(fieldName);
				roots.Add(carrier);
			}
			return carrier.AddComponent(ft);
		}

		static Component FindExisting(Type ft, List<GameObject> roots, bool inPrefab)
		{
			foreach (GameObject root in roots)
			{
				Component c = root.GetComponentInChildren(ft, true);
				if ((object)c != null) return c;
			}
			if (inPrefab) return null;
			List<Object> all = EngineLoop.FindObjects(ft, true, true);
			return all.Count > 0 ? (Component)all[0] : null;
		}

		static GameObject Child(Component holder, string name)
		{
			GameObject holderGo = holder.gameObject;
			GameObject go = new GameObject(name, holderGo.m_IsAsset, null);
			go.m_Transform.SetParent(holderGo.m_Transform, false);
			return go;
		}

		// An abstract engine type (Collider, Renderer ...) gets its first concrete subclass by name.
		static Type Concrete(Type ft)
		{
			if (!ft.IsAbstract && !ft.IsInterface) return ft;
			Type best = null;
			foreach (Type t in s_Engine.GetTypes())
				if (!t.IsAbstract && t.IsPublic && ft.IsAssignableFrom(t) && typeof(Component).IsAssignableFrom(t) && (best == null || string.CompareOrdinal(t.Name, best.Name) < 0))
					best = t;
			return best;
		}
	}
}
