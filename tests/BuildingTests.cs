/*
 * These tests drive the building module through its UI and through BuildingManager directly:
 * opening the catalogue, paying for a building, laying its blocks out as placeholders in the
 * world, filling them, finishing, fast building, count limits, removal and reloading on the next
 * run. Enter, Stand, Face and Place move the player, turn the camera and run the click sequence
 * that buys a building, and each test then reads labels, Player.Backpack, Pref and the world's
 * block and state grids. The last three tests use a generated Shed blueprint to check placement
 * turns, free space and count rules without the UI.
 */
using System;
using System.Linq;
using UnityEngine;
using Voxel.Math;
using Voxel.Module.Building;
using Voxel.World;
using Xunit;

public class BuildingTests
{
    /// <summary>
    /// The flag sets a site cell carries in the world: Placeholder, with Air, before it is filled,
    /// and Built, with Select in place of Air, after.
    /// </summary>
    const BlockState Placeholder = BlockState.Discorver | BlockState.Air | BlockState.Schema;
    const BlockState Built = BlockState.Discorver | BlockState.Schema | BlockState.Select;

    /// <summary>The game with the player standing at (x, 6, 0.5), facing +z.</summary>
    static BuildingManager Enter(GameRun run, float x = 0.5f)
    {
        run.Load("game").Type("wait 1");
        Stand(run, x, 0.5f);
        return GameRun.The<BuildingManager>();
    }

    static void Stand(GameRun run, float x, float z)
    {
        GameRun.The<Player>().transform.position = new Vector3(x, 6, z);
        run.Type("wait 0.2");
    }

    /// <summary>Turns the view to a point, as the game does after placing a building.</summary>
    static void Face(GameRun run, Vector3 point)
    {
        GameRun.The<PersonCamera>().LookAt(point);
        run.Type("wait 0.1");
    }

    /// <summary>Opens the catalogue on a building and places it where the player stands.</summary>
    static BuildingInstance Place(GameRun run, string name)
    {
        // The manager enumerates its sites with the newest last, so Last() is the site this click
        // sequence just built.
        run.Type("click Buildings", "wait 0.1", "click " + name, "click Place", "click Build", "click CloseBuildingMap");
        return GameRun.The<BuildingManager>().Last();
    }

    static string Text(string name) { return GameRun.Find(name).GetComponent<UILabel>().text; }

    static Player Player { get { return GameRun.The<Player>(); } }

    [Fact]
    public void TheHudButtonOpensTheCatalogueWithTabsLocksAndANewBadge()
    {
        using (var run = new GameRun())
        {
            Enter(run);
            // The red badge counts new entries: opening House sets "House_New" to 1 and the count
            // drops from 3 to 2.
            Assert.Equal("3", Text("Buildings/Red/Num"));
            run.Type("click Buildings", "wait 0.1");
            Assert.NotNull(GameRun.Find("Tower/Lock"));
            Assert.Null(GameRun.Find("House/Lock"));
            Assert.NotNull(GameRun.Find("House/New"));
            run.Type("click House");
            Assert.Equal(1, Pref.GetInt("House_New"));
            Assert.Null(GameRun.Find("House/New"));
            Assert.Equal("2", Text("Buildings/Red/Num"));
            run.Type("click Tower");
            // Tower is locked at level 1, so its detail shows the unlock message and offers no
            // Place button.
            Assert.Equal("level 2 unlocked", Text("BuildingDetail/Locked/UnlockMessage"));
            Assert.Null(GameRun.Find("Place"));
            run.Type("click Filter-Decoration");
            Assert.NotNull(GameRun.Find("Well"));
            Assert.Null(GameRun.Find("House"));
            run.Type("click Filter-House");
            Assert.Null(GameRun.Find("Well"));
            Assert.NotNull(GameRun.Find("Tower"));
            run.NoErrors();
        }
    }

