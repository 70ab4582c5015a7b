/*
 * Configures bag slot prefabs from a type string and lets the player equip a slot's item by
 * clicking it. Awake registers a loader under "BagItemContainer". The loader turns the string into
 * an Item, stores it in the slot's Container, names the container and points the Count display at
 * the same item. Start wires the button click. The click puts Container.Current into the player's
 * on-hand equip slot and passes it to the backpack's CheckItem when the player holds none of it.
 */
using System;
using Libs;
using Libs.Unity.Attributes;
using MyDebuger;
using UnityEngine;
using Voxel.Module.Building;

/// <summary>
///     Bagitem based  predefined container controller
///   which control display the current item its bag type.
/// </summary>
/// <seealso cref="Libs.YcBehaviour" />
public class BagItem : YcBehaviour
{
    [MonoBean] private Player _player;
    [MonoBean] private PrefabManager _prefabManager;


    public ItemContainer Container;
    public ItemCountDisplay Count;


    protected override void Awake()
    {
        base.Awake();
        // The handler works on obj's BagItem, but the _prefabManager it reads belongs to the
        // instance whose Awake registered the handler.
        PrefabLoader.SetLoaderOnce("BagItemContainer", (obj, type) =>
        {
            // A null or empty type gives the bare hand item, with the container named "Hand".
            if (string.IsNullOrEmpty(type))
            {
                obj.GetComponent<BagItem>().Container.Current = Item.Hand;
                obj.GetComponent<BagItem>().Container.name = "Hand";
                obj.GetComponent<BagItem>().Count.Item = Item.Hand;
                return;
            }

            int blockId;
            // A whole number is read as a block id, so "12" gives a BlockItem with Type "Block"
            // and MetaInfo 12, and a container named "Block-12".
            if (int.TryParse(type, out blockId))
            {
                var item = new BlockItem {Info = {Type = "Block", MetaInfo = blockId}};
                obj.GetComponent<BagItem>().Container.Current = item;
                obj.GetComponent<BagItem>().Container.name = "Block-" + type;
                obj.GetComponent<BagItem>().Count.Item = item;
            }
            else
            {
                var parts = type.Split("-".ToCharArray());

                Item item = Item.Hand;
                // Only strings that split into exactly two parts are decoded. "Tree" or "A-B-C"
                // keep Item.Hand, yet the container is still named after the full string.
                if (parts.Length == 2)
                {
                    if (parts[0] == "Animal")
                    {
                        var animal = new AnimalItem();
                        animal.Info.Type = parts[0];
                        animal.Info.MetaInfoStr = parts[1];
                        item = animal;
                    }
                    else if (parts[0] == "Plant")
                    {
                        Debuger.Log(_prefabManager);
                        var plant = _prefabManager.Plants.Find(p => p.Name == parts[1]);


                        // An unknown plant name leaves item as Item.Hand. "Plant-Rose" found with
                        // Id 7 gives MetaInfo 7 and MetaInfoStr "Rose".
                        if (plant != null)
                        {
                            item = new PlantItem
                            {
                                Info = new Item.ItemInfo
                                {
                                    Type = parts[0],
                                    MetaInfo = plant.Id,
                                    MetaInfoStr = parts[1]
                                }
                            };
                        }
                    }
                    else
                    {
                        item = new Item();
                        item.Info.Type = parts[0];
                        item.Info.MetaInfoStr = parts[1];
                    }
                }

                obj.GetComponent<BagItem>().Container.Current = item;
                obj.GetComponent<BagItem>().Container.name = type;
                obj.GetComponent<BagItem>().Count.Item = item;
            }
        });
    }

    public void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
        {
            Debuger.Log(Container.Current.Info.MetaInfo);
            _player.Equip[_player.Equip.OnHand] = Container.Current;
                    
            var item = Container.Current;
            // Item.Hand is never checked. Any other item whose count for this player is zero or
            // below goes to the backpack's CheckItem.
            if (item != Item.Hand && item.Count(_player)<=0)
            {     
                _player.Backpack.CheckItem(item);
            }
        }));
    }

}
