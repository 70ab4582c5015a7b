/*
 * Fills the HUD with gold, gem, experience and level displays, then builds a shop panel and a
 * level-up dialog, both switched off once built. The shop has a coin page of three gold offers and
 * a gem page of three priced gem offers. The HUD buttons and the shop's own tabs are each handed
 * the ShopPanel with ShowCoin or ShowGem. ShopPanel.ShowPage activates the whole panel, hides the
 * other page and shows the chosen one, so either HUD button opens the hidden shop on its page.
 */
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// Progress and shop: the HUD counters, the shop and the level-up dialog.
    /// </summary>
    public static class ShopObjects
    {
        public static void Build(GameObject root, GameObject hud, GameObject panels)
        {
            SceneKit.Label(hud, "GoldCount", "").gameObject.AddComponent<GoldDisplay>();
            SceneKit.Label(hud, "GemCount", "").gameObject.AddComponent<GemDisplay>();
            var exp = SceneKit.Bar(hud, "ExpBar");
            exp.gameObject.AddComponent<ExpNotify>().Bar = exp;
            hud.AddComponent<ActiveAllPreload>();
            // Woken by ActiveAllPreload after the player has loaded its level, and left shown.
            var level = SceneKit.Label(hud, "Level", "").gameObject;
            level.AddComponent<LevelDisplay>();
            level.AddComponent<PreLoadUI>().Visible = true;
            level.SetActive(false);

            var shop = SceneKit.Child(panels, "ShopPanel", typeof(PanelCloseRegister)).AddComponent<ShopPanel>();
            shop.CoinPage = SceneKit.Child(shop.gameObject, "CoinPage");
            shop.GemPage = SceneKit.Child(shop.gameObject, "GemPage");
            // Each row is {gem cost, gold amount}: row 0 makes a button named Gold1000 whose
            // BuyGold has GemNum 10 and GoldNum 1000.
            int[,] golds = {{10, 1000}, {45, 5000}, {80, 10000}};
            for (int i = 0; i < golds.GetLength(0); i++)
            {
                var button = SceneKit.Button(shop.CoinPage, "Gold" + golds[i, 1]);
                var offer = button.gameObject.AddComponent<BuyGold>();
                offer.Button = button;
                offer.Label = button.GetComponentInChildren<UILabel>();
                offer.GemNum = golds[i, 0];
                offer.GoldNum = golds[i, 1];
            }
            // Index i gives button Gems(i+1), Id i and a label of "$" plus the price, so i = 1
            // gives Gems2, Id 1 and $4.99.
            float[] prices = {0.99f, 4.99f, 9.99f};
            for (int i = 0; i < prices.Length; i++)
            {
                var button = SceneKit.Button(shop.GemPage, "Gems" + (i + 1));
                var offer = button.gameObject.AddComponent<BuyGem>();
                offer.Button = button;
                offer.Label = button.GetComponentInChildren<UILabel>();
                offer.Label.text = "$" + prices[i];
                offer.Id = i;
                offer.Money = prices[i];
            }
            SceneKit.Button(shop.gameObject, "CoinTab", shop, "ShowCoin");
            SceneKit.Button(shop.gameObject, "GemTab", shop, "ShowGem");
            // The close button is told through Parent which object to close; the upgrade dialog's
            // close button below uses the same pattern.
            SceneKit.Button(shop.gameObject, "CloseShop").gameObject.AddComponent<CloseButton>().Parent = shop.gameObject;
            // Hidden once its pages and tabs are built; ShowCoin or ShowGem later re-activates the
            // panel recursively.
            shop.gameObject.SetActive(false);
            SceneKit.Button(hud, "GoldShop", shop, "ShowCoin");
            SceneKit.Button(hud, "GemShop", shop, "ShowGem");

            // Made with a null parent rather than under the HUD, then passed to Engine.MakePrefab
            // and kept by the dialog as its QuickView.
            var view = SceneKit.Sprite(null, "QuickView", "");
            view.gameObject.AddComponent<BuildQuickView>().Sprite = view;
            Engine.MakePrefab(view.gameObject);
            var dialog = SceneKit.Add<UpgradeDialog>(hud, "UpgradeDialog");
            dialog.QuickView = view.gameObject;
            SceneKit.Label(dialog.gameObject, "Title", "Level up!");
            dialog.ImgCoin = SceneKit.Sprite(dialog.gameObject, "ImgCoin", "gold").gameObject;
            dialog.Coin = SceneKit.Label(dialog.ImgCoin, "LevelCoin", "");
            dialog.ImgGem = SceneKit.Sprite(dialog.gameObject, "ImgGem", "gem").gameObject;
            dialog.Gem = SceneKit.Label(dialog.ImgGem, "LevelGem", "");
            dialog.ImgXp = SceneKit.Sprite(dialog.gameObject, "ImgXp", "xp").gameObject;
            dialog.Xp = SceneKit.Label(dialog.ImgXp, "LevelXp", "");
            dialog.Text = SceneKit.Label(dialog.gameObject, "Unlocked", "New buildings:");
            dialog.ScrollView = SceneKit.Add<UIScrollView>(dialog.gameObject, "Scroll");
            dialog.Grid = SceneKit.Add<UIGrid>(dialog.ScrollView.gameObject, "Grid");
            SceneKit.Button(dialog.gameObject, "CloseUpgrade").gameObject.AddComponent<CloseButton>().Parent = dialog.gameObject;
            dialog.gameObject.AddComponent<PreLoadUI>();
            dialog.gameObject.SetActive(false);
        }
    }
}
