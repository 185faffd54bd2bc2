using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs a program of the game as the start does: a scene, typed commands, and the log it prints.
public static class Game
{
    public static string Run(string scene, params string[] commands)
    {
        EngineLoop.Reset();
        Environment.SetEnvironmentVariable("PUPPETFEVER_DATA", Path.Combine(Path.GetTempPath(), "puppetfever-tests"));
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try
        {
            SceneTable.Register();
            SceneManager.LoadScene(scene);
            foreach (string command in commands)
            {
                Commands.Run(command);
                if (EngineLoop.quitRequested)
                {
                    break;
                }
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }
}
