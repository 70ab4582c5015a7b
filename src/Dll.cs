/*
 * Wraps the exports of the native library "mc" in a singleton. Each public method passes its
 * arguments to a matching extern in the nested Native class and returns the native result
 * unchanged. Instance stays null until the static Start has run. Most wrappers put the call in a
 * try/catch that rethrows the same exception, so a load failure such as DllNotFoundException or
 * EntryPointNotFoundException reaches the caller as if there were no wrapper. Chunk, curve and
 * mesh IntPtr values are opaque native addresses that only mean something when handed back to
 * other calls here.
 */
using System;
using System.Runtime.InteropServices;
using Voxel.World;
using UnityEngine;

public class Dll
{
    /// <summary>
    /// Backing field for Instance. It is public, so other code can also read or assign it directly.
    /// </summary>
    public static Dll instance;
    public static Dll Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Builds a new wrapper on every call and replaces any earlier one. The wrapper holds no state,
    /// and the native library is loaded lazily by the runtime on the first Native call, not here.
    /// </summary>
    public static void Start()
    {
        instance = new Dll();
    }

    public void SetConfig(WorldConfig config)
    {
        // WorldConfig is marshalled according to its own declaration, so its field layout must
        // match what the native SetConfig reads.
        try
        {
            Native.SetConfig(config);
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// native载入必要数据
    /// </summary>
    public void Init()
    {
        // This class enforces no order between SetConfig, Init, AddFunction and LibStart. Callers
        // must issue them in whatever order the library needs.
        try
        {
            Native.Init();
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// 提供必要函数指针
    /// </summary>
    /// <param name="tag">1为renderer</param>
    public void AddFunction(Int32 tag, IntPtr funcPtr)
    {
        // The function pointer crosses as a raw IntPtr. If it was made from a delegate with
        // Marshal.GetFunctionPointerForDelegate, that delegate must stay referenced elsewhere for
        // as long as native code may call it, because the pointer alone does not keep it alive.
        try
        {
            Native.AddFunction(tag, funcPtr);
        }
        catch (Exception)
        {
            throw;
        }
    }


    /// <summary>
    /// 开始lib中逻辑线程
    /// </summary>
    public void LibStart()
    {
        try
        {
            // Binds the native export named "Start". The static Dll.Start above only creates the
            // wrapper and never calls this.
            Native.LibStart();
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// 保存某块内容
    /// </summary>
    public void SaveChunk(int x, int y)
    {
        try
        {
            // Chunks are addressed by two coordinates here, as in AddChunk, SetCenterChunk and
            // CalcLight. GetChunk alone takes three.
            Native.SaveChunk(x, y);
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// 回调方块事件
    /// </summary>
    public void CallBlockListener(Voxel.World.BlockEventArgs.BlockEvent type, int x, int y, int z)
    {
        try
        {
            // The enum is marshalled as its underlying integer, so its numeric values must agree
            // with the native side.
            Native.CallBlockListener(type, x, y, z);
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    ///设置方块回调
    /// </summary>
    public void SetBlockListener(IntPtr listener)
    {
        try
        {
            // Like AddFunction, this takes a raw pointer, and keeping the callback's target alive
            // is up to the caller.
            Native.SetBlockListener(listener);
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// 更新统计数据
    /// </summary>
    public void Tick()
    {
        try
        {
            Native.Tick();
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// 每Update
    /// </summary>
    public void EveryTick()
    {
        try
        {
            Native.EveryTick();
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// 在lateupdate中逻辑线程塞数据到renderer线程
    /// </summary>
    public void LateUpdate()
    {
        try
        {
            // Dll is a plain class, not a MonoBehaviour. This method, FixedUpdate, Tick and
            // EveryTick run only when some component calls them explicitly.
            Native.LateUpdate();
        }
        catch (Exception)
        {
            throw;
        }
    }

    public void FixedUpdate()
    {
        try
        {
            Native.FixedUpdate();
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// 开始释放lib中资源
    /// </summary>
    public void Exit()
    {
        try
        {
            Native.Exit();
        }
        catch (Exception)
        {
            throw;
        }
    }
    /// <summary>
    /// 让c++调用Application.quit
    /// </summary>
    public void ExitApp()
    {
        try
        {
            Native.ExitApp();
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// 设置调试接口
    /// </summary>
    public void DebugTool(IntPtr log, IntPtr exp)
    {
        try
        {
            // log and exp are raw function pointers. The same lifetime rule as AddFunction applies
            // to whatever delegates they came from.
            Native.DebugTool(log, exp);
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// 添加模型
    /// </summary>
    public void AddPrefab(int id, UnityEngine.Vector2[] uv, BlockPrefab.Draw draw)
    {
        try
        {
            // Both AddPrefab overloads bind the same export "AddPrefab". P/Invoke does not check
            // argument lists against the native function, so each overload must match a form that
            // export accepts.
            Native.AddPrefab(id, uv, draw);
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// 添加模型
    /// </summary>
    public void AddPrefab(int id, float[] uv, int state, int modelCount, int[] models)
    {
        try
        {
            // Here uv is a flat float array rather than Vector2 pairs. modelCount travels
            // separately because models reaches native code as a bare pointer with no length.
            Native.AddPrefab(id, uv, state, modelCount, models);
        }
        catch (Exception)
        {
            throw;
        }
    }

    public int GetVertexCount(IntPtr data, int index)
    {
        try
        {
            // data and index together pick one mesh inside a native buffer. The same pair is given
            // to PeekMesh and GetMeshBounds.
            return Native.GetVertexCount(data, index);
        }
        catch (Exception)
        {
            throw;
        }
    }
    public void GetMeshBounds(IntPtr data, int index, ref UnityEngine.Vector3 min, ref UnityEngine.Vector3 max)
    {
        // min and max are passed by reference, so native code writes the bounds straight into the
        // caller's vectors. This call has no try/catch, but errors still propagate the same way
        // because the other wrappers only rethrow.
        Native.GetMeshBounds(data, index, ref min, ref max);
    }


    public int PeekMesh(IntPtr data, int index, MeshPtr ptr)
    {
        try
        {
            return Native.PeekMesh(data, index, ptr);
        }
        catch (Exception)
        {
            throw;
        }
    }


    public void SetCenterChunk(int x, int y)
    {
        try
        {
            // Takes chunk coordinates like SaveChunk. Nothing here converts from world positions.
            Native.SetCenterChunk(x, y);
        }
        catch (Exception)
        {
            throw;
        }
    }

    public int GetLibVersion()
    {
        try
        {
            return Native.GetLibVersion();
        }
        catch (Exception)
        {
            throw;
        }
    }

    public void CalcLight(int x, int y)
    {
        try
        {
            Native.CalcLight(x, y);
        }
        catch (Exception)
        {
            throw;
        }
    }

    public void SetGenerator(DllLoader.Generator g)
    {
        // The delegate is turned into a native function pointer for this call. If native code
        // keeps that pointer, the caller must hold a reference to g for as long as it may be
        // invoked, or the garbage collector can reclaim the delegate.
        Native.SetGenerator(g);
    }

    public IntPtr GetChunk(int x, int y, int z)
    {
        // The returned IntPtr is passed through unchecked. It is the same kind of handle that
        // GetChunkActive, SetChunkActive and RemoveChunk take.
        return Native.GetChunk(x, y, z);
    }

    public IntPtr AddChunk(int x, int y)
    {
        try
        {
            // Returns the new chunk's native handle, the pointer later given to RemoveChunk or the
            // active-state calls.
            return Native.AddChunk(x, y);
        }
        catch (Exception)
        {
            throw;
        }

    }

    public void RemoveChunk(IntPtr chunk)
    {
        try
        {
            Native.RemoveChunk(chunk);
        }
        catch (Exception)
        {
            throw;
        }

    }

    public int GetChunkActive(IntPtr chunk)
    {
        // Active state is an int in both directions rather than a bool, so no bool marshalling
        // conversion applies.
        return Native.GetChunkActive(chunk);
    }

    public void SetChunkActive(IntPtr chunk, int active)
    {

        Native.SetChunkActive(chunk, active);
    }

    public void GenerateCustomMesh(byte[] blocks, int sizeX, int sizeY, int sizeZ, DllLoader.GraphicReceiver receiver)
    {
        try
        {
            // The sizes travel separately because blocks arrives as a bare pointer. Nothing here
            // checks blocks.Length against sizeX*sizeY*sizeZ; for sizes 16, 16 and 16 that product
            // is 4096. receiver is marshalled to a function pointer under the same lifetime rule
            // as SetGenerator.
            Native.GenerateCustomMesh(blocks, sizeX, sizeY, sizeZ, receiver);
        }
        catch (Exception)
        {
            throw;
        }

    }

    public int GetHeapSize()
    {
        try
        {
            return Native.GetHeapSize();
        }
        catch (Exception)
        {
            throw;
        }
    }

    public void AddAtlas(int atlasId, int sum, UnityEngine.Vector2[] uv, UnityEngine.Vector2[] size)
    {
        try
        {
            // uv and size reach native code as bare pointers with no length. Nothing here checks
            // that sum matches their lengths.
            Native.AddAtlas(atlasId, sum, uv, size);
        }
        catch (Exception)
        {
            throw;
        }
    }


    public void WaitLoadingFinish()
    {
        try
        {
            // Any waiting happens inside the native call, on the calling thread.
            Native.WaitLoadingFinish();
        }
        catch (Exception)
        {
            throw;
        }
    }

    public void SetListener(DllLoader.VoxelListener.BlockDelegate b, DllLoader.VoxelListener.WorldDelegate w, DllLoader.VoxelListener.ChunkDelegate c)
    {
        // All three delegates become native function pointers. Each one must stay referenced by
        // the caller while native code can still invoke it.
        Native.SetListener(b, w, c);
    }

    public IntPtr GetGeneratorCurve(int i)
    {
        // Returns a native curve handle for index i, which AddCurveKey then extends one key at a
        // time with time, value, in tangent and out tangent.
        return Native.GetGeneratorCurve(i);
    }

    public void AddCurveKey(IntPtr curve, float keysTime, float keysValue, float keysInTangent, float keysOutTangent)
    {
        Native.AddCurveKey(curve, keysTime, keysValue, keysInTangent, keysOutTangent);
    }

    public void SetGeneratorNoise(int i, float value)
    {
        Native.SetGeneratorNoise(i, value);
    }

    /// <summary>
    /// Holds the raw P/Invoke declarations. Every entry names library "mc" and an explicit
    /// EntryPoint, so a managed name can differ from its export, as LibStart does. No
    /// CallingConvention is given, so the platform default applies.
    /// </summary>
    private static class Native
    {
        [DllImport("mc", EntryPoint = "SetConfig")]
        public static extern void SetConfig(WorldConfig config);

        [DllImport("mc", EntryPoint = "Init")]
        public static extern void Init();

        [DllImport("mc", EntryPoint = "AddFunction")]
        public static extern void AddFunction(Int32 tag, IntPtr funcPtr);

        [DllImport("mc", EntryPoint = "Start")]
        public static extern void LibStart();

        [DllImport("mc", EntryPoint = "SaveChunk")]
        public static extern void SaveChunk(int x, int y);

        [DllImport("mc", EntryPoint = "CallBlockListener")]
        public static extern void CallBlockListener(BlockEventArgs.BlockEvent type, int x, int y, int z);

        [DllImport("mc", EntryPoint = "SetBlockListener")]
        public static extern void SetBlockListener(IntPtr listener);

        [DllImport("mc", EntryPoint = "Tick")]
        public static extern void Tick();

        [DllImport("mc", EntryPoint = "EveryTick")]
        public static extern void EveryTick();

        [DllImport("mc", EntryPoint = "LateUpdate")]
        public static extern void LateUpdate();

        [DllImport("mc", EntryPoint = "FixedUpdate")]
        public static extern void FixedUpdate();

        [DllImport("mc", EntryPoint = "Exit")]
        public static extern void Exit();

        [DllImport("mc", EntryPoint = "ExitApp")]
        public static extern void ExitApp();

        [DllImport("mc", EntryPoint = "DebugTool")]
        public static extern void DebugTool(IntPtr log, IntPtr exp);

        [DllImport("mc", EntryPoint = "AddPrefab")]
        public static extern void AddPrefab(int id, Vector2[] uv, BlockPrefab.Draw draw);

        [DllImport("mc", EntryPoint = "AddPrefab")]
        public static extern void AddPrefab(int id, float[] uv, int state, int modelCount, int[] models);

        [DllImport("mc", EntryPoint = "RegisterGraphic")]
        public static extern void RegisterGraphic([MarshalAs(UnmanagedType.FunctionPtr)] DllLoader.GraphicReceiver receiver);

        [DllImport("mc", EntryPoint = "PeekMesh")]
        public static extern int PeekMesh(IntPtr data, int index, MeshPtr ptr);

        [DllImport("mc", EntryPoint = "SetCenterChunk")]
        public static extern void SetCenterChunk(int x, int y);

        [DllImport("mc", EntryPoint = "GetLibVersion")]
        public static extern int GetLibVersion();

        [DllImport("mc", EntryPoint = "CalcLight")]
        public static extern void CalcLight(int x, int y);

        [DllImport("mc", EntryPoint = "AddChunk")]
        public static extern IntPtr AddChunk(int x, int y);

        [DllImport("mc", EntryPoint = "RemoveChunk")]
        public static extern void RemoveChunk(IntPtr chunk);

        [DllImport("mc", EntryPoint = "GenerateCustomMesh")]
        public static extern void GenerateCustomMesh(Byte[] blocks, int sizeX, int sizeY, int sizeZ, DllLoader.GraphicReceiver receiver);

        [DllImport("mc", EntryPoint = "AddAtlas")]
        public static extern void AddAtlas(int atlasId, int sum, Vector2[] uv, Vector2[] size);
        /// <summary>
        /// The attribute still applies to GetVertexCount despite the blank line, because attributes
        /// attach to the next declaration.
        /// </summary>
        [DllImport("mc", EntryPoint = "GetVertexCount")]

        public static extern int GetVertexCount(IntPtr data, int index);

        [DllImport("mc", EntryPoint = "WaitLoadingFinish")]
        public static extern void WaitLoadingFinish();

        [DllImport("mc", EntryPoint = "SetBlockAt")]
        public static extern void SetBlockAt(IntPtr chunk, int x, int y, int z, int block);

        [DllImport("mc", EntryPoint = "GetStateAt")]
        public static extern int GetStateAt(IntPtr chunk, int x, int y, int z);

        [DllImport("mc", EntryPoint = "SetStateAt")]
        public static extern void SetStateAt(IntPtr chunk, int x, int y, int z, int state);

        [DllImport("mc", EntryPoint = "GetHeapSize")]
        public static extern int GetHeapSize();

        [DllImport("mc", EntryPoint = "SetGenerator")]
        public static extern void SetGenerator(DllLoader.Generator generator);

        [DllImport("mc", EntryPoint = "GetChunk")]
        public static extern IntPtr GetChunk(int x, int y, int z);

        [DllImport("mc", EntryPoint = "GetChunkActive")]
        public static extern int GetChunkActive(IntPtr chunk);

        [DllImport("mc", EntryPoint = "SetChunkActive")]
        public static extern void SetChunkActive(IntPtr chunk, int active);

        [DllImport("mc", EntryPoint = "SetListener")]
        public static extern void SetListener(DllLoader.VoxelListener.BlockDelegate b, DllLoader.VoxelListener.WorldDelegate w, DllLoader.VoxelListener.ChunkDelegate c);

        [DllImport("mc", EntryPoint = "UpdateArea")]
        public static extern void UpdateArea(int x, int y, int range);

        [DllImport("mc", EntryPoint = "GetGeneratorCurve")]
        public static extern IntPtr GetGeneratorCurve(int i);

        [DllImport("mc", EntryPoint = "AddCurveKey")]
        public static extern void AddCurveKey(IntPtr curve, float time, float value, float inT, float outT);

        [DllImport("mc", EntryPoint = "SetGeneratorNoise")]
        public static extern void SetGeneratorNoise(int i, float value);


        [DllImport("mc", EntryPoint = "GetMeshBounds")]
        public static extern void GetMeshBounds(IntPtr data, int index, ref Vector3 min, ref Vector3 max);
    }
}
