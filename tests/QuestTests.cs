/*
 * Checks the daily login calendar, daily quests, the main quest chain and achievements by seeding
 * prefs, entering the game, and reading labels, prefs and the backpack. Several tests run a
 * scenario across Restart so that what one run saved, such as claimed rewards or rolled quests, is
 * checked in the next. FaceAWall followed by a touch at the screen centre places one block, which
 * advances block-count quests and achievements; FinishABuilding completes a building directly.
 * Tests that change statics such as AndroidJavaObject.Online restore them and dispose the latest
 * run in finally.
 */
using System;
using UnityEngine;
using Voxel.Math;
using Xunit;

public class QuestTests
{
    /// <summary>
    /// Loads the game scene and waits one second so start-up work such as the calendar and the
    /// quest roll has run.
    /// </summary>
    static Player Enter(GameRun run)
    {
        run.Load("game").Type("wait 1");
        return GameRun.The<Player>();
    }

    /// <summary>The player facing a stone block two cells ahead, so that a tap places a block.</summary>
    static void FaceAWall(Player player)
    {
        player.transform.position = new Vector3(0.5f, 6, 0.5f);
        GameRun.The<UnityWorld>().AddBlock(new Vector3i(0, 6, 2), 4);
    }

    static string Text(string name) { return GameRun.Find(name).GetComponent<UILabel>().text; }

    static void Shown(bool shown, string name) { Assert.Equal(shown, GameRun.Find(name) != null); }

    /// <summary>
    /// Places the named building from the repertory at the fixed corner (8,5,8) up to that corner
    /// plus its size; callers use the result as a finished building.
    /// </summary>
    static BuildingInstance FinishABuilding(string name)
    {
        var info = GameRun.The<BuildingManager>().Repertory[name];
        var from = new Vector3i(8, 5, 8);
        return GameRun.The<BuildingManager>().Add(from, from + info.Size, 0, info, true);
    }

    [Fact]
    public void TheCalendarPaysTodaysRewardOnceAndOnlyOnline()
    {
        // run is reassigned by each Restart, so finally disposes whichever run is current.
        var run = new GameRun();
        try
        {
            Enter(run);
            Assert.Equal("Today", Text("Day1/Day"));
            // Offline, OK shows the network message, closes the calendar and pays nothing; Gold
            // still reads its default 1000.
            AndroidJavaObject.Online = false;
            run.Type("click OK", "wait 1");
            AndroidJavaObject.Online = true;
            Assert.Contains("Opps! You need a network environment", run.Output.ToString());
            Shown(false, "DailyPanel");
            Assert.Equal(1000, Pref.GetInt("Gold", 1000));

            // Next run online: the day's reward is still unclaimed, so OK pays 100 gold, giving
            // 1100.
            run = run.Restart();
            Enter(run);
            run.Type("click OK");
            Assert.Equal("x 100", Text("RewardPanel/Count"));
            Assert.Equal(1100, GameRun.The<Backpack>().Gold);
            run.Type("wait 3");
            Shown(false, "DailyPanel");
            run.NoErrors();

            // A third run on the same day neither shows the calendar nor pays again.
            run = run.Restart();
            Enter(run);
            Shown(false, "DailyPanel");
            Assert.Equal(1100, GameRun.The<Backpack>().Gold);
        }
        finally
        {
            AndroidJavaObject.Online = true;
            run.Dispose();
        }
    }

    [Fact]
    public void AMissedDayMovesOneSlotAndTheSeventhDayAlternatesGemsAndGold()
    {
        var run = new GameRun();
        try
        {
            // Seeds login day 5 and total 6 with the last login three days back; the reward lands
            // on the seventh slot, pays 100 gems (20 to 120) and records the seven-day mark.
            Pref.SetInt("LoginDay", 5);
            Pref.SetInt("TotalDay", 6);
            Yesterday(3);
            Enter(run);
            run.Type("click OK");
            Assert.Equal("Today", Text("Day7/Day"));
            Assert.Equal(120, GameRun.The<Backpack>().Gem);
            Assert.Equal("x 100", Text("RewardPanel/Count"));
            Assert.Equal(7, Pref.GetInt("MaxLoginDay"));
            Assert.Equal(1, Pref.GetInt("LoginFor7Days"));

            // A second pass at the seventh slot pays gold instead: 8000 on top of the default 1000
            // gives 9000.
            run = run.Restart();
            Pref.SetInt("LoginDay", 5);
            Yesterday(1);
            Enter(run);
            run.Type("click OK");
            Assert.Equal("x 8000", Text("RewardPanel/Count"));
            Assert.Equal(9000, GameRun.The<Backpack>().Gold);

            // After the seventh slot the calendar starts over at Day1, paying 100 gold for 9100.
            run = run.Restart();
            Yesterday(1);
            Enter(run);
            run.Type("click OK");
            Assert.Equal("Today", Text("Day1/Day"));
            Assert.Equal(9100, GameRun.The<Backpack>().Gold);
            run.NoErrors();
        }
        finally { run.Dispose(); }
    }

