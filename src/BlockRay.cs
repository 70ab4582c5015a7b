/*
 * Walks voxels along a ray through the native chunk store and reports the first solid block, the
 * first empty cell, or every solid block passed. Each callback skips cells whose chunk is missing
 * or not Ready, then reads the block id and state flags at chunk-local coordinates. Returning true
 * ends the walk; returning false moves on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Voxel;
using Voxel.Math;
using Voxel.World;

public class BlockRay
{
  /// <summary>
  /// Returns true with the first block that has a nonzero id and no LeftFace flag. With
  /// ignoreTrigger set, BottomFace blocks are passed over. On a miss, block is (0,0,0).
  /// </summary>
  public static bool Raycast(Ray ray, out Vector3i block, float distance, bool ignoreTrigger = false)
  {
    Vector3 hit = new Vector3();
    bool result = false;
    VoxelRaycast.Raycast(ray, distance, (b, face) =>
    {
      // Cells outside heights 0 to ChunkY - 1 are skipped rather than ending the walk.
      if (b.y < 0 || b.y >= Config.ChunkY)
        return false;
      var cp = b.ToChunkPos();
      var ptr = Dll.Instance.GetChunk(b.x, b.y, b.z);
      if (ptr == IntPtr.Zero)
        return false;
      var c = new Voxel.World.Chunk(ptr);
      if (!c.Ready)
        return false;
      // The local index is the world position minus the chunk position, whose y pairs with z: b
      // (18, 5, 35) with cp (16, 32) reads (2, 5, 3).
      var id = c.GetBlock(b.x - cp.x, b.y, b.z - cp.y);
      var state = c.GetState(b.x - cp.x, b.y, b.z - cp.y);
      if (id != 0 && !state.HasFlag(BlockState.LeftFace))
      {
        if (ignoreTrigger && state.HasFlag(BlockState.BottomFace))
          return false;
        hit = b;
        result = true;
        return true;
      }
      return false;
    });
    block = (Vector3i)hit;
    return result;
  }
  /// <summary>
  /// Returns the first cell whose id is 0 or whose state has LeftFace set, passing over solid
  /// blocks. With ignoreTrigger set, a BottomFace block ends the walk with false.
  /// </summary>
  public static bool RaycastEmpty(Ray ray, out Vector3i block, float distance, bool ignoreTrigger = false)
  {
    Vector3 hit = new Vector3();
    bool result = false;
    VoxelRaycast.Raycast(ray, distance, (b, face) =>
    {
      if (b.y < 0 || b.y >= Config.ChunkY)
        return false;
      var cp = b.ToChunkPos();
      var ptr = Dll.Instance.GetChunk(b.x, b.y, b.z);
      if (ptr == IntPtr.Zero)
        return false;
      var c = new Voxel.World.Chunk(ptr);
      if (!c.Ready)
        return false;
      var id = c.GetBlock(b.x - cp.x, b.y, b.z - cp.y);
      var state = c.GetState(b.x - cp.x, b.y, b.z - cp.y);
      if (id != 0 && !state.HasFlag(BlockState.LeftFace))
      {
        if (ignoreTrigger && state.HasFlag(BlockState.BottomFace))
          return true;
        return false;
      }
      result = true;
      hit = b;
      return true;
    });
    block = (Vector3i)hit;
    return result;
  }
  public static void RaycastAll(List<Vector3i> list, Ray ray, float distance, bool ignoreTrigger = false)
  {
    if (list == null)
      throw new NullReferenceException();
    list.Clear();
    // Every callback returns false, so the walk runs the full distance and collects all solid
    // blocks in ray order, leaving out BottomFace ones when ignoreTrigger is set.
    VoxelRaycast.Raycast(ray, distance, (b, face) =>
    {

      if (b.y < 0 || b.y > Config.ChunkY)
        return false;
      var cp = b.ToChunkPos();
      var ptr = Dll.Instance.GetChunk(b.x, b.y, b.z);
      if (ptr == IntPtr.Zero)
        return false;
      var c = new Voxel.World.Chunk(ptr);
      if (!c.Ready)
        return false;
      var block = c.GetBlock(b.x - cp.x, b.y, b.z - cp.y);
      var state = c.GetState(b.x - cp.x, b.y, b.z - cp.y);
      if (block != 0)
      {
        if (!state.HasFlag(BlockState.LeftFace))
        {
          if (!ignoreTrigger || !state.HasFlag(BlockState.BottomFace))
            list.Add(b);
        }
        return false;
      }
      return false;
    });
  }
  /// <summary>
  /// Applies the same filter as the overload above, but collects into a freshly allocated list.
  /// </summary>
  public static List<Vector3i> RaycastAll(Ray ray, float distance, bool ignoreTrigger = false)
  {
    var list = new List<Vector3i>();
    VoxelRaycast.Raycast(ray, distance, (b, face) =>
    {
      var cp = b.ToChunkPos();
      var ptr = Dll.Instance.GetChunk(b.x, b.y, b.z);
      if (ptr == IntPtr.Zero)
        return false;
      var c = new Voxel.World.Chunk(ptr);
      if (!c.Ready)
        return false;
      var block = c.GetBlock(b.x - cp.x, b.y, b.z - cp.y);
      var state = c.GetState(b.x - cp.x, b.y, b.z - cp.y);
      if (block != 0)
      {
        if (!state.HasFlag(BlockState.LeftFace))
        {
          if (!ignoreTrigger || !state.HasFlag(BlockState.BottomFace))
            list.Add(b);
        }
        return false;
      }
      return false;
    });
    return list;
  }
}
