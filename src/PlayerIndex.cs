/// <summary>
/// Five player slots, ONE to FIVE, with the values 0 to 4.
/// </summary>
public enum PlayerIndex
{
	ONE,
	TWO,
	THREE,
	FOUR,
	FIVE
}
