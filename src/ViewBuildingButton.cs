/*
 * Button that opens BuildingDetail for its Building. The click handler and FirstClick differ only
 * in the second argument they pass to SetBuilding.
 */
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;
using MyDebuger;
using Voxel.Module.Building;

[RequireComponent(typeof(UIButton))]
public class ViewBuildingButton : YcBehaviour
{
    public BuildingInfo Building;
    [MonoBean]
    private BuildingManager _buildingManager;
    [MonoBean]
    private BuildingPanel _panel;
    [MonoBean]
    private BuildingDetail _detail;

    public void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(OnClickEvent));
    }

    void OnClickEvent()
    {
        if (!_buildingManager.IsLock(Building))
        {
            // Sets the pref BuildingName plus "_New" to 1, for example "Tower_New", but only when
            // the manager reports the building unlocked.
            Pref.SetInt(Building.BuildingName + "_New", 1);
        }

        _detail.SetBuilding(Building, false);
        _detail.gameObject.SetActiveRecursively(true);
    }

    public void FirstClick()
    {
        if (!_buildingManager.IsLock(Building))
        {
            Pref.SetInt(Building.BuildingName + "_New", 1);
        }

        _detail.SetBuilding(Building, true);
        _detail.gameObject.SetActiveRecursively(true);
    }
}
