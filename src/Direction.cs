// Which way a held puppet's scale changes.
public enum Direction
{
	INCREASE,
	DECREASE
}
