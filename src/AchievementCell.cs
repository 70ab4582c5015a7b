/*
 * Displays one achievement row: a progress bar with a fraction label, three threshold stars, a
 * coin or gem reward icon and a claim button. The achievement's state is an integer stored in Pref
 * under AchievementName: 1 makes the button clickable, and 2 or more shows the claimed marker.
 * Start wires the claim handler and static text. OnEnable refreshes progress and then visuals, and
 * UpdateProcess must run before UpdateUi because the stars read Bar.value.
 */
using System;
using Libs;
using Libs.Unity;
using Libs.Unity.Attributes;

public class AchievementCell : YcBehaviour
{
    [MonoBean]
    private Achievement _achievement;
    [MonoBean]
    private Player _player;

    public UILabel Detail;
    public UIProgressBar Bar;
    public UILabel BarLabel;
    public UILabel RecieveCount;

    public UIButton GetButton;

    public UISprite Star1;
    public UISprite Star2;
    public UISprite Star3;

    public UISprite IconGem;
    public UISprite IconCoin;

    public UnityEngine.GameObject HaveGot;
    public UnityEngine.GameObject Get;

    public AchievementInfo Info;

    void Start()
    {
        GetButton.onClick.Add(new EventDelegate(delegate
        {
            // Only state 1 pays out. The state is then set to 2 before refreshing, so a second
            // click finds the button disabled and this check fails anyway.
            if (Pref.GetInt(Info.AchievementName, 0) == 1)
            {

                switch (Info.Item)
                {
                    case "coin": _player.Backpack.Gold += Info.Recieve; break;
                    case "gem": _player.Backpack.Gem += Info.Recieve; break;
                    // Any other Item string is parsed into an item, and Recieve is added to the
                    // player's current count of it.
                    default:
                        var item = Item.FromString(Info.Item);
                        item.SetCount(_player, item.Count(_player) + Info.Recieve);
                        break;
                }
                Pref.SetInt(Info.AchievementName, 2);

                UpdateProcess();
                UpdateUi();

                Platform.LogEventWithParam("Achievement", "type", Info.AchievementName);
                EventManager.Instance.Post("ClickAchievement");
            }
        }));

        RecieveCount.text = Info.Recieve.ToString();

        IconCoin.enabled = Info.Item == "coin";
        IconGem.enabled = Info.Item == "gem";

        Detail.text = Info.Detail;
    }

    void UpdateProcess()
    {
        int current = 0;
        switch (Info.Type)
        {
            case AchieveType.AnimalCount: current = this._achievement.Data.PlaceAnimal; break;
            case AchieveType.BlockCount: current = this._achievement.Data.UseBlock; break;
            case AchieveType.BuildingCount: current = this._achievement.Data.FinishBuilding; break;
            case AchieveType.LoginDay: current = this._achievement.Data.LoginDay; break;
            // Play time is divided by 3600 and truncated, so 7199 counts as 1 and 10800 counts as
            // 3.
            case AchieveType.PlayTime: current = (int)(this._achievement.Data.PlayTime / 3600f); break;
            case AchieveType.Level: current = _player.Level; break;
        }

        // Clamping keeps the bar at most full: with TargetNum 10 and 12 placed animals, current
        // becomes 10, the value 1.0 and the label 10/10.
        current = UnityEngine.Mathf.Min(current, Info.TargetNum);
        Bar.value = (float)current / Info.TargetNum;
        // Below one percent the foreground is made fully transparent, so a near-empty bar shows
        // nothing.
        if (Bar.value < 0.01f)
        {
            Bar.foregroundWidget.alpha = 0;
        }
        else
        {
            Bar.foregroundWidget.alpha = 1;
        }
        BarLabel.text = string.Format("{0}/{1}", current, Info.TargetNum);
    }

    void UpdateUi()
    {
        GetButton.isEnabled = (Pref.GetInt(Info.AchievementName, 0) == 1);
        MyDebuger.Debuger.Log(Info.AchievementName + "    " + Pref.GetInt(Info.AchievementName, 0));

        if (Pref.GetInt(Info.AchievementName, 0) >= 2)
        {
            HaveGot.gameObject.SetActiveRecursively(true);
            Get.gameObject.SetActiveRecursively(false);
        }
        else
        {
            HaveGot.gameObject.SetActiveRecursively(false);
            Get.gameObject.SetActiveRecursively(true);
        }

        // Stars follow the bar fraction: 3 of 10 gives 0.3 and no star, 7 of 10 gives 0.7 and two
        // stars, and only a full bar lights the third.
        Star1.enabled = Bar.value >= 0.33f;
        Star2.enabled = Bar.value >= 0.66f;
        Star3.enabled = Bar.value >= 1;
    }

    void OnEnable()
    {
        UpdateProcess();
        UpdateUi();
    }

    [System.Serializable]
    public class AchievementInfo
    {
        public string AchievementName;

        public AchieveType Type;
        public string Detail;
        public int TargetNum;
        public string Item;
        public int Recieve;
    }

    public enum AchieveType
    {
        BlockCount, BuildingCount, AnimalCount, LoginDay, PlayTime,
        Level
    }
}
