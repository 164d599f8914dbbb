using System;
using Microsoft.Xna.Framework;

namespace Prilerel.World
{
    /// <summary>
    /// Cellular (Worley) noise: one feature point per unit cell, placed by hashing the cell and the
    /// seed, so the result depends only on the input. F1 and F2 are the distances to the nearest
    /// and second nearest feature point.
    /// </summary>
    public static class CellNoise
    {
        /// <summary>
        /// One step of a linear congruential generator (Numerical Recipes constants).
        /// </summary>
        public static uint lcgRandom(uint state)
        {
            return state * 1664525u + 1013904223u;
        }

        static uint Hash(int cx, int cy, int seed)
        {
            uint h = (uint)(cx * 702395077) ^ (uint)(cy * 915488749) ^ (uint)(seed * 2165258881u);
            h = lcgRandom(h);
            h ^= h >> 16;
            return lcgRandom(h);
        }

        /// <summary>
        /// Finds F1 and F2 around (x, y) and the feature point of the nearest cell.
        /// </summary>
        static void Search(float x, float y, int seed, out float f1, out float f2, out Vector2 nearest, out uint nearestHash)
        {
            int cx = (int)Math.Floor(x), cy = (int)Math.Floor(y);
            f1 = f2 = float.MaxValue;
            nearest = Vector2.Zero;
            nearestHash = 0;
            for (int j = -1; j <= 1; j++)
                for (int i = -1; i <= 1; i++)
                {
                    uint h = Hash(cx + i, cy + j, seed);
                    float px = cx + i + (h & 0xFFFF) / 65536f;
                    float py = cy + j + (h >> 16) / 65536f;
                    float d = (float)Math.Sqrt((px - x) * (px - x) + (py - y) * (py - y));
                    if (d < f1)
                    {
                        f2 = f1;
                        f1 = d;
                        nearest = new Vector2(px, py);
                        nearestHash = h;
                    }
                    else if (d < f2)
                        f2 = d;
                }
        }

        /// <summary>
        /// X is F1 (mode 0), F2 (mode 1) or F2 - F1 (mode 2); Y, Z hold F1 and F2, W the nearest
        /// cell's hash scaled to 0..1. distScratch receives the value returned in X.
        /// </summary>
        public static Vector4 CellNoise2DFunc(Vector2 p, int seed, ref float[] distScratch, int mode)
        {
            float f1, f2;
            Vector2 nearest;
            uint h;
            Search(p.X, p.Y, seed, out f1, out f2, out nearest, out h);
            float value = mode == 0 ? f1 : mode == 1 ? f2 : f2 - f1;
            distScratch[0] = value;
            return new Vector4(value, f1, f2, h / (float)uint.MaxValue);
        }

        /// <summary>
        /// A crater field: X is 0 at a feature point, rising to 1 at the cell border (F1 / F2).
        /// Mode 1 squares it for steeper walls, mode 2 takes its square root for a wider floor.
        /// </summary>
        public static Vector4 CellNoise2DFuncCrater(Vector2 p, int seed, ref float[] distScratch, int mode)
        {
            float f1, f2;
            Vector2 nearest;
            uint h;
            Search(p.X, p.Y, seed, out f1, out f2, out nearest, out h);
            float crater = f2 > 0 ? f1 / f2 : 0;
            if (mode == 1)
                crater *= crater;
            else if (mode == 2)
                crater = (float)Math.Sqrt(crater);
            distScratch[0] = crater;
            return new Vector4(crater, f1, f2, h / (float)uint.MaxValue);
        }

        /// <summary>
        /// Cave tunnels: 2 * F1 / F2, which is 2 on the borders between cells and falls towards 0
        /// at the feature points, so values of 1.5 and above trace a network of ridges.
        /// </summary>
        public static float CellNoise2DFuncCaveFast2(float x, float y, int seed)
        {
            float f1, f2;
            Vector2 nearest;
            uint h;
            Search(x, y, seed, out f1, out f2, out nearest, out h);
            return f2 > 0 ? 2f * f1 / f2 : 0;
        }

        /// <summary>
        /// Crater profile 0..1: F1 / F2, 0 at a crater centre and 1 on its rim.
        /// </summary>
        public static float CellNoise2DFuncCraterFast2(float x, float y, int seed)
        {
            float f1, f2;
            Vector2 nearest;
            uint h;
            Search(x, y, seed, out f1, out f2, out nearest, out h);
            return f2 > 0 ? f1 / f2 : 0;
        }

        /// <summary>
        /// Returns F1 and writes the feature point of the nearest cell to cellCentre; every point of
        /// one cell gives the same centre, which makes it a key for the cell.
        /// </summary>
        public static float CellNoise2DFuncSelectBiome(float x, float y, int seed, ref Vector2 cellCentre)
        {
            float f1, f2;
            uint h;
            Search(x, y, seed, out f1, out f2, out cellCentre, out h);
            return f1;
        }
    }
}
