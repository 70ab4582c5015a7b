using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug figures shown on screen; TimeProfiler keeps the last timing of each profiled call.
/// It hands Unity's log to DebugMessage.
/// </summary>
public class UnityDebugInfo : MonoBehaviour
{
    public static UnityDebugInfo Instance;

    public IDictionary<string, string> TimeProfiler = new Dictionary<string, string>();

    void Awake()
    {
        Instance = this;
        Application.RegisterLogCallback(DebugMessage.Handle);
    }
}
