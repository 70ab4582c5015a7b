/*
 * Rolls a fresh pair of daily missions on the first Start, and on any later Start at least a day
 * past midnight of the stored LastLoginMission date. A roll resets the mission counters and picks
 * two different mission types out of three. For each slot it stores an icon, a title, a demanded
 * amount and a random reward (gold, gems, a building or an animal) under Pref keys ending in 1 or
 * 2. It then sets NewMission and stores the current time as LastLoginMission. Building rewards are
 * picked uniformly among buildings with zero GainGold and zero GainExp.
 */
using UnityEngine;

public class InitDailyMission : MonoBehaviour {
    public System.DateTime LastLoginMission;
    public Buildings buildings;
    public AnimalManager animalManager;
    private int count = 0;

	void Start () {
        if (Pref.HasKey("LastLoginMission")) {
            LastLoginMission = Pref.GetObj<System.DateTime>("LastLoginMission");
            // Measures from midnight of the stored day, so any start on a later calendar day
            // qualifies; for example, stored 23:50 and next start 00:05 is 1 day and 5 minutes
            // later. Abs also triggers a roll when the clock is at least a day behind that
            // midnight.
            if (System.Math.Abs((System.DateTime.Now - LastLoginMission.Date).TotalDays) >= 1) {
                UpdateDailyMission();
            }
        } else {
            // On the first run the field gets a time one day back; UpdateDailyMission then stores
            // the real current time in Pref.
            LastLoginMission = System.DateTime.Now.AddDays(-1);
            UpdateDailyMission();
        }
	}

    public void UpdateDailyMission() {
        Pref.SetInt ("FinishBuildingNum", 0);
        Pref.SetInt ("UseBlockNum", 0);
        Pref.SetInt ("PlayMinuteNum", 0);

        Pref.SetInt ("ClaimTask1", 0);
        Pref.SetInt ("ClaimTask2", 0);

        // Random.Range(0, 3) yields 0, 1 or 2, and the second slot takes the next type modulo 3,
        // so the slots always differ; for example, 2 gives slots 2 and 0.
        int taskIndex = Random.Range (0, 3);
        int task1 = taskIndex;
        int task2 = (taskIndex + 1) % 3;

        Pref.SetInt ("TaskIndex1", task1);
        Pref.SetInt ("TaskIndex2", task2);

        InitTask (1, task1);
        InitTask (2, task2);
        
        // Written only after both slots are filled, together with the timestamp below.
        Pref.SetInt ("NewMission", 1);

        Pref.SetObj<System.DateTime> ("LastLoginMission", System.DateTime.Now);
    }