    [Fact]
    public void ADetailShowsItsCostsAndBuildPaysAndLaysOutPlaceholders()
    {
        using (var run = new GameRun())
        {
            var manager = Enter(run);
            var world = GameRun.The<UnityWorld>();
            run.Type("click Buildings", "wait 0.1", "click Well");
            Assert.Equal("+20 COINS", Text("BuildingDetail/Coins"));
            Assert.Equal("+60 EXP", Text("BuildingDetail/Exp"));
            Assert.Equal("18 BLOCK", Text("BuildingDetail/Blocks"));
            Assert.Equal("50", Text("Place/Gold"));
            Assert.NotNull(GameRun.Find("BuildingDetail/Model").GetComponent<MeshFilter>().sharedMesh);
            // Rotate turns the ghost by 90 degrees before it is built.
            run.Type("click Place", "click Rotate");
            var ghost = GameRun.The<MapBuildingDisplayer>();
            Assert.Equal(90, ghost.Rotation);
            Assert.True(ghost.CanBuild);
            run.Type("click Build", "wait 0.1");
            // Building the Well costs 50 of the starting 1000 gold. The site starts at (0, 5, 0),
            // one below the player's feet, where a type-4 placeholder now lies, and the ghost can
            // no longer build on the spot it now overlaps.
            Assert.Equal(950, Player.Backpack.Gold);
            var site = manager.Single();
            Assert.Equal(new Vector3i(0, 5, 0), site.From);
            Assert.Equal(Placeholder, world.State[site.From]);
            Assert.Equal(4, world.Block[site.From]);
            Assert.Equal(BlockState.Air | BlockState.Shadow | BlockState.Schema, world.State[1, 6, 1]);
            Assert.False(ghost.CanBuild);

            // Dragging the joystick right for four seconds moves the ghost to x 32, where it is
            // free again.
            run.Type("press BuildingJoystick", "drag BuildingJoystick 200 0", "wait 4", "release BuildingJoystick");
            Assert.Equal(32, ghost.Position.x);
            Assert.True(ghost.CanBuild);

            // With 10 gold, below the Well's price of 50, Place opens the shop's coin page instead
            // of the map.
            Player.Backpack.Gold = 10;
            run.Type("click CloseBuildingMap", "click Buildings", "wait 0.1", "click Place");
            Assert.NotNull(GameRun.Find("ShopPanel/CoinPage"));
            run.NoErrors();
        }
    }

    [Fact]
    public void TappingTheHintedPlaceholderFillsItAndTheLastOneFinishesTheBuilding()
    {
        using (var run = new GameRun())
        {
            var manager = Enter(run);
            var site = Place(run, "Well");
            var finished = 0;
            manager.OnFinish += b => finished++;
            // Each call fills the last cube in BuildingCubes until one placeholder is left; the
            // player then stands two units back facing (0.5, 5.5, 0.5), so the touch at the screen
            // centre (640, 360) lands on cell (0, 5, 0), the one the checks below expect to be
            // filled last.
            while (site.RestBlocks > 1)
                manager.PlaceBuildingBlock((Vector3i)site.BuildingCubes.Last(), site, 0);
            Stand(run, 0.5f, -1.5f);
            Face(run, new Vector3(0.5f, 5.5f, 0.5f));
            Assert.Equal("17 / 18", Text("BuildingState/Progress"));
            Assert.Equal("10", Text("FinishBuilding/Cost"));
            var stones = Player.Backpack.BlockCounts[4];
            run.Type("touch 640 360");
            Assert.Equal(stones - 1, Player.Backpack.BlockCounts[4]);
            Assert.Equal(Built, GameRun.The<UnityWorld>().State[0, 5, 0]);
            Assert.Equal(4, GameRun.The<UnityWorld>().Block[0, 5, 0]);
            Assert.Equal(1, finished);
            // The final block uses one stone (type 4), fires OnFinish once and pays the Well's
            // reward: 950 + 20 = 970 gold and 60 experience; no gem is shown.
            Assert.Equal(970, Player.Backpack.Gold);
            Assert.Equal(60, Player.Exp);
            Assert.Equal("Well", Text("BuildingFinishView/Content/Building"));
            Assert.Equal("+ 60", Text("EarnXp"));
            Assert.Null(GameRun.Find("EarnGem"));
            Assert.Null(GameRun.Find("BuildingState"));
            run.Type("wait 1.2", "click CloseFinish");
            // Closing the finish view shows the full-screen ad.
            Assert.NotNull(GameRun.Find("FullAd"));
            run.NoErrors();
        }
    }

