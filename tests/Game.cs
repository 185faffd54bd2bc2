using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs a program of the game as the start does: a scene, typed commands, and the log it prints.
public static class Game
{
    /// <summary>
    /// Shared by every test and removed on each Start, so the tests must run one at a time, as the
    /// assembly attribute above requires.
    /// </summary>
    public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "puppetfever-tests");

    // The program in this process: the scene is loaded after a reset of the engine and of the saved data.
    public static string Run(string scene, params string[] commands)
    {
        Start(scene);
        return Continue(commands);
    }

    public static void Start(string scene)
    {
        // The engine and the network manager are reset first so nothing from an earlier test is
        // left running into the new scene.
        EngineLoop.Reset();
        UnityEngine.Networking.NetworkManager.Shutdown();
        // Set before the scene loads, so the scene uses the freshly emptied folder.
        Environment.SetEnvironmentVariable("PUPPETFEVER_DATA", DataFolder);
        if (Directory.Exists(DataFolder))
        {
            Directory.Delete(DataFolder, true);
        }
        Directory.CreateDirectory(DataFolder);
        SceneTable.Register();
        SceneManager.LoadScene(scene);
    }

    // More typed commands for the program started in this process; returns what it logged meanwhile.
    public static string Continue(params string[] commands)
    {
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        // The game's log is written to Console.Out, so it is captured here and always given back,
        // even when a command throws.
        Console.SetOut(log);
        try
        {
            foreach (string command in commands)
            {
                Commands.Run(command);
                // After a quit request, the remaining commands are skipped.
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

    // The program in another process (e.g. the phone beside a host run in this process): its commands
    // go to its standard input; WaitForExit gives its log.
    public static Process StartProgram(string scene, params string[] commands)
    {
        string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
        ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(folder, "PuppetFeverExample.dll") + "\" " + scene);
        info.RedirectStandardInput = true;
        info.RedirectStandardOutput = true;
        info.UseShellExecute = false;
        // Each started program has its own data folder, so it does not share saved data with this
        // process or with other programs.
        info.Environment["PUPPETFEVER_DATA"] = Path.Combine(DataFolder, "program-" + Guid.NewGuid().ToString("N"));
        Process process = Process.Start(info);
        foreach (string command in commands)
        {
            process.StandardInput.WriteLine(command);
        }
        // Closing the input tells the program that no more commands come; it runs the ones sent on
        // its own clock.
        process.StandardInput.Close();
        return process;
    }

    public static string WaitForExit(Process process)
    {
        // The output is read to the end before the wait, so a full pipe cannot keep the program
        // from exiting.
        string log = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return log;
    }
}
