/*
 * Runs a hangman act as a multiplayer state. A shared act clock drives the light frame and ends
 * the act, while a per-word clock times each solve. A word ends through a client solve message,
 * the correct button (voice input only), or a skip from the reroll button or a client. Update then
 * waits SWITCH_STATE_DELAY seconds before CheckTransitions moves on to the next word. Enter resets
 * only the per-word flags, so points, counts, timing stats and actTimer carry over across Enter
 * calls. When actTimer reaches wordDuration, whether by time or by a skip penalty, the score is
 * broadcast on the network and the victory state is chosen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class scr_mp_state_hangman : scr_multiplayerState
{
	/// <summary>
	/// Snapshot of the act's scoring, filled by GetHangmanScoring.
	/// </summary>
	public struct HangmanScore
	{
		public int score;

		public float avgTime;

		public float fastestTime;

		public float slowestTime;

		public string fastestWord;

		public string slowestWord;
	}

	public const float SKIP_TIME_PENALTY = 30f;

	private const float CORRECT_BUTTON_DELAY = 1f;

	private const float SWITCH_STATE_DELAY = 3f;

	private scr_lightFrameMobile lightFrame;

	private scr_hangmanCurrentGuessUI hangmanGuessUI;

	private scr_hangmanUiVR hangmanUI;

	private GameObject rerollGameobject;

	private scr_button rerollButton;

	private GameObject correctGameobject;

	private scr_button correctButton;

	private scr_timePenaltyPromptCanvas timePenalty;

	/// <summary>
	/// Time spent in the act across all words plus any skip penalties; it is compared with
	/// multiplayer.wordDuration.
	/// </summary>
	private float actTimer;

	/// <summary>
	/// Time on the current word, reset in Enter and recorded into times on each solve.
	/// </summary>
	private float wordTimer;

	private float switchDelay;

	private bool wordSolved;

	private bool wordSkipped;

	private bool timeIsOut;

	private bool activatedCorrectButton;

	private bool readyToSwitch;

	private int points;

	private int wordsCompleted;

	private int goldWordsCompleted;

	private string currentWord;

	private float fastestWordTime;

	private string fastestWord;

	/// <summary>
	/// Starts at 0, so the first solve always sets it. fastestWordTime instead starts at
	/// float.MaxValue and stays there if nothing is solved.
	/// </summary>
	private float slowestWordTime;

	private string slowestWord;

	private List<float> times;

	public scr_mp_state_hangman(scr_multiplayer theMultiplayer, int stateID)
		: base(theMultiplayer, stateID)
	{
		skipStartScale = Vector3.zero;
		currentWord = string.Empty;
		fastestWordTime = float.MaxValue;
		fastestWord = string.Empty;
		slowestWord = string.Empty;
		times = new List<float>();
		lightFrame = Object.FindObjectOfType<scr_lightFrameMobile>();
		lightFrame.transform.eulerAngles = new Vector3(0f, 0f, 0f);
		ParticleSystem[] confettiCannons = new ParticleSystem[2]
		{
			GameObject.Find("ConfettiCannon-01").GetComponent<ParticleSystem>(),
			GameObject.Find("ConfettiCannon-02").GetComponent<ParticleSystem>()
		};
		// The UI and the reroll and correct buttons exist only in hangman mode. The correct button
		// exists only for voice input, which is why its show and hide check for null.
		if (theMultiplayer.IsHangman())
		{
			scr_hangmanUiVR hangmanUIPrefab = Resources.Load<scr_hangmanUiVR>("Puppet Master Hangman UI");
			hangmanUI = Object.Instantiate(hangmanUIPrefab, new Vector3(0f, -1.1f, 4f), Quaternion.identity);
			hangmanUI.SetCorrectParticles(confettiCannons);
			timePenalty = Resources.Load<scr_timePenaltyPromptCanvas>("Time Penalty (world)");
			GameObject rerollPrefab = Resources.Load<GameObject>("Hangman-Reroll");
			rerollGameobject = Object.Instantiate(rerollPrefab, new Vector3(0f, 0.05f, 4.005f), Quaternion.Euler(-30f, -180f, 0f));
			// Captured before hiding, so ShowRerollButton can scale back to the prefab's size.
			skipStartScale = rerollGameobject.transform.localScale;
			rerollButton = rerollGameobject.GetComponentInChildren<scr_button>();
			rerollButton.onPressed += OnRerollPressed;
			HideRerollButton();
			if (multiplayer.GetHangmanInputType() == InputType.VOICE)
			{
				GameObject correctButtonPrefab = Resources.Load<GameObject>("HangmanCorrectButton");
				correctGameobject = Object.Instantiate(correctButtonPrefab, new Vector3(0f, -1.37f, 4.2f), Quaternion.Euler(30f, 180f, 0f));
				correctButton = correctGameobject.GetComponentInChildren<scr_button>();
				correctButton.onPressed += OnCorrectButtonPressed;
				HideCorrectButton();
			}
		}
	}

	public override void Enter()
	{
		base.Enter();
		multiplayer.EnableHudButtons();
		wordSolved = false;
		wordSkipped = false;
		activatedCorrectButton = false;
		readyToSwitch = false;
		multiplayer.EnableInventory();
		wordTimer = 0f;
		switchDelay = 0f;
		ShowRerollButton();
		// Only the first of the current words is used.
		currentWord = multiplayer.GetCurrentWords()[0];
		// In voice mode no word tiles are built.
		if (!multiplayer.HangmanInputIsVoice())
		{
			hangmanUI.CreateWord(currentWord);
		}
	}

	public override void Update()
	{
		base.Update();
		// After a solve or skip the clocks are frozen; the early return skips the timers and the
		// time-out check for the whole switch wait.
		if (wordSolved || wordSkipped)
		{
			switchDelay += Time.deltaTime;
			// readyToSwitch makes the puppet clear and the broadcast happen once, on the first
			// frame that switchDelay reaches 3 seconds.
			if (!readyToSwitch && switchDelay >= SWITCH_STATE_DELAY)
			{
				readyToSwitch = true;
				multiplayer.ClearAllPuppets(true);
				if (multiplayer.isNetwork)
				{
					NetworkServer.SendToAll(12015, new MsgEmpty());
				}
			}
			return;
		}
		actTimer += Time.deltaTime;
		wordTimer += Time.deltaTime;
		// Example: 45 s into a 90 s act gives 0.5; skip penalties can push it past 1.
		float actProgress = actTimer / multiplayer.wordDuration;
		lightFrame.UpdateLights(actProgress);
		// Shown once per word, 1 s after the word starts; ShowCorrectButton does nothing outside
		// voice mode.
		if (!activatedCorrectButton && wordTimer >= CORRECT_BUTTON_DELAY)
		{
			ShowCorrectButton();
			activatedCorrectButton = true;
		}
		// timeIsOut latches, so the score is sent once.
		if (!timeIsOut && actTimer >= multiplayer.wordDuration)
		{
			timeIsOut = true;
			if (multiplayer.isNetwork)
			{
				MsgHangmanScore msgHangmanScore = new MsgHangmanScore
				{
					score = (byte)points,
					avgTime = GetAverageTime(),
					fastestTime = fastestWordTime,
					slowestTime = slowestWordTime,
					fastWord = fastestWord,
					slowWord = slowestWord
				};
				NetworkServer.SendToAll(12020, msgHangmanScore);
			}
		}
	}

	public override int CheckTransitions()
	{
		// Time-out is checked first, so it wins over a pending word switch.
		if (timeIsOut)
		{
			return (int)scr_multiplayer.MultiplayerStates.HANGMAN_VICTORY;
		}
		if (readyToSwitch)
		{
			return (int)scr_multiplayer.MultiplayerStates.HANGMAN_WORD;
		}
		return base.CheckTransitions();
	}

	public override void Exit()
	{
		if (hangmanUI != null)
		{
			hangmanUI.ClearWordTiles();
		}
		HideRerollButton();
		HideCorrectButton();
		multiplayer.SetDefaultBackground();
		multiplayer.DisableInventory(false);
		multiplayer.DisableHudButtons();
		base.Exit();
	}

	public void OnClientSolvedWord(NetworkMessage msg)
	{
		// In voice mode solves come only from the correct button, and a word that has already
		// ended can't score twice.
		if (multiplayer.HangmanInputIsVoice() || wordSkipped || wordSolved)
		{
			return;
		}
		wordSolved = true;
		multiplayer.ClearAllPuppets(true);
		hangmanUI.StartCorrectAnimation(currentWord);
		// Difficulty 2 and up scores 3 points and counts as gold; anything lower scores 1. For
		// example, two normal words and one gold word give 5 points.
		if (multiplayer.GetCurrentWordDifficulty() >= 2)
		{
			points += 3;
			goldWordsCompleted++;
		}
		else
		{
			points++;
			wordsCompleted++;
		}
		// The fastest and slowest records store the word's first synonym alongside the time.
		if (wordTimer < fastestWordTime)
		{
			fastestWordTime = wordTimer;
			fastestWord = multiplayer.GetCurrentWord().GetFirstSynonym();
		}
		if (wordTimer > slowestWordTime)
		{
			slowestWordTime = wordTimer;
			slowestWord = multiplayer.GetCurrentWord().GetFirstSynonym();
		}
		times.Add(wordTimer);
	}

	public void OnClientUpdateWord(NetworkMessage msg)
	{
		if (!wordSolved && hangmanUI != null)
		{
			MsgHangmanGuess msgHangmanGuess = msg.ReadMessage<MsgHangmanGuess>();
			hangmanUI.SetToPlayerGuess(msgHangmanGuess.guess);
		}
	}

	public void OnClientSkipped(NetworkMessage msg)
	{
		// A client's skip takes the same path as a local press; the null button argument is never
		// read.
		OnRerollPressed(null);
	}

	private void HideRerollButton()
	{
		rerollButton.enabled = false;
		iTween.ScaleTo(rerollGameobject, Vector3.zero, 0.3f);
	}

	private void ShowRerollButton()
	{
		rerollButton.enabled = true;
		iTween.ScaleTo(rerollGameobject, skipStartScale, 0.3f);
	}

	private void OnRerollPressed(scr_button button)
	{
		if (wordSkipped || wordSolved)
		{
			return;
		}
		wordSkipped = true;
		multiplayer.ClearAllPuppets(true);
		hangmanUI.StartSkipAnimation(currentWord);
		// Example with a 120 s act: skipping at 100 s adds 30 s, reaching 130 s, which ends the
		// act here. The return then skips the skip broadcast and the reroll hide, and Exit hides
		// the reroll button instead.
		if (multiplayer.HangmanHaveTimePenalty())
		{
			scr_timePenaltyPromptCanvas penaltyPrompt = Object.Instantiate(timePenalty, new Vector3(0f, -0.15f, 4f), Quaternion.Euler(0f, 180f, -9f));
			// The "00" format shows the penalty as 30.
			penaltyPrompt.Init(SKIP_TIME_PENALTY.ToString("00"));
			actTimer += SKIP_TIME_PENALTY;
			float actProgress = actTimer / multiplayer.wordDuration;
			lightFrame.UpdateLights(actProgress);
			if (actTimer >= multiplayer.wordDuration)
			{
				timeIsOut = true;
				if (multiplayer.isNetwork)
				{
					MsgHangmanScore msgHangmanScore = new MsgHangmanScore
					{
						score = (byte)points,
						avgTime = GetAverageTime(),
						fastestTime = fastestWordTime,
						slowestTime = slowestWordTime,
						fastWord = fastestWord,
						slowWord = slowestWord
					};
					NetworkServer.SendToAll(12020, msgHangmanScore);
				}
				return;
			}
		}
		if (multiplayer.isNetwork)
		{
			NetworkServer.SendToAll(12030, new MsgEmpty());
		}
		HideRerollButton();
	}

	private void HideCorrectButton()
	{
		// correctButton is null outside voice mode, so both the show and the hide do nothing
		// there.
		if (!(correctButton == null))
		{
			correctButton.enabled = false;
			iTween.ScaleTo(correctGameobject, Vector3.zero, 0.3f);
		}
	}

	private void ShowCorrectButton()
	{
		if (!(correctButton == null))
		{
			correctButton.enabled = true;
			// Scales to a fixed size rather than a captured one.
			iTween.ScaleTo(correctGameobject, new Vector3(0.02f, 0.02f, 0.02f), 0.3f);
		}
	}

	private void OnCorrectButtonPressed(scr_button button)
	{
		if (!wordSkipped && !wordSolved)
		{
			wordSolved = true;
			multiplayer.ClearAllPuppets(true);
			hangmanUI.StartCorrectAnimation(currentWord);
			if (multiplayer.GetCurrentWordDifficulty() >= 2)
			{
				points += 3;
				goldWordsCompleted++;
			}
			else
			{
				points++;
				wordsCompleted++;
			}
			if (wordTimer < fastestWordTime)
			{
				fastestWordTime = wordTimer;
				fastestWord = multiplayer.GetCurrentWord().GetFirstSynonym();
			}
			if (wordTimer > slowestWordTime)
			{
				slowestWordTime = wordTimer;
				slowestWord = multiplayer.GetCurrentWord().GetFirstSynonym();
			}
			times.Add(wordTimer);
			// Only this voice path broadcasts the solve; the client-message path does not
			// rebroadcast.
			if (multiplayer.isNetwork)
			{
				NetworkServer.SendToAll(12025, new MsgEmpty());
			}
		}
	}

	public int GetPoints()
	{
		return points;
	}

	public int GetWordsCompleted()
	{
		return wordsCompleted;
	}

	public int GetGoldWordsCompleted()
	{
		return goldWordsCompleted;
	}

	public bool DidSkipLastWord()
	{
		return wordSkipped;
	}

	/// <summary>
	/// Mean of the recorded solve times, or 0 when nothing was solved; for example, 10 s and 20 s
	/// give 15 s.
	/// </summary>
	public float GetAverageTime()
	{
		float totalTime = 0f;
		for (int i = 0; i < times.Count; i++)
		{
			totalTime += times[i];
		}
		if (times.Count == 0)
		{
			return 0f;
		}
		return totalTime / times.Count;
	}

	public HangmanScore GetHangmanScoring()
	{
		// Uses the same values the time-out broadcast sends, except that score stays a full int
		// here.
		HangmanScore result = default(HangmanScore);
		result.score = points;
		result.avgTime = GetAverageTime();
		result.fastestTime = fastestWordTime;
		result.slowestTime = slowestWordTime;
		result.fastestWord = fastestWord;
		result.slowestWord = slowestWord;
		return result;
	}
}