    [Fact]
    public void FinishPaysTheShownCostAndFastBuildPlacesFinishedForGoldAndBlocks()
    {
        using (var run = new GameRun())
        {
            // At level 5 the shown finish cost for the fresh Well is 180, and paying it leaves 950
            // - 180 + 20 = 790 gold after the reward.
            Pref.SetInt("Player_Level", 5);
            var manager = Enter(run);
            var site = Place(run, "Well");
            Assert.Equal("180", Text("FinishBuilding/Cost"));
            run.Type("click FinishBuilding");
            Assert.True(site.Finish);
            Assert.Equal(950 - 180 + 20, Player.Backpack.Gold);
            Assert.Equal(Built, GameRun.The<UnityWorld>().State[1, 6, 1]);

            // Standing ten units over keeps the next ghost clear of the Well.
            Stand(run, 10.5f, 0.5f);
            run.Type("click Buildings", "wait 0.1", "click Tower");
            Assert.Equal("300", Text("Place/Gold"));
            Assert.Equal("3", Text("Place/Gem"));
            run.Type("click House", "click Place");
            // The House fast build costs 900 and only 790 gold are left, so it opens the coin page
            // and adds no site; with 1000 gold it places a finished House, leaving 1000 - 900 + 50
            // gold and raising gems from 20 to 21.
            Assert.Equal("[gold] 900", Text("FastBuild/Price"));
            run.Type("click FastBuild");
            Assert.NotNull(GameRun.Find("ShopPanel/CoinPage"));
            Assert.Single(manager);
            Player.Backpack.Gold = 1000;
            run.Type("click Buildings", "wait 0.1", "click Place", "click FastBuild");
            var house = manager.Last();
            Assert.True(house.Finish);
            Assert.Equal(1000 + 50 - 900, Player.Backpack.Gold);
            Assert.Equal(21, Player.Backpack.Gem);
            Assert.Equal("+ 1", Text("EarnGem"));
            run.NoErrors();
        }
    }

    [Fact]
    public void PastMaxNumOneMoreCostsTheBuyPriceInGemsAndTypesMayRepeat()
    {
        using (var run = new GameRun())
        {
            var manager = Enter(run);
            // The first House uses up the level-1 limit of one, so another is bought for 5 gems
            // (20 to 15) without opening the map; with 3 gems the next purchase opens the gem
            // page. Both Houses stay unfinished.
            Place(run, "House");
            run.Type("click Buildings", "wait 0.1", "click House");
            Assert.Equal("5", Text("Place/Gem"));
            run.Type("click Place");
            Assert.Equal(15, Player.Backpack.Gem);
            Assert.Null(GameRun.Find("BuildingMap"));
            Stand(run, 10.5f, 0.5f);
            Place(run, "House");
            Assert.Equal(2, manager.GetCount("House"));
            Assert.True(manager.All(b => !b.Finish));
            Player.Backpack.Gem = 3;
            run.Type("click Buildings", "wait 0.1", "click House", "click Place");
            Assert.NotNull(GameRun.Find("ShopPanel/GemPage"));
            run.NoErrors();
        }
    }

    [Fact]
    public void RemoveAsksAndClearsOnlyTheSitesPlaceholders()
    {
        using (var run = new GameRun())
        {
            var manager = Enter(run);
            var world = GameRun.The<UnityWorld>();
            Place(run, "House");
            // A type-3 block at (2, 6, 2) is added inside the House's area by hand; the confirmed
            // removal must clear the placeholders at (0, 5, 0) and (4, 8, 4) but leave it in
            // place.
            world.AddBlock(new Vector3i(2, 6, 2), 3);
            run.Type("click Remove");
            Assert.Equal("Remove?", Text("YesNoDialog/Message"));
            run.Type("click No", "click Remove", "click Yes");
            Assert.Empty(manager);
            Assert.Equal(0, world.Block[0, 5, 0]);
            Assert.Equal(0, world.Block[4, 8, 4]);
            Assert.Equal(3, world.Block[2, 6, 2]);
            run.NoErrors();
        }
    }

    [Fact]
    public void APlacedSiteAndItsProgressComeBackNextRun()
    {
        var first = new GameRun();
        var manager = Enter(first);
        var site = Place(first, "Well");
        // Filling one block of the 18 must come back as 17 left after the restart, with the
        // remaining cubes and placeholder states reloaded.
        manager.PlaceBuildingBlock(new Vector3i(0, 5, 0), site, 0);
        first.NoErrors();
        using (var second = first.Restart())
        {
            manager = Enter(second);
            site = manager.Single();
            Assert.Equal("Well", site.Name);
            Assert.Equal(17, site.RestBlocks);
            Assert.Contains(new Vector3(0, 6, 0), site.BuildingCubes);
            Assert.Equal(Placeholder, GameRun.The<UnityWorld>().State[1, 5, 1]);
            second.NoErrors();
        }
    }

    /// <summary>A 4x1x3 blueprint whose cells hold 1..12 (x + 4z + 1), for the rule tests.</summary>
    static BuildingInfo Shed()
    {
        // Each cell holds x + 4z + 1, so (0, 0) holds 1, (3, 0) holds 4 and (3, 2) holds 12.
        var blocks = new byte[4, 1, 3];
        for (int x = 0; x < 4; x++)
            for (int z = 0; z < 3; z++)
                blocks[x, 0, z] = (byte)(x + 4 * z + 1);
        var data = new BuildingData(blocks);
        return new BuildingInfo("Shed", "House", 1, 1, 0, 0, 0, 0, 0, 0, 0, null) {Data = data, Count = data.Count};
    }

