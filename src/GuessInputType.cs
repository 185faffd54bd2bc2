//How the audience guesses: the puppet master hands the word card to a guesser, or the guessers buzz with gamepads.
public enum GuessInputType
{
	NO_INPUT,
	GAMEPADS
}
