// Stand-in for Unity's LayerMask: the project's layer names (Unity's built-in ones, "Puppet Plane" = 10 as the game's code assumes; other names get free user layers from 11 on first use).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }, { "Puppet Plane", 10 }
		};
		static int s_NextUserLayer = 11;

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m = new LayerMask(); m.m_Mask = intVal; return m; }

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int layer;
			if (s_Layers.TryGetValue(layerName, out layer)) return layer;
			if (s_NextUserLayer > 31) return -1;
			layer = s_NextUserLayer++;
			s_Layers[layerName] = layer;
			return layer;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer >= 0) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
