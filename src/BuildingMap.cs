/*
 * Runs the placement panel for a building. Show loads the building's blocks into the displayer at
 * rotation 0, starts the spot at the player's position, opens the panel and raises OnShowBuilding.
 * Each Update moves the spot by the joystick and keeps it within a radius of the player and, when
 * Bounds is set, inside that box. Build checks the spot with BuildingManager, charges the costs
 * unless free, and adds the building.
 */
using System;
using Libs;
using Libs.Unity.Attributes;
using MyDebuger;
using UnityEngine;
using Voxel.Math;
using Voxel.Module.Building;
using Voxel.World;
using Debuger = MyDebuger.Debuger;

public class BuildingMap : YcPanel
{
    #region Components
    [MonoBean] private UnityWorld world;
    public GameJoystick Joystick;

    [MonoBean] private Player player;

    [MonoBean] private BuildingManager buildingManager;
    #endregion
    #region Events
    public event Action<BuildingInfo> OnShowBuilding;
    #endregion

    #region Methods
    public void Show(BuildingInfo building)
    {
        if (building == null)
        {
            return;
        }
        Building = building;
     


        buildingPos = player.Position;
        displayer.Blocks = building.Data.Blocks;
        displayer.Rotation = 0;
        displayer.UpdateBuilding();

        gameObject.SetActiveRecursively(true);
        if (OnShowBuilding != null)
        {
            OnShowBuilding(building);
        }
    }


    #endregion
    public GameObject Bar;
    #region InspectorFields

    public BuildingInfo Building;
    public float Speed;

    #endregion

    #region Fields

    private Vector3 buildingPos;

    public MapBuildingDisplayer displayer;
    public float param;
    public BoxCollider Bounds;

    #endregion
    protected override void OnEnable()
    {
        base.OnEnable();
        // The Bar object is hidden while the panel is open and shown again on close.
        Bar.SetActiveRecursively(false);
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        Bar.SetActiveRecursively(true);
    }

    public void Update()
    {
        // The joystick axes times Speed give this frame's step on the ground plane.
        var speed = new Vector3(Joystick.Axis.x*Speed, 0, Joystick.Axis.y*Speed);
        var newPos = buildingPos + speed;
        var playerPos = player.transform.position;
        playerPos.y = 0;

        if (Bounds != null)
        {
            //based on bound
            var dist = Vector3.ClampMagnitude(newPos - playerPos, Mathf.Clamp(player.Area - param, 2.5f, player.Area)*25);
            // Reach is Clamp(Area - param, 2.5, Area) * 25 around the player at height 0. Area 4
            // with param 1 gives 75; Area 3 with param 1 gives 62.5.
            var clampedPos = playerPos +
                          Vector3.ClampMagnitude(newPos - playerPos,
                              Mathf.Clamp(player.Area - param, 2.5f, player.Area)*25);

            // Outside the box, the spot snaps to the box's closest point.
            if (Bounds.bounds.Contains(clampedPos))
            {
                buildingPos = clampedPos;
            }
            else
            {
                buildingPos = Bounds.ClosestPointOnBounds(clampedPos);
            }
        }
        else
        {
            //based on area
            buildingPos = playerPos + Vector3.ClampMagnitude(newPos - playerPos,
                              Mathf.Clamp(player.Area - param, 2.5f, player.Area)*25);
        }
           
        displayer.Position = buildingPos;
        // Passes whether this frame's step was at most 0.1 long.
        displayer.UpdatePosition(speed.magnitude <= 0.1f);
    }


    private float _lastBuild;

    public BuildingInstance Build(bool free = false)
    {
        // Calls within 0.05 s of the last accepted call return null.
        if (Time.realtimeSinceStartup - _lastBuild < 0.05f)
        {
            Debuger.LogWarning("TO FAST");
            return null;
        }
        _lastBuild = Time.realtimeSinceStartup;

        displayer.UpdatePosition(true);
        if (buildingManager.Available(displayer.Bounds))
        {
            // BuildingButton only checked the costs; they are spent here, and a free build skips
            // them.
            if (!free)
            {// if do free, not use gold and gem.
                player.Backpack.Gem -= Building.CostGem;
                player.Backpack.Gold -= Building.CostGold;
            }
            var min = GameUtils.ObjectToWorld(displayer.Bounds.min);
            var max = GameUtils.ObjectToWorld(displayer.Bounds.max);

            var delta = max - min;
            // The world-space box must hold exactly one cell per block, so a 3 by 2 by 4 delta
            // needs 24 blocks; otherwise the sizes are logged and an exception is thrown.
            if (delta.x*delta.y*delta.z != displayer.Blocks.Length)
            {
                Debuger.LogWarning(string.Format("minmax:{0}  {1}", displayer.Bounds.min, displayer.Bounds.max));

                Debuger.LogError(string.Format("{0} - {1}", max - min,
                    new Vector3i(displayer.Blocks.GetLength(0), displayer.Blocks.GetLength(1), displayer.Blocks.GetLength(2))));
                Debuger.LogError(string.Format("{0} - {1}", delta.x * delta.y * delta.z, displayer.Blocks.Length));
                Debuger.LogError(string.Format("extends {0}", displayer.Bounds.extents));
                throw new Exception();
            }

            return buildingManager.Add(min, max, displayer.Rotation, Building, false);
        }

        // A refused spot charges nothing, shows a message and returns null.
        Platform.ShowMessage("Can Not be Placed Here, Choose Other Place.");

        return null;
    }
}