    public void InitTask(int index, int taskIndex) {
        // Cleared for every slot and set to 1 only for a building reward, so a flag from a
        // previous roll never carries over.
        Pref.SetInt ("RewardBuilding" + index, 0);

        if (taskIndex == 0) {
            Pref.SetString ("MissionIcon" + index, "build");
            Pref.SetInt ("DemandNum" + index, 1);
            Pref.SetString ("MissionTitle" + index, "Finish 1 Building");

            // Picks reward type 0 to 3 with equal chance; each branch writes RewardIcon and
            // RewardNum.
            int rewardType = Random.Range (0, 4);

            if (rewardType == 0) {
                Pref.SetString ("RewardIcon" + index, "Gold");

                // The draw is 5 to 10 inclusive, so times 100 the reward is 500 to 1000 gold in
                // steps of 100.
                int rewardNum = Random.Range (5, 11);
                Pref.SetInt ("RewardNum" + index, rewardNum * 100);

            } else if (rewardType == 1) {
                Pref.SetString ("RewardIcon" + index, "Gem");
                Pref.SetInt ("RewardNum" + index, 15);
            } else if (rewardType == 2) {
                Pref.SetInt("RewardBuilding" + index, 1);
                Pref.SetString ("RewardIcon" + index, GetRandBuildingName());
                Pref.SetInt ("RewardNum" + index, 1);
            } else if (rewardType == 3) {
                // Requires animalManager.animals to have at least one entry.
                int animalIndex = Random.Range(0, animalManager.animals.Count);
                Pref.SetString ("RewardIcon" + index, animalManager.animals[animalIndex]);
                Pref.SetInt ("RewardNum" + index, 1);
            }
        } else if (taskIndex == 1) {
            Pref.SetString ("MissionIcon" + index, "block");

            // Demand is 100, 200 or 300 blocks, and the title embeds the same number.
            int demandNum = Random.Range(1, 4);
            Pref.SetInt ("DemandNum" + index, demandNum * 100);
            Pref.SetString("MissionTitle" + index, "Use " + demandNum * 100 + " Blocks");

            int rewardType = Random.Range (0, 4);
            if (rewardType == 0) {
                Pref.SetString ("RewardIcon" + index, "Gold");
                // Gold scales with demand: 500, 750 or 1000 for 100, 200 or 300 blocks.
                Pref.SetInt ("RewardNum" + index, 250 * (1 + demandNum));
            } else if (rewardType == 1) {
                Pref.SetString ("RewardIcon" + index, "Gem");
                // Gem rewards are 15, 20 or 30 by demand; demandNum is always 1 to 3, so one
                // branch always applies.
                if(demandNum == 1) {
                    Pref.SetInt ("RewardNum" + index, 15);
                } else if(demandNum == 2) {
                    Pref.SetInt ("RewardNum" + index, 20);
                } else if(demandNum == 3) {
                    Pref.SetInt ("RewardNum" + index, 30);
                }
            } else if (rewardType == 2) {
                Pref.SetInt("RewardBuilding" + index, 1);
                Pref.SetString ("RewardIcon" + index, GetRandBuildingName());
                Pref.SetInt ("RewardNum" + index, 1);
            } else if (rewardType == 3) {
                int animalIndex = Random.Range(0, animalManager.animals.Count);
                Pref.SetString ("RewardIcon" + index, animalManager.animals[animalIndex]);
                Pref.SetInt ("RewardNum" + index, 1);
            }
        } else if (taskIndex == 2) {
            Pref.SetString ("MissionIcon" + index, "time");
            // The title states 10 minutes. PlayTime raises PlayMinuteNum by one per minute of
            // play, and UpdateDailyMission resets that counter.
            Pref.SetInt ("DemandNum" + index, 10);
            Pref.SetString ("MissionTitle" + index, "Play for 10 minutes");

            int rewardType = Random.Range (0, 4);
            if (rewardType == 0) {
                Pref.SetString ("RewardIcon" + index, "Gold");

                int rewardNum = Random.Range (5, 11);
                Pref.SetInt ("RewardNum" + index, rewardNum * 100);
            } else if (rewardType == 1) {
                Pref.SetString ("RewardIcon" + index, "Gem");
                Pref.SetInt ("RewardNum" + index, 15);
            } else if (rewardType == 2) {
                Pref.SetInt("RewardBuilding" + index, 1);
                Pref.SetString ("RewardIcon" + index, GetRandBuildingName());
                Pref.SetInt ("RewardNum" + index, 1);
            } else if (rewardType == 3) {
                int animalIndex = Random.Range(0, animalManager.animals.Count);
                Pref.SetString ("RewardIcon" + index, animalManager.animals[animalIndex]);
                Pref.SetInt ("RewardNum" + index, 1);
            }
        }
    }

    public string GetRandBuildingName() {
        // count is cached across calls: the first call with a nonzero result counts the qualifying
        // buildings once, and later calls reuse it. If none qualify, count stays 0 and is
        // recounted on the next call.
        if (count == 0) {
            for (int i = 0; i < buildings.BuildingList.Count; i++) {
                if (buildings.Repertory.Buildings[i].GainGold == 0 &&
                    buildings.Repertory.Buildings[i].GainExp == 0) {
                    count++;
                }
            }
        }

        // Picks the index-th qualifying building; for example, with qualifying positions 2, 5 and
        // 9, index 1 returns BuildingList[5].
        int index = Random.Range (0, count);

        for (int i = 0; i < buildings.BuildingList.Count; i++) {
            if (buildings.Repertory.Buildings[i].GainGold == 0 &&
                buildings.Repertory.Buildings[i].GainExp == 0) {
                if (index == 0) {
                    return buildings.BuildingList [i];
                }
                index--;
            }
        }
        // Fallback when the scan ends without a match, such as when no building qualifies.
        return "EiffelTower";
    }
}
