/*
 * Plays the opening guide scene through typed touches, drags and clicks, and checks its step
 * order, its logged events, what it saves and where it leads, plus the game's tutorial chapters.
 * LookAndWalk and BuildSite do the looking, walking and building that move the guide on, and
 * Logged pulls step names out of the printed events so tests can compare them with Steps. Tests
 * that check a later start use Restart, which keeps the same data folder.
 */
using System;
using System.Linq;
using UnityEngine;
using Voxel.Math;
using Xunit;

public class GuideTests
{
    /// <summary>
    /// The order in which every step's enter and finish events must be logged over a full run.
    /// </summary>
    static readonly string[] Steps = {"LookAround", "Move", "Jump", "PlaceBlock", "RemoveBlock", "FinishBuilding", "QuickFinish", "FastBuilding-Select", "FastBuilding-Move", "FastBuilding-Build"};

    static void LookAndWalk(GameRun run)
    {
        // Two 300-pixel view drags finish LookAround, six seconds of held joystick finish Move,
        // and the Jump click finishes Jump; half a second of walking is too short, as the
        // step-holding test shows.
        run.Type("drag Input 300 0", "wait 1", "drag Input 300 0", "wait 1",
            "press Joystick", "drag Joystick 0 200", "wait 6", "release Joystick", "click Jump", "wait 2");
    }

    /// <summary>Taps the top of the site's hinted cell, where it shows, until the site is built.</summary>
    static void BuildSite(GameRun run)
    {
        var hint = GameRun.The<BuildingManager>().Hint;
        var camera = GameRun.Find("Main Camera").GetComponent<Camera>();
        // At most 20 taps, stopping once the hint hides; 0.45 above the hint's centre aims at the
        // top of its cell, cut to whole screen pixels.
        for (int i = 0; i < 20 && hint.activeSelf; i++)
        {
            var p = camera.WorldToScreenPoint(hint.transform.position + Vector3.up * 0.45f);
            run.Type("touch " + (int)p.x + " " + (int)p.y, "wait 0.2");
        }
    }

    static string[] Logged(GameRun run, string tag)
    {
        // Keeps the printed event lines for the tag and takes the text after the last ", ",
        // trimming the closing bracket and any carriage return; a line ending ", Move)" gives
        // "Move".
        return run.Output.ToString().Split('\n').Where(l => l.Contains("FlurryEvent(" + tag + ", name, "))
            .Select(l => l.Substring(l.LastIndexOf(", ") + 2).TrimEnd(')', '\r')).ToArray();
    }

    static bool Shown(string name) { return GameRun.Find(name) != null; }

