// Stand-in for Unity's Scene: the loaded scene's name, build index and root objects.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal int m_Index;
		internal string m_Name;

		internal Scene(int index, string name) { m_Index = index; m_Name = name; }

		public string name { get { return m_Name ?? string.Empty; } }
		public int buildIndex { get { return m_Index; } }
		public bool isLoaded { get { return m_Name != null && SceneManager.GetActiveScene() == this; } }

		// The root objects of the scene (not those kept by DontDestroyOnLoad).
		public GameObject[] GetRootGameObjects()
		{
			List<GameObject> roots = new List<GameObject>();
			if (!isLoaded) return roots.ToArray();
			foreach (GameObject go in EngineLoop.SceneObjects())
				if ((object)go.m_Transform.m_Parent == null && !go.m_DontDestroy) roots.Add(go);
			return roots.ToArray();
		}

		public static bool operator ==(Scene a, Scene b) { return a.m_Index == b.m_Index && a.m_Name == b.m_Name; }
		public static bool operator !=(Scene a, Scene b) { return !(a == b); }
		public override bool Equals(object other) { return other is Scene && this == (Scene)other; }
		public override int GetHashCode() { return m_Index; }
	}
}
