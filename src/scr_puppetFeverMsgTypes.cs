global using MsgTypes = scr_puppetFeverMsgTypes.MsgTypes;

// The game's network message ids (UNet user range). The host names them here; the companion app's
// scr_multiplayerClient registers and sends the same numbers: 1xxx game, 2xxx lobby, 3xxx word, 4xxx acting,
// 5xxx time out, 6xxx switch turns, 7xxx intermission, 8xxx victory, 12xxx time attack.
public static class scr_puppetFeverMsgTypes
{
	public enum MsgTypes : short
	{
		GameSettings = 1005,
		ChangeBackground = 1015,
		CLIENT_DISCONNECT = 1040,
		ALIVE_RESPONSE = 1050,

		LOBBY_START_GAME_MOB = 2035,
		LOBBY_CHANGE_MASK = 2045,
		LOBBY_START_GAME = 2050,

		WORD_SHOW_SCREEN_CLIENT = 3010,

		ACT_DONE = 4060,

		TIME_OUT_SHOW_SCREEN = 5020,

		SWITCH_SHOW_TRANSITION_MOB = 6025,

		INTERMISSION_SHOW_SCREEN_CLIENT = 7015,

		PUPPET_FEVER_VICTORY = 8015,

		HANGMAN_ACT_DONE = 12005,
		HANGMAN_UPDATE_WORD = 12010,
		HANGMAN_CLIENT_SKIPPED = 12035
	}
}
