// Test helpers: each test starts the game as README does (the example's scene), with its own saved preferences.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
    /// <summary>Starts the game with a new, empty preferences file; `saved` runs first to store what an earlier run saved.</summary>
    public static Scene Start(Action saved = null, int seed = 1)
    {
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "arena-test-" + Guid.NewGuid() + ".json");
        saved?.Invoke();
        return Restart(seed);
    }

    /// <summary>Starts the game again on the same preferences file, as a second run would.</summary>
    public static Scene Restart(int seed = 1)
    {
        UnityEngine.Random.InitState(seed);
        AdManager.Instance.cancelNextAd = false;
        Social.Active = new UnityEngine.SocialPlatforms.Local();
        return Scene.Start();
    }

    /// <summary>A returning player (tutorial seen) in a classic round that has just begun.</summary>
    public static Scene Playing(int seed = 1)
    {
        var s = Start(() => PlayerPrefs.SetInt("Tutorial Seen", 1), seed);
        s.Run("click play");
        return s;
    }

    /// <summary>Runs the action and returns what it printed.</summary>
    public static string Output(Action action)
    {
        var old = Console.Out;
        var sw = new StringWriter();
        Console.SetOut(sw);
        try { action(); }
        finally { Console.SetOut(old); }
        return sw.ToString();
    }
}
