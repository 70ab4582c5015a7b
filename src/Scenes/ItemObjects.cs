using System.IO;
using System.Linq;
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The blocks and items: the cursor, the hold indicator, the hotbar, the bag and its dialogs.
    /// </summary>
    public static class ItemObjects
    {
        internal static readonly string[] Animals = {"xiong", "mao", "niu", "ji", "lu", "yazi", "changjinglu", "tuzi", "hema", "ma", "shizi", "zhu", "xiniu", "yang", "lang", "baozi"};

        public static void Build(GameObject root, GameObject hud, GameObject panels)
        {
            var hold = SceneKit.Add<HoldNotifiy>(hud, "Hold");
            hold.Sprite = SceneKit.Sprite(hold.gameObject, "HoldFill", "hold_ring");
            hold.Sprite.type = UISprite.Type.Filled;
            hold.Display = hold.Sprite.gameObject;

            var cell = Slot(null, "BagItemContainer");
            var bagItem = cell.AddComponent<BagItem>();
            bagItem.Container = cell.GetComponent<ItemContainer>();
            bagItem.Count = SceneKit.Label(cell, "Count", "").gameObject.AddComponent<ItemCountDisplay>();
            Engine.MakePrefab(cell);

            var hotbar = SceneKit.Child(hud, "Hotbar");
            for (int i = 0; i < 5; i++)
            {
                var slot = Slot(hotbar, "Equip" + i);
                var selector = slot.AddComponent<EquipSelector>();
                selector.Item = i;
                selector.Container = slot.GetComponent<ItemContainer>();
                selector.Count = SceneKit.Label(slot, "Count", "").gameObject.AddComponent<ItemCountDisplay>();
                selector.Hint = SceneKit.Sprite(slot, "Hint", "slot_selected").gameObject;
                slot.GetComponent<UIButton>().onClick.Add(new EventDelegate(selector, "Selector"));
            }

            var bag = SceneKit.Child(panels, "BagPanel");
            var table = SceneKit.Add<UITable>(bag, "Grid");
            table.hideInactive = false;
            var grid = table.gameObject.AddComponent<BagGrid>();
            grid.prefab = cell;
            var plantIds = root.GetComponentInChildren<PrefabManager>().Plants.Select(p => p.Id.ToString());
            var ids = File.ReadAllLines(Path.Combine(Engine.AssetsPath, "blocks.csv")).Skip(1).Where(l => l.Trim() != "")
                .Select(l => l.Split(',')[0]).Except(plantIds).ToArray();
            grid.BASE = new[] {"Hand"}.Concat(ids.Take(8)).ToArray();
            grid.BASE2 = ids.Skip(8).ToArray();
            grid.ANIMAL = Animals.Select(a => "Animal-" + a).ToArray();
            var plants = TextAsset.FromFile("plants.txt");
            grid.PLANT = plants.text.Split();
            foreach (var name in new[] {"BASE", "BASE2", "ANIMAL", "PLANT"})
            {
                var filter = SceneKit.Button(bag, name).gameObject.AddComponent<ItemFilter>();
                filter.FilterName = name;
                filter.Grid = grid;
                filter.Mark = filter.GetComponent<UISprite>();
            }
            SceneKit.Label(bag, "Filter", ItemFilter.Current).gameObject.AddComponent<ItemFilterDisplay>();
            SceneKit.Button(bag, "CloseBag").gameObject.AddComponent<CloseButton>().Parent = bag;
            bag.SetActive(false);
            SceneKit.Button(hud, "Bag").gameObject.AddComponent<ShowButton>().Object = bag;

            var refill = SceneKit.Add<BlockBuyDialog>(panels, "BlockBuyDialog");
            refill.Button = SceneKit.Button(refill.gameObject, "Refill");
            refill.Cost = SceneKit.Label(refill.gameObject, "Cost", "100");
            refill.Rest = SceneKit.Label(refill.gameObject, "Rest", "");
            refill.gameObject.AddComponent<ReFill>();
            Closable(refill.gameObject, "CloseRefill");

            var buy = SceneKit.Add<BuyPlantAndAnimal>(panels, "BuyPlantAndAnimal");
            buy.AnimalPage = SceneKit.Child(buy.gameObject, "AnimalPage");
            buy.AnimalName = SceneKit.Label(buy.AnimalPage, "AnimalName", "");
            buy.Models = SceneKit.Child(buy.AnimalPage, "Models").transform;
            foreach (var animal in Animals) SceneKit.Child(buy.Models.gameObject, animal);
            buy.PlantPage = SceneKit.Child(buy.gameObject, "PlantPage");
            var pack = SceneKit.Add<UIGrid>(buy.PlantPage, "Pack");
            pack.hideInactive = false;
            var packGrid = pack.gameObject.AddComponent<YcGrid>();
            packGrid.prefab = cell;
            packGrid.List = plants;
            buy.Cost = SceneKit.Label(buy.gameObject, "Cost", "");
            buy.OK = SceneKit.Button(buy.gameObject, "Buy");
            Closable(buy.gameObject, "CloseBuy");

            var yesNo = SceneKit.Add<YesNoDialog>(panels, "YesNoDialog");
            yesNo.Message = SceneKit.Label(yesNo.gameObject, "Message", "");
            yesNo.Yes = SceneKit.Button(yesNo.gameObject, "Yes");
            yesNo.No = SceneKit.Button(yesNo.gameObject, "No");
            yesNo.gameObject.SetActive(false);

            var shop = SceneKit.Add<ShopPanel>(panels, "ShopPanel");
            shop.CoinPage = SceneKit.Child(shop.gameObject, "CoinPage");
            shop.GemPage = SceneKit.Child(shop.gameObject, "GemPage");
            shop.gameObject.SetActive(false);
        }

        /// <summary>
        /// A tappable item cell: its sprite shows the item, and it plays the button sound.
        /// </summary>
        static GameObject Slot(GameObject parent, string name)
        {
            return SceneKit.Child(parent, name, typeof(BoxCollider), typeof(UISprite), typeof(ItemContainer), typeof(UIButton), typeof(ClickSound));
        }

        /// <summary>
        /// A dialog that wakes with the scene, hides on its first frame and has a close button.
        /// </summary>
        static void Closable(GameObject dialog, string close)
        {
            SceneKit.Button(dialog, close).gameObject.AddComponent<CloseButton>().Parent = dialog;
            dialog.AddComponent<PreLoadUI>();
        }
    }
}
