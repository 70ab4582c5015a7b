/*
 * Holds the configured daily quest list and the Pref counters that measure progress toward them.
 * Each DailyItem names the Pref key of its counter, so progress checks read that key and compare
 * it with maxCount. Each counter method at the bottom adds 1 to one fixed key and posts
 * "UpdateDailyMission" so listeners redraw. Items are found by name, matching the names InitQuest
 * stores in DailyQuest1/DailyQuest2. Block placement is counted through CubeSelector.BlockAdded
 * while this component is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class DailyQuest : SingletonScript<DailyQuest> {
    [System.Serializable]
    public class DailyItem {
        public string name;
        public string iconName;
        /// <summary>
        /// Progress is read from Pref under this key; for it to move, it must be one of the keys
        /// the methods below increment.
        /// </summary>
        public string curCountKey;
        public int maxCount;
        public string rewardType;
        public string rewardIcon;
        public int rewardCountMin;
        public int rewardCountMax;
    }

    /// <summary>
    /// InitQuest picks items by index 0 to 6, so the list needs at least seven entries in the
    /// intended order.
    /// </summary>
    public List<DailyItem> dailyItems;

    /// <summary>
    /// Pairing this with the removal in OnDisable ties block counting to this component being
    /// enabled and leaves no handler on the static event afterwards.
    /// </summary>
    void OnEnable() {
        CubeSelector.BlockAdded += UseBlock;
    }

    void OnDisable() {
        CubeSelector.BlockAdded -= UseBlock;
    }

    public string GetDailyItem(int index) {
        return dailyItems[index].name;
    }
	
    public int GetDailyRewardCount(int index) {
        // Integer Random.Range excludes its upper bound, so the +1 makes rewardCountMax reachable;
        // for example, min 2 and max 4 yields 2, 3 or 4.
        return Random.Range(dailyItems[index].rewardCountMin, dailyItems[index].rewardCountMax + 1);
    }

    public bool IsFinish(string name) {
        DailyItem dailyitem = GetItem(name);
        // The name must match an item; GetItem returns null otherwise and this line dereferences
        // it.
        return Pref.GetInt(dailyitem.curCountKey) >= dailyitem.maxCount;
    }

    public DailyItem GetItem(string name) {
        for (int i = 0; i < dailyItems.Count; i++) {
            // Linear search returning the first match; with duplicate names, later entries are
            // never returned.
            if(dailyItems[i].name.Equals(name)) {
                return dailyItems[i];
            }
        }

        return null;
    }

    public string GetRewardType(string name) {
        return GetItem(name).rewardType;
    }

    public string GetIcon(string name) {
        return GetItem(name).iconName;
    }

    public string GetRewardIcon(string name) {
        return GetItem(name).rewardIcon;
    }

    public int GetCurCount(string name) {
        return Pref.GetInt(GetItem(name).curCountKey);
    }

    public void UseBlock() {
        // Read-modify-write of the counter. The posted string is ignored by DailyMission and
        // handled by DailyMissionBtn.
        int useBlockNum = Pref.GetInt("UseBlockNum");
        Pref.SetInt("UseBlockNum", useBlockNum + 1);
        EventManager.Instance.Post<string>("UpdateDailyMission");
    }

    public void FinishBuilding() {
        int num = Pref.GetInt("FinishBuildingNum");
        Pref.SetInt("FinishBuildingNum", num + 1);

        EventManager.Instance.Post<string>("UpdateDailyMission");
    }

    public void Transport() {
        int num = Pref.GetInt("TransportNum");
        Pref.SetInt("TransportNum", num + 1);

        EventManager.Instance.Post<string>("UpdateDailyMission");
    }

    public void RecoverBlock() {
        int num = Pref.GetInt("RecoverBlockNum");
        Pref.SetInt("RecoverBlockNum", num + 1);

        EventManager.Instance.Post<string>("UpdateDailyMission");
    }

    public void QuickBuild() {
        int num = Pref.GetInt("QuickBuildNum");
        Pref.SetInt("QuickBuildNum", num + 1);

        EventManager.Instance.Post<string>("UpdateDailyMission");
    }

    public void RunDistance() {
        int num = Pref.GetInt("RunDistance");
        Pref.SetInt("RunDistance", num + 1);

        EventManager.Instance.Post<string>("UpdateDailyMission");
    }

    public void InteractiveWithAnimal() {
        int num = Pref.GetInt("InteractiveNum");
        Pref.SetInt("InteractiveNum", num + 1);

        EventManager.Instance.Post<string>("UpdateDailyMission");
    }
}
