/*
 * Ties one equipment slot index, Item, to a UI slot. Container and Count show the item in that
 * slot and are kept current through Equip.EquipChanged. Hint is visible while that slot is the one
 * in hand and building mode is off. Selector puts this slot in hand and leaves building mode.
 */
using UnityEngine;


using Libs;

using Libs.Unity;
using Libs.Unity.Attributes;
using Layout = Libs.Unity.Attributes.LayoutAttribute;
using MyDebuger;

public class EquipSelector : YcBehaviour
{
    #region 自动生成的字段定义
    [MonoBean]
    protected Equip _equip;
    #endregion

    public int Item = 0;
    public ItemContainer Container;
    public ItemCountDisplay Count;
    public GameObject Hint;
    public void Start()
    {
        // Only changes to this selector's own slot index update its display.
        _equip.EquipChanged += (i, item) =>
            {
                if (i == Item)
                {
                    Container.Current = item;
                    Count.Item = _equip[Item];
                }
            };


        if (Container != null)
        {
            Container.Current = _equip[Item];
            Count.Item = _equip[Item];
        }


        _equip.OnHandChanged += (i, item) =>
            {
                Hint.SetActiveRecursively(i == Item && !_equip.InBuilding);

            };
        Hint.SetActiveRecursively(_equip.OnHand == Item && !_equip.InBuilding);
    }


    /// <summary>
    /// The hint is re-evaluated on enable through Invoke, because OnHandChanged may have fired
    /// while this object was inactive.
    /// </summary>
    public void OnEnable()
    {
        Invoke(() =>
            {
                Hint.SetActiveRecursively(_equip.OnHand == Item && !_equip.InBuilding);
            });
    }

    public void Selector()
    {

        Debuger.Log("Select Item:" + Item);
        Debuger.Log(Item);
        _equip.OnHand = Item;
        _equip.InBuilding = false;
    }
}
