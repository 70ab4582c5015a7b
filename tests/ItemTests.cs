/*
 * Checks what the player's hand does in the game scene: tapping or holding at the screen's middle
 * to place or remove blocks, plants and animals, the dialogs that sell more when a count runs out,
 * the bag that fills hotbar slots, and how item strings map to item types. Enter loads the game,
 * stands the player at (0, 6, 0.5) and adds a stone block at Wall, so a tap at 640, 360 aims at
 * it. Most tests set Pref values before calling Enter, so the scene starts with those equips and
 * counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Voxel.Math;
using Voxel.Module.Building;
using Voxel.World;
using Xunit;

public class ItemTests
{
    /// <summary>
    /// Two cells ahead of the player's cell along z, at the player's height.
    /// </summary>
    static readonly Vector3i Wall = new Vector3i(0, 6, 2);

    /// <summary>The game with the player facing a stone block two cells ahead, at the screen's middle.</summary>
    static Player Enter(GameRun run)
    {
        run.Load("game").Type("wait 1");
        var player = GameRun.The<Player>();
        player.transform.position = new Vector3(0, 6, 0.5f);
        GameRun.The<UnityWorld>().AddBlock(Wall, 4);
        run.Type("wait 0.2");
        return player;
    }

    /// <summary>
    /// Reads the UILabel text of the named object; if Find returns null this throws.
    /// </summary>
    static string Text(string name) { return GameRun.Find(name).GetComponent<UILabel>().text; }

    [Fact]
    public void ATapPlacesTheBlockPlantOrAnimalInHand()
    {
        using (var run = new GameRun())
        {
            // Slot 1 holds the plant with 5 in stock and slot 2 the animal with one.
            Pref.SetString("Equip1", "Plant-hua");
            Pref.SetString("Equip2", "Animal-ji");
            Pref.SetInt("hua", 5);
            Pref.SetInt("ji", 1);
            var player = Enter(run);
            var world = GameRun.The<UnityWorld>();
            // With slot 0's block in hand, the tap places block 1 in the free cell before the
            // wall, (0, 6, 1), and its count and label drop from 64 to 63.
            run.Type("touch 640 360");
            Assert.Equal(1, world.Block[0, 6, 1]);
            Assert.Equal(63, player.Backpack.BlockCounts[1]);
            Assert.Equal("63", Text("Equip0/Count"));
            // The cursor's ray finds it from a whole-numbered point too, as from the spawn at x 0.
            Vector3i ahead;
            Assert.True(BlockRay.Raycast(new Ray(new Vector3(0, 6.5f, -1), Vector3.forward), out ahead, 5));
            Assert.Equal(new Vector3i(0, 6, 1), ahead);

            // From x 4.5, a tap lower on the screen, at y 200, aims at the ground: the plant goes
            // to (4, 5, 4) and its stock drops from 5 to 4; the animal's stock drops from 1 to 0
            // and its name is added to the Animals pref.
            player.transform.position = new Vector3(4.5f, 6, 0.5f);
            run.Type("click Equip1", "touch 640 200");
            Assert.Equal(100, world.Block[4, 5, 4]);
            Assert.Equal(4, Pref.GetInt("hua"));
            Assert.Equal("4", Text("Equip1/Count"));
            run.Type("click Equip2", "touch 640 200");
            Assert.Equal(0, Pref.GetInt("ji"));
            Assert.Contains("ji", Pref.GetString("Animals"));
            run.NoErrors();
        }
    }

    [Fact]
    public void AnEmptyHandTapRemovesTheBlockButNotAnImmortalOne()
    {
        using (var run = new GameRun())
        {
            // Slot 0 is set to the bare hand, so a tap removes the wall and counts one recovered
            // block.
            Pref.SetString("Equip0", "Hand");
            Enter(run);
            var world = GameRun.The<UnityWorld>();
            run.Type("touch 640 360");
            Assert.Equal(0, world.Block[Wall]);
            Assert.Equal(1, Pref.GetInt("RecoverBlockNum"));
            world.AddBlock(Wall, 17);
            // Once the block is marked Immortal, the same tap leaves block 17 in place.
            world.State[Wall] |= BlockState.Immortal;
            run.Type("touch 640 360");
            Assert.Equal(17, world.Block[Wall]);
            run.NoErrors();
        }
    }

    [Fact]
    public void HoldingFillsTheIndicatorAndRemovesABlockAndAsksFirstOnABuilding()
    {
        using (var run = new GameRun())
        {
            // A saved building, Hut, from (0, 6, 4) to (2, 8, 6), is in place when the scene
            // loads.
            Pref.SetObj("default-BuildingState", new List<BuildingInstance> { new BuildingInstance { Name = "Hut", From = new Vector3i(0, 6, 4), To = new Vector3i(2, 8, 6) } });
            var player = Enter(run);
            var world = GameRun.The<UnityWorld>();
            // A one-second hold removes the wall, leaves the indicator more than half full, and
            // leaves block 1's count at 64.
            run.Type("hold 640 360 1");
            Assert.Equal(0, world.Block[Wall]);
            Assert.True(GameRun.The<HoldNotifiy>().Sprite.fillAmount > 0.5f);
            Assert.Equal(64, player.Backpack.BlockCounts[1]);

            var trunk = new Vector3i(0, 6, 4);
            world.AddBlock(trunk, 5);
            // A plant trunk inside the Hut makes the hold ask first; the block stays until Yes,
            // after which no building is found there.
            world.State[trunk] = BlockState.Plant | BlockState.Trunk | BlockState.Solid;
            run.Type("hold 640 360 1");
            Assert.Equal("Remove?", Text("YesNoDialog/Message"));
            Assert.Equal(5, world.Block[trunk]);
            run.Type("click Yes");
            Assert.Null(GameRun.The<BuildingManager>().Find(trunk));
            run.NoErrors();
        }
    }

    [Fact]
    public void OutOfBlocksTheRefillDialogCountsDownAndSellsBlocksForGold()
    {
        using (var run = new GameRun())
        {
            var player = Enter(run);
            var backpack = player.Backpack;
            backpack.SetItemCount(player.Equip[0], 0);
            // A tap with none left opens the refill dialog, counting down from just under two
            // hours.
            run.Type("touch 640 360");
            Assert.StartsWith("WAIT:  [00ff00]1h 59m", Text("BlockBuyDialog/Rest"));
            // Refill costs 100 gold, 1000 to 900, sets the count to 100 and closes the dialog.
            run.Type("click Refill");
            Assert.Equal(900, backpack.Gold);
            Assert.Equal(100, backpack.BlockCounts[1]);
            Assert.Null(GameRun.Find("BlockBuyDialog"));

            backpack.SetItemCount(player.Equip[0], 0);
            run.Type("touch 640 360");
            // If the count is above zero again when Refill is clicked, no gold is taken and the
            // count stays 150.
            backpack.SetItemCount(player.Equip[0], 150);
            run.Type("click Refill");
            Assert.Equal(900, backpack.Gold);
            Assert.Equal(150, backpack.BlockCounts[1]);

            backpack.SetItemCount(player.Equip[0], 0);
            // With 50 gold, below the 100 needed, Refill spends nothing and opens the shop on its
            // coin page.
            backpack.Gold = 50;
            run.Type("click Refill");
            Assert.Equal(50, backpack.Gold);
            Assert.NotNull(GameRun.Find("ShopPanel/CoinPage"));
            Assert.Null(GameRun.Find("ShopPanel/GemPage"));
            run.NoErrors();
        }
    }

    [Fact]
    public void TheBagShowsAListPerTabAndACellGoesToTheHandAndStaysNextRun()
    {
        var first = new GameRun();
        var player = Enter(first);
        // The ANIMAL tab lists animal cells and no block cells; a clicked cell goes into the
        // selected slot, slot 0 at first and slot 3 after Equip3, and is written to that slot's
        // EquipN pref.
        first.Type("click Bag", "click ANIMAL");
        Assert.Equal("ANIMAL", Text("BagPanel/Filter"));
        Assert.NotNull(GameRun.Find("Animal-xiong"));
        Assert.Null(GameRun.Find("Block-1"));
        first.Type("click BASE2", "click Block-12");
        Assert.Equal(12, player.Equip[0].Info.MetaInfo);
        Assert.Equal("12", Pref.GetString("Equip0"));
        first.Type("click CloseBag", "click Equip3", "click Bag", "click PLANT", "click Plant-xiaocao");
        Assert.Equal("Plant-xiaocao", Pref.GetString("Equip3"));
        first.NoErrors();
        using (var second = first.Restart())
        {
            player = Enter(second);
            // The restart loads both slots back: block 12 in slot 0 and MetaInfo 101 for the plant
            // in slot 3, with slot 0's sprite set to match.
            Assert.Equal(12, player.Equip[0].Info.MetaInfo);
            Assert.Equal(101, player.Equip[3].Info.MetaInfo);
            Assert.Equal("沙子", GameRun.Find("Equip0").GetComponent<UISprite>().spriteName);
        }
    }

    [Fact]
    public void RunningOutOfAPlantOrAnimalSellsAPackOrOneForGems()
    {
        using (var run = new GameRun())
        {
            Pref.SetString("Equip1", "Plant-hua");
            Pref.SetString("Equip2", "Animal-ji");
            var player = Enter(run);
            var backpack = player.Backpack;
            // The plant's stock was never set, so the tap opens the plant page of the buy dialog
            // at 100 gems; with 20 gems Buy opens the gem shop and takes nothing.
            run.Type("click Equip1", "touch 640 360");
            Assert.Null(GameRun.Find("BuyPlantAndAnimal/AnimalPage"));
            Assert.Equal("0", Text("Pack/Plant-hua/Count"));
            Assert.Equal("100", Text("BuyPlantAndAnimal/Cost"));
            run.Type("click Buy");
            Assert.NotNull(GameRun.Find("ShopPanel/GemPage"));
            Assert.Equal(20, backpack.Gem);

            backpack.Gem = 150;
            // At 150 gems the pack costs 100, leaving 50, gives 20 each of hua and xiaocao, and
            // closes the dialog.
            run.Type("click Buy");
            Assert.Equal(50, backpack.Gem);
            Assert.Equal(20, Pref.GetInt("hua"));
            Assert.Equal(20, Pref.GetInt("xiaocao"));
            Assert.Equal("20", Text("Equip1/Count"));
            Assert.Null(GameRun.Find("BuyPlantAndAnimal"));

            // The animal page shows the animal's name and sells one for 10 gems, 50 to 40.
            run.Type("click Equip2", "touch 640 360");
            Assert.Equal("CHICKEN", Text("AnimalName"));
            run.Type("click Buy");
            Assert.Equal(40, backpack.Gem);
            Assert.Equal(1, Pref.GetInt("ji"));
            run.NoErrors();
        }
    }

    [Fact]
    public void ItemStringsGiveBlocksTypedItemsOrTheHand()
    {
        // The empty string, "Hand2" and "Animal-ji-2" all give the one shared Hand instance.
        Assert.Same(Item.Hand, Item.FromString(""));
        Assert.Same(Item.Hand, Item.FromString("Hand2"));
        Assert.Same(Item.Hand, Item.FromString("Animal-ji-2"));
        // A number gives a BlockItem with that MetaInfo that turns back into the same string; a
        // kind such as Torch-red gives a plain Item that keeps its string.
        var block = Item.FromString("12");
        Assert.IsType<BlockItem>(block);
        Assert.Equal(12, block.Info.MetaInfo);
        Assert.Equal("12", block.ToString());
        Assert.IsType<AnimalItem>(Item.FromString("Animal-ji"));
        Assert.IsType<PlantItem>(Item.FromString("Plant-hua"));
        var torch = Item.FromString("Torch-red");
        Assert.Equal(typeof(Item), torch.GetType());
        Assert.Equal("Torch-red", torch.ToString());
    }

    [Fact]
    public void UsingAnItemAtZeroFailsAndABlockRefillsFreeWhenItsTimeComes()
    {
        using (var run = new GameRun())
        {
            var player = Enter(run);
            var backpack = player.Backpack;
            var missing = new List<Item>();
            backpack.NoItem += missing.Add;
            var ji = Item.FromString("Animal-ji");
            // Using an item with none left returns false and raises NoItem once with that item.
            Assert.False(backpack.UseItem(ji, 1));
            Assert.Equal(new[] { ji }, missing);

            var stone = Item.FromString("4");
            // All 64 stones can be used, the next use fails, and the refill time is set about two
            // hours ahead.
            Assert.True(backpack.UseItem(stone, 64));
            Assert.False(backpack.UseItem(stone, 1));
            Assert.True(backpack.GetBlockFillTime(4) > DateTime.Now.AddHours(1.9));
            // Moving the saved fill time into the past refills stone to 100 by the next frame;
            // setting the count to 0 again starts a fresh two-hour wait.
            Pref.SetObj("BlockFill4", DateTime.Now.AddSeconds(-1));
            run.Type("wait 0.1");
            Assert.Equal(100, backpack.BlockCounts[4]);
            backpack.SetItemCount(stone, 0);
            Assert.True(backpack.GetBlockFillTime(4) > DateTime.Now.AddHours(1.9));
        }
    }

    [Fact]
    public void AnItemSitsInOneHotbarSlotOnly()
    {
        using (var run = new GameRun())
        {
            var equip = Enter(run).Equip;
            // Putting block 2 in slot 3 empties slot 1, where it was on loading, leaving the hand
            // there, saved as "Hand-" with an empty count label.
            equip[3] = Item.FromString("2");
            Assert.Same(Item.Hand, equip[1]);
            Assert.Equal(2, equip[3].Info.MetaInfo);
            Assert.Equal("Hand-", Pref.GetString("Equip1"));
            Assert.Equal("", Text("Equip1/Count"));
        }
    }
}
