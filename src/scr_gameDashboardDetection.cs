/*
 * Turns Unity's focus and pause callbacks into one focus state and acts only when it changes. On
 * losing focus, message 1030 goes to every connection and each connection's channels are flushed;
 * on regaining it, message 1035 goes out if at least two connections exist. Listeners of OnFocus
 * get the new state after every call.
 */
using UnityEngine;
using UnityEngine.Networking;

public class scr_gameDashboardDetection : MonoBehaviour
{

	// GENERAL
	private scr_multiplayerHost host;

	public event System.Action<bool> OnFocus;

	private bool isFocused = true;

	// Use this for initialization
	private void Start () {
		host = FindObjectOfType<scr_multiplayerHost>();
	}

	private void OnApplicationFocus(bool hasFocus)
	{
		DoNetworkPause(hasFocus);
	}

	private void OnApplicationPause(bool pause)
	{
		// A pause means no focus, so the flag is inverted to share one code path.
		DoNetworkPause(!pause);
	}

	private void DoNetworkPause (bool hasFocus)
	{
		if(isFocused && !hasFocus)
		{
			//just lost focus, send msg
			NetworkServer.SendToAll(1030, new MsgEmpty());
			foreach (NetworkConnection connection in NetworkServer.connections)
			{
				if(connection == null)
					continue;
				// Flushing sends each connection's buffered data immediately instead of waiting
				// for the transport's regular send.
				connection.FlushChannels();
			}
		}
		else if(!isFocused && hasFocus)
		{
			//just got back focus
			if(NetworkServer.connections.Count >= 2)
			{
				NetworkServer.SendToAll(1035, new MsgEmpty());
			}
		}
		// Stored after the checks, so repeated calls with the same value send no messages but
		// still raise OnFocus.
		isFocused = hasFocus;
		if(OnFocus != null)
			OnFocus(isFocused);
	}
}
