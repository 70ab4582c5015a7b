/*
 * Static wrappers around Unity's Debug logging that drop every message unless EnableLog is true,
 * and it is false by default. The single-argument overloads forward with a null context. LogWS
 * adds a prefix and then goes through Log, so every path shares the one switch.
 */
using UnityEngine;


namespace MyDebuger
{
public class Debuger
{
    /// <summary>
    /// Public and static, so setting it turns logging on or off for all callers at once.
    /// </summary>
    public static bool EnableLog = false;

    public static void LogWS(System.Object message)
    {
        Log ("devuser log: " + message);
    }
    public static void Log(System.Object message)
    {
        Log(message, null);
    }
    public static void Log(System.Object message, Object context)
    {
        if (EnableLog)
        {
            Debug.Log(message, context);
        }
    }
    
    public static void LogError(System.Object message)
    {
        LogError(message, null);
    }
    public static void LogError(System.Object message, Object context)
    {
        if (EnableLog)
        {
            Debug.LogError(message, context);
        }
    }
    
    public static void LogWarning(System.Object message)
    {
        LogWarning(message, null);
    }
    public static void LogWarning(System.Object message, Object context)
    {
        if (EnableLog)
        {
            Debug.LogWarning(message, context);
        }
    }
}
}
