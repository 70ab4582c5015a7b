/*
 * Drives the debug console with typed commands and checks their effect on the player, the printed
 * output and the log viewer, then the FPS label and the profiler's timing entries. OpenConsole
 * loads the game scene, waits a second and clicks Debug; Command types a line into the console and
 * applies it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DebugTests
{
    static Player OpenConsole(GameRun run)
    {
        run.Load("game").Type("wait 1", "click Debug");
        return GameRun.The<Player>();
    }

    static void Command(GameRun run, string line)
    {
        run.Type("type Command " + line, "click Apply");
    }

    [Fact]
    public void ConsoleCommandsChangeThePlayerAndToggleTheLogViewer()
    {
        using (var run = new GameRun())
        {
            var player = OpenConsole(run);
            // In a fresh run one LEVELUP leaves the player at level 2.
            Command(run, "LEVELUP");
            Assert.Equal(2, player.Level);
            // MOVE takes x,y,z; only x and z are checked, to one decimal place.
            Command(run, "MOVE 3,9,4");
            Assert.Equal(3, player.transform.position.x, 1);
            Assert.Equal(4, player.transform.position.z, 1);
            Command(run, "AREA 5");
            Command(run, "INFO");
            Assert.Equal(5, player.Area);
            // INFO writes the current area to the output as a warning, here "Warning: AREA:5".
            Assert.Contains("Warning: AREA:5", run.Output.ToString());
            // An unknown command leaves level and area as they were.
            Command(run, "FOO 7");
            Assert.Equal(2, player.Level);
            Assert.Equal(5, player.Area);
            // The viewer's object is taken while it is still active, since FindObjectOfType skips
            // inactive objects; each LOG then turns it off and back on.
            var viewer = GameRun.The<DebugLogDisplayer>().gameObject;
            Command(run, "LOG");
            Assert.False(viewer.activeSelf);
            Command(run, "LOG");
            Assert.True(viewer.activeSelf);
            run.NoErrors();
        }
    }

    [Fact]
    public void TheLogViewerShowsMessagesFromBeforeAndAfterItOpensUnderTheirTabs()
    {
        using (var run = new GameRun())
        {
            run.Load("game");
            Debug.Log("logged before the box opened");
            OpenConsole(run);
            var viewer = GameRun.The<DebugLogDisplayer>();
            // A message logged before the console opened still reaches the Info list, followed by
            // a newline, and Info is the tab shown first.
            Assert.Contains(viewer.InfoList.Paragraphs, p => p.StartsWith("logged before the box opened\n"));
            Assert.True(viewer.InfoPanel.activeSelf);
            Command(run, "INFO");
            // The tab is clicked under its name as it stands, "Waring"; each tab click shows that
            // panel and hides the one before.
            run.Type("click Waring");
            Assert.StartsWith("AREA:", viewer.WarningList.Paragraphs.Last());
            Assert.True(viewer.WarningPanel.activeSelf);
            Assert.False(viewer.InfoPanel.activeSelf);
            run.Type("click Error");
            Assert.True(viewer.ErrorPanel.activeSelf);
            Assert.False(viewer.WarningPanel.activeSelf);
            run.NoErrors();
        }
    }

    [Fact]
    public void TheFpsDisplayShowsTheFrameTimeAndTheQualityLevel()
    {
        using (var run = new GameRun())
        {
            OpenConsole(run);
            RenderManager.QualityLevel = 1;
            run.Type("wait 1");
            // At quality level 1 the label reads a 33.33 ms frame, which is 1000 / 33.33 = 30 FPS,
            // then the 1280:720 screen size.
            Assert.StartsWith("Level: 1, Frame: 33.33ms, FPS: 30 | 1280:720", GameRun.Find("FPS").GetComponent<UILabel>().text);
            run.NoErrors();
        }
    }

    [Fact]
    public void TheProfilerRecordsTimingsInTheDebugInfo()
    {
        using (var run = new GameRun())
        {
            var player = OpenConsole(run);
            var profiler = new Profiler("Save");
            profiler.Start(null);
            player.Save();
            profiler.End();
            // A Start/End pair stores milliseconds plus a memory figure under the profiler's name,
            // "Save".
            Assert.Matches(@"^\d+ms mem:", UnityDebugInfo.Instance.TimeProfiler["Save"]);
            // TimeIt returns true and files milliseconds only, under the timed method's name,
            // "CheckGround", not the profiler's.
            Assert.True(profiler.TimeIt(player.CheckGround, null));
            Assert.Matches(@"^\d+ms$", UnityDebugInfo.Instance.TimeProfiler["CheckGround"]);
        }
    }

    [Fact]
    public void CommandsWithMissingArgumentsChangeNothing()
    {
        using (var run = new GameRun())
        {
            var player = OpenConsole(run);
            var area = player.Area;
            // A missing or non-numeric AREA argument is ignored without an error.
            Command(run, "AREA");
            Command(run, "AREA many");
            Assert.Equal(area, player.Area);
            run.NoErrors();
            var at = player.transform.position;
            // MOVE with two parts logs an IndexOutOfRangeException and leaves the player in place,
            // so this test ends without NoErrors.
            Command(run, "MOVE 1,2");
            Assert.Equal(at.x, player.transform.position.x, 2);
            Assert.Contains("IndexOutOfRangeException", Engine.Errors.Single());
            // A bare MOVE adds a second such error, also shown last in the viewer's Error list.
            Command(run, "MOVE");
            Assert.Equal(2, Engine.Errors.Count);
            Assert.Contains("IndexOutOfRangeException", GameRun.The<DebugLogDisplayer>().ErrorList.Paragraphs.Last());
            Assert.Equal(at.x, player.transform.position.x, 2);
        }
    }
}
