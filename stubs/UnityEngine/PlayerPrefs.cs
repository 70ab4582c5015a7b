// Stand-in for Unity's PlayerPrefs (the Unity engine is not here): kept in a file under
// persistentDataPath, so a second run sees what the first one saved.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string File { get { return Path.Combine(Engine.DataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, object> Values
        {
            get { if (values == null) Reload(); return values; }
        }

        internal static void Reload()
        {
            values = new Dictionary<string, object>();
            if (!System.IO.File.Exists(File)) return;
            foreach (var line in System.IO.File.ReadAllLines(File, Encoding.UTF8))
            {
                var p = line.Split(new[] { '\t' }, 3);
                if (p.Length < 3) continue;
                var key = Unescape(p[1]); var v = Unescape(p[2]);
                var inv = System.Globalization.CultureInfo.InvariantCulture;
                values[key] = p[0] == "i" ? (object)int.Parse(v) : p[0] == "f" ? (object)float.Parse(v, inv) : v;
            }
        }

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in Values)
            {
                var type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                var v = kv.Value is float ? ((float)kv.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString();
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(v)).Append('\n');
            }
            Directory.CreateDirectory(Engine.DataPath);
            System.IO.File.WriteAllText(File, sb.ToString(), new UTF8Encoding(false));
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                var c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static int GetInt(string key, int defaultValue = 0) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
    }
}
