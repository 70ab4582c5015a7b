/*
 * A 3D integer cell with arithmetic, equality, hashing and conversions to and from Vector3, plus a
 * box loop that visits every cell in a range.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Voxel.Math
{
    /// <summary>
    /// A world cell. Passed to native code as three ints.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct Vector3i
    {
        public int x;
        public int y;
        public int z;

        public static readonly Vector3i Zero = new Vector3i(0, 0, 0);
        public static readonly Vector3i One = new Vector3i(1, 1, 1);
        public static readonly Vector3i Up = new Vector3i(0, 1, 0);
        public static readonly Vector3i Down = new Vector3i(0, -1, 0);

        public Vector3i(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3i operator +(Vector3i a, Vector3i b) { return new Vector3i(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3i operator -(Vector3i a, Vector3i b) { return new Vector3i(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3i operator -(Vector3i a) { return new Vector3i(-a.x, -a.y, -a.z); }
        public static bool operator ==(Vector3i a, Vector3i b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Vector3i a, Vector3i b) { return !(a == b); }

        /// <summary>
        /// Implicit only in this direction; going back needs the explicit cast below, which floors.
        /// </summary>
        public static implicit operator Vector3(Vector3i v) { return new Vector3(v.x, v.y, v.z); }

        /// <summary>
        /// Floors each component: the cell that holds the point.
        /// </summary>
        public static explicit operator Vector3i(Vector3 v)
        {
            // Flooring rather than truncating keeps negative points in the right cell: (-0.5, 1.2,
            // 3.9) becomes (-1, 1, 3).
            return new Vector3i(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y), Mathf.FloorToInt(v.z));
        }

        /// <summary>
        /// Visits every cell from <paramref name="from"/> (inclusive) to <paramref name="to"/> (exclusive).
        /// </summary>
        public static void CubeLoop(Vector3i from, Vector3i to, Action<Vector3i> action)
        {
            // z varies fastest, then y, then x; an axis whose to is at or below its from makes the
            // loop visit nothing. From (0,0,0) to (1,2,2) the order is (0,0,0), (0,0,1), (0,1,0),
            // (0,1,1).
            for (int x = from.x; x < to.x; x++)
                for (int y = from.y; y < to.y; y++)
                    for (int z = from.z; z < to.z; z++)
                        action(new Vector3i(x, y, z));
        }

        public override bool Equals(object obj) { return obj is Vector3i && this == (Vector3i)obj; }

        public override int GetHashCode()
        {
            // Each component is scaled by its own prime and xored, wrapping unchecked, so equal
            // cells hash alike.
            unchecked { return (x * 73856093) ^ (y * 19349663) ^ (z * 83492791); }
        }

        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }
}