    [Fact]
    public void AddTakesTheTurnedSizeAndMapsTheBlueprintByTheTurn()
    {
        using (var run = new GameRun())
        {
            var manager = Enter(run);
            var world = GameRun.The<UnityWorld>();
            var shed = Shed();
            // The box runs from From up to To, not including To, so (0, 6, 20) to (4, 7, 23) is 4
            // by 1 by 3. A 3 by 4 box at turn 0, or a 4 by 3 box at turn 90, does not match the
            // turned blueprint and throws.
            Assert.Throws<Exception>(() => manager.Add(new Vector3i(0, 6, 20), new Vector3i(3, 7, 24), 0, shed));
            Assert.Throws<Exception>(() => manager.Add(new Vector3i(0, 6, 20), new Vector3i(4, 7, 23), 90, shed));
            manager.Add(new Vector3i(0, 6, 20), new Vector3i(4, 7, 23), 0, shed);
            manager.Add(new Vector3i(0, 6, 30), new Vector3i(3, 7, 34), 90, shed);
            manager.Add(new Vector3i(10, 6, 20), new Vector3i(14, 7, 23), 180, shed);
            manager.Add(new Vector3i(10, 6, 30), new Vector3i(13, 7, 34), 270, shed);
            Assert.Equal(12, world.Block[3, 6, 22]);
            // At 90 a cell (vx, vz) takes the blueprint's (3 - vz, vx): (0, 0) holds x 3, z 0.
            Assert.Equal(4, world.Block[0, 6, 30]);
            Assert.Equal(9, world.Block[2, 6, 33]);
            // At 180 cell (vx, vz) takes (3 - vx, 2 - vz), so (0, 0) holds 12; at 270 it takes
            // (vz, 2 - vx), so (2, 0) holds 1.
            Assert.Equal(12, world.Block[10, 6, 20]);
            Assert.Equal(1, world.Block[12, 6, 30]);
            Assert.Equal(4, manager.Count());
            run.NoErrors();
        }
    }

    [Fact]
    public void AvailableRefusesTheHeightLimitsAndAnyFootprintOverlap()
    {
        using (var run = new GameRun())
        {
            var manager = Enter(run);
            manager.Add(new Vector3i(0, 6, 20), new Vector3i(4, 7, 23), 0, Shed());
            // Each box is 3 by 3 wide from (x, y, z) up to top. A bottom of 0 or a top of 129 is
            // refused, and so is the box over the Shed's footprint (x 0 to 4, z 20 to 23), even
            // from y 60; the box starting at z 24 lies past that edge and is free.
            Func<float, float, float, float, bool> free = (x, y, z, top) =>
                manager.Available(new Bounds {min = new Vector3(x, y, z), max = new Vector3(x + 3, top, z + 3)});
            Assert.True(free(10, 1, 10, 128));
            Assert.False(free(10, 0, 10, 5));
            Assert.False(free(10, 100, 10, 129));
            Assert.False(free(2, 60, 21, 70));
            Assert.True(free(2, 6, 24, 9));
            run.NoErrors();
        }
    }

    [Fact]
    public void TheCountLimitGrowsWithLevelAndPurchasesAndCheckCostNeedsAllFour()
    {
        using (var run = new GameRun())
        {
            var manager = Enter(run);
            var house = manager.Repertory["House"];
            var tower = manager.Repertory["Tower"];
            // House allows one at level 1 and three at level 3, and each of the two purchases (by
            // name and by info) adds one, giving 5; both land in a single "BuyBuildingNum" entry
            // whose Count is 2.
            Assert.Equal(1, manager.GetMaxCount(house));
            Assert.Equal(0, manager.GetMaxCount(tower));
            Assert.True(manager.CheckCost(house));
            Assert.False(manager.CheckCost(tower));
            Player.Level = 3;
            Assert.Equal(3, manager.GetMaxCount(house));
            manager.BuyBuilding("House");
            manager.BuyBuiding(house);
            Assert.Equal(5, manager.GetMaxCount(house));
            Assert.Equal(2, Pref.GetObj<System.Collections.Generic.List<BuildingManager.NamePair>>("BuyBuildingNum").Single().Count);
            Player.Backpack.Gem = 2;
            Assert.True(manager.CheckCost(house));
            Assert.False(manager.CheckCost(tower));
            // Two gems still pass for House, but 99 gold does not.
            Player.Backpack.Gold = 99;
            Assert.False(manager.CheckCost(house));
            run.NoErrors();
        }
    }
}
