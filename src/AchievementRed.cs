/*
 * Counts the achievement flags saved in preferences, shows that number on a label and hides the
 * object when none are set. Start subscribes to string events and refreshes once right away. Only
 * the "ClickAchievement" message triggers a recount. OnDestroy removes the subscription.
 */
using UnityEngine;
using System;
using MyDebuger;

/// <summary>
/// 成就小红点
/// </summary>
public class AchievementRed : MonoBehaviour{

    public Achievement achievement;
    public UILabel achievementCount;
	
    void Start()
    {
        EventManager.Instance.Register<string>(UpdateUI);
        // Runs the count once at start so the label is correct before any event arrives.
        UpdateUI("ClickAchievement");
    }

    private void UpdateUI(string data)
    {
        // Any other string message is ignored and leaves the label unchanged.
        if (data.Equals("ClickAchievement"))
        {
            int n = 0;
            foreach (var item in achievement.PlayHours)
            {
                // For example, a PlayHours entry of 10 builds the key "PlayFor10Hours". It counts
                // only when its stored value is exactly 1, and a missing key reads as 0.
                string key = String.Format("PlayFor{0}Hours", item);
                if (Pref.GetInt(key, 0) == 1)
                {
                    ++n;
                    Debuger.Log(key);
                }

            }
            foreach (var item in achievement.UseBlocks)
            {
                string key = String.Format("Use{0}Blocks", item);
                if (Pref.GetInt(key, 0) == 1)
                {
                    ++n;
                    Debuger.Log(key);
                }

            }
            foreach (var item in achievement.Buildings)
            {
                string key = String.Format("Finish{0}Buildings", item);
                if (Pref.GetInt(key, 0) == 1)
                {
                    ++n;
                    Debuger.Log(key);
                }

            }
            foreach (var item in achievement.GetAnimals)
            {
                string key = String.Format("Have{0}Animals", item);
                if (Pref.GetInt(key, 0) == 1)
                {
                    ++n;
                    Debuger.Log(key);
                }

            }
            foreach (var item in achievement.LoginDays)
            {
                string key = String.Format("LoginFor{0}Days", item);
                if (Pref.GetInt(key, 0) == 1)
                {
                    ++n;
                    Debuger.Log(key);
                }

            }
            foreach (var item in achievement.Levels)
            {
                string key = String.Format("ArrivalLevel{0}", item);
                if (Pref.GetInt(key, 0) == 1)
                {
                    ++n;
                    Debuger.Log(key);
                }

            }
            achievementCount.text = n.ToString();
            // With a count of 0, this object and its children are deactivated. Deactivating does
            // not call OnDestroy, so the subscription stays registered.
            gameObject.SetActiveRecursively(n > 0);
        }
    }

    void OnDestroy()
    {
        EventManager.Instance.Unregister<string>(UpdateUI);
    }
}
