/*
 * On the host, sends a keep-alive message to all connections every ten seconds and tells the host
 * to start waiting for replies.
 */
using UnityEngine;
using UnityEngine.Networking;

public class scr_hostLifePings : MonoBehaviour
{
    private const float PING_INTERVAL = 10f;

    private scr_multiplayerHost host;
    private float pingTime;
    private bool isFocused = true;

    void Start()
    {
        host = FindObjectOfType<scr_multiplayerHost>();

        scr_gameDashboardDetection dashboardDetection = FindObjectOfType<scr_gameDashboardDetection>();
        dashboardDetection.OnFocus += OnFocusChanged;
    }

    private void Update()
    {
        // The timer pauses while the connection list has fewer than two entries or the game lacks
        // focus.
        if (NetworkServer.connections.Count < 2) return;
        if (!isFocused) return;

        pingTime += Time.deltaTime;

        if(pingTime >= PING_INTERVAL)
        {
            NetworkServer.SendToAll((short)MessageID.STAY_ALIVE_PING, new MsgEmpty());
            host.StartWaitingForAlive();
            pingTime = 0;
        }
    }

    private void OnFocusChanged(bool haveFocus)
    {
        if(haveFocus && !isFocused)
        {
            // Pushes the timer past the interval so the next Update sends a ping as soon as focus
            // returns.
            pingTime = int.MaxValue;
        }

        isFocused = haveFocus;
    }
}
