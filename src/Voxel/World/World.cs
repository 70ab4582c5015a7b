/*
 * Exposes the native world to managed code through three indexers that share one lookup. Block and
 * State pass a world cell through Locate, which turns away rows outside the chunk height and
 * chunks flagged None, then use Local to turn x and z into cells inside the chunk. Chunk hands
 * back the chunk itself. Lifecycle calls forward to Dll.Instance only between Start and Exit,
 * since the _started flag gates Update, LateUpdate, FixedUpdate and Exit. Update calls EveryTick
 * every frame and Tick at most once per second of Time.time.
 */
using System;
using UnityEngine;
using Voxel.Math;

namespace Voxel.World
{
    /// <summary>
    /// The managed face of the native world: block and state access by world cell, and the
    /// library's lifecycle. The constructor and Init make no native calls (Init runs before
    /// Dll.Start); cells of chunks not loaded read as empty and take no writes.
    /// </summary>
    public class World
    {
        public readonly BlockIndex Block;
        public readonly StateIndex State;
        public readonly ChunkIndex Chunk;

        public int Threads { get; private set; }

        private bool _started;
        /// <summary>
        /// Holds the Time.time of the last Tick. Start sets it, so the first Tick comes about a
        /// second after Start rather than on the first Update.
        /// </summary>
        private float _lastTick;

        public World()
        {
            Block = new BlockIndex(this);
            State = new StateIndex(this);
            Chunk = new ChunkIndex(this);
        }

        public void Init(int threads)
        {
            Threads = threads;
        }

        public void Start()
        {
            Dll.Instance.Init();
            Dll.Instance.LibStart();
            _started = true;
            _lastTick = Time.time;
        }

        public void Update()
        {
            if (!_started) return;
            Dll.Instance.EveryTick();
            // The clock restarts at the frame that ticks, not at the due time. With _lastTick at
            // 10.0, a frame at 11.02 ticks and the next Tick is due at 12.02, so late frames push
            // every later tick back.
            if (Time.time - _lastTick >= 1f)
            {
                _lastTick = Time.time;
                Dll.Instance.Tick();
            }
        }

        public void LateUpdate()
        {
            if (_started) Dll.Instance.LateUpdate();
        }

        public void FixedUpdate()
        {
            if (_started) Dll.Instance.FixedUpdate();
        }

        public void Exit()
        {
            if (!_started) return;
            _started = false;
            Dll.Instance.Exit();
        }

        /// <summary>
        /// The chunk holding world cell (x, z); None when it is not loaded.
        /// </summary>
        public Chunk GetChunk(int x, int y, int z)
        {
            // With no Dll instance the chunk wraps IntPtr.Zero instead of throwing. Only Locate
            // checks None, so the Chunk indexers hand this chunk back unchecked.
            return new Chunk(Dll.Instance == null ? IntPtr.Zero : Dll.Instance.GetChunk(x, y, z));
        }

        private static int Local(int v, int size)
        {
            // Wraps a world coordinate into 0..size-1, negatives included, because C# % keeps the
            // dividend's sign. With size 16, -1 % 16 is -1, adding 16 gives 15, and % 16 keeps 15;
            // 33 gives 1.
            return (v % size + size) % size;
        }

        private Chunk Locate(int x, int y, int z)
        {
            // y is checked here and then passed on unchanged as the chunk's own y, so a chunk
            // spans the whole height; rows outside it make no native call.
            if (y < 0 || y >= Config.ChunkY) return null;
            var chunk = GetChunk(x, y, z);
            return chunk.None ? null : chunk;
        }

        public class BlockIndex
        {
            private readonly World _world;

            internal BlockIndex(World world)
            {
                _world = world;
            }

            public int this[Vector3i pos]
            {
                get { return this[pos.x, pos.y, pos.z]; }
                set { this[pos.x, pos.y, pos.z] = value; }
            }

            public int this[int x, int y, int z]
            {
                get
                {
                    var c = _world.Locate(x, y, z);
                    return c == null ? 0 : c.GetBlock(Local(x, Config.ChunkX), y, Local(z, Config.ChunkZ));
                }
                set
                {
                    var c = _world.Locate(x, y, z);
                    // The value is cast to byte, which keeps its low 8 bits: 257 is stored as 1.
                    if (c != null) c.SetBlock(Local(x, Config.ChunkX), y, Local(z, Config.ChunkZ), (byte)value);
                }
            }
        }

        public class StateIndex
        {
            private readonly World _world;

            internal StateIndex(World world)
            {
                _world = world;
            }

            public BlockState this[Vector3i pos]
            {
                get { return this[pos.x, pos.y, pos.z]; }
                set { this[pos.x, pos.y, pos.z] = value; }
            }

            public BlockState this[int x, int y, int z]
            {
                get
                {
                    var c = _world.Locate(x, y, z);
                    return c == null ? BlockState.Nothing : c.GetState(Local(x, Config.ChunkX), y, Local(z, Config.ChunkZ));
                }
                set
                {
                    var c = _world.Locate(x, y, z);
                    if (c != null) c.SetState(Local(x, Config.ChunkX), y, Local(z, Config.ChunkZ), value);
                }
            }
        }

        public class ChunkIndex
        {
            private readonly World _world;

            internal ChunkIndex(World world)
            {
                _world = world;
            }

            /// <summary>
            /// By chunk origin (x = world x, y = world z).
            /// </summary>
            public Chunk this[Vector2i origin]
            {
                // The origin's y is the world z, and world y is fixed at 0. Unlike Block and
                // State, this indexer and the next check neither None nor the height.
                get { return _world.GetChunk(origin.x, 0, origin.y); }
            }

            /// <summary>
            /// The chunk holding world cell (x, z).
            /// </summary>
            public Chunk this[int x, int y, int z]
            {
                get { return _world.GetChunk(x, y, z); }
            }
        }
    }
}
