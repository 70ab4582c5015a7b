/*
 * Main menu screen that shows the full-screen ad only the first time it wakes in a run, logs an
 * open event, and loads the start scene on Play.
 */
using UnityEngine;

public class Welcome : MonoBehaviour
{
    public UIRoot Root;
    public UITexture Background;
    float _width;
    float _height;
    public GameObject FullAd;
    public float Force;

    public static bool First = true;
    void Awake() {
        FullAd.SetActiveRecursively(First);
        First = false;
        Platform.LogEvent("Main_Open");
    }

    public void CalculateSize() {
        // Converts screen pixels to UI units; with an active height of 640 on a 1280-pixel screen,
        // the ratio is 0.5 and a 720-pixel width becomes 360.
        float ratio = (float)Root.activeHeight / Screen.height;

        _width = Mathf.Ceil(Screen.width * ratio);
        _height = Mathf.Ceil(Screen.height * ratio);
    }

    void Update() {
    }

    public void Play() {
        Application.LoadLevel("start");
    }

    public void MoreGame() {

    }
}
