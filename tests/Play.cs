using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does (its scene, its input), each test on its own PlayerPrefs file.
/// </summary>
public static class Play
{
    public static string NewPrefsFile()
    {
        return Path.Combine(Path.GetTempPath(), "cube-tests-" + Guid.NewGuid().ToString("N") + ".json");
    }

    /// <summary>A fresh launch of the game: the scene built, one frame run.</summary>
    public static void Launch(int seed = 1, string prefsFile = null)
    {
        EngineLoop.ClearScene();
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefsFile ?? NewPrefsFile());
        UnityEngine.Random.InitState(seed);
        GameScene.Build();
        EngineLoop.Step();
    }

    /// <summary>Launched, past the loading screen, and the round started from the preview.</summary>
    public static void StartRound(int seed = 1, string prefsFile = null)
    {
        Launch(seed, prefsFile);
        Wait(2.5f);
        Call("PreviewUI", "OnClickStart");
        Wait(0.1f);
    }

    public static void Wait(float seconds) { EngineLoop.Run(seconds); }

    public static object Call(string target, string method, params string[] args) { return Program.Call(target, method, args); }

    public static void Click(string path) { Program.Click(path); }

    public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    public static Map Map { get { return Find<Map>(); } }

    public static Cube Leader { get { return Singleton<CubeController>.Inst.leaderCube; } }

    public static string Top { get { return Singleton<UIStack>.Inst.top.name.Replace("(Clone)", ""); } }

    /// <summary>Sets a map cell's type through the map's own indexer.</summary>
    public static void SetTile(int x, int y, TileType type) { Map[new IntVec2(x, y)].tileType = type; }
}
