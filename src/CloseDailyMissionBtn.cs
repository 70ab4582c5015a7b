/*
 * On click, deactivates the daily mission object and all its children.
 */
using UnityEngine;

public class CloseDailyMissionBtn : MonoBehaviour {
    public GameObject dailyMission;
    void OnClick() {
        dailyMission.SetActiveRecursively(false);
    }
}
