using UnityEngine;

public class LogText : MonoBehaviour {

    string output;
    string stack;
    
    void Awake() {
        Application.RegisterLogCallback(HandleLog);
    }

    void OnDestroy() {
        Application.RegisterLogCallback(null);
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
            // Warnings and errors put their stack trace under their message in NGUI red markup.
            output = output.Insert(logString.Length, "[FF0000]" + stackTrace + "[-]");
        }


        GetComponent<UILabel>().text = output;
    }
}
