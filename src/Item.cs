/*
 * Represents what a player holds and converts it to and from a string. FromString maps an empty
 * string or one starting with "Hand" to the shared Hand item, and an integer to a BlockItem with
 * that block id. A "Type-Name" string with exactly one dash becomes an AnimalItem, a PlantItem or
 * a plain Item, with Name in MetaInfoStr. Anything else becomes Hand. The subclasses override Use
 * to take one unit from the backpack, while the base Use succeeds without consuming anything.
 */
using System;
using UnityEngine;

[Serializable]
public class Item
{
    public ItemInfo Info;

    /// <summary>
    /// A single shared instance that callers compare by reference to detect an empty hand.
    /// </summary>
    public static Item Hand = new Item {Info = {Type = "Hand"}};

    public static Item FromString(string itemStr)
    {
        if (string.IsNullOrEmpty(itemStr) || itemStr.StartsWith("Hand"))
        {
            return Hand;
        }
        
        int block;
        if (int.TryParse(itemStr, out block))
        {
            return new BlockItem
            {
                Info =
                {
                    Type = "Block",
                    MetaInfo = block
                }
            };
        }

        // E.g. "Animal-Cow" splits into ["Animal","Cow"], while "A-B-C" has three parts and falls
        // through to Hand.
        var strs = itemStr.Split("-".ToCharArray());
        var res = Hand;
        if (strs.Length == 2)
        {
            if (strs[0] == "Animal")
            {
                res = new AnimalItem
                {
                    Info =
                    {
                        Type = strs[0],
                        MetaInfoStr = strs[1]
                    }
                };
            }
            else if (strs[0] == "Plant")
            {
                return new PlantItem
                {
                    Info =
                    {
                        Type = strs[0],
                        MetaInfoStr = strs[1]
                    }
                };
            }
            else
            {
                res = new Item
                {
                    Info =
                    {
                        Type = strs[0],
                        MetaInfoStr = strs[1]
                    }
                };
            }
        }
        return res;
    }

    public override string ToString()
    {
        // Produces the "Type-Name" form that FromString reads back; Hand yields "Hand-", which
        // maps back through the StartsWith check.
        return Info.Type + "-" + Info.MetaInfoStr ;
    }

    public virtual int Count(Player player)
    {
        // Reads a pref keyed by MetaInfoStr, with 0 when it is missing.
        return Pref.GetInt(Info.MetaInfoStr, 0);
    }

    public virtual void SetCount(Player player, int count)
    {
        player.Backpack.SetItemCount(this, count);
    }

    public virtual bool Use(Player player)
    {
        return true;
    }

    [Serializable]
    public struct ItemInfo
    {
        public string Type;
        public int MetaInfo;
        public string MetaInfoStr;
    }
}

[Serializable]
public class BlockItem : Item
{
    public override string ToString()
    {
        // Just the block id, which FromString reads back through its integer branch.
        return Info.MetaInfo.ToString();
    }

    public override int Count(Player player)
    {
        // Counts come from the backpack's per-id array indexed by MetaInfo.
        return player.Backpack.BlockCounts[Info.MetaInfo];
    }
    
    public override bool Use(Player player)
    {
        return player.Backpack.UseItem(this, 1);
    }
}

[Serializable]
public class PlantItem : Item
{
    public override bool Use(Player player)
    {
        return player.Backpack.UseItem(this, 1);
    }
}

[Serializable]
public class AnimalItem : Item
{
    public override bool Use(Player player)
    {
        return player.Backpack.UseItem(this, 1);
    }
}
