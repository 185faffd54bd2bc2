//The kinds of turn in the turn order of a game of Puppet Fever.
public enum TurnTypes
{
	PLAYER_ONE,
	PLAYER_TWO,
	PLAYER_THREE,
	PLAYER_FOUR,
	INTERMISSION,
	END
}
