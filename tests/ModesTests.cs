using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ModesTests
{
    static readonly string[] OpenMenu = { "wait 1", "click WelcomeOk", "wait 1.5" };

    static scr_multiplayer Multiplayer { get { return Object.FindObjectOfType<scr_multiplayer>(); } }

    // The game in this process runs on until the condition holds, for at most half a minute of real time.
    static string RunUntil(System.Func<bool> condition)
    {
        string log = string.Empty;
        Stopwatch time = Stopwatch.StartNew();
        // Unlike HostTests.Until this stops after 30 s without failing; the assertion that follows
        // catches a time-out.
        while (!condition() && time.Elapsed.TotalSeconds < 30)
        {
            log += Game.Continue("wait 0.1");
        }
        return log;
    }

    // Time Attack for three minutes with the audience's voices; John is seated, but without a phone the start
    // button shows that there are not enough players; a phone joins and the game starts. The puppet master presses
    // "correct" on the first word, then skips word after word, each skip costing 30 seconds, until the time is up: the
    // victory shows the score and the word's time.
    [Fact]
    public void TimeAttackScoresTheWordsAndSkipsCostTimeUntilTheVictory()
    {
        // TimeLess sets three minutes; Voice turns on the audience's voices.
        Game.Run(MenuScene.NAME, OpenMenu.Concat(new[] { "click TimeAttack", "wait 0.5", "click TimeLess", "click Voice", "click Start", "wait 3" }).ToArray());
        Game.Continue("wait 1", "aim right John", "press trigger", "wait 0.5", "hold trigger", "wait 0.2", "aim right Seat1", "wait 0.2", "release trigger", "wait 0.5", "click StartGame", "wait 1");
        // Without a phone there are too few players, so clicking StartGame leaves the game in the
        // lobby.
        Assert.False(Multiplayer.lobbyStartButton.IsMarkedForEnoughPlayers());
        Assert.Equal(scr_multiplayer.MultiplayerStates.LOBBY, Multiplayer.GetCurrentState());
        Process phone = Game.StartProgram(CompanionScene.NAME, "wait 1", "click ButtonContinue", "wait 10", "click Room(Clone)", "wait 0.5", "click ButtonConnect", "wait 300");
        try
        {
            RunUntil(() => Multiplayer.lobbyStartButton.IsMarkedForEnoughPlayers());
            Game.Continue("wait 1", "click StartGame");
            RunUntil(() => Multiplayer.GetCurrentState() == scr_multiplayer.MultiplayerStates.HANGMAN_ACT);
            string word = Multiplayer.GetCurrentWord().GetFirstSynonym();
            Game.Continue("wait 1.5", "click Correct", "wait 0.5");
            Assert.Equal(1, Multiplayer.GetHangmanScore());

            // 2 s of acting and 5 skips leave some 25 s; the sixth skip uses them up.
            string penalties = string.Empty;
            for (int skip = 0; skip < 6; skip++)
            {
                // Waits for the game to leave acting and then come back, so each skip acts on a
                // fresh word.
                RunUntil(() => Multiplayer.GetCurrentState() != scr_multiplayer.MultiplayerStates.HANGMAN_ACT);
                RunUntil(() => Multiplayer.GetCurrentState() == scr_multiplayer.MultiplayerStates.HANGMAN_ACT);
                penalties += Game.Continue("wait 0.5", "click Reroll", "wait 0.5", "show");
            }
            Game.Continue("wait 3");

            Assert.Equal(scr_multiplayer.MultiplayerStates.HANGMAN_VICTORY, Multiplayer.GetCurrentState());
            // Splitting on n occurrences gives n + 1 parts: six skips, six penalties.
            Assert.Equal(6, penalties.Split("textTime: -30").Length - 1);
            scr_hangmanFinalScore score = Object.FindObjectOfType<scr_hangmanFinalScore>();
            Assert.Equal("1", score.textScore.text);
            // The one solved word is also the fastest.
            Assert.Equal(word, score.textFastestWord.text);
            Assert.True(score.objectFastestWord.activeSelf);
        }
        finally
        {
            phone.Kill();
        }
    }

    // Time Attack's score before any word is solved (as the time-out sends it) has an average time of a number.
    [Fact]
    public void TimeAttackScoreWithoutSolvedWordsHasAnAverageTime()
    {
        Game.Run(MenuScene.NAME, OpenMenu.Concat(new[] { "click TimeAttack", "wait 0.5", "click Start", "wait 3" }).ToArray());
        // With no solved word the average must be 0, not NaN from 0 divided by 0.
        Assert.Equal(0f, Multiplayer.GetHangmanScorePackage().avgTime);
    }

    // The Studio on your own; the puppet master records a show, then takes a photo of the stage (through the
    // stage camera), which the studio gallery shows; he titles it on the VR keyboard, saves it and goes back to the stage.
    [Fact]
    public void StudioRecordsAShowAndTheGalleryTitlesAndSavesItsPhoto()
    {
        Game.Run(MenuScene.NAME, OpenMenu.Concat(new[] { "click Studio", "wait 0.5", "click Singleplayer", "wait 3", "wait 2" }).ToArray());
        string log = Game.Continue("click Record", "wait 2", "click StopRecording", "click Photo", "wait 1", "click PhotoEdit", "wait 1", "type My Show", "type ENTER", "wait 1", "click PhotoSave", "wait 2", "click PhotoBack", "wait 2");

        scr_recorder recorder = Object.FindObjectOfType<scr_recorder>();
        Assert.Contains("There are 1 recorded", log);
        Assert.InRange(recorder.GetScene(0).Length, 110, 130);
        scr_studio studio = Object.FindObjectOfType<scr_studio>();
        Assert.Equal("My Show", studio.studioGallery.canvasText.text);
        Assert.Equal(studio.stageScreenshotCamera.GetComponent<Camera>().backgroundColor, studio.studioGallery.photo.GetTexture().GetPixels()[0]);
        Assert.Single(Directory.GetFiles(Application.persistentDataPath, "*My Show*.jpg", SearchOption.AllDirectories));
        // PhotoBack closes the studio gallery.
        Assert.False(GameObject.Find("StudioGallery") != null);
        Assert.Equal(scr_multiplayer.MultiplayerStates.STUDIO, Multiplayer.GetCurrentState());
    }
}
