// A controller hand. A flag set: LEFT | RIGHT stands for both hands.
[System.Flags]
public enum Hand
{
	NONE = 0,
	LEFT = 1,
	RIGHT = 2
}
