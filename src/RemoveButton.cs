/*
 * Asks through the dialog with "Remove?", and removes the building manager's NearBuilding only in
 * the first callback; the second is null.
 */
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class RemoveButton : YcBehaviour 
{
    [MonoBean]
    private YesNoDialog _dialog;

    [MonoBean] private readonly BuildingManager buildingManager;
	void Start()
	{
	    GetComponent<UIButton>().onClick.Add(new EventDelegate(RemoveBuilding));
	}

    void RemoveBuilding()
    {
        _dialog.Show("Remove?", () =>
        {
            buildingManager.Remove(buildingManager.NearBuilding);
        }, null);
    }
}
