/*
 * Asks the linked BuildingStateDisplay to refresh its helper every frame.
 */
using UnityEngine;

public class BuildingHelper : MonoBehaviour {
    public BuildingStateDisplay display;

    void Update() {
        display.UpdateHelper();
    }
}
