using System;
using System.Runtime.InteropServices;

/// <summary>
/// Registers voxel models (tree shapes) with the native library.
/// </summary>
public static class NativeModel
{
    [DllImport("mc", EntryPoint = "AddModel")]
    private static extern int AddModel(byte[] blocks, int sizeX, int sizeY, int sizeZ);

    /// <summary>
    /// Sends the blocks laid out [x, y, z] (z fastest) and returns the model id, or -1.
    /// </summary>
    public static int AddModel(byte[,,] model)
    {
        byte[] data = new byte[model.Length];
        Buffer.BlockCopy(model, 0, data, 0, data.Length);
        return AddModel(data, model.GetLength(0), model.GetLength(1), model.GetLength(2));
    }
}
