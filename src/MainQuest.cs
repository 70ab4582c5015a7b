/*
 * Tracks the single current main quest, stored by name in the MainQuest pref; it is finished once
 * one building of that name has been built. Build counts and claim flags live in Pref under
 * "<name>Count" and "<name>Claim". UpdateMainQuest keeps the current quest while it is unfinished
 * or unclaimed. Otherwise it picks a random new one among items at or below the player's level
 * that are not both finished and claimed. Claim marks the current one and moves on, and each
 * change posts "UpdateMainQuest".
 */
using UnityEngine;
using System.Collections.Generic;
	
public class MainQuest : SingletonScript<MainQuest> {
    [System.Serializable]
    public class MainItem {
        public string name;
        /// <summary>
        /// Items whose level is above Player_Level (default 1) are skipped when picking a new
        /// quest.
        /// </summary>
        public int level;
        public string rewardType;
        public string rewardIcon;
        public int rewardCount;
    }

    public List<MainItem> mainItems;

    public void UpdateMainQuest() {
        if (Pref.HasKey ("MainQuest")) {
            string name = Pref.GetString("MainQuest");
            // Keeps the current quest unless it is both built and claimed; listeners still receive
            // the event and redraw.
            if(!IsFinish(name) || !IsItemClaimed(name)) {
                EventManager.Instance.Post<string>("UpdateMainQuest");
                return;
            }
        }
        string newItem = GetNewMainItem();
        // When nothing is eligible the old name stays stored, so a finished and claimed quest
        // remains current.
        if (!string.IsNullOrEmpty(newItem)) {
            Pref.SetString("MainQuest", newItem);
        }
        EventManager.Instance.Post<string>("UpdateMainQuest");
    }

    public void FinishBuilding(string name) {
        Pref.SetInt (name + "Count", GetBuildingNum (name) + 1);
        EventManager.Instance.Post<string>("UpdateMainQuest");
    }

    public int GetBuildingNum(string name) {
        return Pref.GetInt (name + "Count", 0);
    }

    public bool IsItemClaimed(string name) {
        return Pref.GetInt (name + "Claim", 0) == 1;
    }
	
    public bool IsFinish(string name) {
        int curCount = GetBuildingNum (name);
        // A main quest counts as finished after one building of that name, the same target
        // DailyMission displays.
        int maxCount = 1;
        return (curCount >= maxCount);
    }
	
    public string GetNewMainItem() {
        // GetItemCount applies the same filter as the loop below, so index picks uniformly among
        // eligible items; for example, with 3 eligible items, index 2 returns the third. With none
        // eligible, the loop finds no match and the result is an empty string.
        int index = Random.Range(0, GetItemCount());
        int count = 0;
        int playerLevel = Pref.GetInt("Player_Level", 1);

        for (int i = 0; i < mainItems.Count; i++) {
            if (mainItems[i].level > playerLevel) 
                continue;

            if (!IsFinish(mainItems[i].name) || !IsItemClaimed(mainItems[i].name)) {
                if (count == index) {
                    return mainItems[i].name;
                }
                count++;
            }
        }
        return string.Empty;
    }
	
    public int GetItemCount() {
        int count = 0;
        int playerLevel = Pref.GetInt("Player_Level", 1);

        for (int i = 0; i < mainItems.Count; i++) {
            if (mainItems[i].level > playerLevel) 
                continue;

            if (!IsFinish(mainItems[i].name) || !IsItemClaimed(mainItems[i].name)) {
                count++;
            }
        }
        return count;
    }

    public string GetCurRewardType() {
        return GetItem(Pref.GetString ("MainQuest")).rewardType;
    }

    public int GetCurRewardCount() {
        return GetItem(Pref.GetString ("MainQuest")).rewardCount;
    }

    public void Claim() {
        string name = Pref.GetString ("MainQuest");
        // Claim grants nothing itself. Read GetCurRewardType and GetCurRewardCount before calling
        // it, because UpdateMainQuest may replace the stored MainQuest name.
        Pref.SetInt (name + "Claim", 1);

        UpdateMainQuest ();
    }

    public MainItem GetItem(string name) {
        for (int i = 0; i < mainItems.Count; i++) {
            if(mainItems[i].name.Equals(name)) {
                return mainItems[i];
            }
        }

        return null;
    }
}
