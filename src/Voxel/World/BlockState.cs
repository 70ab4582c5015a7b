using System;

namespace Voxel.World
{
    /// <summary>
    /// Per-cell flags kept by the native library. A block's state there is the state its prefab
    /// registered: 1 (Solid) for the blocks of the CSV, 0 for water (19), plants and air.
    /// Air (a removed block, a building's empty cell) carries NoCollider.
    /// </summary>
    [Flags]
    public enum BlockState
    {
        Nothing = 0,
        Normal = 0,
        Solid = 1 << 0,
        Cell = Solid,
        Active = Solid,
        Liquid = 1 << 1,
        Water = 1 << 2,
        TransParent = 1 << 3,
        Walkable = 1 << 4,
        Unwalkable = 1 << 5,
        NoCollider = 1 << 6,
        Plant = 1 << 7,
        BottomPlant = 1 << 8,
        Trunk = 1 << 9,
        Interactive = 1 << 10,
        LivingTool = 1 << 11,
        Immortal = 1 << 12,
        Schema = 1 << 13,
        Discorver = 1 << 14,
        Select = 1 << 15,
        Air = (1 << 16) | NoCollider,
        Shadow = 1 << 17,
        BuildingBlock = 1 << 18,
        Filled = 1 << 19,
        Add = Solid,
        QuadPolygon = 1 << 21,
        Chequer = 1 << 22,
        LeftFace = 1 << 23,
        BottomFace = 1 << 24,
    }
}
