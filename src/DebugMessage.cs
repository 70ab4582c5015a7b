/*
 * Handle takes the same arguments as Unity's log callback. Each call stores one message in one of
 * three shared static lists, then passes the original arguments on to CustomHandle if anything has
 * subscribed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the messages of Unity's log by kind and passes each new one to CustomHandle.
/// </summary>
public static class DebugMessage
{
    public class LogMessage
    {
        public string Condition;
        public string StackTrace;
    }

    public static event Action<string, string, LogType> CustomHandle;

    public static IList<LogMessage> Info = new List<LogMessage>();
    public static IList<LogMessage> Warning = new List<LogMessage>();
    public static IList<LogMessage> Error = new List<LogMessage>();

    public static void Handle(string condition, string stackTrace, LogType type)
    {
        var message = new LogMessage {Condition = condition, StackTrace = stackTrace};
        switch (type)
        {
            case LogType.Log: Info.Add(message); break;
            case LogType.Warning: Warning.Add(message); break;
            // Every log type other than Log and Warning lands here, such as Error, Assert or
            // Exception.
            default: Error.Add(message); break;
        }
        if (CustomHandle != null)
            CustomHandle(condition, stackTrace, type);
    }
}
