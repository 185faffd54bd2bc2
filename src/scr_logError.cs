using UnityEngine;

public class scr_logError : MonoBehaviour {
    public string output = string.Empty;
    public string stack = string.Empty;

    void OnEnable()
    {
        Application.logMessageReceivedThreaded += HandleLog;
    }

    void OnDisable()
    {
        Application.logMessageReceivedThreaded -= HandleLog;
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        output = logString;
        stack = stackTrace;

        Debug.Log(stack);
        Debug.Log(output);
    }
}
