/*
 * Checks experience, levels and the gold and gem shops: what a finished building pays, how
 * overflowing exp carries across levels, how offers spend gems or open the gem page, and that the
 * counters survive a restart. A new player starts at level 1 with 1000 gold and 20 gems, and each
 * test traces its numbers from there. A level-up pays 100 gold and 4 gems times the new level, and
 * the exp needed runs 200, 600 and 1000 for the first three levels.
 */
using UnityEngine;
using Voxel.Math;
using Xunit;

public class ShopTests
{
    static Player Enter(GameRun run) { run.Load("game").Type("wait 1"); return GameRun.The<Player>(); }

    static string Text(string name) { return GameRun.Find(name).GetComponent<UILabel>().text; }

    /// <summary>
    /// Fraction shown by the experience bar: exp over what the current level needs.
    /// </summary>
    static float ExpBar() { return GameRun.Find("ExpBar").GetComponent<UIProgressBar>().value; }

    [Fact]
    public void FinishingABuildingPaysItsExpAndPassingExpMaxPaysTheLevelAndListsItsBuildings()
    {
        using (var run = new GameRun())
        {
            var player = Enter(run);
            var manager = GameRun.The<BuildingManager>();
            var tower = manager.Repertory["Tower"];
            var from = new Vector3i(10, 5, 10);
            // The Tower pays 400 exp, 100 gold and 2 gems; 400 passes level 1's 200, leaving 200
            // at level 2, and reaching level 2 pays 200 gold and 8 gems.
            manager.Add(from, from + tower.Size, 0, tower, true);
            Assert.Equal(2, player.Level);
            Assert.Equal(400 - 200, player.Exp);
            Assert.Equal(1000 + 100 + 200, player.Backpack.Gold);
            Assert.Equal(20 + 2 + 8, player.Backpack.Gem);

            // The finish dialog, an ad and a short wait come before the upgrade dialog; it shows
            // the level's gold and gems and no exp line.
            run.Type("wait 1.2", "click CloseFinish", "click CloseAd", "wait 0.5");
            Assert.Equal("+ 200", Text("UpgradeDialog/ImgCoin/LevelCoin"));
            Assert.Equal("+ 8", Text("UpgradeDialog/ImgGem/LevelGem"));
            Assert.Null(GameRun.Find("UpgradeDialog/ImgXp"));
            var view = GameRun.The<BuildQuickView>();
            // The quick build view lists what level 2 unlocks, here only the Tower.
            Assert.Equal("Tower", view.Sprite.spriteName);
            Assert.Equal(1, GameRun.Find("Grid").transform.childCount);
            Assert.Equal("Lv.2", Text("Level"));
            Assert.Equal("1300", Text("GoldCount"));
            Assert.Equal("30", Text("GemCount"));
            // 200 of level 2's 600 gives a bar of one third.
            Assert.Equal(200 / 600f, ExpBar(), 3);
            run.Type("click CloseUpgrade");
            Assert.Null(GameRun.Find("UpgradeDialog"));
            run.NoErrors();
        }
    }

    [Fact]
    public void AGoldOfferSwapsGemsForGoldOrOpensTheGemPage()
    {
        using (var run = new GameRun())
        {
            var backpack = Enter(run).Backpack;
            run.Type("click GoldShop");
            // The Gold5000 sound is taken before clicking because the coin page is gone
            // afterwards.
            var sound = GameRun.Find("Gold5000").GetComponent<UIPlaySound>();
            // Gold1000 costs 10 of the 20 gems and adds 1000 gold, plays its sound once and keeps
            // the shop as the current panel.
            run.Type("click Gold1000");
            Assert.Equal(10, backpack.Gem);
            Assert.Equal(2000, backpack.Gold);
            Assert.Equal(1, GameRun.Find("Gold1000").GetComponent<UIPlaySound>().PlayCount);
            Assert.Equal(GameRun.The<ShopPanel>(), GameRun.The<PanelManager>().Current);

            // With only 10 gems left the dearer offer changes nothing and switches to the gem page
            // without playing its sound.
            run.Type("click Gold5000");
            Assert.Equal(10, backpack.Gem);
            Assert.Equal(2000, backpack.Gold);
            Assert.Null(GameRun.Find("ShopPanel/CoinPage"));
            Assert.NotNull(GameRun.Find("ShopPanel/GemPage"));
            Assert.Equal(0, sound.PlayCount);
            run.NoErrors();
        }
    }

    [Fact]
    public void AGemOfferAsksThePhoneToBuyItsIdAndGrantsNothing()
    {
        using (var run = new GameRun())
        {
            var backpack = Enter(run).Backpack;
            // The second gem offer requests item 1 from the phone; gems stay at 20 since nothing
            // is granted here.
            run.Type("click GemShop", "click Gems2");
            Assert.Contains("purchase requested for item 1 (nothing is paid)", run.Output.ToString());
            Assert.Equal(20, backpack.Gem);
            run.NoErrors();
        }
    }

    [Fact]
    public void TheCountersSurviveARestart()
    {
        var first = new GameRun();
        var player = Enter(first);
        // Daily reward gives 1100, the swap 2100 gold and 10 gems, and 250 exp reaches level 2
        // with 50 left, paying 200 gold and 8 gems: 2300 and 18 after restart.
        first.Type("click OK", "click GoldShop", "click Gold1000");
        player.Exp += 250;
        using (var second = first.Restart())
        {
            Enter(second);
            Assert.Equal("2300", Text("GoldCount"));
            Assert.Equal("18", Text("GemCount"));
            Assert.Equal("Lv.2", Text("Level"));
            Assert.Equal(50 / 600f, ExpBar(), 3);
            second.NoErrors();
        }
    }

    [Fact]
    public void ExpOverflowCarriesAcrossSeveralLevelsAndStopsAtTheLastLevel()
    {
        using (var run = new GameRun())
        {
            var player = Enter(run);
            // 200 + 600 + 1000 reaches level 4 with 50 left; the three level-ups pay 100 and 4
            // times 2, 3 and 4.
            player.Exp = 200 + 600 + 1000 + 50;
            Assert.Equal(4, player.Level);
            Assert.Equal(50, player.Exp);
            Assert.Equal(1000 + 100 * (2 + 3 + 4), player.Backpack.Gold);
            Assert.Equal(20 + 4 * (2 + 3 + 4), player.Backpack.Gem);
            Assert.Equal(4, Pref.GetInt("Player_Level"));
            Assert.Equal("Lv.4", Text("Level"));
        }
        using (var run = new GameRun())
        {
            // From level 14, 29900 reaches level 15 and the extra 500 is dropped; at the last
            // level exp stays 0 and the bar reads full.
            Pref.SetInt("Player_Level", 14);
            var player = Enter(run);
            player.Exp = 29900 + 500;
            Assert.Equal(15, player.Level);
            Assert.Equal(0, player.Exp);
            player.Exp = 100;
            Assert.Equal(15, player.Level);
            Assert.Equal(0, player.Exp);
            Assert.Equal(1, ExpBar());
            run.NoErrors();
        }
    }

    [Fact]
    public void TheFullAdShowsUnlessAdFree()
    {
        using (var run = new GameRun())
        {
            // Play shows the ad unless the AdFree pref is 1.
            var ad = new GameObject("FullAd").AddComponent<UIFullAd>();
            ad.gameObject.SetActive(false);
            ad.Play();
            Assert.True(ad.gameObject.activeSelf);
            ad.gameObject.SetActive(false);
            Pref.SetInt("AdFree", 1);
            ad.Play();
            Assert.False(ad.gameObject.activeSelf);
        }
    }
}
