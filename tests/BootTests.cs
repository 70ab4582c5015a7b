/*
 * These tests cover the boot path from the "begin" splash through "welcome" and "start" to "game",
 * the full-screen ad that shows only on the first welcome, and the Pref store across restarts,
 * including writes made while DontSave is set. The last test checks that MonoBean members of a
 * YcBehaviour are filled with a matching scene component when the component is added.
 */
using System;
using System.Collections.Generic;
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void SplashFillsItsBarThenOpensTheWelcomeScreen()
    {
        using (var run = new GameRun())
        {
            // After two seconds the splash bar sits between 0.35 and 0.45, and by six seconds the
            // welcome scene is loaded without the engine quitting.
            Pref.SetInt("FirstEnter", 1);
            run.Load("begin");
            var bar = GameRun.The<FakeLoading>().Bar;
            run.Type("wait 2");
            Assert.InRange(bar.value, 0.35f, 0.45f);
            run.Type("wait 4");
            Assert.Equal("welcome", Application.loadedLevelName);
            Assert.False(Engine.Quitting);
            Assert.NotNull(GameRun.Find("Play"));
            run.NoErrors();
        }
    }

    [Fact]
    public void PlayGoesThroughLoadingToTheGameAndTheAdShowsOnTheFirstWelcomeOnly()
    {
        using (var run = new GameRun())
        {
            // With Welcome.First set, the welcome scene shows "FullAd" and logs the Main_Open
            // Flurry event; the second load of the same scene shows no ad.
            Welcome.First = true;
            run.Load("welcome");
            Assert.True(GameRun.Find("FullAd").activeSelf);
            Assert.Contains("FlurryEvent(Main_Open)", run.Output.ToString());
            run.Type("click Play");
            Assert.Equal("start", Application.loadedLevelName);
            run.Type("wait 0.2");
            Assert.Equal("game", Application.loadedLevelName);
            run.Load("welcome");
            Assert.Null(GameRun.Find("FullAd"));
            run.NoErrors();
        }
    }

    [Fact]
    public void ASecondRunKeepsWhatTheFirstSaved()
    {
        var first = new GameRun();
        Pref.SetObj("When", new DateTime(2026, 12, 14, 8, 30, 0));
        Pref.SetString("Name", "Steve");
        using (var second = first.Restart())
        {
            Assert.Equal(new DateTime(2026, 12, 14, 8, 30, 0), Pref.GetObj<DateTime>("When"));
            Assert.Equal("Steve", Pref.GetString("Name"));
            // A key that was never set reads back as an empty string.
            Assert.Equal("", Pref.GetString("Missing"));
        }
    }

    [Fact]
    public void WritesMadeWhileDontSaveIsOnAreSeenButNeverKept()
    {
        var run = new GameRun();
        Pref.SetInt("Gold", 5);
        // Reads see the values written after DontSave, but the restart gets back only the gold
        // saved before it: 5, and no "Spots" key. DontSave is cleared at the end because it is
        // static and outlives the run.
        Pref.DontSave = true;
        Pref.SetInt("Gold", 900);
        Pref.SetObj("Spots", new List<Vector3> { new Vector3(1, 2, 3) });
        Assert.Equal(900, Pref.GetInt("Gold"));
        Assert.Equal(new Vector3(1, 2, 3), Pref.GetObj<List<Vector3>>("Spots")[0]);
        Pref.Save();
        using (run.Restart())
        {
            Assert.Equal(5, Pref.GetInt("Gold"));
            Assert.False(Pref.HasKey("Spots"));
        }
        Pref.DontSave = false;
    }

    public class Target : MonoBehaviour { }

    public class Injected : YcBehaviour
    {
        [MonoBean] private readonly Target _target;
        [MonoBean] protected Target Inherited { get; set; }
        public Target Field { get { return _target; } }
        public Target Property { get { return Inherited; } }
    }

    [Fact]
    public void MonoBeanMembersAreFilledWithTheScenesComponentOnAwake()
    {
        using (new GameRun())
        {
            // The only Target sits on an inactive object and neither parent nor child holds one,
            // yet both the private readonly field and the protected property must get it as soon
            // as AddComponent wakes the component.
            var hidden = new GameObject("Hidden").AddComponent<Target>();
            hidden.gameObject.SetActive(false);
            var parent = new GameObject("Parent");
            var child = new GameObject("Child");
            child.transform.parent = parent.transform;
            var injected = child.AddComponent<Injected>();
            Assert.Same(hidden, injected.Field);
            Assert.Same(hidden, injected.Property);
        }
    }
}
