/*
 * Declares the stdcall delegate shapes that native voxel code calls back through. These cover
 * chunk, block and world events carrying an integer event code, chunk and biome generation hooks,
 * and a receiver for data keyed by a 2D position.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using Voxel.Math;
using Voxel.World;

public static class DllLoader
{
  public class VoxelListener
  {
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void ChunkDelegate(int e, IntPtr ptr);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void BlockDelegate(int e, int x, int y, int z);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void WorldDelegate(int e);
  }

  /// <summary>
  /// Any delegate instance passed to native code must stay referenced for as long as native code
  /// may call it.
  /// </summary>
  [UnmanagedFunctionPointer(CallingConvention.StdCall)]
  public delegate void Generator(IntPtr chunkPtr, int x, int y);
  [UnmanagedFunctionPointer(CallingConvention.StdCall)]
  public delegate void GenerateBiomeBegin(IntPtr chunkPtr, int cx, int cy);
  [UnmanagedFunctionPointer(CallingConvention.StdCall)]
  public delegate void GenerateBiome(IntPtr chunkPtr, float value, int x, int y, int z);

  [UnmanagedFunctionPointer(CallingConvention.StdCall)]
  public delegate void GraphicReceiver(Voxel.Math.Vector2i xy, IntPtr data);

  public interface IGenerateBiome
  {
    void Init();
    GenerateBiomeBegin Begin { get; }
    GenerateBiome Generate { get; }
  }
}
