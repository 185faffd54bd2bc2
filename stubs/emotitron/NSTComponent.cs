// Stand-in for emotitron's Network Sync Transform component base (emotitron.NST): a component beside its object's NetworkSyncTransform, reached through nst.
using UnityEngine;

namespace emotitron.NST
{
	public abstract class NSTComponent : MonoBehaviour
	{
		[HideInInspector] public NetworkSyncTransform nst;

		protected virtual void Awake()
		{
			nst = GetComponent<NetworkSyncTransform>();
			if (nst == null)
				nst = gameObject.AddComponent<NetworkSyncTransform>();
		}
	}
}
