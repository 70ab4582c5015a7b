using System;
using System.Runtime.InteropServices;

namespace Voxel.World
{
    /// <summary>
    /// The buffers PeekMesh fills, in the native layout: vertices (3 floats), normals (3 floats),
    /// uv (2 floats), colours (Color32) and indices (int).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MeshPtr
    {
        public IntPtr vertices;
        public IntPtr normals;
        public IntPtr uv;
        public IntPtr colors;
        public IntPtr indices;
    }
}
