/*
 * Walks a ray through the unit voxel grid one cell at a time, passing each visited cell and the
 * face it entered through to a callback. The walk stops when the callback returns true or when the
 * next cell boundary lies beyond radius.
 */
using System;
using UnityEngine;

namespace Voxel.Math
{
    public class VoxelRaycast
    {
        /// <summary>
        /// The callback receives the cell and the entry normal. The normal is zero for the starting
        /// cell and afterwards is the unit axis vector opposite the last step. radius is a distance
        /// along the ray in world units.
        /// </summary>
        public static void Raycast(Ray ray, float radius, Func<Vector3i, Vector3i, bool> callback)
        {
            Vector3 origin = ray.origin;
            Vector3 direction = ray.direction;
            int x = Mathf.FloorToInt(origin.x);
            int y = Mathf.FloorToInt(origin.y);
            int z = Mathf.FloorToInt(origin.z);

            float dx = direction.x;
            // A zero component becomes a tiny positive value, so the divisions below never divide
            // by zero; that axis then needs an enormous t to cross a boundary.
            if (dx == 0) dx = 0.0001f;
            float dy = direction.y;
            if (dy == 0) dy = 0.0001f;
            float dz = direction.z;
            if (dz == 0) dz = 0.0001f;

            int stepX = System.Math.Sign(dx);
            int stepY = System.Math.Sign(dy);
            int stepZ = System.Math.Sign(dz);

            // tMax is the ray parameter t at which the ray first crosses a cell boundary on that
            // axis; tDelta is the t needed to cross one whole cell.
            float tMaxX = Intbound(origin[0], dx);
            float tMaxY = Intbound(origin[1], dy);
            float tMaxZ = Intbound(origin[2], dz);

            float tDeltaX = stepX / dx;
            float tDeltaY = stepY / dy;
            float tDeltaZ = stepZ / dz;

            Vector3i normal = new Vector3i();
            // t is measured in multiples of the direction vector, so dividing by its length turns
            // distance into t. Example: direction (2,0,0) with radius 10 gives a limit of t = 5,
            // which covers 10 units.
            radius /= Mathf.Sqrt(dx * dx + dy * dy + dz * dz);
            while (true)
            {
                if (callback(new Vector3i(x, y, z), normal)) break;
                // Steps along the axis with the smallest tMax. On a tie between X and Y the Y/Z
                // branch is chosen, and a tie with Z steps Z.
                if (tMaxX < tMaxY)
                {
                    if (tMaxX < tMaxZ)
                    {
                        if (tMaxX > radius) break;
                        x += stepX;
                        tMaxX += tDeltaX;
                        normal.x = -stepX;
                        normal.y = 0;
                        normal.z = 0;
                    }
                    else
                    {
                        if (tMaxZ > radius) break;
                        z += stepZ;
                        tMaxZ += tDeltaZ;
                        normal.x = 0;
                        normal.y = 0;
                        normal.z = -stepZ;
                    }
                }
                else
                {
                    if (tMaxY < tMaxZ)
                    {
                        if (tMaxY > radius) break;
                        y += stepY;
                        tMaxY += tDeltaY;
                        normal.x = 0;
                        normal.y = -stepY;
                        normal.z = 0;
                    }
                    else
                    {
                        if (tMaxZ > radius) break;
                        z += stepZ;
                        tMaxZ += tDeltaZ;
                        normal.x = 0;
                        normal.y = 0;
                        normal.z = -stepZ;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the t needed to reach the next integer boundary from s at rate ds. Example: s =
        /// 2.3 with ds = 0.5 gives (3 - 2.3) / 0.5 = 1.4, and with ds = -0.5 gives 0.3 / 0.5 = 0.6.
        /// An integer s moving negatively is already on its boundary, so the result is 0.
        /// </summary>
        private static float Intbound(float s, float ds)
        {
            bool sIsIntegerValued = Mathf.Round(s) == s;

            if (ds < 0 && sIsIntegerValued)
                return 0;
            return (ds > 0 ? Mathf.Floor(s) + 1 - s : s - Mathf.Floor(s)) / Mathf.Abs(ds);
        }
    }
}
