//The game modes, saved as "PuppetFever-mode" by the menu panels.
public enum GameModes
{
	PUPPET_FEVER,
	HANGMAN,
	STUDIO
}
