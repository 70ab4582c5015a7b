/*
 * Shows captured log messages in three tabbed lists: log, warning and error. On wake it replays
 * the messages already stored in DebugMessage's Info, Warning and Error collections. It then
 * subscribes to CustomHandle to append new messages as they arrive, and unsubscribes on destroy.
 * Current picks the panel that Update shows and is set by the Log, Waring and Error methods. The
 * constructor registers a LOG command that toggles the whole displayer.
 */
using UnityEngine;
using MyDebuger;

public class DebugLogDisplayer : MonoBehaviour {
    public enum Type {
        Log,
        Warning,
        Error
    }

    public UITextList InfoList;
    public GameObject InfoPanel;
    public UITextList WarningList;
    public GameObject WarningPanel;
    public UITextList ErrorList;
    public GameObject ErrorPanel;
    int i = 0;
    void Awake() {
        DebugMessage.CustomHandle += new System.Action<string, string, LogType>(OnNewLog);

        for (int i = 0; i < DebugMessage.Info.Count; i++) {
            DebugMessage.LogMessage msg = DebugMessage.Info[i];
            InfoList.Add(string.Format("{0}\n{1}", msg.Condition, msg.StackTrace));
        }
        for (int i = 0; i < DebugMessage.Warning.Count; i++) {
            DebugMessage.LogMessage msg = DebugMessage.Warning[i];
            WarningList.Add(string.Format("{0}\n{1}", msg.Condition, msg.StackTrace));
        }
        for (int i = 0; i < DebugMessage.Error.Count; i++) {
            DebugMessage.LogMessage msg = DebugMessage.Error[i];
            ErrorList.Add(string.Format("{0}\n{1}", msg.Condition, msg.StackTrace));
        }
    }

    void Start() {
        Debuger.LogWarning("StartLog");
    }

    void OnNewLog(string condition, string stackTrace, LogType type) {
        string fullString = condition + "\n" + stackTrace;
        switch (type) {
            case LogType.Log:
                InfoList.Add(fullString);
                break;
            case LogType.Warning:
                WarningList.Add(fullString);
                break;
            // Every type other than Log and Warning, such as Error, Assert and Exception, goes to
            // the error list.
            default:
                ErrorList.Add(fullString);
                break;
        }
    }

    /// <summary>
    /// Runs when the component is created, so LOG is registered even before Awake; the last
    /// instance created owns the key.
    /// </summary>
    public DebugLogDisplayer() {
        DebugCommand.CommandList["LOG"] = ShowLogBox;
    }

    void ShowLogBox(string command) {
        gameObject.SetActiveRecursively(!gameObject.active);
    }

    /// <summary>
    /// Exactly one panel, the one matching Current, is active after each frame.
    /// </summary>
    void Update() {
        InfoPanel.SetActiveRecursively(Current == Type.Log);
        WarningPanel.SetActiveRecursively(Current == Type.Warning);
        ErrorPanel.SetActiveRecursively(Current == Type.Error);
    }

    public Type Current;

    public void Waring() {
        Current = Type.Warning;
    }
    public void Log() {
        Current = Type.Log;

    }
    public void Error() {
        Current = Type.Error;

    }

    void OnDestroy() {
        // A new delegate for the same method on the same instance compares equal to the one added,
        // so this removes the subscription.
        DebugMessage.CustomHandle -= new System.Action<string, string, LogType>(OnNewLog);
    }
}
