/*
 * Shows on-screen guesses from bot players and hides each one after a fixed delay. Initialize must
 * run after the UI and player services are registered. It collects the bot components from joined
 * bot network players and loads a guess table for the current localization language.
 * ShowBotCorrectGuess and ShowBotGuess map a player index to a bot, pass the guess text and the
 * bot's portrait to the multiplayer UI, and start a timer that Update advances until it hides the
 * guess. While a guess is shown, further show requests are dropped rather than queued.
 */
using UnityEngine;
using Cyrobex.Multiplayer;

public class scr_aiClient : MonoBehaviour
{
    private scr_players playerHandler;
    private scr_multiplayerUI ui;

    private scr_botPlayer[] botPlayers;
    private AiGuesses aiGuesses;

    /// <summary>
    /// Seconds a bot guess stays visible before Update hides it.
    /// </summary>
    private const float ACTIVE_DURATION = 3f;
    private float guessActiveTime;
    private bool guessActive;

    private bool haveInitialized;

    void Start()
    {
        ServiceProvider.Instance.RegisterService<scr_aiClient>(this);
    }

    public void Initialize()
    {
        // Repeated calls do nothing, so the bot array and guess table are built only once.
        if (haveInitialized) return;

        ui = ServiceProvider.Instance.GetService<scr_multiplayerUI>();
        playerHandler = ServiceProvider.Instance.GetService<scr_players>();

        // The first pass counts matching players so the array can be sized exactly. The second
        // pass fills it using the same test, so the two conditions must stay identical.
        int botCount = 0;
        scr_networkPlayer[] networkPlayers = playerHandler.GetNetworkPlayers();

        for(int i = 0; i < networkPlayers.Length; i++)
        {
            if(networkPlayers[i] != null && networkPlayers[i].HaveJoined() && networkPlayers[i].IsBot())
            {
                botCount++;
            }
        }

        if(botCount > 0)
        {
            botPlayers = new scr_botPlayer[botCount];
            int botIndex = 0;

            for (int i = 0; i < networkPlayers.Length; i++)
            {
                if (networkPlayers[i] != null && networkPlayers[i].HaveJoined() && networkPlayers[i].IsBot())
                {
                    botPlayers[botIndex] = networkPlayers[i].GetComponentInChildren<scr_botPlayer>();
                    // Stores the network player index on the bot so the show methods can map an
                    // incoming index back to an array slot.
                    botPlayers[botIndex].id = networkPlayers[i].GetPlayerIndex();
                    botIndex++;
                }
            }

            // Loaded only when at least one bot exists; with no bots, aiGuesses stays null.
            aiGuesses = Resources.Load<AiGuesses>("AI/AiGuesses-" + I2.Loc.LocalizationManager.CurrentLanguage);
        }

        haveInitialized = true;
    }

    private void Update()
    {
        if (guessActive)
        {
            guessActiveTime += Time.deltaTime;

            if (guessActiveTime >= ACTIVE_DURATION)
            {
                ui.HideGuess();
                guessActive = false;
            }
        }
    }

    public void ShowBotCorrectGuess(int botIndex)
    {
        if (!haveInitialized) return;
        if (guessActive) return;

        // Stays 0 when no bot carries the given index, so the first bot's portrait is used.
        int botsIndex = 0;
        for(int i = 0; i < botPlayers.Length; i++)
        {
            if(botPlayers[i].id == botIndex)
            {
                botsIndex = i;
                break;
            }
        }

        string botGuess = string.Empty;
        scr_multiplayerClient multiplayerClient = ServiceProvider.Instance.GetService<scr_multiplayerClient>();
        // The correct-guess text is the first entry in the current word's word list.
        botGuess = multiplayerClient.GetCurrentWord().GetWords()[0];

        guessActive = true;
        guessActiveTime = 0;
        ui.ShowGuess(botGuess, string.Empty, botPlayers[botsIndex].portrait);
    }

    public void ShowBotGuess(int botIndex, int guessID)
    {
        if (!haveInitialized) return;
        if (guessActive) return;

        int botsIndex = 0;
        for (int i = 0; i < botPlayers.Length; i++)
        {
            if (botPlayers[i].id == botIndex)
            {
                botsIndex = i;
                break;
            }
        }

        // guessID is resolved against the language-specific table loaded in Initialize.
        GuessData guessData = aiGuesses.GetGuessFromID(guessID);
        ui.ShowGuess(guessData.guess, string.Empty, botPlayers[botsIndex].portrait);
        guessActive = true;
        guessActiveTime = 0;
    }
}
