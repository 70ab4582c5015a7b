// Stand-in for Unity's Random (the Unity engine is not here): real arithmetic.
using System;

namespace UnityEngine
{
    public sealed class Random
    {
        static uint s_X, s_Y, s_Z, s_W;
        static int s_Seed;
        static readonly object s_Lock = new object();

        static Random() { seed = Environment.TickCount; }

        public static int seed
        {
            get { return s_Seed; }
            set { lock (s_Lock) { s_Seed = value; s_X = (uint)value; s_Y = s_X * 1812433253u + 1u; s_Z = s_Y * 1812433253u + 1u; s_W = s_Z * 1812433253u + 1u; } }
        }

        // Xorshift128, as Unity.
        static uint NextUInt()
        {
            lock (s_Lock)
            {
                uint t = s_X ^ (s_X << 11);
                s_X = s_Y; s_Y = s_Z; s_Z = s_W;
                return s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
            }
        }
        // Uniform in [0, 1] inclusive.
        static float NextFloat() { return (NextUInt() & 0x007FFFFFu) * (1f / 8388607f); }

        public static float value { get { return NextFloat(); } }
        public static float Range(float min, float max) { float t = NextFloat(); return t * min + (1f - t) * max; }
        public static int Range(int min, int max)
        {
            if (min < max) return (int)(min + (long)(NextUInt() % (uint)((long)max - min)));
            if (min > max) return (int)(min - (long)(NextUInt() % (uint)((long)min - max)));
            return min;
        }

        public static Vector2 insideUnitCircle
        {
            get { float ang = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(NextFloat()); return new Vector2(r * Mathf.Cos(ang), r * Mathf.Sin(ang)); }
        }
    }
}
