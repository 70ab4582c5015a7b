/*
 * On click, grants both rewards of the daily slot given by index, reading them from Pref keys
 * ending in that index. The first reward adds gold or gems by RewardIcon, buys a building, or adds
 * one Animal item. The second adds DailyQuestRewardCount to gold, gems or experience by the
 * quest's reward type, and other types add nothing. The slot is then marked claimed, the UI
 * refreshed and UpdateDailyMission posted.
 */
using UnityEngine;

public class ClaimDailyMissionBtn : MonoBehaviour {
    public int index;

    public DailyMission dailyMission;
    public Backpack backpack;
    public BuildingManager buildingManager;

    void OnClick() {
        if (Pref.GetString("RewardIcon" + index).Equals("Gold"))
        {
            backpack.Gold += Pref.GetInt("RewardNum" + index);
        }
        else if (Pref.GetString("RewardIcon" + index).Equals("Gem"))
        {
            backpack.Gem += Pref.GetInt("RewardNum" + index);
        }
        else if (Pref.GetInt("RewardBuilding" + index) == 1)
        {
            buildingManager.BuyBuilding(Pref.GetString("RewardIcon" + index));
        }
        else {
            var item = Item.FromString("Animal-" + Pref.GetString("RewardIcon" + index));
            item.SetCount(backpack.Player,item.Count(backpack.Player) + 1);
        }

        string name = Pref.GetString("DailyQuest" + index);
        string type = DailyQuest.Instance.GetRewardType(name);
        int count = Pref.GetInt("DailyQuestRewardCount" + index);
        if (type.Equals("gold"))
        { 
            backpack.Gold += count;
        }
        else if (type.Equals("gem"))
        {
            backpack.Gem += count;
        }
        else if (type.Equals("exp"))
        {
            backpack.Player.Exp += count;
        }
        Pref.SetInt("ClaimDailyQuest" + index, 1);
        dailyMission.UpdateDailyUI();
        EventManager.Instance.Post<string>("UpdateDailyMission");
    }
}
