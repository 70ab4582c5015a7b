using System;
using System.Runtime.InteropServices;

namespace Voxel.World
{
    /// <summary>
    /// What the native library needs to draw a block id: the uv of its six faces (bottom, left,
    /// front, back, right, top; x and y each), its state and the models drawn in its cell.
    /// </summary>
    public class BlockPrefab
    {
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void Draw(IntPtr chunk, int x, int y, int z);

        public Draw draw;
        public float[] uv;
        public int State;
        public int modelCount;
        public int[] models;
    }
}
