/*
 * On click, adds the current main quest's reward count to gold, gems or player experience
 * according to its type, then tells MainQuest the reward is claimed; other types grant nothing.
 */
using UnityEngine;

public class ClaimMainQuestBtn : MonoBehaviour {

    public DailyMission dailyMission;
    public Backpack backpack;

    void OnClick()
    {
        var type = MainQuest.Instance.GetCurRewardType();
        var count = MainQuest.Instance.GetCurRewardCount();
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
        MainQuest.Instance.Claim();
    }
}
