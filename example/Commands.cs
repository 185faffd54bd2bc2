using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// Typed commands: the input a person gives the game, one a line.
public static class Commands
{
    public static void Run(string line)
    {
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }
        string rest = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "wait":
                EngineLoop.RunSeconds(float.Parse(rest, CultureInfo.InvariantCulture));
                return;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                break;
            case "scene":
                SceneManager.LoadScene(rest);
                break;
            case "quit":
                Application.Quit();
                return;
            case "show":
                Show();
                return;
            default:
                Console.WriteLine("Unknown command: " + line);
                return;
        }
        EngineLoop.Frame();
    }

    static void Show()
    {
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            Console.WriteLine("  " + go.name);
        }
    }
}
