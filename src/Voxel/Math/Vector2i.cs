/*
 * An integer 2D value type with arithmetic, equality, hashing, a float conversion and a rectangle
 * loop. Its sequential layout lets Chunk read a native chunk position into it by ref.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Voxel.Math
{
    /// <summary>
    /// A pair of ints; as a chunk position, x is the world x and y the world z of its origin.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct Vector2i
    {
        public int x;
        public int y;

        public static readonly Vector2i One = new Vector2i(1, 1);

        public Vector2i(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2i operator +(Vector2i a, Vector2i b) { return new Vector2i(a.x + b.x, a.y + b.y); }
        public static Vector2i operator -(Vector2i a, Vector2i b) { return new Vector2i(a.x - b.x, a.y - b.y); }
        /// <summary>
        /// Integer division truncates toward zero: (-3, 5) / 2 is (-1, 2), not (-2, 2).
        /// </summary>
        public static Vector2i operator /(Vector2i a, int d) { return new Vector2i(a.x / d, a.y / d); }
        public static bool operator ==(Vector2i a, Vector2i b) { return a.x == b.x && a.y == b.y; }
        public static bool operator !=(Vector2i a, Vector2i b) { return !(a == b); }

        public static implicit operator Vector2(Vector2i v) { return new Vector2(v.x, v.y); }

        public static float Distance(Vector2i a, Vector2i b)
        {
            float dx = a.x - b.x, dy = a.y - b.y;
            return Mathf.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Visits every pair from <paramref name="from"/> (inclusive) to <paramref name="to"/> (exclusive).
        /// </summary>
        public static void RectLoop(Vector2i from, Vector2i to, Action<Vector2i> action)
        {
            // x is the outer loop: from (0, 0) to (2, 2) visits (0,0), (0,1), (1,0), (1,1);
            // nothing runs when to is not above from on either axis.
            for (int x = from.x; x < to.x; x++)
                for (int y = from.y; y < to.y; y++)
                    action(new Vector2i(x, y));
        }

        public override bool Equals(object obj) { return obj is Vector2i && this == (Vector2i)obj; }

        public override int GetHashCode()
        {
            // Unchecked so the prime products may wrap instead of throwing; equal values always
            // hash alike.
            unchecked { return (x * 73856093) ^ (y * 19349663); }
        }

        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }
}
