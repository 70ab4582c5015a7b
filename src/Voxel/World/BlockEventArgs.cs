using System;
using Voxel.Math;

namespace Voxel.World
{
    /// <summary>
    /// A block event as the native library reports it through its block listener.
    /// </summary>
    public class BlockEventArgs : EventArgs
    {
        /// <summary>
        /// The native listener codes.
        /// </summary>
        public enum BlockEvent
        {
            Added = 0,
            Removed = 1,
        }

        public readonly BlockEvent Event;
        public readonly Vector3i Position;

        public BlockEventArgs(BlockEvent e, Vector3i position)
        {
            Event = e;
            Position = position;
        }
    }
}
