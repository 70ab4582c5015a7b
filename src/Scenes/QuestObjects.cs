/*
 * Builds the quest systems. It creates MainQuest and DailyQuest objects, the daily-mission panel
 * with a main row and two task rows, a seven-day login reward panel, and an achievement panel with
 * one cell per threshold. It needs the BuildingManager and Backpack that PlayerObjects.Build puts
 * under root. The BuildingManager's repertory feeds the main quests, the Buildings object and the
 * daily claim buttons. The Quests table feeds the daily quests. DailyMission and Daily get their
 * row widgets through plain field assignment, and HUD buttons open the panels.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// Daily rewards, missions, the main quest and achievements.
    /// </summary>
    public static class QuestObjects
    {
        /// <summary>
        /// The daily quests: name (also the row's text), counter, target, reward type and range.
        /// </summary>
        static readonly object[][] Quests =
        {
            new object[] {"Place 50 blocks", "UseBlockNum", 50, "gold", 100, 200},
            new object[] {"Finish 1 building", "FinishBuildingNum", 1, "gem", 3, 5},
            new object[] {"Teleport once", "TransportNum", 1, "exp", 50, 100},
            new object[] {"Remove 30 blocks", "RecoverBlockNum", 30, "gold", 100, 200},
            new object[] {"Quick-build 1 building", "QuickBuildNum", 1, "gem", 2, 4},
            new object[] {"Run 100 metres", "RunDistance", 100, "exp", 50, 100},
            new object[] {"Tap 5 animals", "InteractiveNum", 5, "gold", 150, 300},
        };

        public static void Build(GameObject root, GameObject hud, GameObject panels)
        {
            // Singletons must run first, because the BuildingManager it returns supplies the lists
            // copied onto Buildings. With no BuildingManager under root, manager is null and the
            // next member access throws.
            var manager = Singletons(root);
            SceneKit.Add<PlayTime>(root, "_PlayTime");
            SceneKit.Add<InitQuest>(root, "InitQuest");
            var buildings = SceneKit.Add<Buildings>(root, "Buildings");
            buildings.BuildingList = manager.BuildingList;
            buildings.Repertory = manager.Repertory;
            var animals = SceneKit.Add<AnimalManager>(root, "AnimalManager");
            // The animal list is copied into a new List.
            animals.animals = ItemObjects.Animals.ToList();
            var init = SceneKit.Add<InitDailyMission>(root, "InitDailyMission");
            init.buildings = buildings;
            init.animalManager = animals;
            // The search covers active objects only, and returns null if none is found. The result
            // goes to every claim button.
            var backpack = root.GetComponentInChildren<Backpack>();

            var panel = SceneKit.Child(panels, "DailyMissionPanel", typeof(UIPanel));
            var mission = panel.AddComponent<DailyMission>();
            mission.refreshTime = SceneKit.Label(panel, "RefreshTime", "");
            // Each Row builds its own widgets, which are then copied field by field onto
            // DailyMission's main, 1 and 2 slots.
            var main = new Row(panel, "MainQuest", "ClaimMain");
            mission.mainIcon = main.Icon; mission.mainLabel = main.Label; mission.rewardIcon = main.Reward; mission.rewardLabel = main.RewardLabel;
            mission.progressMain = main.Progress; mission.btnGetMain = main.Claim; mission.claimedMain = main.Claimed;
            mission.progressInfoMain = main.Info; mission.progressStretchMain = main.Stretch;
            var claimMain = main.Claim.AddComponent<ClaimMainQuestBtn>();
            claimMain.dailyMission = mission;
            claimMain.backpack = backpack;
            var task1 = new Row(panel, "Task1", "ClaimTask1");
            mission.missionIcon1 = task1.Icon; mission.missionLabel1 = task1.Label; mission.rewardIcon1 = task1.Reward; mission.rewardLabel1 = task1.RewardLabel;
            mission.progress1 = task1.Progress; mission.btnGet1 = task1.Claim; mission.claimed1 = task1.Claimed;
            mission.progressInfo1 = task1.Info; mission.progressStrech1 = task1.Stretch;
            var task2 = new Row(panel, "Task2", "ClaimTask2");
            mission.missionIcon2 = task2.Icon; mission.missionLabel2 = task2.Label; mission.rewardIcon2 = task2.Reward; mission.rewardLabel2 = task2.RewardLabel;
            mission.progress2 = task2.Progress; mission.btnGet2 = task2.Claim; mission.claimed2 = task2.Claimed;
            mission.progressInfo2 = task2.Info; mission.progressStrech2 = task2.Stretch;
            // i picks the row, so index 1 goes with Task1 and index 2 with Task2.
            for (int i = 1; i <= 2; i++)
            {
                var claim = (i == 1 ? task1 : task2).Claim.AddComponent<ClaimDailyMissionBtn>();
                claim.index = i;
                claim.dailyMission = mission;
                claim.backpack = backpack;
                // Only the daily claim buttons get the BuildingManager; the main-quest button does
                // not.
                claim.buildingManager = manager;
            }
            // The close button gets the panel's GameObject rather than the DailyMission component.
            SceneKit.Button(panel, "CloseMissions").gameObject.AddComponent<CloseDailyMissionBtn>().dailyMission = panel;
            var open = SceneKit.Button(hud, "Missions").gameObject.AddComponent<DailyMissionBtn>();
            open.dailyMission = mission;
            open.redPoint = SceneKit.Sprite(open.gameObject, "RedPoint", "red_point").gameObject;
            open.newTip = SceneKit.Sprite(open.gameObject, "NewTip", "new").gameObject;

            var daily = SceneKit.Child(panels, "DailyPanel", typeof(UIPanel)).AddComponent<Daily>();
            var rewards = new[] {"coin", "coin", "gem", "coin", "coin", "gem", "gem"};
            var counts = new[] {100, 200, 5, 500, 800, 10, 100};
            // rewards and counts are paired by index. For example, i = 2 makes "Day3", which pays
            // 5 of "gem" and shows the "gem" sprite.
            daily.Infos = Enumerable.Range(0, 7).Select(i => DayCell(daily.gameObject, i, rewards[i], counts[i])).ToArray();
            // Day 7's item sprite was set to "gem" by DayCell, and is replaced here.
            daily.Infos[6].Sprite.spriteName = "day7b";
            daily.OK = SceneKit.Button(daily.gameObject, "OK");
            daily.Reward = new Daily.RewardPanel {Panel = SceneKit.Child(daily.gameObject, "RewardPanel")};
            daily.Reward.Item = SceneKit.Sprite(daily.Reward.Panel, "Item", "");
            daily.Reward.Count = SceneKit.Label(daily.Reward.Panel, "Count", "");
            // The reward popup starts hidden.
            daily.Reward.Panel.SetActive(false);

            var achievement = SceneKit.Add<Achievement>(root, "Achievement");
            var achievements = SceneKit.Child(panels, "AchievementPanel", typeof(UIPanel));
            // Each threshold list is read from Achievement at build time. An empty list makes no
            // cells. A threshold of 10 would make "PlayFor10Hours" with the text "Play for 10
            // hours".
            Cells(achievements, "PlayFor{0}Hours", achievement.PlayHours, AchievementCell.AchieveType.PlayTime, "Play for {0} hours");
            Cells(achievements, "Use{0}Blocks", achievement.UseBlocks, AchievementCell.AchieveType.BlockCount, "Place {0} blocks");
            Cells(achievements, "Finish{0}Buildings", achievement.Buildings, AchievementCell.AchieveType.BuildingCount, "Finish {0} buildings");
            Cells(achievements, "Have{0}Animals", achievement.GetAnimals, AchievementCell.AchieveType.AnimalCount, "Place {0} animals");
            Cells(achievements, "LoginFor{0}Days", achievement.LoginDays, AchievementCell.AchieveType.LoginDay, "Log in on {0} days");
            Cells(achievements, "ArrivalLevel{0}", achievement.Levels, AchievementCell.AchieveType.Level, "Reach level {0}");
            SceneKit.Button(achievements, "CloseAchievements").gameObject.AddComponent<CloseButton>().Parent = achievements;
            // The panel starts hidden; the HUD ShowButton gets it as its Object.
            achievements.SetActive(false);
            var show = SceneKit.Button(hud, "Achievements").gameObject.AddComponent<ShowButton>();
            show.Object = achievements;
            // The badge sits on the Achievements button and shows a count label.
            var badge = SceneKit.Sprite(show.gameObject, "Badge", "red_point").gameObject.AddComponent<AchievementRed>();
            badge.achievement = achievement;
            badge.achievementCount = SceneKit.Label(badge.gameObject, "Count", "");
        }

        /// <summary>
        /// The main and daily quests, which the player's level, blocks and buildings count into.
        /// </summary>
        public static BuildingManager Singletons(GameObject root)
        {
            // GetComponentInChildren searches active objects only.
            var manager = root.GetComponentInChildren<BuildingManager>();
            var types = new[] {"gold", "gem", "exp"};
            // The reward type rotates by position: 0 gold, 1 gem, 2 exp, 3 gold, and so on. The
            // icon name repeats the type. Gem entries pay 5 × Level and the others pay 2 ×
            // CostGold. For example, index 1 at level 3 pays 15 gems, and index 3 costing 100 gold
            // pays 200 gold.
            SceneKit.Add<MainQuest>(root, "_MainQuest").mainItems = manager.Repertory.Buildings.Select((b, i) => new MainQuest.MainItem
                {name = b.BuildingName, level = b.Level, rewardType = types[i % 3], rewardIcon = types[i % 3], rewardCount = i % 3 == 1 ? 5 * b.Level : 2 * b.CostGold}).ToList();
            // Column 1 serves as both the icon name and the counter key. The casts expect string,
            // string, int, string, int, int, and a row with other types throws
            // InvalidCastException. "Teleport once", for example, gives maxCount 1 and 50–100 exp.
            SceneKit.Add<DailyQuest>(root, "_DailyQuest").dailyItems = Quests.Select(q => new DailyQuest.DailyItem
                {name = (string) q[0], iconName = (string) q[1], curCountKey = (string) q[1], maxCount = (int) q[2], rewardType = (string) q[3], rewardIcon = (string) q[3], rewardCountMin = (int) q[4], rewardCountMax = (int) q[5]}).ToList();
            return manager;
        }

        /// <summary>
        /// A row of the mission panel: what to do, its reward, and a progress bar, a claim button
        /// or a claimed mark.
        /// </summary>
        class Row
        {
            /// <summary>
            /// These are handles that Build copies onto DailyMission.
            /// </summary>
            public UISprite Icon, Reward;
            public UILabel Label, RewardLabel, Info;
            public GameObject Progress, Claim, Claimed;
            public UIStretch Stretch;

            /// <summary>
            /// name names the row object, and claim becomes both the button's name and its caption.
            /// </summary>
            public Row(GameObject panel, string name, string claim)
            {
                var row = SceneKit.Child(panel, name);
                Icon = SceneKit.Sprite(row, "Icon", "");
                Label = SceneKit.Label(row, "Label", "");
                Reward = SceneKit.Sprite(row, "RewardIcon", "");
                RewardLabel = SceneKit.Label(row, "Reward", "");
                Progress = SceneKit.Child(row, "Progress");
                // The stretch and the info label sit inside Progress, so hiding Progress hides
                // both.
                Stretch = SceneKit.Sprite(Progress, "Bar", "bar").gameObject.AddComponent<UIStretch>();
                Info = SceneKit.Label(Progress, "Info", "");
                Claim = SceneKit.Button(row, claim).gameObject;
                // Both the claim button and the claimed mark are built. Which one shows is left to
                // DailyMission.
                Claimed = SceneKit.Sprite(row, "Claimed", "claimed").gameObject;
            }
        }

        static Daily.DailyInfo DayCell(GameObject panel, int i, string target, int count)
        {
            // The node is named from the one-based day, so i = 0 gives "Day1".
            var node = SceneKit.Sprite(panel, "Day" + (i + 1), "daily_diban_a");
            return new Daily.DailyInfo
            {
                Target = target, Count = count, Special = i == 6, Node = node,
                Day = SceneKit.Label(node.gameObject, "Day", ""),
                Sprite = SceneKit.Sprite(node.gameObject, "Item", target),
                CountLabel = SceneKit.Label(node.gameObject, "Count", ""),
                Get = SceneKit.Sprite(node.gameObject, "Got", "got").gameObject,
            };
        }

        /// <summary>
        /// One cell for each threshold, named for its Pref key, with its claim button; the last
        /// threshold pays gems, the others coins.
        /// </summary>
        static void Cells(GameObject panel, string key, List<int> thresholds, AchievementCell.AchieveType type, string detail)
        {
            // Every threshold yields a cell, with no limit on the count.
            for (int i = 0; i < thresholds.Count; i++)
            {
                var cell = SceneKit.Add<AchievementCell>(panel, string.Format(key, thresholds[i]));
                // The last threshold pays 20 gems. Each earlier one pays 200 × (i + 1) coins. With
                // three thresholds, that gives 200 coins, 400 coins and 20 gems.
                var last = i == thresholds.Count - 1;
                cell.Info = new AchievementCell.AchievementInfo
                {
                    AchievementName = cell.name, Type = type, Detail = string.Format(detail, thresholds[i]),
                    TargetNum = thresholds[i], Item = last ? "gem" : "coin", Recieve = last ? 20 : 200 * (i + 1),
                };
                var go = cell.gameObject;
                cell.Detail = SceneKit.Label(go, "Detail", "");
                cell.Bar = SceneKit.Bar(go, "Bar");
                cell.BarLabel = SceneKit.Label(go, "BarLabel", "");
                cell.RecieveCount = SceneKit.Label(go, "Recieve", "");
                // Both the coin and gem icons are always built; Item decides the reward.
                cell.IconCoin = SceneKit.Sprite(go, "Coin", "coin");
                cell.IconGem = SceneKit.Sprite(go, "Gem", "gem");
                cell.Star1 = SceneKit.Sprite(go, "Star1", "star");
                cell.Star2 = SceneKit.Sprite(go, "Star2", "star");
                cell.Star3 = SceneKit.Sprite(go, "Star3", "star");
                cell.GetButton = SceneKit.Button(go, "Claim");
                // Get and GetButton refer to the same button.
                cell.Get = cell.GetButton.gameObject;
                cell.HaveGot = SceneKit.Sprite(go, "Claimed", "claimed").gameObject;
            }
        }
    }
}
