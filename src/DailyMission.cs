/*
 * Fills the daily-missions panel: one main quest row and two daily quest rows. Each row shows an
 * icon, a label and a reward, plus exactly one of three states: progress bar, claim button or
 * claimed marker. UpdateMainUI reads the current main quest name from Pref and looks it up in
 * MainQuest. UpdateDailyUI reads the DailyQuest1/DailyQuest2 names and their stored reward counts,
 * and asks DailyQuest for icons, counts and completion. Start hides the panel; Show makes it
 * visible and redraws both parts, and an "UpdateMainQuest" string event also redraws the main row.
 */
using UnityEngine;

public class DailyMission : MonoBehaviour {
    public UILabel refreshTime;

    public UISprite mainIcon;
    public UILabel mainLabel;
    public UISprite rewardIcon;
    public UILabel rewardLabel;
    public GameObject progressMain;
    public GameObject btnGetMain;
    public GameObject claimedMain;
    public UILabel progressInfoMain;
    public UIStretch progressStretchMain;

    public UISprite missionIcon1;
    public UILabel missionLabel1;
    public UISprite rewardIcon1;
    public UILabel rewardLabel1;
    public GameObject progress1;
    public GameObject btnGet1;
    public GameObject claimed1;
    public UILabel progressInfo1;
    public UIStretch progressStrech1;

    public UISprite missionIcon2;
    public UILabel missionLabel2;
    public UISprite rewardIcon2;
    public UILabel rewardLabel2;
    public GameObject progress2;
    public GameObject btnGet2;
    public GameObject claimed2;
    public UILabel progressInfo2;
    public UIStretch progressStrech2;

    public UIAtlas buildingAtlas;
    public UIAtlas uiAtlas;

    void Awake() {
        // Subscribes UpdateMainUI to every string event until OnDestroy unregisters it; the
        // handler itself filters on the string.
        EventManager.Instance.Register<string> (UpdateMainUI);
    }

    void Start() {
        // Hides the panel and all its children at startup; Show is the way back to visible.
        gameObject.SetActiveRecursively (false);
    }

    public void Show() {
        gameObject.SetActiveRecursively (true);
        UpdateDailyUI ();

        // Calls the handler directly with the event string, so the main row is drawn through the
        // same filtered path the event uses.
        UpdateMainUI ("UpdateMainQuest");
    }

    void UpdateMainUI(string cmd) {
        // Every posted string event arrives here; only "UpdateMainQuest" redraws, and others such
        // as "UpdateDailyMission" are ignored.
        if (cmd.Equals ("UpdateMainQuest")) {
			string name = Pref.GetString ("MainQuest");
			// The stored name must match an entry in MainQuest.mainItems, since GetItem returns
			// null otherwise and mainItem is used directly below.
			MainQuest.MainItem mainItem = SingletonScript<MainQuest>.Instance.GetItem (name);
			mainIcon.spriteName = mainItem.name;
			mainLabel.text = "Build a " + mainItem.name;
			rewardIcon.spriteName = mainItem.rewardIcon;
			rewardLabel.text = "X" + mainItem.rewardCount;
			
			int curCount = SingletonScript<MainQuest>.Instance.GetBuildingNum (mainItem.name);
            // The main quest target is one building, the same as MainQuest.IsFinish; clamping
            // makes extra builds still show 1/1.
            int maxCount = 1;
            curCount = Mathf.Min (curCount, maxCount);
            if (curCount < maxCount) {
                progressMain.SetActiveRecursively(true);
                btnGetMain.SetActiveRecursively(false);
                claimedMain.SetActiveRecursively(false);
                // Bar width is 0.85 times the completed fraction; with maxCount 1 this branch runs
                // only at curCount 0, so the width is set to 0.
                progressStretchMain.relativeSize.x = 0.85f * curCount / maxCount;
                progressInfoMain.text = curCount + "/" + maxCount;
            } else if (!SingletonScript<MainQuest>.Instance.IsItemClaimed(mainItem.name)) {
                btnGetMain.SetActiveRecursively(true);
                progressMain.SetActiveRecursively(false);
                claimedMain.SetActiveRecursively(false);
            } else {
                claimedMain.SetActiveRecursively(true);
                progressMain.SetActiveRecursively(false);
                btnGetMain.SetActiveRecursively(false);
            }
        }
    }

