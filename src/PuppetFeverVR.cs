/*
 * Holds shared VR state: a recenter flag, the VR type set at startup, a fixed device name and a
 * device check that always returns true.
 */
using UnityEngine;

public static class PuppetFeverVR
{
    public static bool haveRecentered;

    #region device
    public static string DeviceName
    {
        get
        {
            return "Oculus Quest";
        }
    }

    public static bool isOculus
    {
        get
        {
            return true;
        }
    }
    
    public static VrType vrType = VrType.NONE;
    #endregion
}
