// Stand-in for Unity's ScriptableObject: a data object outside any scene.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public ScriptableObject() { }

		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)EngineLoop.CreateComponentInstance(type);
			so.m_Name = string.Empty;
			return so;
		}
	}
}
