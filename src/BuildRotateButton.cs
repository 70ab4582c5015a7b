/*
 * Each click turns the placement preview by a quarter turn.
 */
using UnityEngine;
using Libs;
using Libs.Unity.Attributes;
using MyDebuger;

[RequireComponent(typeof (UIButton))]
public class BuildRotateButton : YcBehaviour
{
    [MonoBean]private MapBuildingDisplayer _displayer;

    


    private void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(Rotation));
    }

    private void Rotation()
    {
        // The angle steps 0, 90, 180, 270 and back to 0, staying within 0 to 359.
        _displayer.Rotation = (_displayer.Rotation + 90)%360;
    }
}
