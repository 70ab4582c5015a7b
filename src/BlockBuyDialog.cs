/*
 * Opens a refill dialog when the backpack reports a missing block item. A click charges the gold
 * shown in the Cost label to refill that block. While open, the dialog shows the time left until
 * the block's refill time.
 */
using System;
using Libs;
using Libs.Unity.Attributes;
using MyDebuger;

public class BlockBuyDialog : YcBehaviour
{
    [MonoBean] private Backpack backpack;

   [MonoBean]private ShopPanel _shop;

    public UIButton Button;
    public UILabel Cost;

    public UILabel Rest;
    private Item _item;

    private void Start()
    {
        backpack.NoItem += ShowDialog;
        Button.onClick.Add(new EventDelegate(Fill));
    }

    private void Fill()
    {
        // When the player already holds 150 or more of this block, the click does nothing.
        if (_item is BlockItem && backpack.BlockCounts[_item.Info.MetaInfo] >= 150) return;
        try
        {
            // The price comes from the label text, so a non-number throws and is only logged by
            // the catch below.
            int cost = int.Parse(Cost.text);

            if (backpack.Gold < cost)
            { // if Gold is not enough, go to charge gold.
                _shop.ShowCoin();
            }
            else
            {
                backpack.Gold -= cost;
                backpack.Fill((_item).Info.MetaInfo);
                gameObject.SetActiveRecursively(false);
                Platform.LogEventWithParam("FillBlock","id", _item.Info.MetaInfo.ToString());
            }
        }
        catch (Exception e)
        {
            Debuger.LogError(e);
        }
    }

    private void ShowDialog(Item item)
    {
        if (item is BlockItem)
        {
            gameObject.SetActiveRecursively(true);
            _item = item;
        }
    }

    private void Update()
    {
        if (_item is BlockItem)
        {
            TimeSpan span;
            span = new TimeSpan();
            DateTime now =DateTime.Now;

            if (backpack.GetBlockFillTime(_item.Info.MetaInfo) > now)
            {
                span = backpack.GetBlockFillTime(_item.Info.MetaInfo) - now;
            }

            // The span stays zero once the refill time has passed. Hours is only the hour part, so
            // a wait of 1 day 2 hours shows as 2h.
            Rest.text = string.Format("WAIT:  [00ff00]{0}h {1}m {2}s[-]", span.Hours, span.Minutes, span.Seconds);
        }
    }

    private void OnDestroy()
    {
        // Unsubscribing stops the backpack from calling ShowDialog on this destroyed dialog.
        backpack.NoItem -= ShowDialog;
    }
}
