/*
 * Shows the backpack count of the current Item on a label. The Item setter moves the subscription
 * between the block-count and item-count events by item type, then refreshes the label. Before
 * Start it only stores the item, and Start replays it once the label exists. Hand items and no
 * item leave the label blank.
 */
using System;
using Libs;
using UnityEngine;
using Libs.Unity.Attributes;
using Voxel.World;
using Debuger = MyDebuger.Debuger;

public class ItemCountDisplay : YcBehaviour
{
	#region New

    [MonoBean]
    private Player player;
    private Item item;
    private UILabel label;

    private bool _beforeStart = true;

    public Item Item
    {
        get { return item; }
        set
        {
            // Only the handler that matches the old item's type is removed; types other than these
            // four neither add nor remove anything.
            if (!_beforeStart && item != null)
            {
                switch (item.Info.Type)
                {
                    case "Block":
                        player.Backpack.BlockCountChanged -= UpdateBlockCount;
                        break;
                    case "Plant":
                    case "Animal":
                        player.Backpack.ItemCountChanged -= UpdateItemCount;
                        break;
                    case "Hand":
                        break;
                }
            }
            item = value;
            if (!_beforeStart)
            {
                if (item != null)
                {
                    switch (item.Info.Type)
                    {
                        case "Block":
                            player.Backpack.BlockCountChanged += UpdateBlockCount;
                            FocusUpdate();
                            break;
                        case "Hand":
                            label.text = string.Empty;
                            break;
                        case "Plant":
                        case "Animal":
                            player.Backpack.ItemCountChanged += UpdateItemCount;
                            FocusUpdate();
                            break;
                    }
                }
                else
                {
                    label.text = string.Empty;
                }
            }
        }
    }

    private void UpdateItemCount(Item target, int count)
    {
        if (Item != null || Item == global::Item.Hand)
        {
            // The event names an item, and only one whose MetaInfoStr matches the shown item
            // changes the label; any other leaves it as it is.
            if (target.Info.MetaInfoStr == Item.Info.MetaInfoStr)
            {
                label.text = count + string.Empty;
            }
        }
        else
        {
            label.text = string.Empty;
        }
    }

    public void Start()
    {
        label = GetComponent<UILabel>();
        label.text = string.Empty;
        // From here on the Item setter handles subscriptions itself, starting with an item set
        // before Start.
        _beforeStart = false;
        Item = item;
    }

    /// <summary>
    /// Reads the count directly with Item.Count(player) and passes it through the same handler the
    /// events use, taking the block or item path by type.
    /// </summary>
    public void FocusUpdate()
    {
        if (item != null)
        {
            if (item.Info.Type == "Block")
            {
                UpdateBlockCount(Item != null ? Item.Info.MetaInfo : 0, Item != null ? Item.Count(player) : 0);
            }
            else
            {
                UpdateItemCount(Item, Item != null ? Item.Count(player) : 0);
            }
        }
        else
        {
            label.text = String.Empty;
        }
    }

    private void UpdateBlockCount(int id, int count)
    {
        if (item != null)
        {
            // Block events carry a numeric id, compared with the shown item's MetaInfo; other ids
            // leave the label as it is.
            if (item.Info.MetaInfo == id)
            {
                label.text = count + string.Empty;
            }
        }
        else
        {
            label.text = string.Empty;
        }
    }

    public void OnDestroy()
    {
        // Setting no item removes the handler that the current item's type added.
        Item = null;
    }

	#endregion
}