    [Fact]
    public void AFirstRunPlaysTheStepsInTurnAndPlayOpensTheGame()
    {
        using (var run = new GameRun())
        {
            // On a first run the begin scene moves on to the guide within six seconds.
            run.Load("begin").Type("wait 6");
            Assert.Equal("guide", Application.loadedLevelName);
            LookAndWalk(run);
            var world = GameRun.The<UnityWorld>();
            // A tap at the middle of the 1280x720 screen places block 1 at (2, 3, 0) and brings up
            // the remove hint; a 1.5-second hold there removes it and leaves the block below, at
            // (2, 2, 0).
            run.Type("touch 640 360", "wait 1");
            Assert.Equal(1, world.Block[2, 3, 0]);
            Assert.True(Shown("RemoveHint"));
            run.Type("hold 640 360 1.5", "wait 1");
            Assert.Equal(0, world.Block[2, 3, 0]);
            Assert.Equal(1, world.Block[2, 2, 0]);

            BuildSite(run);
            var manager = GameRun.The<BuildingManager>();
            // The taps finish the single site; during the guide finishing costs 0 and the
            // fast-build tip gives way to the fast-tap control.
            Assert.True(manager.Single().Finish);
            run.Type("wait 1", "click CloseFinish", "wait 1", "click TipBlack", "wait 0.1");
            Assert.False(Shown("FastBuildTip"));
            Assert.True(Shown("FastTap"));
            Assert.Equal("0", GameRun.Find("FinishBuilding/Cost").GetComponent<UILabel>().text);
            run.Type("click FinishBuilding", "wait 3", "click CloseFinish", "click Buildings", "wait 0.2");
            // Only the Flowerbed is unlocked in the building list.
            Assert.True(Shown("House/Lock"));
            Assert.False(Shown("Flowerbed/Lock"));
            run.Type("click Flowerbed", "click Place", "wait 1", "press BuildingJoystick", "drag BuildingJoystick 40 0", "wait 0.2",
                "release BuildingJoystick", "wait 1");
            // A short joystick nudge of the placed flowerbed enters FastBuilding-Move; the longer
            // drag and FastBuild then finish three flowerbeds without spending gold.
            Assert.Equal("FastBuilding-Move", Logged(run, "EnterGuideStep").Last());
            var gold = GameRun.The<Player>().Backpack.Gold;
            run.Type("press BuildingJoystick", "drag BuildingJoystick 200 0", "wait 1", "release BuildingJoystick", "click FastBuild", "wait 3");
            Assert.Equal(gold, GameRun.The<Player>().Backpack.Gold);
            Assert.Equal(3, manager.Count(b => b.Finish && b.Name == "Flowerbed"));
            // Over the whole run each step is entered and finished once, in the order of Steps.
            Assert.Equal(Steps, Logged(run, "EnterGuideStep"));
            Assert.Equal(Steps, Logged(run, "FinishGuideStep"));
            Assert.True(Shown("Final"));
            Assert.False(Shown("Skip"));

            var bar = GameRun.The<Guide>().Bar;
            run.Type("click Play");
            // Play fills the bar to 0.34 and loads the game scene; saving is on again and
            // FinishGuide is written straight to PlayerPrefs.
            Assert.Equal(0.34f, bar.value, 2);
            Assert.Equal("game", Application.loadedLevelName);
            Assert.False(Pref.DontSave);
            Assert.Equal(1, PlayerPrefs.GetInt("FinishGuide"));
            Assert.Contains("FlurryEvent(Tutorial_Complete)", run.Output.ToString());
            Assert.DoesNotContain("Tutorial_Skip", run.Output.ToString());
            run.Type("wait 1");
            // None of the guide's buildings reach the game.
            Assert.Empty(GameRun.The<BuildingManager>());
            // The guide's chunks are not the game's: its first site was here.
            Assert.Equal(3, GameRun.The<UnityWorld>().Block[23, 3, 31]);
            run.NoErrors();
        }
    }

    [Fact]
    public void SkipPartWayGoesToTheGameAndTheNextRunWelcomes()
    {
        var first = new GameRun();
        // This run is not disposed before Restart, which quits the engine and starts a second run
        // on the same data; the two drags finish LookAround, so Move is the step named in the skip
        // event.
        first.Load("guide").Type("wait 1", "drag Input 300 0", "wait 1", "drag Input 300 0", "wait 1", "click Skip");
        Assert.Equal("game", Application.loadedLevelName);
        Assert.Contains("FlurryEvent(Tutorial_Skip)", first.Output.ToString());
        Assert.Equal(new[] {"Move"}, Logged(first, "Tutorial_Skip_StepName"));
        // Skipping turns clicking, holding and building back on.
        Assert.True(CubeSelector.EnableClick && CubeSelector.EnableHold && BuildingBlock.EnableBuild);
        first.NoErrors();
        using (var second = first.Restart())
        {
            second.Load("begin").Type("wait 6");
            // With the guide skipped, the next start goes to welcome rather than the guide.
            Assert.Equal("welcome", Application.loadedLevelName);
        }
    }

