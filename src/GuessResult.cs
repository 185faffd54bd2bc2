/// <summary>
/// Two outcomes of a guess: CORRECT (0) or WRONG (1).
/// </summary>
public enum GuessResult
{
	CORRECT,
	WRONG
}
