using System;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: does the Unity player's part and no more. It registers the scene table, loads a scene
// (default: the start scene), runs the player loop and reads typed commands from standard input.
public static class Program
{
    public static int Main(string[] args)
    {
        // The table is registered before any scene loads, so LoadScene can find both a name passed
        // as an argument and the start scene.
        SceneTable.Register();
        SceneManager.LoadScene(args.Length > 0 ? args[0] : SceneTable.START);
        string line;
        while (!EngineLoop.quitRequested && (line = Console.ReadLine()) != null)
        {
            Commands.Run(line);
        }
        // With no more input the game plays on by itself until it quits, for a bounded time.
        for (int frame = 0; frame < 60 * 60 && !EngineLoop.quitRequested; frame++)
        {
            // At most 60 * 60 = 3600 frames run here, and fewer if a frame requests a quit.
            Commands.Frame();
        }
        // The player quits as Unity's does: what was set is saved, and every object is unloaded (OnDisable, OnDestroy).
        PlayerPrefs.Save();
        // Runs after Save, so what objects do while being unloaded does not reach the saved prefs.
        EngineLoop.Reset();
        return 0;
    }
}
