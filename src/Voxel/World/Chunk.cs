using System;
using System.Runtime.InteropServices;
using Voxel.Math;

namespace Voxel.World
{
    /// <summary>
    /// A handle to one native chunk. Coordinates are local: (x - origin.x, y, z - origin.y).
    /// A Zero handle (or one released when its chunk was removed) reads as empty and ignores writes.
    /// </summary>
    public class Chunk
    {
        [DllImport("mc", EntryPoint = "GetBlockAt")]
        private static extern int GetBlockAt(IntPtr chunk, int x, int y, int z);

        [DllImport("mc", EntryPoint = "SetBlockAt")]
        private static extern void SetBlockAt(IntPtr chunk, int x, int y, int z, int block);

        [DllImport("mc", EntryPoint = "GetStateAt")]
        private static extern int GetStateAt(IntPtr chunk, int x, int y, int z);

        [DllImport("mc", EntryPoint = "SetStateAt")]
        private static extern void SetStateAt(IntPtr chunk, int x, int y, int z, int state);

        [DllImport("mc", EntryPoint = "GetChunkReady")]
        private static extern int GetChunkReady(IntPtr chunk);

        [DllImport("mc", EntryPoint = "GetChunkPosition")]
        private static extern void GetChunkPosition(IntPtr chunk, ref Vector2i position);

        private IntPtr _ptr;
        private Vector2i _position;
        private bool _hasPosition;

        public Chunk(IntPtr ptr)
        {
            _ptr = ptr;
        }

        public IntPtr Ptr
        {
            get { return _ptr; }
        }

        public bool None
        {
            get { return _ptr == IntPtr.Zero; }
        }

        public bool Ready
        {
            get { return !None && GetChunkReady(_ptr) != 0; }
        }

        /// <summary>
        /// The origin: x is the world x, y the world z. Read once and kept, so it outlives Release.
        /// </summary>
        public Vector2i Position
        {
            get
            {
                if (!_hasPosition && !None)
                {
                    GetChunkPosition(_ptr, ref _position);
                    _hasPosition = true;
                }
                return _position;
            }
        }

        /// <summary>
        /// Drops the handle once the native chunk is freed; the position stays readable.
        /// </summary>
        public void Release()
        {
            if (!None && !_hasPosition)
            {
                GetChunkPosition(_ptr, ref _position);
                _hasPosition = true;
            }
            _ptr = IntPtr.Zero;
        }

        public byte GetBlock(int x, int y, int z)
        {
            return None ? (byte)0 : (byte)GetBlockAt(_ptr, x, y, z);
        }

        public void SetBlock(int x, int y, int z, byte block)
        {
            if (!None) SetBlockAt(_ptr, x, y, z, block);
        }

        public BlockState GetState(int x, int y, int z)
        {
            return None ? BlockState.Nothing : (BlockState)GetStateAt(_ptr, x, y, z);
        }

        public void SetState(int x, int y, int z, BlockState state)
        {
            if (!None) SetStateAt(_ptr, x, y, z, (int)state);
        }
    }
}
