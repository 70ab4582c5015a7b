/*
 * Drives the game through the scripted GameRun harness to check the settings, rating, more-games,
 * exit and video-ad panels and the panel back stack. Most tests enter the game scene through
 * InGame, feed text commands such as click, drag and wait, then read labels, prefs, statics and
 * the logged phone calls. Tests that change static state, such as AudioListener.volume or
 * Platform.IsVideoReady, put it back in finally blocks so later tests start from defaults.
 * Persistence is checked by asserting in a second run, made with Restart, what the first run
 * stored.
 */
using System;
using UnityEngine;
using Xunit;

public class PanelTests
{
    /// <summary>
    /// Loads the game scene, waits one second so it settles, then types the given commands; with no
    /// input it just returns a ready run.
    /// </summary>
    static GameRun InGame(params string[] input)
    {
        var run = new GameRun();
        run.Load("game").Type("wait 1").Type(input);
        return run;
    }

    /// <summary>
    /// Reads a UILabel's text by object name; the lookup fails if no object of that name is
    /// present, so call it only while the label is shown.
    /// </summary>
    static string Text(string name) { return GameRun.Find(name).GetComponent<UILabel>().text; }

    [Fact]
    public void SettingsChangeTheirLabelsAndPrefsAndComeBackNextRun()
    {
        // The volume is static and outlives the run, so finally resets it to 1 even when an
        // assertion fails.
        try
        {
            var first = InGame();
            // Area starts at 8, which the view-distance label shows as 128m; after the drag it is
            // 6 and 96m, consistent with 16 metres per area step.
            Assert.Equal(8, GameRun.The<Player>().Area);
            first.Type("click Settings");
            Assert.Equal("100%", Text("SensitivityLabel"));
            Assert.Equal("128m", Text("ViewDistLabel"));
            // Dragging the view-distance slider left by 75 takes it to 0, which the second run
            // reads back; CalcViewDist(0) is 6, matching the Area of 6 checked after restart.
            first.Type("drag Sensitivity 50 0", "drag ViewDist -75 0", "click SoundOn", "click NotiOn");
            Assert.Equal("150%", Text("SensitivityLabel"));
            Assert.Equal("96m", Text("ViewDistLabel"));
            Assert.Equal(1f, Pref.GetFloat("Sensitivity", 0));
            Assert.Equal(0, AudioListener.volume);
            Assert.Contains("Phone: SetNotification(False)", first.Output.ToString());
            first.NoErrors();
            // The second run must see the first run's prefs: sensitivity, area, sound off and
            // notifications off all come back.
            using (var second = first.Restart())
            {
                second.Load("game").Type("wait 1");
                Assert.Equal(1f, GameRun.The<PersonCamera>().sensitivity);
                Assert.Equal(6, GameRun.The<Player>().Area);
                Assert.Equal(0, AudioListener.volume);
                second.Type("click Settings");
                Assert.Equal("150%", Text("SensitivityLabel"));
                // Only the current state of each toggle is present, so the on object is looked up
                // as null and the off object as present.
                Assert.Null(GameRun.Find("SoundOn"));
                Assert.NotNull(GameRun.Find("NotiOff"));
                Assert.Equal(0f, GameRun.Find("ViewDist").GetComponent<UISlider>().value);
            }
        }
        finally { AudioListener.volume = 1; }
    }

