using System;
using System.Collections.Generic;
using UnityEngine;
using Voxel.Math;
using Voxel.World;

/// <summary>
/// Mirrors the native library's loaded chunks in the scene: for each chunk the library adds it
/// makes a Chunk object from ChunkPrefab (and a cloud), and for each one it removes it destroys
/// them. Index maps a chunk origin (x = world x, y = world z) to its Chunk.
/// </summary>
public class ChunkManager : MonoBehaviour
{
    public GameObject ChunkPrefab;
    public CloudManager Clouds;
    public UnityWorld World;

    public IDictionary<Vector2i, WeakReference> Index = new Dictionary<Vector2i, WeakReference>();

    public event Action<BlockEventArgs> BlockChanged;

    private readonly Dictionary<Vector2i, Chunk> _chunks = new Dictionary<Vector2i, Chunk>();
    // Static, so the library's pointers stay valid until another manager replaces them.
    private static ChunkManager _owner;
    private static DllLoader.VoxelListener.BlockDelegate _blockListener;
    private static DllLoader.VoxelListener.WorldDelegate _worldListener;
    private static DllLoader.VoxelListener.ChunkDelegate _chunkListener;

    /// <summary>
    /// Registers the listeners with the library; runs after Dll.Start and before the world starts.
    /// </summary>
    public void Init()
    {
        Clouds.Init();
        _owner = this;
        _blockListener = OnBlock;
        _worldListener = OnWorld;
        _chunkListener = OnChunk;
        Dll.Instance.SetListener(_blockListener, _worldListener, _chunkListener);
    }

    private void OnChunk(int e, IntPtr ptr)
    {
        if (e == 0) Added(new Voxel.World.Chunk(ptr));
        else if (e == 1) Removed(new Voxel.World.Chunk(ptr).Position);
    }

    private void OnBlock(int e, int x, int y, int z)
    {
        if (BlockChanged != null) BlockChanged(new BlockEventArgs((BlockEventArgs.BlockEvent)e, new Vector3i(x, y, z)));
    }

    /// <summary>
    /// 1 = the world is exiting: its chunks are freed without remove events.
    /// </summary>
    private void OnWorld(int e)
    {
        if (e != 1) return;
        foreach (var pos in new List<Vector2i>(_chunks.Keys)) Removed(pos);
    }

    private void Added(Voxel.World.Chunk data)
    {
        Vector2i pos = data.Position;
        if (_chunks.ContainsKey(pos)) Removed(pos);
        Chunk chunk = NewChunk();
        chunk.name = string.Format("Chunk {0},{1}", pos.x, pos.y);
        chunk.transform.parent = transform;
        chunk.transform.position = new Vector3(pos.x, 0, pos.y);
        chunk.World = World;
        chunk.Data = data;
        chunk.Active = true;
        chunk.State = Chunk.ChunkState.Ready;
        _chunks[pos] = chunk;
        Index[pos] = new WeakReference(chunk);
        chunk.gameObject.SetActive(true);
        Clouds.CreateCloud(data);
    }

    private void Removed(Vector2i pos)
    {
        Chunk chunk;
        if (!_chunks.TryGetValue(pos, out chunk)) return;
        _chunks.Remove(pos);
        Index.Remove(pos);
        Clouds.RemoveCloud(chunk.Data);
        chunk.State = Chunk.ChunkState.Died;
        chunk.Active = false;
        chunk.Save();
        chunk.Data.Release();
        Destroy(chunk.gameObject);
    }

    private Chunk NewChunk()
    {
        return ((GameObject)Instantiate(ChunkPrefab)).GetComponent<Chunk>();
    }

    private void OnDestroy()
    {
        foreach (var chunk in _chunks.Values) chunk.Data.Release();
        _chunks.Clear();
        Index.Clear();
        if (_owner == this && Dll.Instance != null)
        {
            Dll.Instance.SetListener(null, null, null);
            _owner = null;
        }
    }
}
