// The example: starts the game on the stand-in engine and reads typed commands (see README).
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Console.WriteLine("Saved preferences: " + PlayerPrefs.FilePath);
        var scene = Scene.Start();
        Console.WriteLine("Game started. Commands: click NAME, type NAME TEXT, move X Y, hook, boost on|off, back, wait S, show.");
        string line;
        while (!Application.hasQuit && (line = Console.ReadLine()) != null)
        {
            if (Console.IsInputRedirected && line.Trim().Length > 0 && !line.TrimStart().StartsWith("#"))
                Console.WriteLine("> " + line.Trim());
            scene.Run(line);
        }
    }
}
