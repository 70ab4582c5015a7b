using System;
using UnityEngine;

/// <summary>
/// The player's gold, gems and counts of blocks and items, kept in Pref. A block that runs out
/// refills for free once its fill time has passed.
/// </summary>
public class Backpack : MonoBehaviour
{
    public int StartGold = 1000;
    public int StartGem = 20;
    public int StartBlocks = 64;
    public int FillCount = 100;
    public float FreeFillHours = 2;

    public event Action<int> GoldChanged;
    public event Action<int> GemChanged;
    public event Action<int, int> BlockCountChanged;
    public event Action<Item, int> ItemCountChanged;
    public event Action<Item> NoItem;

    public int[] BlockCounts = new int[256];

    public Player Player
    {
        get { return GetComponent<Player>(); }
    }

    public int Gold
    {
        get { return Pref.GetInt("Gold", StartGold); }
        set
        {
            Pref.SetInt("Gold", value);
            if (GoldChanged != null) GoldChanged(value);
        }
    }

    public int Gem
    {
        get { return Pref.GetInt("Gem", StartGem); }
        set
        {
            Pref.SetInt("Gem", value);
            if (GemChanged != null) GemChanged(value);
        }
    }

    void Awake()
    {
        for (int i = 0; i < BlockCounts.Length; i++)
            BlockCounts[i] = Pref.GetInt("Block" + i, StartBlocks);
    }

    void Update()
    {
        for (int i = 0; i < BlockCounts.Length; i++)
        {
            if (BlockCounts[i] <= 0 && DateTime.Now >= GetBlockFillTime(i))
                SetBlockCount(i, FillCount);
        }
    }

    private void SetBlockCount(int id, int count)
    {
        BlockCounts[id] = count;
        Pref.SetInt("Block" + id, count);
        if (count <= 0 && Pref.GetString("BlockFill" + id) == "")
            Pref.SetObj("BlockFill" + id, DateTime.Now.AddHours(FreeFillHours));
        if (count > 0 && Pref.GetString("BlockFill" + id) != "")
            Pref.SetString("BlockFill" + id, "");
        if (BlockCountChanged != null) BlockCountChanged(id, count);
    }

    /// <summary>
    /// When the block refills for free; the past once it is not waiting.
    /// </summary>
    public DateTime GetBlockFillTime(int id)
    {
        return Pref.GetString("BlockFill" + id) == "" ? DateTime.MinValue : Pref.GetObj<DateTime>("BlockFill" + id);
    }

    /// <summary>
    /// The paid refill of a block.
    /// </summary>
    public void Fill(int id)
    {
        SetBlockCount(id, BlockCounts[id] + FillCount);
    }

    public void SetItemCount(Item item, int count)
    {
        if (item is BlockItem)
        {
            SetBlockCount(item.Info.MetaInfo, count);
            return;
        }
        Pref.SetInt(item.Info.MetaInfoStr, count);
        if (ItemCountChanged != null) ItemCountChanged(item, count);
    }

    /// <summary>
    /// Takes count of the item; without enough, raises NoItem and takes nothing.
    /// </summary>
    public bool UseItem(Item item, int count)
    {
        int have = item.Count(Player);
        if (have < count)
        {
            if (NoItem != null) NoItem(item);
            return false;
        }
        SetItemCount(item, have - count);
        return true;
    }

    /// <summary>
    /// Raises NoItem for an item that has run out.
    /// </summary>
    public void CheckItem(Item item)
    {
        if (item.Count(Player) <= 0 && NoItem != null)
            NoItem(item);
    }
}
