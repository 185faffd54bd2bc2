using System.Collections.Generic;
using Cyrobex.Multiplayer;
using UnityEngine;
using UnityEngine.Networking;

//The bots' minds on the host. While a word is acted they call out guesses about the puppets on the stage
//(from the AI guesses, Resources/AI/AiGuesses-<language>), about the category once it has been revealed, and at last
//the right word. The companion app shows each guess in a speech bubble.
public class scr_aiBrain : MonoBehaviour
{
	/// <summary>
	/// The message id of a bot's guess. The companion app must listen on the same id.
	/// </summary>
	private const short MSG_BOT_GUESS = 11005;

	/// <summary>
	/// Seconds between two guesses, drawn again after each guess.
	/// </summary>
	public float minGuessInterval = 5f;
	public float maxGuessInterval = 10f;

	//Part of the word's time after which a bot may call the right word. In a match of bots only they may from the category on.
	public float rightGuessFrom = 0.6f;
	/// <summary>
	/// The chance, per guess, that a bot calls the right word once it may.
	/// </summary>
	public float rightGuessChance = 0.3f;

	private scr_multiplayer multiplayer;
	private scr_audiencePlayer[] bots;
	private AiGuesses aiGuesses;
	private List<int> usedGuesses = new List<int>();

	private bool botsOnly;
	private bool isActing;
	private bool isJudging;
	private bool categoryRevealed;
	private bool guessedRight;
	private float actTime;
	private float nextGuessTime;

	public void Initialize(scr_multiplayer theMultiplayer, scr_audiencePlayer[] botPlayers, bool onlyBots)
	{
		multiplayer = theMultiplayer;
		bots = botPlayers;
		botsOnly = onlyBots;
		isActing = false;

		// With no bots, no guesses are loaded and no event is hooked. isActing then stays false
		// and Update does nothing.
		if (bots.Length == 0)
			return;

		// The guesses are loaded in the language current at setup.
		aiGuesses = Resources.Load<AiGuesses>("AI/AiGuesses-" + I2.Loc.LocalizationManager.CurrentLanguage);

		multiplayer.onSwitchState += OnSwitchState;
		multiplayer.onCategoryRevealed += OnCategoryRevealed;
		multiplayer.onHandingOutScoreStart += OnHandingOutScoreStart;
		multiplayer.onHandingOutScoreAborted += OnHandingOutScoreAborted;
	}

	void OnSwitchState(scr_multiplayer.MultiplayerStates state)
	{
		isActing = state == scr_multiplayer.MultiplayerStates.ACTING;

		if (isActing)
		{
			// Each new word starts with a fresh set of guesses and a fresh timer.
			usedGuesses.Clear();
			isJudging = false;
			categoryRevealed = false;
			guessedRight = false;
			actTime = 0f;
			nextGuessTime = Random.Range(minGuessInterval, maxGuessInterval);
		}
	}

	void OnCategoryRevealed()
	{
		categoryRevealed = true;
	}

	void OnHandingOutScoreStart(scr_controller controller)
	{
		isJudging = true;
	}

	void OnHandingOutScoreAborted()
	{
		isJudging = false;
	}

	void Update()
	{
		// Guessing pauses while a score is handed out, and it stops after the right word until the
		// next word.
		if (!isActing || isJudging || guessedRight || multiplayer.IsExitPromptActive())
			return;

		int[] puppets = GetPuppetsOnStage();
		// The clock only runs while puppets are on the stage, so an empty stage holds it.
		if (puppets.Length == 0)
			return;

		actTime += Time.deltaTime;
		if (actTime < nextGuessTime)
			return;

		// The next guess is timed from actTime. For example, at actTime 7 with a range of 5 to 10
		// it comes between 12 and 17.
		nextGuessTime = actTime + Random.Range(minGuessInterval, maxGuessInterval);

		scr_audiencePlayer bot = PickBot();
		if (bot == null)
			return;

		if (MayGuessRight() && Random.value < rightGuessChance)
		{
			guessedRight = true;
			// A right guess sends guess id 0 with the correct flag set.
			SendGuess(bot, 0, true);
			return;
		}

		GuessData guess = PickWrongGuess(puppets);
		if (guess != null)
		{
			usedGuesses.Add(guess.GetID());
			SendGuess(bot, guess.GetID(), false);
		}
	}

	bool MayGuessRight()
	{
		if (!categoryRevealed)
			return false;

		// For example, with wordDuration 60 and rightGuessFrom 0.6, a bot may call the right word
		// from 36 seconds of acted time on.
		return botsOnly || actTime >= multiplayer.wordDuration * rightGuessFrom;
	}

	scr_audiencePlayer PickBot()
	{
		List<scr_audiencePlayer> guessers = new List<scr_audiencePlayer>();
		for (int i = 0; i < bots.Length; i++)
		{
			if (bots[i].HaveJoined() && !bots[i].IsPuppetMaster())
				guessers.Add(bots[i]);
		}

		if (guessers.Count == 0)
			return null;

		// The integer Random.Range excludes its upper bound, so every joined guesser can be
		// picked.
		return guessers[Random.Range(0, guessers.Count)];
	}

	GuessData PickWrongGuess(int[] puppets)
	{
		string word = multiplayer.GetCurrentWords()[0];
		int[] used = usedGuesses.ToArray();
		GuessData[] guesses = null;

		//The guesses of a category come after the generic ones: category n is entry n + 1 of the category indexes.
		int category = multiplayer.GetCurrentCategoryID();
		// When the category has no entry, or no guess is left for it, the generic guesses are
		// used.
		if (categoryRevealed && category >= 0 && category + 1 < aiGuesses.categoryIndexes.Count)
			guesses = aiGuesses.GetCategoryGuess(puppets, used, category, word);

		if (guesses == null || guesses.Length == 0)
			guesses = aiGuesses.GetGenericGuesses(puppets, used, word);

		// With no unused guess left the bot stays silent this time, but the timer has already
		// moved on.
		if (guesses.Length == 0)
			return null;

		return guesses[Random.Range(0, guesses.Length)];
	}

	int[] GetPuppetsOnStage()
	{
		List<int> ids = new List<int>();
		scr_puppetGroup[] groups = scr_inventory.Instance.GetActivePuppets();

		for (int i = 0; i < groups.Length; i++)
		{
			scr_puppet[] puppets = groups[i].GetPuppetsInGroup();
			for (int j = 0; j < puppets.Length; j++)
				ids.Add(puppets[j].GetID());
		}

		return ids.ToArray();
	}

	void SendGuess(scr_audiencePlayer bot, int guessID, bool correct)
	{
		// Offline, guesses are still drawn and marked used, but nobody sees them.
		if (!multiplayer.isNetwork)
			return;

		MsgBotGuess msg = new MsgBotGuess();
		// The seat index goes out as a byte and the guess id as a ushort, so larger values are
		// truncated.
		msg.playerIndex = (byte)bot.index;
		msg.guessIndex = (ushort)guessID;
		msg.guessCorrect = correct;

		NetworkServer.SendToAll(MSG_BOT_GUESS, msg);
	}

	void OnDestroy()
	{
		if (multiplayer != null)
		{
			multiplayer.onSwitchState -= OnSwitchState;
			multiplayer.onCategoryRevealed -= OnCategoryRevealed;
			multiplayer.onHandingOutScoreStart -= OnHandingOutScoreStart;
			multiplayer.onHandingOutScoreAborted -= OnHandingOutScoreAborted;
		}
	}
}
