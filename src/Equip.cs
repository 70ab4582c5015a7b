/*
 * Keeps five equipment slots of Item, all starting as Item.Hand, and a selected slot (OnHand)
 * whose item is exposed as OnHandItem unless InBuilding forces the bare hand. Start restores the
 * slots from Pref after the first frame ends. For plant items it also looks up the plant id by
 * name in PrefabManager. The indexer setter keeps each non-hand item in one slot only and raises
 * EquipChanged. Save is subscribed to EquipChanged once loading is done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;

public class Equip : YcBehaviour
{
    private int onHand  = 0;
    public int OnHand
    {
        get
        {
            return onHand;
        }

        set
        {
            onHand = value;
            if (OnHandChanged != null)
            {
                // Listeners get the slot index and the item that slot resolves to now.
                OnHandChanged(onHand, OnHandItem);
            }
        }
    }

    public bool _inBuilding = false;
    public bool InBuilding
    {
        get { return _inBuilding; }
        set
        {
            _inBuilding = value;
            if (OnHandChanged != null)
            {
                // Toggling building mode reports OnHandItem again, since it switches between
                // Item.Hand and the slot's item.
                OnHandChanged(onHand, OnHandItem);
            }
        }
    }
    public event Action<int, Item> EquipChanged;
    public event Action<int, Item> OnHandChanged;

    public Item OnHandItem
    {
        get
        {
            if (InBuilding)
            {
                return Item.Hand;
            }
            else
            {
                return this[OnHand];
            }
        }
    }

    private List<Item> items = new List<Item>
    {
        Item.Hand,
        Item.Hand,
        Item.Hand,
        Item.Hand,
        Item.Hand
    };

    [MonoBean]
    PrefabManager _prefabManager;

    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();

        for (int i = 0; i < 5; i++)
        {
            Item item;

            // With no saved value, slot i falls back to the string of i+1: slot 0 reads "1", slot
            // 4 reads "5".
            item = Item.FromString(Pref.GetString("Equip" + i, (i+1).ToString()));
            if (item is PlantItem)
            {
                // The plant is matched by name against MetaInfoStr; with no match, MetaInfo keeps
                // whatever FromString produced.
                PrefabManager.Plant find = _prefabManager.Plants.Find(plant => plant.Name == item.Info.MetaInfoStr);
                if(find != null)
                {
                    item.Info.MetaInfo = find.Id;
                }
            }
            this[i] = item;
        }

        // The handler is added only after the load loop, so the five assignments made during
        // loading do not write back to Pref.
        EquipChanged += (b, c) => Save();
        enabled = false;
        yield break;
    }

    void Save()
    {
        // The keys match the ones Start reads, so Item.ToString output must parse back through
        // Item.FromString.
        Pref.SetString("Equip0", items[0].ToString());
        Pref.SetString("Equip1", items[1].ToString());
        Pref.SetString("Equip2", items[2].ToString());
        Pref.SetString("Equip3", items[3].ToString());
        Pref.SetString("Equip4", items[4].ToString());
    }

    /// <summary>
    /// i must be 0–4, or the list indexer throws.
    /// </summary>
    public Item this[int i]
    {
        get { return items[i]; }
        set
        {
            // Each assignment leaves building mode first, which raises OnHandChanged even when the
            // slot does not change.
            InBuilding = false;
            // Putting the same item back into its slot returns here without raising EquipChanged.
            if (items[i].Info.Equals(value.Info))
                return;

            if (value.Info.Equals(Item.Hand.Info))
            {
                items[i] = Item.Hand;
                if (EquipChanged != null)
                {
                    EquipChanged(i, value);
                }
                return;
            }

            // A slot holding the same item is cleared to the hand through this same setter, so it
            // raises its own EquipChanged. Example: slots [A, B, Hand, …], set this[2] = A, then
            // slot 0 becomes Hand, then slot 2 becomes A.
            for (int j = 0; j < items.Count; j++)
            {
                if (items[j].Info.Equals(value.Info))
                {
                    this[j] = Item.Hand;
                }
            }
            items[i] = value;
            if (EquipChanged != null)
            {
                EquipChanged(i, value);
            }
        }
    }
}
