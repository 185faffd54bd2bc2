// Stand-in for Unity's AudioClip: a sound asset with no samples; a placeholder clip lasts one second, so what plays it finishes.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>
		/// Always one second here; Unity reports the clip's real duration.
		/// </summary>
		public float length { get { return 1f; } }
	}
}