    [Fact]
    public void APanelHidesTheGameAndBackClosesTheOneOnTop()
    {
        using (var run = InGame("click Settings"))
        {
            var hud = GameRun.Find("GameMain").transform;
            var camera = GameRun.Find("Main Camera").GetComponent<Camera>();
            // While a panel is open the game HUD is scaled to zero and the main camera is
            // disabled; both return once the back stack is empty.
            Assert.Equal(Vector3.zero, hud.localScale);
            Assert.False(camera.enabled);
            // Back closes only the panel on top: the rate prompt goes, the settings panel stays.
            run.Type("click More", "click Rate", "click Back");
            Assert.Null(GameRun.Find("RatePrompt"));
            Assert.NotNull(GameRun.Find("SettingsPanel"));
            // RateClose stores the Rate pref, and the next Back pops the settings panel, leaving
            // the stack empty.
            run.Type("click Rate", "click RateClose", "click Back");
            Assert.Equal(1, Pref.GetInt("Rate"));
            Assert.Null(GameRun.Find("SettingsPanel"));
            Assert.Empty(PanelBack.Panels);
            Assert.Equal(Vector3.one, hud.localScale);
            Assert.True(camera.enabled);
            run.NoErrors();
        }
    }

    [Fact]
    public void OpeningAPanelClosesTheOtherAndTakesItOffTheBackStack()
    {
        GameObject other = null;
        // The registered scene builds the normal game scene plus an inactive extra panel under
        // Panels; other is assigned inside the builder, so it is set only once Load runs.
        Engine.RegisterScene("game-and-panel", () =>
        {
            Scenes.GameScene.Build();
            other = Scenes.SceneKit.Child(GameRun.Find("Panels"), "OtherPanel", typeof(YcPanel));
            other.SetActive(false);
        });
        using (var run = new GameRun())
        {
            run.Load("game-and-panel").Type("click Settings");
            var settings = GameRun.Find("SettingsPanel");
            // Activating the second panel must close the settings panel, drop it from the back
            // stack and make it the manager's current panel.
            other.SetActiveRecursively(true);
            Assert.False(settings.activeSelf);
            Assert.DoesNotContain(settings, PanelBack.Panels);
            Assert.Equal(other, GameRun.The<PanelManager>().Current.gameObject);
            run.NoErrors();
        }
    }

    [Fact]
    public void TabsSwitchThePagesAndTheSettingsOpenOnTheirDefault()
    {
        using (var run = InGame("click Settings"))
        {
            // The options page is the default, so the more page is absent until its tab is
            // clicked.
            Assert.Null(GameRun.Find("MorePage"));
            run.Type("click More");
            Assert.NotNull(GameRun.Find("MorePage"));
            Assert.Null(GameRun.Find("OptionsPage"));
            // 300 is the width the selected tab's sprite is expected to take.
            Assert.Equal(300, GameRun.Find("More").GetComponent<UISprite>().width);
            // Closing and reopening settings returns to the options page rather than the last tab
            // used.
            run.Type("click Close", "click Settings");
            Assert.NotNull(GameRun.Find("OptionsPage"));
            Assert.Null(GameRun.Find("MorePage"));
            run.NoErrors();
        }
    }

    [Fact]
    public void RateAsksThePhoneOnceAndThePromptDoesNotReturn()
    {
        // RateOK forwards the request to the phone and stores Rate as 1; the second run checks the
        // prompt stays away once that pref is set.
        var first = InGame("click Settings", "click More", "click Rate", "click RateOK");
        Assert.Contains("Phone: Rate()", first.Output.ToString());
        Assert.Null(GameRun.Find("RatePrompt"));
        Assert.Equal(1, Pref.GetInt("Rate"));
        using (var second = first.Restart())
        {
            second.Load("game").Type("click Settings", "click More", "click Rate");
            Assert.Null(GameRun.Find("RatePrompt"));
            second.NoErrors();
        }
    }

    [Fact]
    public void MoreGamesAsksThePhoneAndClearsTheBadge()
    {
        using (var run = new GameRun())
        {
            // The red badge on the more-games button stays until the button is pressed, which logs
            // the phone call and stores MoreGameClicked.
            run.Load("welcome");
            Assert.NotNull(GameRun.Find("Red"));
            run.Type("click MoreGame");
            Assert.Contains("Phone: ShowMoreGame()", run.Output.ToString());
            Assert.Null(GameRun.Find("Red"));
            Assert.Equal(1, Pref.GetInt("MoreGameClicked"));
            run.NoErrors();
        }
    }

