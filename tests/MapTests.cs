/*
 * Checks the map panel opened from the game: it pins the player and hides the clouds while open,
 * moves and zooms its camera by drag, joystick and pinch, and teleports the player to a tapped
 * block for gold. OpenMap loads the game, clicks Map and waits half a second for the panel. The
 * last test calls the teleport cost calculation directly on a new config.
 */
using UnityEngine;
using Voxel.Math;
using Xunit;

public class MapTests
{
    static MapPanel OpenMap(GameRun run)
    {
        run.Load("game").Type("wait 1", "click Map", "wait 0.5");
        return GameRun.The<MapPanel>();
    }

    [Fact]
    public void TheMapButtonOpensTheMapHidesTheCloudsAndPinsThePlayerUntilItCloses()
    {
        using (var run = new GameRun())
        {
            run.Load("game").Type("wait 1");
            var player = GameRun.The<Player>();
            // The player's controller sets its constraints again each physics step, so they are
            // read before the next frame.
            GameRun.Find("Map").SendMessage("OnClick");
            Assert.Equal(RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition, player.rigidbody.constraints);
            run.Type("wait 0.5");
            var map = GameRun.The<MapPanel>();
            Assert.True(map.gameObject.activeInHierarchy);
            Assert.False(Cloud.Enable);
            GameRun.Find("CloseMap").SendMessage("OnClick");
            // Closing frees position again, hides the panel and brings the clouds back.
            Assert.Equal(RigidbodyConstraints.FreezeRotation, player.rigidbody.constraints);
            Assert.False(map.gameObject.activeInHierarchy);
            Assert.True(Cloud.Enable);
            run.NoErrors();
        }
    }

    [Fact]
    public void DraggingOrTheJoystickMovesTheCentreAndLoadsItsChunksAndAPinchZooms()
    {
        using (var run = new GameRun())
        {
            var map = OpenMap(run);
            var camera = GameRun.The<MapCamera>();
            run.Type("drag MapView -200 0", "wait 0.2");
            var x = map.Center.transform.position.x;
            // Dragging the view 200 pixels left moves the centre to x 7.5.
            Assert.Equal(7.5f, x, 2);
            run.Type("press MapPanel/Joystick", "drag MapPanel/Joystick 0 200", "wait 1", "release MapPanel/Joystick", "wait 0.2");
            var centre = map.Center.transform.position;
            // A second of joystick moves the centre more than 10 units; the chunk index then holds
            // the entry 48 along both axes from the centre's chunk, and the map camera sees a
            // point 48 away but not one 400 away.
            Assert.True(Vector3.Distance(centre, new Vector3(x, 0, 0)) > 10, "centre " + centre);
            var chunk = GameUtils.ToChunkPos(GameUtils.ObjectToWorld(centre));
            Assert.True(GameRun.The<ChunkManager>().Index.ContainsKey(chunk + new Vector2i(48, 48)));
            Assert.True(camera.CheckVisible(centre + new Vector3(48, 0, 48)));
            Assert.False(camera.CheckVisible(centre + new Vector3(400, 0, 400)));

            // Two presses make a pinch: a 20-pixel drag sets the camera distance to 20, and
            // another 200 pixels brings it to 10.
            run.Type("press MapView", "press MapPanel/MapView", "drag MapView 20 0");
            Assert.Equal(20, camera.Distance, 2);
            run.Type("drag MapView 200 0", "release MapPanel/MapView", "release MapView");
            Assert.Equal(10, camera.Distance);
            run.NoErrors();
        }
    }

    [Fact]
    public void ATapMarksTheBlockAndTeleportTakesTheGoldOrOpensTheCoinShop()
    {
        using (var run = new GameRun())
        {
            var map = OpenMap(run);
            var player = GameRun.The<Player>();
            // A click on the view marks the block at (9.5, 5.5, 7.5) and prices the trip at 100
            // gold.
            run.Type("click MapView", "wait 0.2");
            Assert.True(map.Hint.activeSelf);
            Assert.Equal(new Vector3(9.5f, 5.5f, 7.5f), map.Hint.transform.position);
            Assert.Equal("GO! [gold] 100", map.CostLabel.text);

            player.Backpack.Gold = 50;
            // With 50 gold, Teleport opens the coin page of the shop, leaves the player at (0, 6,
            // 0) and closes the map.
            run.Type("click Teleport");
            Assert.NotNull(GameRun.Find("ShopPanel/CoinPage"));
            Assert.Null(GameRun.Find("ShopPanel/GemPage"));
            Assert.Equal(new Vector3(0, 6, 0), player.transform.position);

            Assert.False(map.gameObject.activeInHierarchy);
            player.Backpack.Gold = 1000;
            // With 1000 gold the trip costs 100, puts the player at (9.5, 6, 7.5), half a unit
            // above the mark, and adds one to each of the two teleport counters.
            run.Type("click Map", "click Teleport", "wait 1");
            Assert.False(map.gameObject.activeInHierarchy);
            Assert.Equal(new Vector3(9.5f, 6, 7.5f), player.transform.position);
            Assert.Equal(900, player.Backpack.Gold);
            Assert.Equal(1, Pref.GetInt("TransportNum"));
            Assert.Equal(1, Pref.GetInt("Player_Teleport"));
            run.NoErrors();
        }
    }

    [Fact]
    public void BackHomeReturnsThePlayerHomeForFree()
    {
        using (var run = new GameRun())
        {
            run.Load("game").Type("wait 1");
            var player = GameRun.The<Player>();
            player.transform.position = new Vector3(20.5f, 6, 30.5f);
            // From (20.5, 6, 30.5), BackHome puts the player within one unit of the origin at
            // height 6 to 6.1 and spends no gold.
            run.Type("wait 1", "click Map", "wait 0.5", "click BackHome", "wait 1");
            Assert.InRange(player.transform.position.x, -1, 1);
            Assert.InRange(player.transform.position.z, -1, 1);
            Assert.InRange(player.transform.position.y, 6, 6.1f);
            Assert.Equal(1000, player.Backpack.Gold);
            run.NoErrors();
        }
    }

    [Fact]
    public void TheCostIsFixedBelowAndAboveTheRangeAndLinearRoundedUpInside()
    {
        var config = new MapPanel.TeleportConfig();
        // A move of (30, 40) costs the fixed low price of 100; 460 along x costs 563, the linear
        // part rounded up; 900 along z costs the fixed top price of 1000.
        Assert.Equal(100, config.CalcCost(new Vector2i(0, 0), new Vector2i(30, 40)));
        Assert.Equal(563, config.CalcCost(new Vector2i(10, 0), new Vector2i(470, 0)));
        Assert.Equal(1000, config.CalcCost(new Vector2i(0, -500), new Vector2i(0, 400)));
    }
}
