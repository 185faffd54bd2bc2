/*
 * Runs the client side of one hangman word. Enter loads the word and, when input is by touch
 * keyboard, builds the letter tiles and an uppercase, letters-only target to compare against. Each
 * key press updates the tiles, sends the guess to the host and finishes the word on an exact
 * match. Update advances the act timer on the light frame and reveals the skip button after ten
 * seconds. Host messages can also finish the word (corrected or skipped) or set the flags that
 * CheckTransitions turns into a move to the next word or to victory.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
 
public class scr_state_client_hangmanAct : scr_clientState
{
	/// <summary>
	/// Seconds of unpaused play on the current word before the skip button appears.
	/// </summary>
	private const float SKIP_DELAY = 10f;
 
	private scr_lightFrameMobile lightFrame;
	private scr_hangmanUI hangmanUI;
	private scr_touchKeyboard keyboard;
 
	private string correctWord = string.Empty;
	private string wordCompare = string.Empty;
	private string currentAnswer = string.Empty;
 
	private bool finishedWord;
	private bool goToWord;
	private bool goToTimeOut;
 
	private bool haveActivatedSkip;
 
	private bool isGoldWord;
 
	/// <summary>
	/// actTimer is not reset in Enter, so it accumulates across words, while timeSinceWordStarted
	/// restarts for each word.
	/// </summary>
	private float actTimer;
	private float timeSinceWordStarted;
 
	/// <summary>
	/// Running total kept across words: 1 per normal word and 3 per gold word.
	/// </summary>
	private int score;
 
	public scr_state_client_hangmanAct(scr_multiplayerClient client, int stateID) : base(client, stateID)
	{
		lightFrame = UnityEngine.Object.FindObjectOfType<scr_lightFrameMobile>();
	}
 
	public override void Enter()
	{
		base.Enter();
 
		finishedWord = false;
		goToWord = false;
		goToTimeOut = false;
		haveActivatedSkip = false;
		timeSinceWordStarted = 0f;
 
		// The lookup and skip subscription happen only once, so re-entering this state for later
		// words adds no duplicate skip handlers.
		if(hangmanUI == null)
		{
			hangmanUI = UnityEngine.Object.FindObjectOfType<scr_hangmanUI>();
			hangmanUI.OnClientPressedSkip += OnClientSkipped;
		}
 
		correctWord = multiplayerClient.GetCurrentWord().GetFirstSynonym();
		// Difficulty above 1 marks a gold word.
		isGoldWord = multiplayerClient.GetCurrentWord().GetDifficulty() > 1;
 
		if(!multiplayerClient.HangmanInputIsVoice())
		{
			if(keyboard == null)
			{
				keyboard = UnityEngine.Object.FindObjectOfType<scr_touchKeyboard>();
			}
 
			hangmanUI.CreateWord(this.correctWord);
			keyboard.EnableKeyboard();
			// Paired with the removal in Exit, so one handler is attached per visit.
			keyboard.OnKeyboardPressed += this.OnKeyboardPressed;
		
			wordCompare = string.Empty;
			currentAnswer = string.Empty;
			// Only letters are kept and then uppercased, so a word like "ice-cream" becomes
			// "ICECREAM".
			for(int i=0; i<correctWord.Length; i++)
			{
				if(Char.IsLetter(correctWord[i]))
				{
					wordCompare += correctWord[i];
				}
			}
			wordCompare = wordCompare.ToUpper();
		}
 
		multiplayerClient.ShowCurrentCategory();
	}
 
	private void OnClientSkipped()
	{
		NetworkManager.singleton.client.Send((short)MsgTypes.HANGMAN_CLIENT_SKIPPED, new MsgEmpty());
	}
 
	public override void Update()
	{
		base.Update();
 
		// Pausing or finishing the word freezes both timers and the light frame.
		if(multiplayerClient.GameIsPaused() || finishedWord)
		{
			return;
		}
 
		timeSinceWordStarted += Time.deltaTime;
 
		actTimer += UnityEngine.Time.deltaTime;
		// fillAmount is the share of acting time used, so 30 s of a 120 s duration gives 0.25.
		float fillAmount = actTimer / multiplayerClient.GetActingDuration();
		lightFrame.UpdateLights(fillAmount);
 
		if(!haveActivatedSkip && timeSinceWordStarted >= SKIP_DELAY)
		{
			haveActivatedSkip = true;
			hangmanUI.ActivateSkipButton();
		}
 
	}
 
	private void OnKeyboardPressed(string value)
	{
		if(finishedWord)
		{
			return;
		}
 
		if(value == "BACK")
		{
			hangmanUI.EraseLetter();
		}
		else
		{
			//+removes the last letter if the word is full
			if(hangmanUI.HaveFilledWord())
			{
				hangmanUI.EraseLetter();
				hangmanUI.PostLetter(value);
			}
			else
			{
				hangmanUI.PostLetter(value);
			}
		}
 
		currentAnswer = hangmanUI.GetCompareText();
		// The guess is sent on every key press, erasures included, before the match check.
		NetworkManager.singleton.client.Send((short)MsgTypes.HANGMAN_UPDATE_WORD, hangmanUI.GetHangmanGuess());
 
		if(currentAnswer == wordCompare)
		{
			AddScore();
 
			finishedWord = true;
 
			keyboard.DisableKeyboard();
			hangmanUI.StartCorrectAnimation(correctWord, score, isGoldWord);
			// Tells the host this client solved the word; the host-corrected path below sends
			// nothing.
			NetworkManager.singleton.client.Send((short)MsgTypes.HANGMAN_ACT_DONE, new MsgEmpty());
			hangmanUI.DeactivateSkipButton();
		}
	}
 
	private void AddScore()
	{
		if(isGoldWord)
		{
			score += 3;
		}
		else
		{
			score += 1;
		}
	}
 
	public override int CheckTransitions()
	{
		// A time-out wins over a pending next word if both flags are set.
		if(goToTimeOut)
		{
			return (int)ClientMultiplayerStates.HANGMAN_VICTORY;
		}
		else if(goToWord)
		{
			return (int)ClientMultiplayerStates.HANGMAN_WORD;
		}
 
		return base.CheckTransitions();
	}
 
	public override void Exit()
	{
		base.Exit();
 
		if(!multiplayerClient.HangmanInputIsVoice())
		{
			keyboard.OnKeyboardPressed -= OnKeyboardPressed;
			keyboard.DisableKeyboard();
			hangmanUI.ClearWordTiles();
		}
 
		multiplayerClient.HideCurrentCategory();
	}
 
	//MESSAGE HANDLERS
	public void OnHostFinishedActing(NetworkMessage msg)
	{
		goToWord = true;
	}
 
	public void OnHostTimeOut(NetworkMessage msg)
	{
		goToTimeOut = true;
	}
 
	public void OnHostCorrectedWord(NetworkMessage msg)
	{
		// A host-confirmed answer scores the same as a typed one.
		AddScore();
		hangmanUI.StartCorrectAnimation(correctWord, score, isGoldWord);
		hangmanUI.DeactivateSkipButton();
 
		finishedWord = true;
	}
 
	public void OnHostSkippedWord(NetworkMessage msg)
	{
		if(multiplayerClient.HangmanGotTimePenalty())
		{
			hangmanUI.ShowTimePenalty(scr_mp_state_hangman.SKIP_TIME_PENALTY.ToString("00"));
			// The penalty goes straight onto the act timer and the lights are refreshed here,
			// because Update stops advancing once finishedWord is set.
			actTimer += scr_mp_state_hangman.SKIP_TIME_PENALTY;
			float fillAmount = actTimer / multiplayerClient.GetActingDuration();
			lightFrame.UpdateLights(fillAmount);
		}
 
		if(!multiplayerClient.HangmanInputIsVoice())
		{
			keyboard.DisableKeyboard();
		}
		hangmanUI.DeactivateSkipButton();
		hangmanUI.StartSkipAnimation(correctWord);
		finishedWord = true;
	}
}
