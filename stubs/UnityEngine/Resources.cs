// Stand-in for Unity's Resources: reads the data files shipped under <program folder>/Resources; a missing prefab or art asset is a blank placeholder of the asked type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		// Data: <path>.json fills a ScriptableObject (or, untyped, the class its "$type" names); any other file is a TextAsset.
		// Missing: GameObject or component types get a placeholder prefab, other engine objects (art) a new blank one, data null.
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + "|" + path;
			Object cached;
			if (s_Cache.TryGetValue(key, out cached) && Object.IsAlive(cached)) return cached;
			Object result = null;
			string file = FindFile(path);
			if (file != null) result = FromFile(file, systemTypeInstance);
			else result = Placeholder(path, systemTypeInstance);
			if ((object)result != null) s_Cache[key] = result;
			return result;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			string dir = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
			if (!Directory.Exists(dir)) return list.ToArray();
			foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
			{
				string rel = Path.GetRelativePath(Root, file);
				string resPath = Path.ChangeExtension(rel, null).Replace(Path.DirectorySeparatorChar, '/');
				T item = Load(resPath, typeof(T)) as T;
				if ((object)item != null) list.Add(item);
			}
			return list.ToArray();
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(full);
			foreach (string f in Directory.GetFiles(dir).OrderBy(x => x, StringComparer.Ordinal))
				if (Path.GetFileNameWithoutExtension(f) == name) return f;
			return null;
		}

		static Object FromFile(string file, Type type)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			bool json = string.Equals(Path.GetExtension(file), ".json", StringComparison.OrdinalIgnoreCase);
			// Unity imports a .json file under Resources only as a TextAsset, so loading it as a
			// ScriptableObject or prefab gives null there; here the JSON fills a new object of the
			// asked or named type.
			if (json && !type.IsAssignableFrom(typeof(TextAsset)) || json && type == typeof(Object))
			{
				string text = File.ReadAllText(file);
				Type target = type;
				// a prefab of one script: the class its "$type" names (or the asked one), with the fields the file gives
				if (typeof(Component).IsAssignableFrom(type))
				{
					Type named = JsonData.NamedType(text);
					Object prefab = Placeholder(name, named != null && type.IsAssignableFrom(named) ? named : type);
					if ((object)prefab != null) JsonData.Overwrite(text, prefab);
					return prefab;
				}
				if (type == typeof(Object) || type == typeof(ScriptableObject))
				{
					target = JsonData.NamedType(text);
					if (target == null) return MakeText(file, name);
				}
				if (!typeof(ScriptableObject).IsAssignableFrom(target)) return null;
				Object so = (Object)EngineLoop.CreateComponentInstance(target);
				JsonData.Overwrite(text, so);
				so.m_Name = name;
				return so;
			}
			if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
			return MakeText(file, name);
		}

		static TextAsset MakeText(string file, string name)
		{
			TextAsset t = new TextAsset();
			t.m_Bytes = File.ReadAllBytes(file);
			t.m_Name = name;
			return t;
		}

		static Object Placeholder(string path, Type type)
		{
			string name = path.Contains("/") ? path.Substring(path.LastIndexOf('/') + 1) : path;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract || type.IsInterface) return null;
				GameObject prefab = new GameObject(name, true, null);
				Object result = prefab;
				if (type != typeof(GameObject)) result = prefab.AddComponent(type);
				ReferenceFiller.Fill(new List<GameObject> { prefab }, true);
				return result;
			}
			if (type.Assembly == typeof(Object).Assembly && !type.IsAbstract && type != typeof(Object) && type != typeof(TextAsset) && type != typeof(ScriptableObject))
			{
				Object art = (Object)EngineLoop.CreateComponentInstance(type);
				art.m_Name = name;
				return art;
			}
			return null;
		}

		internal static void ClearCache() { s_Cache.Clear(); }
	}
}
