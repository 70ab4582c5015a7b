// Stand-ins for Unity's Time, Application, Debug, Screen and SystemInfo (the Unity engine is not
// here): game time is the run loop's fixed frames; Debug prints.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get { return Engine.FrameTime * timeScale; } }
        /// <summary>
        /// Unity's fixedDeltaTime is a set step that timeScale does not scale. Here the setter is
        /// ignored, and the getter returns the frame time times timeScale.
        /// </summary>
        public static float fixedDeltaTime { get { return Engine.FrameTime * timeScale; } set { } }
        public static float timeScale = 1;
        public static int frameCount { get; private set; }
        /// <summary>The run loop's clock, so that waits measured in real time pass with the typed `wait`.</summary>
        public static float realtimeSinceStartup { get; private set; }
        internal static float levelLoaded;
        public static float timeSinceLevelLoad { get { return time - levelLoaded; } }
        internal static void Reset() { time = 0; frameCount = 0; realtimeSinceStartup = 0; levelLoaded = 0; timeScale = 1; }
        internal static void Advance() { frameCount++; time += deltaTime; realtimeSinceStartup += Engine.FrameTime; }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor = 7, IPhonePlayer, Android = 11, LinuxPlayer = 13 }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        internal static LogCallback logCallback;
        public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
        /// <summary>
        /// This is fixed at LinuxPlayer, whatever machine runs it.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string persistentDataPath { get { return Engine.DataPath; } }
        public static string streamingAssetsPath { get { return System.IO.Path.Combine(Engine.AssetsPath, "StreamingAssets"); } }
        public static string loadedLevelName { get { return Engine.LoadedLevel; } }
        public static void LoadLevel(string name) { Engine.LoadLevel(name); }
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadLevelAsync(name); }
        public static void Quit() { Engine.Quit(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log); }
        public static void Log(object message, Object context) { Write(message, LogType.Log); }
        public static void LogWarning(object message, Object context) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        public static void LogError(object message, Object context) { Write(message, LogType.Error); }
        public static void LogException(Exception e) { Write(e, LogType.Exception); }
        /// <summary>
        /// This is empty here, whereas Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b, Color color = default(Color), float duration = 0, bool depthTest = true) { }
        public static void DrawRay(Vector3 a, Vector3 dir, Color color = default(Color), float duration = 0, bool depthTest = true) { }

        static void Write(object message, LogType type)
        {
            var text = message == null ? "Null" : message.ToString();
            var line = type == LogType.Log ? text : type + ": " + text;
            if (type == LogType.Error || type == LogType.Exception) Engine.Errors.Add(line);
            Engine.Out.WriteLine(line);
            if (Application.logCallback != null) Application.logCallback(text, type == LogType.Exception ? text : Environment.StackTrace, type);
        }
    }

    public struct Resolution { public int width, height, refreshRate; }

    public static class Screen
    {
        public static int width = 1280, height = 720;
        public static float dpi = 160;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This is fixed at 2048, whereas Unity reports the machine's memory in megabytes.
        /// </summary>
        public static int systemMemorySize { get { return 2048; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return "stand-in CPU"; } }
        public static string graphicsDeviceName { get { return "stand-in GPU"; } }
        public static int graphicsPixelFillrate { get { return -1; } }
    }
}
