using System;
using System.Collections.Generic;
using UnityEngine;
using Voxel;
using Voxel.Math;
using Voxel.World;

/// <summary>
/// Conversions between world positions, cells and chunks, used as extension methods.
/// </summary>
public static class GameUtils
{
    /// <summary>
    /// The cell holding a world point (each component floored).
    /// </summary>
    public static Vector3i ObjectToWorld(this Vector3 position)
    {
        return new Vector3i(Mathf.FloorToInt(position.x), Mathf.FloorToInt(position.y), Mathf.FloorToInt(position.z));
    }

    public static Vector3i ToWorldPosition(this Vector3 position)
    {
        return ObjectToWorld(position);
    }

    /// <summary>
    /// The origin of the chunk holding the cell: x is the world x, y the world z.
    /// </summary>
    public static Vector2i ToChunkPos(this Vector3i position)
    {
        return new Vector2i(position.x - Mod(position.x, Config.ChunkX), position.z - Mod(position.z, Config.ChunkZ));
    }

    /// <summary>
    /// The centre of the cell holding the point.
    /// </summary>
    public static Vector3 ToBlockCenter(this Vector3 position)
    {
        return (Vector3)ObjectToWorld(position) + new Vector3(0.5f, 0.5f, 0.5f);
    }

    /// <summary>
    /// The cell's 1x1x1 box.
    /// </summary>
    public static Bounds ToBounds(this Vector3i position)
    {
        return new Bounds((Vector3)position + new Vector3(0.5f, 0.5f, 0.5f), Vector3.one);
    }

    public static Bounds PositionToBounds(this Vector3i position)
    {
        return ToBounds(position);
    }

    public static Vector3 GetForwardVector(this Quaternion rotation)
    {
        return rotation * Vector3.forward;
    }

    /// <summary>
    /// True when every bit of flag is set.
    /// </summary>
    public static bool HasFlag(this BlockState state, BlockState flag)
    {
        return (state & flag) == flag;
    }

    /// <summary>
    /// Spreads from center through face neighbours whose corner lies in area, calling action
    /// once per cell with its step count from center; a cell whose action returns false does
    /// not spread further.
    /// </summary>
    public static void Broadcast(Vector3i center, Bounds area, Func<Vector3i, int, bool> action)
    {
        var steps = new Dictionary<Vector3i, int>();
        var queue = new Queue<Vector3i>();
        steps[center] = 0;
        queue.Enqueue(center);
        while (queue.Count != 0)
        {
            Vector3i cell = queue.Dequeue();
            int step = steps[cell];
            if (!action(cell, step)) continue;
            foreach (Vector3i d in Neighbours)
            {
                Vector3i next = cell + d;
                if (steps.ContainsKey(next) || !area.Contains(next)) continue;
                steps[next] = step + 1;
                queue.Enqueue(next);
            }
        }
    }

    private static readonly Vector3i[] Neighbours =
    {
        new Vector3i(1, 0, 0), new Vector3i(-1, 0, 0), new Vector3i(0, 1, 0),
        new Vector3i(0, -1, 0), new Vector3i(0, 0, 1), new Vector3i(0, 0, -1)
    };

    private static int Mod(int v, int size)
    {
        return (v % size + size) % size;
    }
}

// Guide.cs imports this namespace; it holds nothing.
namespace Voxel.World.GameUtils
{
}
