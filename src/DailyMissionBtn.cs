/*
 * Drives the button that opens the daily mission panel. The button is hidden at start until daily
 * quests have been set up (the LastLoginQuest key exists). A "new" tip shows while the NewQuest
 * pref is 1. A red dot lights when either daily quest or the main quest is finished but unclaimed.
 * UpdateMission runs once in Start and again on string events; clicking opens the panel and clears
 * the tip.
 */
using UnityEngine;

public class DailyMissionBtn : MonoBehaviour {
    public DailyMission dailyMission;
    public GameObject redPoint;
    public GameObject newTip;

    void Awake() {
        EventManager.Instance.Register<string>(UpdateMission);
    }

	void Start () {
        if (!Pref.HasKey ("LastLoginQuest")) {
            gameObject.SetActiveRecursively(false);
        }

        // InitQuest sets NewQuest to 1 when a new day's quests are rolled, and OnClick clears it.
        newTip.SetActiveRecursively(Pref.GetInt ("NewQuest", 0) == 1);
        UpdateMission ("UpdateDailyMission");
	}

    void UpdateMission(string data) {
        // A main-quest update counts once the day's quests are set up (LastLoginQuest is written
        // after DailyQuest1 and DailyQuest2).
        if (data.Equals ("UpdateDailyMission") || (data.Equals ("UpdateMainQuest") && Pref.HasKey ("LastLoginQuest"))) {
            // The dot is cleared first and then set by any of the checks below, so it reflects the
            // current state instead of accumulating.
            redPoint.SetActiveRecursively(false);
            string task1 = Pref.GetString("DailyQuest1");
            string task2 = Pref.GetString("DailyQuest2");

            if ((SingletonScript<DailyQuest>.Instance.IsFinish(task1) && Pref.GetInt("ClaimDailyQuest1") == 0) ||
                (SingletonScript<DailyQuest>.Instance.IsFinish(task2) && Pref.GetInt("ClaimDailyQuest2") == 0)) {
                redPoint.SetActiveRecursively(true);
            }

            string name = Pref.GetString("MainQuest");
            if(SingletonScript<MainQuest>.Instance.IsFinish(name) && !SingletonScript<MainQuest>.Instance.IsItemClaimed(name)) {
                redPoint.SetActiveRecursively(true);
            }
        }
    }

    void OnClick() {
        dailyMission.Show ();
        newTip.SetActiveRecursively (false);
        Pref.SetInt ("NewQuest", 0);
    }

    void OnDestroy() {
        EventManager.Instance.Unregister<string>(UpdateMission);
    }
}
