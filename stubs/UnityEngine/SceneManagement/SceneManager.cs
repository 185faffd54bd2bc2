// Stand-in for Unity's SceneManager: scenes come from a table the start program registers (stand-in-only RegisterScene); loading destroys what is not kept, builds the scene, fills the unset inspector references, then wakes the objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		static readonly List<string> s_Names = new List<string>();
		static readonly List<Action> s_Builders = new List<Action>();
		static Scene s_Active = new Scene(-1, string.Empty);   // before any load: the untitled scene
		static int s_Pending = -1;

		// Stand-in only: adds a scene to the table; its build index is the order of registration.
		public static void RegisterScene(string name, Action build)
		{
			int i = s_Names.IndexOf(name);
			if (i >= 0) { s_Builders[i] = build; return; }
			s_Names.Add(name);
			s_Builders.Add(build);
		}


		public static Scene GetActiveScene() { return s_Active; }

		public static void LoadScene(string sceneName)
		{
			int i = s_Names.IndexOf(sceneName);
			if (i < 0)
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return;
			}
			LoadScene(i);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			if (sceneBuildIndex < 0 || sceneBuildIndex >= s_Names.Count)
			{
				Debug.LogError("Cannot load scene: Invalid scene name (empty string) and invalid build index " + sceneBuildIndex);
				return;
			}
			// Like Unity, a load asked for during a frame happens when the frame is over.
			if (EngineLoop.InFrame) { s_Pending = sceneBuildIndex; return; }
			Load(sceneBuildIndex);
		}

		internal static void LoadPending()
		{
			if (s_Pending < 0) return;
			int i = s_Pending;
			s_Pending = -1;
			Load(i);
		}

		static void Load(int index)
		{
			EngineLoop.DestroySceneObjects();
			s_Active = new Scene(index, s_Names[index]);
			EngineLoop.s_Suspend++;
			try
			{
				try { s_Builders[index](); }
				catch (Exception e) { Debug.LogException(e); }
				List<GameObject> roots = new List<GameObject>(s_Active.GetRootGameObjects());
				ReferenceFiller.Fill(roots, false);
			}
			finally
			{
				EngineLoop.s_Suspend--;
			}
			EngineLoop.ActivateAllRoots();
		}

		internal static void ResetTable()
		{
			s_Names.Clear();
			s_Builders.Clear();
			s_Active = new Scene(-1, string.Empty);
			s_Pending = -1;
		}
	}
}
