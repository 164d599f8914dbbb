using Microsoft.Xna.Framework;

namespace Prilerel.World
{
    /// <summary>
    /// Simplex noise. The 2D form gives 0..1 (height maps, and offsets centred as 0.5 - n); the
    /// 3D form gives -1..1 (densities whose sign carves caves). The permutation is fixed, so the
    /// same input always gives the same output: terrain is regenerated from it, which makes it
    /// part of the save format.
    /// </summary>
    public static class PerlinSimplexNoise
    {
        static readonly int[][] _grad3 =
        {
            new[] { 1, 1, 0 }, new[] { -1, 1, 0 }, new[] { 1, -1, 0 }, new[] { -1, -1, 0 },
            new[] { 1, 0, 1 }, new[] { -1, 0, 1 }, new[] { 1, 0, -1 }, new[] { -1, 0, -1 },
            new[] { 0, 1, 1 }, new[] { 0, -1, 1 }, new[] { 0, 1, -1 }, new[] { 0, -1, -1 }
        };
        /// <summary>
        /// Doubled so that indexes like ii + 1 + _perm[...] (at most 255 + 1 + 255 = 511) need no
        /// wrap.
        /// </summary>
        static readonly int[] _perm = new int[512];

        static PerlinSimplexNoise()
        {
            // A fixed shuffle of 0..255 (a linear congruential sequence from a constant seed).
            int[] p = new int[256];
            for (int i = 0; i < 256; i++)
                p[i] = i;
            uint state = 0x9E3779B9;
            // Fisher-Yates from the top: j is drawn from 0..i. Changing the seed, the step or the
            // shift changes every generated world.
            for (int i = 255; i > 0; i--)
            {
                state = CellNoise.lcgRandom(state);
                int j = (int)((state >> 8) % (uint)(i + 1));
                int t = p[i]; p[i] = p[j]; p[j] = t;
            }
            for (int i = 0; i < 512; i++)
                _perm[i] = p[i & 255];
        }

        static int FastFloor(float x)
        {
            // The cast truncates toward zero, so negatives step down one: -0.5 gives -1, while
            // -2.0 stays -2.
            int xi = (int)x;
            return x < xi ? xi - 1 : xi;
        }

        public static float noise(float x, float y)
        {
            const float F2 = 0.36602540378f; // (sqrt(3) - 1) / 2
            const float G2 = 0.2113248654f;  // (3 - sqrt(3)) / 6
            // Skews to find the simplex cell, then unskews to get the offset from the cell's first
            // corner.
            float s = (x + y) * F2;
            int i = FastFloor(x + s);
            int j = FastFloor(y + s);
            float t = (i + j) * G2;
            float x0 = x - (i - t);
            float y0 = y - (j - t);
            // Picks the triangle of the cell: below the diagonal (x0 > y0) the middle corner steps
            // in x first.
            int i1 = x0 > y0 ? 1 : 0;
            int j1 = 1 - i1;
            float x1 = x0 - i1 + G2, y1 = y0 - j1 + G2;
            float x2 = x0 - 1f + 2f * G2, y2 = y0 - 1f + 2f * G2;
            int ii = i & 255, jj = j & 255;
            // % 12 picks one of the 12 gradients; in 2D only their x and y are used.
            float n = Corner2(_perm[ii + _perm[jj]] % 12, x0, y0)
                    + Corner2(_perm[ii + i1 + _perm[jj + j1]] % 12, x1, y1)
                    + Corner2(_perm[ii + 1 + _perm[jj + 1]] % 12, x2, y2);
            // 70 scales the sum to about -1..1, which is then mapped to 0..1 and clamped; n = 0
            // gives 0.5.
            return MathHelper.Clamp((70f * n + 1f) * 0.5f, 0f, 1f);
        }

        static float Corner2(int g, float x, float y)
        {
            // A corner adds nothing at squared distance 0.5 or more.
            float t = 0.5f - x * x - y * y;
            if (t < 0)
                return 0;
            t *= t;
            return t * t * (_grad3[g][0] * x + _grad3[g][1] * y);
        }

        public static float noise(float x, float y, float z)
        {
            const float F3 = 1f / 3f;
            const float G3 = 1f / 6f;
            float s = (x + y + z) * F3;
            int i = FastFloor(x + s), j = FastFloor(y + s), k = FastFloor(z + s);
            float t = (i + j + k) * G3;
            float x0 = x - (i - t), y0 = y - (j - t), z0 = z - (k - t);
            int i1, j1, k1, i2, j2, k2;
            // The ordering of x0, y0 and z0 picks the second and third corners of the tetrahedron.
            if (x0 >= y0)
            {
                if (y0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
                else if (x0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 0; k2 = 1; }
                else { i1 = 0; j1 = 0; k1 = 1; i2 = 1; j2 = 0; k2 = 1; }
            }
            else
            {
                if (y0 < z0) { i1 = 0; j1 = 0; k1 = 1; i2 = 0; j2 = 1; k2 = 1; }
                else if (x0 < z0) { i1 = 0; j1 = 1; k1 = 0; i2 = 0; j2 = 1; k2 = 1; }
                else { i1 = 0; j1 = 1; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
            }
            int ii = i & 255, jj = j & 255, kk = k & 255;
            float n = Corner3(_perm[ii + _perm[jj + _perm[kk]]] % 12, x0, y0, z0)
                    + Corner3(_perm[ii + i1 + _perm[jj + j1 + _perm[kk + k1]]] % 12, x0 - i1 + G3, y0 - j1 + G3, z0 - k1 + G3)
                    + Corner3(_perm[ii + i2 + _perm[jj + j2 + _perm[kk + k2]]] % 12, x0 - i2 + 2f * G3, y0 - j2 + 2f * G3, z0 - k2 + 2f * G3)
                    + Corner3(_perm[ii + 1 + _perm[jj + 1 + _perm[kk + 1]]] % 12, x0 - 1f + 3f * G3, y0 - 1f + 3f * G3, z0 - 1f + 3f * G3);
            // 32 scales the sum toward -1..1. Unlike the 2D form, the result is not clamped.
            return 32f * n;
        }

        static float Corner3(int g, float x, float y, float z)
        {
            // Here a corner adds nothing at squared distance 0.6 or more.
            float t = 0.6f - x * x - y * y - z * z;
            if (t < 0)
                return 0;
            t *= t;
            return t * t * (_grad3[g][0] * x + _grad3[g][1] * y + _grad3[g][2] * z);
        }
    }
}
