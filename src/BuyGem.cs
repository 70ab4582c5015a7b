/*
 * Sets up a shop button: on Start it loads the clip named by BuySound into the required
 * UIPlaySound, and each click passes Id to Platform.BuyItem.
 */
using JetBrains.Annotations;
using UnityEngine;
using Libs;
using Libs.Unity.Attributes;

[RequireComponent(typeof (UIPlaySound))]
public class BuyGem : YcBehaviour
{
    public float Money;

    [MonoBean] private Sounds _sounds;

    public int Id;
    public UILabel Label;
    public UIButton Button;

    [MonoBean] private Backpack backpack;
    public string BuySound = "system_crystal";

    private void Start()
    {
        var clip = _sounds.clip[BuySound];
        GetComponent<UIPlaySound>().audioClip = clip;
        Button.onClick.Add(new EventDelegate(() => Platform.BuyItem(Id)));
    }
}
