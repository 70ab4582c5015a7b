/*
 * On click, brings the price for map.Building up to date. If the backpack covers both gold and
 * gems, the building is placed with map.Build(true), finished at once through BuildingManager,
 * paid for, and reported as a quick build; otherwise the coin shop opens. Update keeps the price
 * label current every frame.
 */
using UnityEngine;
using Voxel.World;

using Libs;
using Libs.Unity.Attributes;

[RequireComponent(typeof(UIButton))]
public class FastBuildButton : YcBehaviour
{
    public bool Free = false;
    [MonoBean]
    Player _player;
    [MonoBean]
    BuildingMap map;
    [MonoBean]
    ShopPanel panel;
    public UILabel Price;
    [MonoBean]
    BuildingManager _manager;
    Voxel.Module.Building.BuildingInfo current;

    public class Cost
    {
        public int Coin = 0;
        public int Gem = 0;
    }

    Cost cost;
    bool costFree;

    void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(OnClickEvent));
    }

    void OnClickEvent()
    {
        UpdateBuilding();

        // Funds are checked first, but payment is taken only after Build returns an instance, so a
        // failed build costs nothing.
        if (_player.Backpack.Gem >= cost.Gem && _player.Backpack.Gold >= cost.Coin)
        {
            var instance = map.Build(true);
            if (instance != null)
            {
                _manager.FinishBuilding(instance);
                // Free is cleared after one use; the next UpdateBuilding sees the change and
                // recomputes a paid cost.
                Free = false;
                _player.Backpack.Gem -= cost.Gem;
                _player.Backpack.Gold -= cost.Coin;
                DailyQuest.Instance.QuickBuild();
            }
        }
        else
        {
            panel.ShowCoin();
        }
    }

    void UpdateBuilding()
    {
        // Recomputed only when the building or Free changes.
        if (current != map.Building || costFree != Free)
        {
            current = map.Building;
            costFree = Free;
            if (Free)
            {
                cost = new Cost();
            }
            else
            cost = new Cost() { Coin = map.Building.CostGold + map.Building.FastBuildCost, Gem = map.Building.CostGem };

            Price.text = string.Format("[gold] {0}", cost.Coin);

        }
    }

    void Update()
    {
        UpdateBuilding();
    }
}