    public void UpdateDailyUI() {
        // Both daily rows follow the same steps with their own pref keys and widgets. The reward
        // count shown is the value rolled and stored when the day's quests were picked, not the
        // item's min/max range.
        string quest = Pref.GetString ("DailyQuest1");
        missionIcon1.spriteName = SingletonScript<DailyQuest>.Instance.GetIcon (quest);
        missionLabel1.text = quest;

        rewardIcon1.spriteName = SingletonScript<DailyQuest>.Instance.GetRewardIcon (quest);
        rewardLabel1.text = "X" + Pref.GetInt ("DailyQuestRewardCount1");

        int curCount = SingletonScript<DailyQuest>.Instance.GetCurCount (quest);
        // Like the icon lookups, this needs the stored name to match a DailyQuest item, because
        // GetItem returns null otherwise.
        int maxCount = SingletonScript<DailyQuest>.Instance.GetItem (quest).maxCount;

        // Clamps the count so an overshoot such as 7 of 5 displays as 5/5.
        curCount = Mathf.Min (curCount, maxCount);
        // Completion comes from DailyQuest.IsFinish (stored counter >= maxCount), so the clamped
        // value only affects the text and the bar.
        if (!SingletonScript<DailyQuest>.Instance.IsFinish(quest)) {
            progress1.SetActiveRecursively(true);
            btnGet1.SetActiveRecursively(false);
            claimed1.SetActiveRecursively(false);
            // Example: 60 of 100 gives 0.85 * 60 / 100 = 0.51. The multiplication makes the value
            // a float before the division, so the integer counts do not truncate to 0.
            progressStrech1.relativeSize.x = 0.85f * curCount / maxCount;
            progressInfo1.text = curCount + "/" + maxCount;;
        } else {
            // InitQuest resets ClaimDailyQuest1 to 0 for each new day; a nonzero value means the
            // reward was taken.
            if(Pref.GetInt("ClaimDailyQuest1") == 0) {
                btnGet1.SetActiveRecursively(true);
                progress1.SetActiveRecursively(false);
                claimed1.SetActiveRecursively(false);
            } else {
                claimed1.SetActiveRecursively(true);
                progress1.SetActiveRecursively(false);
                btnGet1.SetActiveRecursively(false);
            }
        }

        //task2
        quest = Pref.GetString ("DailyQuest2");
        // Same logic as quest 1, reusing the curCount and maxCount variables.
        missionIcon2.spriteName = SingletonScript<DailyQuest>.Instance.GetIcon (quest);
        missionLabel2.text = quest;

        rewardIcon2.spriteName = SingletonScript<DailyQuest>.Instance.GetRewardIcon (quest);
        rewardLabel2.text = "X" + Pref.GetInt ("DailyQuestRewardCount2");

        curCount = SingletonScript<DailyQuest>.Instance.GetCurCount (quest);
        maxCount = SingletonScript<DailyQuest>.Instance.GetItem (quest).maxCount;

        curCount = Mathf.Min (curCount, maxCount);

        if (!SingletonScript<DailyQuest>.Instance.IsFinish(quest)) {
            progress2.SetActiveRecursively(true);
            btnGet2.SetActiveRecursively(false);
            claimed2.SetActiveRecursively(false);
            progressStrech2.relativeSize.x = 0.85f * curCount / maxCount;
            progressInfo2.text = curCount + "/" + maxCount;
        } else {
            if(Pref.GetInt("ClaimDailyQuest2") == 0) {
                btnGet2.SetActiveRecursively(true);
                progress2.SetActiveRecursively(false);
                claimed2.SetActiveRecursively(false);
            } else {
                claimed2.SetActiveRecursively(true);
                progress2.SetActiveRecursively(false);
                btnGet2.SetActiveRecursively(false);
            }
        }
    }

    void Update() {
        // Time left until the next local midnight, the point after which InitQuest's check (at
        // least a day since the stored date's midnight) would pass on its next Start.
        System.DateTime midnight = System.DateTime.Today.AddDays (1);
        System.TimeSpan delta = midnight - System.DateTime.Now;
        // Days is not shown; delta is at most 24 hours.
        refreshTime.text = string.Format ("REFRESH: {0}h {1}m {2}s", delta.Hours, delta.Minutes, delta.Seconds);
    }

    void OnDestroy() {
        EventManager.Instance.Unregister<string>(UpdateMainUI);
    }
}
