namespace Voxel
{
    /// <summary>
    /// Chunk size in cells; must match the native library.
    /// </summary>
    public static class Config
    {
        public static int ChunkX = 16;
        public static int ChunkY = 128;
        public static int ChunkZ = 16;
    }
}
