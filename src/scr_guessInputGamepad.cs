/*
 * Lets audience players buzz in to guess. The constructor subscribes to the buzz event of each
 * audience player. The first buzz spawns a correct and a wrong judgement button and starts a
 * timer. A button press or the timer running out ends the guess through JudgedPlayer, which raises
 * the guessing-over event once per guess. Dispose removes the buzz subscriptions.
 */
using UnityEngine;
using Cyrobex.Multiplayer;

public class scr_guessInputGamepad : scr_baseGuessInput
{
    scr_multiplayer multiplayer;
    scr_audiencePlayer[] players;
    scr_judgementButton correctButton;
    scr_judgementButton wrongButton;

    float guessingTimer;
    float maxGuessingTime;

    /// <summary>
    /// True from a buzz until a verdict. It blocks further buzzes and lets JudgedPlayer act only
    /// once per guess.
    /// </summary>
    bool playerIsGuessing;

    public scr_guessInputGamepad(scr_multiplayer theMultiplayer)
    {
        multiplayer = theMultiplayer;
        maxGuessingTime = multiplayer.guessDuration;

        players = multiplayer.GetAudiencePlayers();
        for (int i = 0; i < players.Length; i++)
        {
            players[i].onBuzzes += OnPlayerBuzzes;
        }
    }

    public override void Update()
    {
        base.Update();

        if(playerIsGuessing)
        {
            guessingTimer += Time.deltaTime;

            // Running out of time counts as a wrong answer. For example, with a guessDuration of
            // 10 at 60 fps, this passes after about 600 frames.
            if (guessingTimer >= maxGuessingTime)
            {
                wrongButton.Deactivate();
                correctButton.Deactivate();
                JudgedPlayer(false);
            }
        }
    }

    void OnPlayerBuzzes(scr_audiencePlayer player)
    {
        if(playerIsGuessing)
        {
            return;
        }

        playerIsGuessing = true;
        guessingPlayer = player;
        guessingTimer = 0.0f;

        scr_players playerHandler = multiplayer.GetPlayerHandler();

        scr_soundhandlerMP.Instance.Buzzer();
        guessingPlayer.avatar.HitBuzzer();

        // Both buttons share a z of 4 plus the next sorting position, so a sorting position of 2
        // gives z = 6.
        float lower = 4.0f + scr_sorting.Instance.GetNextSortingPosition();
        correctButton = GameObject.Instantiate(multiplayer.rightButton, new Vector3(-0.35f, -0.485f, lower), new Quaternion());
        wrongButton = GameObject.Instantiate(multiplayer.wrongButton, new Vector3(0.35f, -0.485f, lower), new Quaternion());

        OnTriggeredGuess(GuessInputType.GAMEPADS, null);
        correctButton.onPressed += OnPressedCorrect;
        wrongButton.onPressed += OnPressedWrong;
    }

    void OnPressedCorrect()
    {
        JudgedPlayer(true);
        wrongButton.Deactivate();
    }

    void OnPressedWrong()
    {
        JudgedPlayer(false);
        correctButton.Deactivate();
    }

    void JudgedPlayer(bool correct)
    {
        if (!playerIsGuessing)
        {
            return;
        }

        playerIsGuessing = false;
        OnGuessingOver(correct);
    }

    public override void Dispose()
    {
        for (int i = 0; i < players.Length; i++)
        {
            players[i].onBuzzes -= OnPlayerBuzzes;
        }
        base.Dispose();
    }
}
