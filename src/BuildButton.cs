/*
 * Makes its UIButton call BuildingMap.Build for the shown building, discarding the returned
 * instance.
 */
using Libs;
using Libs.Unity.Attributes;
using MyDebuger;
using UnityEngine;

public class BuildButton : YcBehaviour
{
    [MonoBean]private BuildingMap map;
    public void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate((() =>
        {
            map.Build();
        })));

    }
}
