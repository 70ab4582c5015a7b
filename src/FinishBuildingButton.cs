/*
 * Pays gold to finish the nearby building instantly. The price is parsed from the FinishCost
 * label. If gold is short the coin shop opens; otherwise the gold is deducted,
 * manager.NearBuilding is finished, and a quick build is reported.
 */
using UnityEngine;
using Voxel.Module;
using Voxel.World;

using Libs;
using Libs.Unity.Attributes;

[RequireComponent(typeof(UIButton))]
public class FinishBuildingButton : YcBehaviour
{
    [MonoBean]
    ShopPanel _shopPanel;

    [MonoBean]
    BuildingManager manager;
    [MonoBean]
    Player player;
    public UILabel FinishCost;

    public void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
            {
                // int.Parse throws unless the label holds only an integer, so the label text must
                // be the bare number.
                int cost = int.Parse(FinishCost.text);
                if (player.Backpack.Gold < cost)
                {
                    _shopPanel.ShowCoin();
                }
                else
                {
                    player.Backpack.Gold -= cost;
                    manager.FinishBuilding(manager.NearBuilding);
                    DailyQuest.Instance.QuickBuild();
                }
            }));

    }

}
