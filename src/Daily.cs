/*
 * Runs a seven-slot daily login reward cycle that is stored through Pref, grants the reward for
 * the current slot into the player's backpack, and drives the slot grid and the reward popup.
 * Start loads the saved state, advances the slot when the calendar date has changed, refreshes the
 * view and wires the OK button. Clicking OK goes through GetTodayReward, which calls GetReward to
 * grant and save, then fills and shows the reward panel. Disabling the object also calls
 * GetReward. Because LastReward's date is compared with LastLog's date, a second call on the same
 * date grants nothing. Save writes nothing while offline.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using MyDebuger;
using UnityEngine;

using Libs;

using Libs.Unity;
using Libs.Unity.Attributes;
using Layout = Libs.Unity.Attributes.LayoutAttribute;
using Voxel.World;

/// <summary>
/// OnEnable subscribes to YcGroup.AfterEnable, so that component has to be present.
/// </summary>
[RequireComponent(typeof(YcGroup))]
public class Daily : YcBehaviour, ISavable
{
    [MonoBean]
    Achievement achievement;
    public static bool Showed = false;
    /// <summary>
    /// One slot of the cycle. Target is the key passed to AddItem, Count is the amount, and the
    /// widgets are restyled by UpdateView. Get is the mark shown on claimed slots.
    /// </summary>
    [Serializable]
    public class DailyInfo
    {
        public string Target;
        public int Count = 0;
        public UISprite Node;
        public UILabel Day;
        public UISprite Sprite;
        public UILabel CountLabel;
        public GameObject Get;
        public bool Special = false;
    }

    [Serializable]
    public class RewardPanel
    {
        public GameObject Panel;
        public UISprite Item;
        public UILabel Count;
    }
    /// <summary>
    /// Indexed by Today, which runs from 0 to 6, so at least seven entries are needed. UpdateView
    /// walks every entry.
    /// </summary>
    public DailyInfo[] Infos;
    public DateTime LastLog;
    public DateTime LastReward;
    /// <summary>
    /// Slot index in the seven-day cycle, saved under "LoginDay".
    /// </summary>
    int Today = 0; //Loginday
    /// <summary>
    /// Running count of login days, saved under "TotalDay" and copied into the achievement data.
    /// </summary>
    int TotalDay = 0; //LoginDay

    [MonoBean]
    Player _player;
    public UIButton OK;
    public RewardPanel Reward;

    /// <summary>
    /// Set by Load only when no "LastLog" key exists yet.
    /// </summary>
    bool _first = false;
    // Use this for initialization
    void Start()
    {
        Load();
        UpdateLoginDay();
        UpdateView();
        if (_first)
        {
            Today = 0;
        }

        OK.onClick.Add(new EventDelegate(GetTodayReward));
        Debuger.Log(LastLog.Date);
        Debuger.Log(LastReward.Date);

        // Deactivating the object here also fires OnDisable, which calls GetReward. GetReward
        // returns early in both of these cases, so nothing is granted.
        if (LastLog.Date == LastReward.Date || !Platform.Online)
        {
            Debuger.Log("Close");

            gameObject.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// "coin" and "gem" go straight to backpack currency. Any other key is parsed by
    /// Item.FromString and that item's count is raised by count.
    /// </summary>
    void AddItem(string itemName, int count)
    {
        switch (itemName)
        {
            case "coin":
                _player.Backpack.Gold += count;
                break;
            case "gem":
                _player.Backpack.Gem += count;
                break;
            default:
                var item = Item.FromString(itemName);
                item.SetCount(_player, item.Count(_player) + count);

                break;
        }
    }

    void GetReward()
    {

        if (LastReward.Date == LastLog.Date)
            return;

        if (!Platform.Online)
            return;

        // The stamp is set before granting; the Save that follows stores it together with the
        // reward.
        LastReward = Platform.Now();
        // Slots 0 to 5 grant from Infos. Slot 6 ignores Infos and alternates on the parity of
        // Daily7: 0 gives 100 gems, then GetTodayReward raises it to 1, so the next cycle gives
        // 8000 coins. Only GetTodayReward increments Daily7.
        switch (Today)
        {
            case 0:
                AddItem(Infos[Today].Target, Infos[Today].Count);
                break;
            case 1:
                AddItem(Infos[Today].Target, Infos[Today].Count);
                break;
            case 2:
                AddItem(Infos[Today].Target, Infos[Today].Count);
                break;
            case 3:
                AddItem(Infos[Today].Target, Infos[Today].Count);
                break;
            case 4:
                AddItem(Infos[Today].Target, Infos[Today].Count);
                break;
            case 5:
                AddItem(Infos[Today].Target, Infos[Today].Count);
                break;
            case 6:
                var daily7 = Pref.GetInt("Daily7", 0);
                if (daily7 % 2 == 0)
                {
                    AddItem("gem", 100);
                    Save();
                }
                else
                {
                    AddItem("coin", 8000);
                    Save();

                }
                return;
        }
        Save();

    }

    /// <summary>
    /// The close coroutine is started before the guards, so the panel closes even when nothing is
    /// granted.
    /// </summary>
    void GetTodayReward()
    {
        Platform.LogEvent("DailyBonus_Open"); 
        StartCoroutine(ClosePanel()); //Close
        if (LastReward.Date == LastLog.Date)
            return;

        if (!Platform.Online)
        {
            Platform.ShowMessage("Opps! You need a network environment to get this rewards!");
            return;
        }

        // GetReward must run before Daily7 is read below, so the popup shows the same parity
        // branch that was granted. Daily7 is incremented only afterwards.
        GetReward();

        Infos[Today].Get.SetActiveRecursively(true);
        if (Today == 6)
        {
            int Daily7 = Pref.GetInt("Daily7", 0);
            if (Daily7 % 2 == 0)
            {
                Reward.Count.text = "x 100";
                Reward.Item.spriteName = "day7b";

                // The day-7 sprites are taken from the atlas of slot 1's sprite.
                Reward.Item.atlas = Infos[1].Sprite.atlas;

                Reward.Panel.SetActiveRecursively(true);
                Save();
            }
            else
            {
                Reward.Count.text = "x 8000";
                Reward.Item.spriteName = "day7a";
                Reward.Item.atlas = Infos[1].Sprite.atlas;
                Reward.Panel.SetActiveRecursively(true);
                Save();
            }
            Pref.SetInt("Daily7", Daily7+1);

        }
        else
        {

            Reward.Count.text = "x " + Infos[Today].Count;
            Reward.Item.spriteName = Infos[Today].Sprite.spriteName;
            Reward.Item.atlas = Infos[Today].Sprite.atlas;
            Reward.Panel.SetActiveRecursively(true);
        }
        Save();
    }

    /// <summary>
    /// The end-of-frame wait lets GetTodayReward finish activating Reward.Panel first. A shown
    /// panel then stays 2.3 s in total, and otherwise the object closes after 0.3 s.
    /// </summary>
    IEnumerator ClosePanel()
    {
        yield return new WaitForEndOfFrame();
        if (Reward.Panel.active)
        {
            yield return new WaitForSeconds(2);
        }
        yield return new WaitForSeconds(0.3f);
        gameObject.SetActiveRecursively(false);
        Reward.Panel.SetActiveRecursively(false);
    }

    /// <summary>
    /// Grants the reward if the panel is closed without OK being pressed; GetReward's guards keep
    /// this from granting twice.
    /// </summary>
    void OnDisable()
    {
        GetReward();
    }

    /// <summary>
    /// Any whole-day gap between today's date and LastLog's date, forward or backward because of
    /// Math.Abs, advances exactly one slot, however many days passed. For example, Today 6 becomes
    /// 0. Offline, nothing changes and LastLog is kept.
    /// </summary>
    void UpdateLoginDay()
    {
        if (!Platform.Online)
            return;
        if (!_first)
        {
            TimeSpan t = Platform.Now().Date - LastLog.Date;

            if (Math.Abs(t.TotalDays) >= 1)
            {
                Today = (Today + 1) % 7;
                TotalDay += 1;
            }
        }
        else
        {
            Today = 0;
            TotalDay = 1;

        }
        if(achievement!=null)
        achievement.Data.LoginDay = TotalDay;
        // The next start compares against this login.
        LastLog = Platform.Now();
        Save();
    }

    /// <summary>
    /// Slots before Today show as claimed and later slots as open. The current slot is highlighted,
    /// and its Get mark shows only once the reward was taken on LastLog's date.
    /// </summary>
    void UpdateView()
    {
        for (int i = 0; i < Infos.Length; i++)
        {
            var info = Infos[i];
            info.CountLabel.color = Color.yellow;
            info.CountLabel.effectStyle = UILabel.Effect.Shadow;
            if (i == Today)
            {
                info.Day.text = "Today";
                info.Node.spriteName = "daily_diban_b";
                info.CountLabel.color = new Color(91 / 255f, 33 / 255f, 10 / 255f);
                info.CountLabel.effectStyle = UILabel.Effect.None;
                info.Get.SetActiveRecursively(LastLog.Date == LastReward.Date);
            }
            else if (i < Today)
            {
                info.Day.text = string.Format("Day{0}", (i + 1).ToString());
                info.Node.spriteName = "daily_diban_a";
                info.Get.SetActiveRecursively(true);
            }
            else
            {
                info.Day.text = string.Format("Day{0}", (i + 1).ToString());
                info.Node.spriteName = "daily_diban_a";
                info.Get.SetActiveRecursively(false);
            }
            info.CountLabel.text = string.Format("X {0}", info.Count.ToString());
        }
    }


    /// <summary>
    /// Removing before adding keeps exactly one subscription across repeated enables.
    /// </summary>
    void OnEnable()
    {
        GetComponent<YcGroup>().AfterEnable -= UpdateView;
        GetComponent<YcGroup>().AfterEnable += UpdateView;

        StartCoroutine(UpdateLater());
    }

    /// <summary>
    /// Refreshes again one frame after enabling.
    /// </summary>
    IEnumerator UpdateLater()
    {
        yield return null;
        UpdateView();
    }

    /// <summary>
    /// A missing "LastLog" key marks the first run and sets LastLog to yesterday. A missing
    /// "LastReward" key falls back to 1900, so its date cannot match a login date.
    /// </summary>
    public void Load()
    {
        Today = Pref.GetInt("LoginDay", 0);
        TotalDay = Pref.GetInt("TotalDay", 1);
        if (Pref.HasKey("LastLog"))
            LastLog = Pref.GetObj<DateTime>("LastLog");
        else
        {
            LastLog = Platform.Now().AddDays(-1);
            _first = true;
        }
        if (Pref.HasKey("LastReward"))
            LastReward = Pref.GetObj<DateTime>("LastReward");
        else
        {
            LastReward = new DateTime(1900, 1, 1);
        }
    }

    public void Save()
    {

        if (!Platform.Online)
            return;
        Pref.SetInt("LoginDay", Today);
        Pref.SetInt("TotalDay", TotalDay);
        Pref.SetObj("LastLog", LastLog);
        Pref.SetObj("LastReward", LastReward);

        // MaxLoginDay keeps the largest TotalDay ever saved.
        if (Pref.GetInt("MaxLoginDay", 0) < TotalDay)
        {
            Pref.SetInt("MaxLoginDay", TotalDay);
        }
    }
}
