/*
 * A singleton that shows one message in its label, replacing the previous text.
 */
using UnityEngine;

public class DebugLog : SingletonScript<DebugLog> {
    public UILabel lb;

    public void SetLog(string str) {
        lb.text = str;
    }
}
