/*
 * Adds one to the PlayMinuteNum pref for each 60 seconds of Update time and posts
 * "UpdateDailyMission".
 */
using UnityEngine;

public class PlayTime : SingletonScript<PlayTime> {
    private float time;

    void Update() {
        time += Time.deltaTime;
        if (time >= 60) {
            // Subtracting 60 instead of zeroing keeps the remainder; for example, 60.02 leaves
            // 0.02 toward the next minute.
            time -= 60;
            int newPlayTime = Pref.GetInt("PlayMinuteNum") + 1;
            Pref.SetInt("PlayMinuteNum", newPlayTime);
            EventManager.Instance.Post<string>("UpdateDailyMission");
        }
    }
}
