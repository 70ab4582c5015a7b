// Stand-ins for Unity's TextAsset, WWW and the Android bridge (the Unity engine is not here).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>A text or binary asset, read from the assets/ folder beside the program.</summary>
    public class TextAsset : Object
    {
        public byte[] bytes { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public TextAsset() { bytes = new byte[0]; }
        public static TextAsset FromFile(string path)
        {
            return new TextAsset { bytes = File.ReadAllBytes(Path.Combine(Engine.AssetsPath, path)), name = Path.GetFileNameWithoutExtension(path) };
        }
        public override string ToString() { return text; }
    }

    /// <summary>Reads a local file (file:// or a plain path) at once, as Android's StreamingAssets are read.</summary>
    public class WWW
    {
        public byte[] bytes { get; private set; }
        public bool isDone { get { return true; } }
        public WWW(string url)
        {
            var path = url.StartsWith("file://") ? url.Substring(7) : url;
            try { bytes = File.ReadAllBytes(path); }
            catch (Exception) { bytes = new byte[0]; }
        }
        public void Dispose() { }
    }

    /// <summary>
    /// The phone's side of the game (ads, purchases, analytics, clock, network): GetTime gives this
    /// machine's clock; IsOnline answers Online (a test may set it false); no video or full-screen
    /// ad is ever ready; Buy prints the request and never pays; every other call prints one line.
    /// </summary>
    public class AndroidJavaObject
    {
        public static bool Online = true;
        public AndroidJavaObject(string className, params object[] args) { }

        public void CallStatic(string method, params object[] args) { Answer(method, args); }
        public T CallStatic<T>(string method, params object[] args) { return (T)Answer(method, args); }

        object Answer(string method, object[] args)
        {
            switch (method)
            {
                case "GetTime": return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                case "IsOnline": return Online;
                case "IsVideoReady": case "IsFullScreenSmallShowing": return false;
                case "Buy": Debug.Log("Phone: purchase requested for item " + args[0] + " (nothing is paid)"); return null;
            }
            Debug.Log("Phone: " + method + "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], a => Convert.ToString(a))) + ")");
            return null;
        }
    }

    public static class Resources
    {
        /// <summary>Every live object of the type, inactive ones too.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var list = new System.Collections.Generic.List<Object>();
            foreach (var go in Engine.Objects)
            {
                if (Engine.InPrefab(go)) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }
    }
}
