// The way a panel group opens, set in the inspector (scr_panelGroup keeps it, nothing reads it yet).
public enum ExpandDirection
{
}