    /// <summary>
    /// Backdates both the last login and the last reward by the given number of days.
    /// </summary>
    static void Yesterday(int days)
    {
        Pref.SetObj("LastLog", DateTime.Now.AddDays(-days));
        Pref.SetObj("LastReward", DateTime.Now.AddDays(-days));
    }

    [Fact]
    public void AFinishedDailyQuestShowsTheRedDotAndItsClaimPaysOnce()
    {
        using (var run = new GameRun())
        {
            // Marking today as the last quest login keeps the seeded quests from being rolled
            // over.
            Pref.SetObj("LastLoginQuest", DateTime.Now);
            Pref.SetObj("LastLoginMission", DateTime.Now);
            Pref.SetString("MainQuest", "House");
            Pref.SetString("DailyQuest1", "Place 50 blocks");
            Pref.SetString("DailyQuest2", "Teleport once");
            Pref.SetInt("DailyQuestRewardCount1", 150);
            // One block short of the 50 needed, so placing one more completes the first daily
            // quest.
            Pref.SetInt("UseBlockNum", 49);
            Pref.SetString("RewardIcon1", "ji");
            var player = Enter(run);
            FaceAWall(player);
            Shown(false, "RedPoint");
            run.Type("touch 640 360");
            Assert.Equal(50, Pref.GetInt("UseBlockNum"));
            Shown(true, "RedPoint");
            // With the House also finished, the red dot must stay until both rewards are claimed.
            MainQuest.Instance.FinishBuilding("House");
            Shown(true, "RedPoint");

            run.Type("click Missions");
            // The refresh label counts down to the next midnight; only the hours and minutes
            // prefix is compared.
            var midnight = DateTime.Today.AddDays(1) - DateTime.Now;
            Assert.StartsWith("REFRESH: " + midnight.Hours + "h " + midnight.Minutes + "m", Text("RefreshTime"));
            Assert.Equal("Place 50 blocks", Text("Task1/Label"));
            Assert.Equal("0/1", Text("Task2/Progress/Info"));
            Item paid = null;
            player.Backpack.ItemCountChanged += (item, n) => paid = item;
            // The claim pays 150 gold (1000 to 1150) and one unit of the item named by
            // RewardIcon1, which arrives as an AnimalItem.
            run.Type("click ClaimTask1");
            Assert.Equal(1150, player.Backpack.Gold);
            Assert.Equal(1, Pref.GetInt("ji"));
            Assert.IsType<AnimalItem>(paid);
            Shown(false, "ClaimTask1");
            Shown(true, "Task1/Claimed");
            // The dot stays after the daily claim because the main quest reward is still open, and
            // clears only after it.
            Shown(true, "RedPoint");
            run.Type("click ClaimMain");
            Shown(false, "RedPoint");
            run.NoErrors();
        }
    }

    [Fact]
    public void ANewDayRollsTwoDailyQuestsOnceAndKeepsTheMainQuest()
    {
        var run = new GameRun();
        try
        {
            // One minute before today's midnight counts as the previous day, so entering rolls two
            // distinct daily quests and resets the counter and claim flag while keeping the main
            // quest.
            Pref.SetObj("LastLoginQuest", DateTime.Today.AddMinutes(-1));
            Pref.SetString("MainQuest", "Well");
            Pref.SetInt("UseBlockNum", 7);
            Pref.SetInt("ClaimDailyQuest1", 1);
            Enter(run);
            string first = Pref.GetString("DailyQuest1"), second = Pref.GetString("DailyQuest2");
            Assert.NotNull(DailyQuest.Instance.GetItem(first));
            Assert.NotNull(DailyQuest.Instance.GetItem(second));
            Assert.NotEqual(first, second);
            Assert.Equal(0, Pref.GetInt("UseBlockNum"));
            Assert.Equal(0, Pref.GetInt("ClaimDailyQuest1"));
            Assert.Equal("Well", Pref.GetString("MainQuest"));
            Shown(true, "NewTip");
            run.Type("click Missions");
            Shown(false, "NewTip");

            // A second run on the same day rolls nothing: the quest and the counter of 7 set
            // before restart stay.
            Pref.SetInt("UseBlockNum", 7);
            run = run.Restart();
            Enter(run);
            Assert.Equal(first, Pref.GetString("DailyQuest1"));
            Assert.Equal(7, Pref.GetInt("UseBlockNum"));
            Shown(false, "NewTip");
            run.NoErrors();
        }
        finally { run.Dispose(); }
    }

