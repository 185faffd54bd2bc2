using UnityEngine;

// The game's log helper: one short call for a line in the log.
public static class S
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }
}
