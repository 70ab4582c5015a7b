using System.Runtime.InteropServices;

namespace Voxel.World
{
    /// <summary>
    /// Passed by value to the native SetConfig: {char*, char*, Generator, BOOL}.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WorldConfig
    {
        [MarshalAs(UnmanagedType.LPStr)]
        public string persistentDataPath;

        [MarshalAs(UnmanagedType.LPStr)]
        public string worldName;

        public DllLoader.Generator generatorFunc;

        [MarshalAs(UnmanagedType.Bool)]
        public bool saveTerrain;
    }
}
