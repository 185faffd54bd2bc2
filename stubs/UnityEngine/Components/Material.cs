// Stand-in for Unity's Material: no shader runs; keeps the colours and textures set on it by property name.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private Dictionary<string, object> properties = new Dictionary<string, object>();
		internal int m_OwnerId;   // the renderer whose own copy this is (Renderer.material), else 0

		public Material() { }

		public Material(Material source)
		{
			name = source.name;
			properties = new Dictionary<string, object>(source.properties);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		// True for the properties this material holds (has been given).
		public bool HasProperty(string name) { return properties.ContainsKey(name); }

		public void SetColor(string name, Color value) { properties[name] = value; }
		public Color GetColor(string name) { object value; return properties.TryGetValue(name, out value) && value is Color ? (Color)value : Color.white; }
		public void SetTexture(string name, Texture value) { properties[name] = value; }
		public Texture GetTexture(string name) { object value; return properties.TryGetValue(name, out value) ? value as Texture : null; }
	}
}
