/*
 * Runs a typed debug command: the first space-separated word of the label text picks a handler
 * from a shared static table, and that handler gets the full text.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using MyDebuger;

public class DebugCommand : MonoBehaviour {
    public static Dictionary<string, Action<string>> CommandList = new Dictionary<string,Action<string>>();

    public UILabel Label;
    public void Apply() {
        try {
            string str = Label.text;
            string key = str.Split(' ')[0];
            // Unknown keys are ignored, and exceptions from handlers are logged rather than
            // thrown.
            if (CommandList.ContainsKey(key)) {
                CommandList[key](str);
            }
        } catch (Exception e) {
            Debuger.LogError(e);
        }

    }
}
