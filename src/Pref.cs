/*
 * Every getter looks in the in-memory map first and falls back to PlayerPrefs only for keys that
 * are absent from it. While DontSave is on, every setter writes to that map instead of
 * PlayerPrefs. Objects are stored as strings, so SetObj and GetObj share one key space with
 * SetString and follow the same DontSave rule.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using UnityEngine;

/// <summary>
/// Saved settings over PlayerPrefs that also store objects as XML (a data-contract serializer,
/// which takes the [Serializable] classes and the types nested in them). While DontSave is set,
/// writes are kept in memory only and are dropped when it is cleared.
/// </summary>
public static class Pref
{
    private static readonly Dictionary<string, object> _unsaved = new Dictionary<string, object>();
    private static bool _dontSave;

    public static bool DontSave
    {
        get { return _dontSave; }
        // Both switches clear the map. Turning DontSave on starts with no held writes, and turning
        // it off discards every held write without it ever reaching PlayerPrefs.
        set { _dontSave = value; _unsaved.Clear(); }
    }

    private static T Get<T>(string key, T def)
    {
        object value;
        // A held value of another type yields def. After SetInt("Gold", 5) under DontSave,
        // GetInt("Gold", 1) gives 5, but GetFloat("Gold", 0) gives 0, because the boxed int is not
        // a float.
        if (_unsaved.TryGetValue(key, out value)) return value is T ? (T)value : def;
        return def;
    }

    public static bool HasKey(string key)
    {
        return _unsaved.ContainsKey(key) || PlayerPrefs.HasKey(key);
    }

    public static int GetInt(string key)
    {
        return GetInt(key, 0);
    }

    public static int GetInt(string key, int def)
    {
        return _unsaved.ContainsKey(key) ? Get(key, def) : PlayerPrefs.GetInt(key, def);
    }

    public static void SetInt(string key, int value)
    {
        if (DontSave) _unsaved[key] = value;
        else PlayerPrefs.SetInt(key, value);
    }

    public static float GetFloat(string key, float def)
    {
        return _unsaved.ContainsKey(key) ? Get(key, def) : PlayerPrefs.GetFloat(key, def);
    }

    public static void SetFloat(string key, float value)
    {
        if (DontSave) _unsaved[key] = value;
        else PlayerPrefs.SetFloat(key, value);
    }

    public static string GetString(string key)
    {
        return GetString(key, "");
    }

    public static string GetString(string key, string def)
    {
        return _unsaved.ContainsKey(key) ? Get(key, def) : PlayerPrefs.GetString(key, def);
    }

    public static void SetString(string key, string value)
    {
        if (DontSave) _unsaved[key] = value;
        else PlayerPrefs.SetString(key, value);
    }

    public static T GetObj<T>(string key)
    {
        using (var reader = XmlReader.Create(new StringReader(GetString(key))))
        {
            return (T)new DataContractSerializer(typeof(T)).ReadObject(reader);
        }
    }

    public static void SetObj<T>(string key, T value)
    {
        var text = new StringWriter();
        using (var writer = XmlWriter.Create(text))
        {
            new DataContractSerializer(typeof(T)).WriteObject(writer, value);
        }
        SetString(key, text.ToString());
    }

    public static void Save()
    {
        // While DontSave is on, nothing has been written to PlayerPrefs that would need flushing,
        // so the call does nothing.
        if (!DontSave) PlayerPrefs.Save();
    }
}
