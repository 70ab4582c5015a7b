/*
 * Sets up quests at Start. On the very first run it picks a main quest and rolls the daily quests.
 * Later it re-rolls the daily quests once the time is at least a day past midnight of the stored
 * LastLoginQuest date. Rolling zeroes the daily counters and claim flags, then picks two different
 * DailyQuest items and stores their names and reward counts. Last it sets NewQuest and records the
 * time.
 */
using UnityEngine;

public class InitQuest : MonoBehaviour {
    public System.DateTime LastLoginQuest;

	void Start () {
        if (Pref.HasKey("LastLoginQuest")) {
            LastLoginQuest = Pref.GetObj<System.DateTime>("LastLoginQuest");
            if (System.Math.Abs((System.DateTime.Now - LastLoginQuest.Date).TotalDays) >= 1) {
                InitDailyQuest();
            }
        } else {
            InitMainQuest();
            InitDailyQuest();
        }
	}

    void InitMainQuest() {
        SingletonScript<MainQuest>.Instance.UpdateMainQuest();
    }

    void InitDailyQuest() {
        Pref.SetInt("FinishBuildingNum", 0);
        Pref.SetInt("UseBlockNum", 0);
        Pref.SetInt("InteractiveNum", 0);
        Pref.SetInt("RunDistance", 0);
        Pref.SetInt("QuickBuildNum", 0);
        Pref.SetInt("RecoverBlockNum", 0);
        Pref.SetInt("TransportNum", 0);

        Pref.SetInt("ClaimDailyQuest1", 0);
        Pref.SetInt("ClaimDailyQuest2", 0);

        int taskIndex1 = Random.Range (0, 7);
        // Adding an offset of 1 to 6 to the first index modulo 7 can never give back the same
        // index, so the two daily quests always differ; for example, first index 5 with offset 4
        // gives 2.
        int taskIndex2 = (Random.Range (1, 7) + taskIndex1) % 7;

        Pref.SetString("DailyQuest1", SingletonScript<DailyQuest>.Instance.GetDailyItem(taskIndex1));
        Pref.SetString("DailyQuest2", SingletonScript<DailyQuest>.Instance.GetDailyItem(taskIndex2));

        Pref.SetInt("DailyQuestRewardCount1", SingletonScript<DailyQuest>.Instance.GetDailyRewardCount(taskIndex1));
        Pref.SetInt("DailyQuestRewardCount2", SingletonScript<DailyQuest>.Instance.GetDailyRewardCount(taskIndex2));

        Pref.SetInt ("NewQuest", 1);
        // Written last; DailyMissionBtn treats this key's presence as the sign that DailyQuest1
        // and DailyQuest2 are set.
        Pref.SetObj<System.DateTime> ("LastLoginQuest", System.DateTime.Now);
    }
}
