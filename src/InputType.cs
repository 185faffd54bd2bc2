//How the phone guesses in Time Attack, saved as "Puppetfever-timeAttackInput" (0 voice, 1 keyboard).
public enum InputType
{
	VOICE,
	KEYBOARD
}
