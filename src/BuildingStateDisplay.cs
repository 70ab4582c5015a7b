/*
 * Shows construction progress for one building: blocks placed out of the total, a progress bar and
 * the fast-build cost. UpdateHelper picks the target, either the Lock instance or the manager's
 * nearest building when the player is close. It then looks up that building's BuildingInfo in the
 * manager's repertory and fills the widgets; with no target it deactivates the whole object. Start
 * also registers a FINISH debug command that completes the nearest building.
 */
using UnityEngine;
using Libs.Unity.Attributes;


[RequireComponent(typeof(UIWidget))]
public class BuildingStateDisplay : Libs.YcBehaviour {
    [MonoBean]
    BuildingManager manager;
    [MonoBean]
    Player player;
    public float MaxDist = 100;
    public UILabel TotalBlock;
    public UIProgressBar ProgressBar;
    public UILabel FinishCost;
    UIWidget widget;
    /// <summary>
    /// this must be null or empty,then it will be used by perspective detected
    /// </summary>
    [HideInInspector]
    public BuildingInstance Lock;

    BuildingInstance current;
    Voxel.Module.Building.BuildingInfo building;
	// Use this for initialization
	void Start () {
        widget = GetComponent<UIWidget>();
        manager.NearChanged += (state) =>
        {
        };
        // Assigning by key replaces any earlier FINISH handler.
        DebugCommand.CommandList["FINISH"] = (str) => {
            manager.FinishBuilding(manager.NearBuilding);
        };
	}

    public void UpdateHelper()
    {
        bool show = true;
        // A null Lock, or one with an empty name, falls back to proximity mode.
        if (Lock == null || string.IsNullOrEmpty(Lock.Name))
        {
            // The squared distance is compared with MaxDist itself, so the default of 100 means
            // within 10 units.
            if (manager.NearBuilding != null && manager.NearBuilding.Bounds.SqrDistance(player.Position) < MaxDist)
            {
                {
                    var near = manager.NearBuilding;
                    // The repertory lookup runs only when the nearest instance changes; otherwise
                    // the cached BuildingInfo is reused.
                    if (current != near)
                    {
                        current = near;

                        building = manager.Repertory[near.Name];
                    }

                    if (near != null)
                    {
                        int total = building.Count;
                        // Placed blocks are the total minus those remaining: Count 200 and
                        // RestBlocks 50 show "150 / 200" and a bar at 0.75. The float cast avoids
                        // integer division.
                        int cur = building.Count - near.RestBlocks;
                        TotalBlock.text = string.Format("{0} / {1}", cur, total);
                        ProgressBar.value = (float)cur / total;
                        FinishCost.text = near.FastBuildCost.ToString();
                    }
                }
            }
            else
            {
                // show goes straight to SetActiveRecursively, so false hides the display.
                show = false;
            }
        }
        else
        {

                // In lock mode the lookup runs on every call, and a Free instance shows a cost of
                // 0.
                current = Lock;

                building = manager.Repertory[Lock.Name];

                if (current != null)
                {
                    int total = building.Count;
                    int cur = building.Count - current.RestBlocks;
                    TotalBlock.text = string.Format("{0} / {1}", cur, total);
                    ProgressBar.value = (float)cur / total;
                    if (current.Free)
                    {
                        FinishCost.text = 0.ToString();
                    }
                    else
                    {
                        FinishCost.text = current.FastBuildCost.ToString();
                    }
                }
        }
        gameObject.SetActiveRecursively(show);
    }

}
