/*
 * Base for guess-input sources. Subclasses run their own per-frame logic in Update and clean up in
 * Dispose. They report outcomes by calling the protected raisers, which do nothing when no one is
 * subscribed.
 */
using UnityEngine;
using System;
using Cyrobex.Multiplayer;

public class scr_baseGuessInput
{
    /// <summary>
    /// Set by a subclass when a guess starts, and sent along with the verdict in OnGuessingOver.
    /// </summary>
    protected scr_audiencePlayer guessingPlayer;

    public event Action<GuessInputType, scr_controller> onTriggeredGuess;
    public event Action<bool, scr_audiencePlayer> onGuessingOver;
    public event Action onGuessAborted;

    public virtual void Update()
    {

    }

    public virtual void Dispose()
    {

    }

    protected virtual void OnTriggeredGuess(GuessInputType triggerType, scr_controller activeController)
    {
        if (onTriggeredGuess != null)
        {
            onTriggeredGuess(triggerType, activeController);
        }
    }

    protected virtual void OnGuessingOver(bool answerCorrect)
    {
        if (onGuessingOver != null)
        {
            onGuessingOver(answerCorrect, guessingPlayer);
        }
    }

    protected virtual void OnAbortGuess()
    {
        if(onGuessAborted != null)
        {
            onGuessAborted();
        }
    }
}
