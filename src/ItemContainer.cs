/*
 * Shows an item's icon on the UISprite of the same object. Assigning Current redraws the icon. A
 * null item, or one of type "Hand", hides the sprite.
 */
using System;


using System.Collections.Generic;

using UnityEngine;

using Voxel.World;
using Voxel.Module;

using Libs;

using Libs.Unity;
using Libs.Unity.Attributes;
using Layout = Libs.Unity.Attributes.LayoutAttribute;
using MyDebuger;

public class ItemContainer : MonoBehaviour
{
    Item current;
    /// <summary>
    /// The setter calls UpdateItem, which uses the sprite cached in Awake, so assign it only after
    /// Awake has run.
    /// </summary>
    public Item Current
    {
        get { return current; }
        set
        {
            current = value;
            UpdateItem();
        }
    }

    UISprite sprite;

    void Awake()
    {
        sprite = GetComponent<UISprite>();
        if (Current != null)
            UpdateItem();
    }

    public List<Material> Materials;
    public void UpdateItem()
    {
        if (Current == null)
        {
            sprite.enabled = false;
            return;
        }
        else
        {
            sprite.enabled = true;
        }
        // Block items look up their sprite in BlockDef.List by MetaInfo. A failed lookup is logged
        // and the previous sprite name is kept, and MetaInfo 200 is then overridden with a fixed
        // name. Animal and Plant items use MetaInfoStr as the sprite name. Unknown types keep
        // whatever sprite was last set.
        switch (Current.Info.Type)
        {
            case "Block":
                try
                {
                    var def = Voxel.World.Block.BlockDef.List[Current.Info.MetaInfo];
                    if (def.Name != null)
                        sprite.spriteName = def.Name;
                }
                catch (System.Exception e)
                {
                    Debuger.LogError(e);
                    Debuger.Log(Current.Info.MetaInfo);

                }

                if (Current.Info.MetaInfo == 200)
                {
                    sprite.spriteName = "shanlan01";
                }
                break;
            case "Animal":
                sprite.spriteName = Current.Info.MetaInfoStr;
                break;
            case "Plant":
                sprite.spriteName = Current.Info.MetaInfoStr;
                break;
            case "Hand":
                sprite.enabled = false;
                break;
            default:
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
