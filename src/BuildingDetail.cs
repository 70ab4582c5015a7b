/*
 * Fills the detail card for one building and shows its lock state. SetBuilding writes the name,
 * rewards, block count, sprite and unlock level to the labels. It also hands the building to
 * BuildButton, whose setter refreshes its prices. Update refreshes the lock icons each frame, and
 * while nothing is selected it selects the first building of the repertory.
 */
using System;
using Libs.Unity.Attributes;
using MyDebuger;
using Voxel.Module.Building;
using Debuger = MyDebuger.Debuger;

public class BuildingDetail : Libs.YcBehaviour
{
    [MonoBean] private Player _player;

    [MonoBean] private BuildingManager _manager;

    public BuildingInfo Current;
    public BuildingDisplayer Displayer;

    public UILabel Name;
    public UILabel Coins;
    public UILabel Blocks;
    public UILabel Exp;
    public UILabel UnlockMessage;

    public UISprite View;

    public UIButton Build;

    public UnityEngine.GameObject ModelCamera;
    public UnityEngine.GameObject Lock;
    public UnityEngine.GameObject Unlock;
    public BuildingButton BuildButton;

    public void SetBuilding(BuildingInfo building, bool force = false)
    {
        // The same reference is skipped unless force is set. Null still clears Current but leaves
        // the old labels in place.
        if (!force && Current == building) return;
        Current = building;

        if (Current == null) return;
        Displayer.Building = building;
        Name.text = building.BuildingName;
        Coins.text = string.Format("+{0} COINS", building.GainGold);
        Blocks.text = string.Format("{0} BLOCK", building.Count);
        Exp.text = string.Format("+{0} EXP", building.GainExp);
        View.spriteName = building.BuildingName;
        UnlockMessage.text = string.Format("level {0} unlocked", building.Level);

        BuildButton.BuildingInfo = building;
    }

    private void Update()
    {
        if (Current != null)
        {
            var locked = _manager.IsLock(Current);
            if (locked)
            {
                Lock.transform.localScale = UnityEngine.Vector3.one;
                Unlock.transform.localScale = UnityEngine.Vector3.zero;
            }
            else
            {
                Lock.transform.localScale = UnityEngine.Vector3.zero;
                Unlock.transform.localScale = UnityEngine.Vector3.one;
            }
            // Lock and Unlock are both scaled and activated to match IsLock, and exactly one of
            // them is shown.
            Lock.SetActiveRecursively(locked);
            Unlock.SetActiveRecursively(!locked);
        }
        else
        {
            // Needs Repertory.Buildings to hold at least one entry, as does the first-enable call
            // below.
            SetBuilding(_manager.Repertory.Buildings[0], true);
        }
    }

    private bool _first = true;
    void OnEnable()
    {
        // The model camera is on only while the card is enabled.
        ModelCamera.SetActiveRecursively(true);

        if (_first)
        {
            _first = false;
            SetBuilding(_manager.Repertory.Buildings[0], true);
        }
    }

    private void OnDisable()
    {
        ModelCamera.SetActiveRecursively(false);
    }
}
