/*
 * Makes a button trade gems for gold. A click spends GemNum gems for GoldNum gold in the backpack
 * and plays the purchase sound. If there are too few gems, it raises NoGem, whose handler added in
 * Start opens the gem section of the shop panel.
 */
using JetBrains.Annotations;
using UnityEngine;
using Libs;
using Libs.Unity.Attributes;

[RequireComponent(typeof (UIPlaySound))]
public class BuyGold : YcBehaviour
{
    [MonoBean] private Sounds _sounds;

    public int GemNum;
    public int GoldNum;
    public UILabel Label;
    public UIButton Button;

    [MonoBean] private ShopPanel _panel;

    [MonoBean] private Backpack backpack;
    public string Sound = "system_money";
    public event System.Action<int> NoGem;


    private void Start()
    {
        Label.text = GemNum.ToString();
        var clip = _sounds.clip[Sound];
        GetComponent<UIPlaySound>().audioClip = clip;
        // The Custom trigger stops the sound from playing on click by itself, so it plays only
        // after a successful trade.
        GetComponent<UIPlaySound>().trigger = UIPlaySound.Trigger.Custom;

        NoGem += i => _panel.ShowGem();

        Button.onClick.Add(new EventDelegate(() =>
        {
            // With 3 gems and GemNum 5, nothing is deducted; with exactly 5, gems drop to 0.
            if (backpack.Gem < GemNum)
            {
                if (NoGem != null)
                    NoGem(GemNum);
            }
            else
            {
                backpack.Gem -= GemNum;
                backpack.Gold += GoldNum;
                GetComponent<UIPlaySound>().Play();
            }
        }));
    }
}