    [Fact]
    public void ExitEndsTheGame()
    {
        using (var run = InGame("click Settings", "click More", "click Exit"))
        {
            Assert.True(Engine.Quitting);
            run.NoErrors();
        }
    }

    [Fact]
    public void TheVideoButtonGreysUntilAVideoIsReadyThenShowsIt()
    {
        // The original readiness delegate is kept and put back in finally, together with
        // VideoLoaded, because both are static.
        var ready = Platform.IsVideoReady;
        try
        {
            using (var run = InGame())
            {
                var icon = GameRun.Find("VideoAd/Icon").GetComponent<UISprite>();
                Assert.Equal(Color.gray, icon.color);
                // Readiness is redirected to the listener flag so the test can switch it; the icon
                // only changes after the short wait that follows.
                Platform.IsVideoReady = () => AndroidListener.VideoLoaded;
                AndroidListener.VideoLoaded = true;
                run.Type("wait 0.1");
                Assert.Equal(Color.white, icon.color);
                // Showing the ad clears the loaded flag, which greys the icon again.
                run.Type("click VideoAd");
                Assert.Contains("Phone: ShowVideoAd()", run.Output.ToString());
                Assert.False(AndroidListener.VideoLoaded);
                Assert.Equal(Color.gray, icon.color);
            }
        }
        finally { Platform.IsVideoReady = ready; AndroidListener.VideoLoaded = false; }
    }

    [Fact]
    public void SensitivityAndViewDistanceAtTheEndsOfTheirRanges()
    {
        // Both curves are checked at slider ends 0 and 1: sensitivity spans 0.85 to 1.15, and view
        // distance spans 6 to 9 with the default chunk width and compute level.
        Assert.Equal(0.85f, Settings.CalcSensitivity(0), 4);
        Assert.Equal(1.15f, Settings.CalcSensitivity(1), 4);
        Assert.Equal(6, Settings.CalcViewDist(0));
        Assert.Equal(9, Settings.CalcViewDist(1));
        var width = Voxel.Config.ChunkX;
        var level = RenderManager.ComputeLevel;
        try
        {
            // With chunk width 32 and compute level 0 the range becomes 4 to 20, and compute level
            // 5 drops the top end to 5, so both statics feed the result; finally restores them.
            Voxel.Config.ChunkX = 32;
            RenderManager.ComputeLevel = 0;
            Assert.Equal(4, Settings.CalcViewDist(0));
            Assert.Equal(20, Settings.CalcViewDist(1));
            RenderManager.ComputeLevel = 5;
            Assert.Equal(5, Settings.CalcViewDist(1));
        }
        finally { Voxel.Config.ChunkX = width; RenderManager.ComputeLevel = level; }
    }

    [Fact]
    public void WidgetListRefusesASecondSingletonAndAnUnknownWidget()
    {
        using (var run = InGame())
        {
            // A second RatePrompt with a ManagedWidget is destroyed within the wait because one
            // already exists; Unity's overloaded == reports the destroyed object as null.
            var copy = new GameObject("RatePrompt");
            copy.AddComponent<ManagedWidget>();
            run.Type("wait 0.1");
            Assert.True(copy == null);
            // An object whose name is not on the list throws; xUnit's Throws requires the exact
            // type Exception, not a subclass.
            Assert.Throws<Exception>(() => WidgetList.Insert(new GameObject("Stranger")));
            // FindObjectsOfTypeAll also returns inactive objects, so the existing Rate is found
            // even while hidden; once it is destroyed a new RatePrompt is kept.
            UnityEngine.Object.Destroy(((Rate)Resources.FindObjectsOfTypeAll(typeof(Rate))[0]).gameObject);
            run.Type("wait 0.1");
            var again = new GameObject("RatePrompt");
            again.AddComponent<ManagedWidget>();
            run.Type("wait 0.1");
            Assert.True(again != null);
        }
    }
}
