using UnityEngine;

public class scr_logError : MonoBehaviour {
    public string output = string.Empty;
    public string stack = string.Empty;
    private bool handling;

    void OnEnable()
    {
        // The threaded event may call HandleLog off the main thread; each message overwrites
        // output and stack, keeping only the latest.
        Application.logMessageReceivedThreaded += HandleLog;
    }

    void OnDisable()
    {
        Application.logMessageReceivedThreaded -= HandleLog;
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        // The handler's own logs come back to it: they are not handled again.
        if (handling) return;
        handling = true;
        output = logString;
        stack = stackTrace;

        Debug.Log(stack);
        Debug.Log(output);
        handling = false;
    }
}
