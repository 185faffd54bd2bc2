// Stand-in for emotitron's NetworkSyncTransform (emotitron.NST): syncs its object's transform through its network adapter (na) and, when it starts, calls OnNstStart on its object's INstStart components.
using UnityEngine;

namespace emotitron.NST
{
	public class NetworkSyncTransform : MonoBehaviour
	{
		[HideInInspector] public NSTNetAdapter na;

		void Awake()
		{
			na = GetComponent<NSTNetAdapter>();
			if (na == null)
				na = gameObject.AddComponent<NSTNetAdapter>();
		}

		void Start()
		{
			foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
			{
				INstStart callback = behaviour as INstStart;
				if (callback != null)
					callback.OnNstStart();
			}
		}
	}
}
