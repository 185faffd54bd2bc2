// The side of the stage an inventory panel hangs on.
public enum GroupOrientation
{
	LEFT,
	RIGHT
}
