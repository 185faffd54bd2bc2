// The headset the game runs on (PuppetFeverVR.vrType); scr_hideBasedOnVR shows objects for one of them.
public enum VrType
{
    NONE,
    OCULUS
}
