using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A run of the game for one test: its own data folder, the scenes registered, the typed input
/// carried out, and what the game printed kept.
/// </summary>
public class GameRun : IDisposable
{
    public readonly string Data;
    public readonly StringWriter Output = new StringWriter();

    public GameRun(string data = null)
    {
        Data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Engine.Out = Output;
        Engine.Reset(Data);
        Pref.DontSave = false;
        Scenes.SceneList.Register();
        Platform.Init();
    }

    /// <summary>Another run of the game over the same saved data, as a restart.</summary>
    public GameRun Restart()
    {
        Engine.Quit();
        return new GameRun(Data);
    }

    public GameRun Load(string scene)
    {
        Engine.LoadNow(scene);
        Engine.Step();
        return this;
    }

    public GameRun Type(params string[] commands)
    {
        foreach (var c in commands) Engine.Execute(c);
        return this;
    }

    public static GameObject Find(string name) { return Engine.FindByName(name); }

    public static T The<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

    public void NoErrors() { Assert.True(Engine.Errors.Count == 0, string.Join("\n", Engine.Errors.ToArray())); }

    public void Dispose()
    {
        Engine.Quit();
        Engine.Out = Console.Out;
    }
}
