using UnityEngine;

public class LogText : MonoBehaviour {

    string output;
    string stack;
    
    void Awake() {
        Application.RegisterLogCallback(HandleLog);
    }
    
    // Update is called once per frame
    void Update() {
    
    }

    void HandleLog(string logString, string stackTrace, LogType type) {
        // Newest message first. Once the text passes 2000 characters it restarts from the latest
        // message alone.
        output = logString + "\n" + output;
        stack = stackTrace;
        if (output.Length > 2000) {
            output = logString;
        }
        if (type != LogType.Log) {
            // Warnings and errors append their stack trace in NGUI red markup.
            output += "[FF0000]" + stackTrace + "[-]";
        }


        GetComponent<UILabel>().text = output;
    }
}