    [Fact]
    public void GuideModeKeepsThePlayerInsideItsBoundsAndSavesNoBuildings()
    {
        using (var run = new GameRun())
        {
            run.Load("guide").Type("wait 1");
            var player = GameRun.The<Player>();
            // Put at x 70, the player is back at x 24 a tenth of a second later.
            player.transform.position = new Vector3(70, 4, 24.5f);
            run.Type("wait 0.1");
            Assert.Equal(24, player.transform.position.x, 0);
            var manager = GameRun.The<BuildingManager>();
            var info = manager.Repertory["Well"];
            // A Well added by hand spans (5, 3, 5) to that corner plus its size; four seconds on,
            // neither the guide's building state nor the bought-building count is saved.
            manager.Add(new Vector3i(5, 3, 5), new Vector3i(5, 3, 5) + info.Size, 0, info);
            run.Type("wait 4");
            Assert.False(Pref.HasKey("guide-BuildingState"));
            Assert.False(Pref.HasKey("BuyBuildingNum"));
            run.Type("click Skip", "wait 1");
            Assert.Empty(GameRun.The<BuildingManager>());
            run.NoErrors();
        }
    }

    [Fact]
    public void AStepPlaysOnceAndHoldsTheStepsAfterItUntilItFinishes()
    {
        using (var run = new GameRun())
        {
            run.Load("guide").Type("wait 5");
            var guide = GameRun.The<Guide>();
            Assert.True(Shown("LookAroundHint"));
            Assert.False(Shown("MoveHint"));
            Assert.Equal(Guide.GuideTask.TaskState.Stop, guide.Move.State);
            // Playing a step that is already playing, or finishing one not yet started, throws.
            Assert.Throws<Exception>(() => guide.LookAround.Play());
            Assert.Throws<Exception>(() => guide.Move.Finish());
            Assert.Equal(new[] {"LookAround"}, Logged(run, "EnterGuideStep"));
            // Each step counts how far the view or the player went, not where it stopped.
            run.Type("drag Input 10 0", "wait 2");
            Assert.True(Shown("LookAroundHint"));
            // Half a second of joystick is too little for Move, so its hint stays up after
            // LookAround has finished.
            run.Type("drag Input 300 0", "wait 1", "drag Input 300 0", "wait 1",
                "press Joystick", "drag Joystick 0 200", "wait 0.5", "release Joystick", "wait 2");
            Assert.True(Shown("MoveHint"));
            run.Type("click Skip");
        }
    }

    [Fact]
    public void DuringTheGuideOnlyFirstEnterIsSavedAndWritesAreDroppedAfter()
    {
        using (var run = new GameRun())
        {
            run.Load("guide").Type("wait 1");
            // The guide turns saving off, yet FirstEnter reaches PlayerPrefs; later writes such as
            // Gold are readable through Pref but not stored.
            Assert.True(Pref.DontSave);
            Assert.Equal(1, PlayerPrefs.GetInt("FirstEnter"));
            var player = GameRun.The<Player>();
            player.Backpack.Gold = 5;
            Assert.Equal(5, Pref.GetInt("Gold"));
            Assert.False(PlayerPrefs.HasKey("Gold"));
            run.Type("click Skip", "wait 1");
            Assert.False(Pref.DontSave);
            // After the skip saving is back on and gold is 1000, not the 5 set during the guide.
            Assert.Equal(1000, GameRun.The<Player>().Backpack.Gold);
            run.NoErrors();
        }
    }

    [Fact]
    public void TheTutorialPlaysItsChaptersInTurnAndShowsNoMoreOnceFinished()
    {
        var first = new GameRun();
        first.Load("game").Type("wait 0.5");
        // The tutorial opens on the bag chapter; Next goes to missions and SkipChapter to the map
        // chapter, and only the final Next closes it and sets TutorialFinished to 1, so a restart
        // shows none of it.
        Assert.True(Shown("BagChapter"));
        Assert.False(Shown("MissionsChapter"));
        first.Type("click Next");
        Assert.True(Shown("MissionsChapter"));
        Assert.False(Shown("BagChapter"));
        first.Type("click SkipChapter");
        Assert.True(Shown("MapChapter"));
        Assert.Equal(0, Pref.GetInt("TutorialFinished"));
        first.Type("click Next");
        Assert.False(Shown("Tutorial"));
        Assert.Equal(1, Pref.GetInt("TutorialFinished"));
        first.NoErrors();
        using (var second = first.Restart())
        {
            second.Load("game").Type("wait 0.5");
            Assert.False(Shown("Tutorial"));
            Assert.False(Shown("BagChapter"));
            second.NoErrors();
        }
    }
}
