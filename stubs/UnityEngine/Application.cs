// Stand-ins for Unity's Time, Application, Debug, Screen and SystemInfo (the Unity engine is not
// here): game time is the run loop's fixed frames; Debug prints.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get { return Engine.FrameTime * timeScale; } }
        public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
        public static float fixedDeltaTime { get { return Engine.FrameTime * timeScale; } set { } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float timeScale = 1;
        public static int frameCount { get; private set; }
        /// <summary>The run loop's clock, so that waits measured in real time pass with the typed `wait`.</summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float unscaledTime { get { return realtimeSinceStartup; } }
        internal static float levelLoaded;
        public static float timeSinceLevelLoad { get { return time - levelLoaded; } }
        internal static void Reset() { time = 0; frameCount = 0; realtimeSinceStartup = 0; levelLoaded = 0; timeScale = 1; }
        internal static void Advance() { frameCount++; time += deltaTime; realtimeSinceStartup += Engine.FrameTime; }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor = 7, IPhonePlayer, Android = 11, LinuxPlayer = 13 }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        internal static LogCallback logCallback;
        public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
        public static void RegisterLogCallbackThreaded(LogCallback handler) { logCallback = handler; }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string persistentDataPath { get { return Engine.DataPath; } }
        public static string dataPath { get { return Engine.AssetsPath; } }
        public static string streamingAssetsPath { get { return System.IO.Path.Combine(Engine.AssetsPath, "StreamingAssets"); } }
        public static string temporaryCachePath { get { return System.IO.Path.GetTempPath(); } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return false; } }
        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }
        public static string loadedLevelName { get { return Engine.LoadedLevel; } }
        public static int loadedLevel { get { return Engine.LoadedLevelIndex; } }
        public static bool isLoadingLevel { get { return false; } }
        public static string version { get { return "1.0"; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static void LoadLevel(string name) { Engine.LoadLevel(name); }
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadLevelAsync(name); }
        public static void Quit() { Engine.Quit(); }
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Write(message, LogType.Log); }
        public static void Log(object message, Object context) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogWarning(object message, Object context) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        public static void LogError(object message, Object context) { Write(message, LogType.Error); }
        public static void LogException(Exception e) { Write(e, LogType.Exception); }
        public static void LogException(Exception e, Object context) { Write(e, LogType.Exception); }
        public static void DrawLine(Vector3 a, Vector3 b, Color color = default(Color), float duration = 0, bool depthTest = true) { }
        public static void DrawRay(Vector3 a, Vector3 dir, Color color = default(Color), float duration = 0, bool depthTest = true) { }
        public static void Break() { }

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
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

    public static class Screen
    {
        public static int width = 1280, height = 720;
        public static float dpi = 160;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static ScreenOrientation orientation { get; set; }
        public static int sleepTimeout { get; set; }
        public static bool fullScreen { get; set; }
        public static bool showCursor { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
    }

    public static class SystemInfo
    {
        public static int systemMemorySize { get { return 2048; } }
        public static int graphicsMemorySize { get { return 512; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return "stand-in CPU"; } }
        public static string graphicsDeviceName { get { return "stand-in GPU"; } }
        public static int graphicsPixelFillrate { get { return -1; } }
        public static int graphicsShaderLevel { get { return 30; } }
        public static string deviceModel { get { return "stand-in"; } }
        public static string deviceUniqueIdentifier { get { return "stand-in"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static bool supportsInstancing { get { return false; } }
        public static bool supportsImageEffects { get { return false; } }
        public static bool supportsRenderTextures { get { return true; } }
    }

    public static class QualitySettings
    {
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = index; }
        static int level;
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; }
        public static float shadowDistance { get; set; }
        public static int pixelLightCount { get; set; }
        public static float lodBias { get; set; }
        public static int masterTextureLimit { get; set; }
    }
}
