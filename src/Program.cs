using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts the game on the engine stand-in: registers the scenes, takes --data DIR for the saved
/// data, loads the first scene and plays the typed commands read from standard input.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--data") data = args[i + 1];
        }
        Engine.Reset(Path.GetFullPath(data));
        Scenes.SceneList.Register();
        Engine.Run(Scenes.SceneList.First, Console.In);
        return 0;
    }
}