    [Fact]
    public void TheFinishedMainQuestIsClaimedOnceAndTheNextIsChosenAmongTheEligible()
    {
        using (var run = new GameRun())
        {
            Pref.SetString("MainQuest", "House");
            // Marks the Flowerbed as built and claimed, so after the House only the Well is
            // eligible as the next quest.
            Pref.SetInt("FlowerbedCount", 1);
            Pref.SetInt("FlowerbedClaim", 1);
            var player = Enter(run);
            var house = FinishABuilding("House");
            MainQuest.Instance.FinishBuilding(house.Name);
            run.Type("click Missions");
            Shown(false, "MainQuest/Progress");
            var gold = player.Backpack.Gold;
            // Claiming pays 200 gold and stores HouseClaim, then the next quest is chosen.
            run.Type("click ClaimMain");
            Assert.Equal(gold + 200, player.Backpack.Gold);
            Assert.Equal(1, Pref.GetInt("HouseClaim"));
            // Tower asks for level 2, and the House and Flowerbed are claimed: only the Well is left.
            Assert.Equal("Build a Well", Text("MainQuest/Label"));
            Assert.Equal("0/1", Text("MainQuest/Progress/Info"));
            Shown(false, "ClaimMain");

            var gem = player.Backpack.Gem;
            // The Well pays 5 gems; its pref stays Well with the claimed mark shown.
            MainQuest.Instance.FinishBuilding("Well");
            run.Type("click ClaimMain");
            Assert.Equal(gem + 5, player.Backpack.Gem);
            Assert.Equal("Well", Pref.GetString("MainQuest"));
            Shown(true, "MainQuest/Claimed");
            // Reaching level 2 with 200 exp makes the Tower eligible, and the label switches to
            // it.
            player.Exp += 200;
            Assert.Equal("Build a Tower", Text("MainQuest/Label"));
            run.NoErrors();
        }
    }

    [Fact]
    public void AReachedThresholdIsCountedOnTheBadgeAndItsClaimPaysOnce()
    {
        using (var run = new GameRun())
        {
            // Seeds 99 blocks used; one more reaches the 100 threshold.
            Pref.SetObj("Achievement", new Achievement.AchievementData {UseBlock = 99});
            var player = Enter(run);
            FaceAWall(player);
            Shown(false, "Badge");
            run.Type("touch 640 360");
            // The achievement pref reads 1 when reached and 2 once claimed, and the badge counts
            // entries reached but not claimed.
            Assert.Equal(1, Pref.GetInt("Use100Blocks"));
            Assert.Equal("1", Text("Badge/Count"));
            run.Type("click Achievements", "click Use100Blocks/Claim");
            // The claim pays 200 gold on top of the starting 1000.
            Assert.Equal(1200, player.Backpack.Gold);
            Assert.Equal(2, Pref.GetInt("Use100Blocks"));
            Shown(false, "Badge");
            Shown(true, "Use100Blocks/Claimed");
            // The next tier's bar carries the same count, 100 of 1000.
            Assert.Equal("100/1000", Text("Use1000Blocks/BarLabel"));
            run.NoErrors();
        }
    }

    [Fact]
    public void AchievementsCountPlayTimeLevelsBuildingsAndAnimals()
    {
        using (var run = new GameRun())
        {
            // Half a second short of one hour; the one-second wait in Enter crosses it.
            Pref.SetObj("Achievement", new Achievement.AchievementData {PlayTime = 3599.5f});
            Pref.SetString("Equip2", "Animal-ji");
            Pref.SetInt("ji", 1);
            var player = Enter(run);
            Assert.Equal(1, Pref.GetInt("PlayFor1Hours"));
            // 3000 exp from level 1 is enough to reach level 5.
            player.Exp += 3000;
            Assert.Equal(1, Pref.GetInt("ArrivalLevel5"));
            FinishABuilding("Well");
            Assert.Equal(1, Pref.GetInt("Finish1Buildings"));
            // Equipping the animal in slot 2 and touching the screen counts one animal owned.
            run.Type("click Equip2", "touch 640 200");
            Assert.Equal(1, Pref.GetInt("Have1Animals"));
            // Four achievements are reached and unclaimed, for play time, level, buildings and
            // animals; the five-animal tier stays 0.
            Assert.Equal("4", Text("Badge/Count"));
            Assert.Equal(0, Pref.GetInt("Have5Animals"));
            run.NoErrors();
        }
    }
}
