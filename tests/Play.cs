using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
        return System.IO.Path.Combine(System.IO.Path.GetTempPath(), "cube-tests-" + Guid.NewGuid().ToString("N") + ".json");
    }

    static Dictionary<FieldInfo, object> firstStatics;

    /// <summary>Notes the game's statics as a new process has them, before any test runs.</summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void NoteFirstStatics()
    {
        Type[] types = typeof(Map).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters).ToArray();
        foreach (Type t in types) System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
        firstStatics = types.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
    }

    /// <summary>A new launch is a new process: the game's statics and the social platform start anew
    /// (an object held in a static, a new one of its kind).</summary>
    static void FreshStatics()
    {
        foreach (var first in firstStatics)
            first.Key.SetValue(null, first.Value is UnityEngine.Object o ? Activator.CreateInstance(o.GetType(), true) : first.Value);
        UnityEngine.SocialPlatforms.Social.Active = new UnityEngine.SocialPlatforms.Local();
    }

    /// <summary>A fresh launch of the game: the scene built, one frame run.</summary>
    public static void Launch(int seed = 1, string prefsFile = null)
    {
        EngineLoop.ClearScene();
        FreshStatics();
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefsFile ?? NewPrefsFile());
        UnityEngine.Random.InitState(seed);
        GameScene.Build();
        EngineLoop.Step();
    }

    /// <summary>Launched, past the loading screen, and the round started from the preview.</summary>
    public static void StartRound(int seed = 1, string prefsFile = null)
    {
        Launch(seed, prefsFile);
        StartFromPreview();
    }

    /// <summary>Past the loading screen, the round started from the preview.</summary>
    public static void StartFromPreview()
    {
        Wait(2.5f);
        Call("PreviewUI", "OnClickStart");
        Wait(0.1f);
    }

    /// <summary>A round with another cube: owned (as if won), chosen in the select screen, started.</summary>
    public static void StartRoundWith(string resId, int seed = 1)
    {
        Launch(seed);
        Wait(2.5f);
        Singleton<PlayerData>.Inst.MarkCubeOwned(resId);
        Call("PreviewUI", "OnClickSelectCube");
        Wait(0.6f);
        Call("SelectCubeUI", "SetSelectionCube", resId);
        Call("SelectCubeUI", "PlayWithSelectedCube");
        Wait(0.5f);
        Call("PreviewUI", "OnClickStart");
        Wait(0.1f);
    }

    /// <summary>The log lines printed from now on.</summary>
    public static List<string> Logs()
    {
        var logs = new List<string>();
        Application.logMessageReceived += (text, stack, type) => logs.Add(text);
        return logs;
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

    /// <summary>Floor from row fromY to toY in column x, then the given tiles. Tiles more than 16
    /// rows ahead of the leader are built (with their objects) when the leader comes near.</summary>
    public static void Path(int x, int fromY, int toY, params (int y, TileType type)[] tiles)
    {
        for (int y = fromY; y <= toY; y++) SetTile(x, y, TileType.FLOOR);
        foreach (var tile in tiles) SetTile(x, tile.y, tile.type);
    }

    /// <summary>Runs north until the leader reaches row y (or time is up), then stops the run.</summary>
    public static void RunTo(int y, float maxSeconds = 10f)
    {
        Call("CubeController", "OnForwardDown");
        for (float t = 0; t < maxSeconds && Leader != null && Leader.transform.position.z < y - 0.01f; t += 1f / 60f) EngineLoop.Step();
        Call("CubeController", "OnForwardDown");
        Wait(0.3f);
    }

    /// <summary>A cube waiting on the map, placed as the map places one.</summary>
    public static Cube SpawnCube(string resId, int x, int y)
    {
        GameObject o = Utils.MakeResObj<GameObject>("Cubes/" + resId);
        o.transform.SetParent(Map.transform);
        o.transform.position = new IntVec2(x, y).ToVector3(0.5f);
        o.GetComponent<Cube>().Init(Map, CubeSpec.table[resId]);
        return o.GetComponent<Cube>();
    }

    /// <summary>A PlayerPrefs file holding these values, as earlier launches would have left it.</summary>
    public static string Prefs(params (string key, object value)[] values)
    {
        string path = NewPrefsFile();
        File.WriteAllText(path, System.Text.Json.JsonSerializer.Serialize(values.ToDictionary(v => v.key, v => v.value)));
        return path;
    }

    /// <summary>A fresh launch's round, lost as LoseRound loses it.</summary>
    public static EndGameUI EndRound(int score = 3, int seed = 1, string prefsFile = null)
    {
        StartRound(seed, prefsFile);
        return LoseRound(score);
    }

    /// <summary>The running round scores score rows, the last onto a nail board; the continue is declined.</summary>
    public static EndGameUI LoseRound(int score = 3)
    {
        Path(0, 31, 29 + score, (30 + score, TileType.NAIL_BOARD));
        RunTo(30 + score);
        Wait(1.1f);
        Call("ContinueUI", "OnClickDecline");
        Wait(2f);
        return Find<EndGameUI>();
    }

    public static GameSession Session { get { return Singleton<GameManager>.Inst.session; } }
}
