/*
 * Builds badlands terrain for one 16×16 block of voxel columns. For each column it blends simplex
 * noise into a height and shapes it with an ease curve and a terrace kernel. It then fills the
 * column with banded red or yellow strata, undercuts overhangs where the terrain drops away
 * nearby, and places ore. The corner weights ul, ur, ll and lr are interpolated into a per-column
 * blend weight x; where x is above zero, the height eases toward a noise-varied level and the
 * surface voxel switches to blendSurfaceType. The constructor precomputes the terrace kernel and
 * both strata tables. Caves are carved after all 256 columns are filled, and voxels are addressed
 * as z*16 + x + y*256.
 */
using System;
using System.Linq;
using ZalbeTo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.World;
using Prilerel.Primitive;
using Prilerel.ParticleSystems;
using SpaceMiner.XM_TerrainSystem;
using World = Prilerel.World;

namespace SpaceMiner.XM_TerrainSystem.Biome_01 {
    class Biome_BadLands : Biome {

        public override ZalbeTo.VoxelType SurfaceType {
            get {
                return VoxelType.SAND_BROWN;
            }
        }

        private const float erodeRadius = 8f;

        /// <summary>
        /// Maps a height (0–127) to its terraced height, and is indexed directly by computed
        /// heights.
        /// </summary>
        private int[] height_kernel_badlands = new int[128];
        private byte[] kernel_badlands_voxRed = new byte[128];
        private byte[] kernel_badlands_voxYellow = new byte[128];

        public Biome_BadLands(OreMap oreMap, RockMap rockMap)
            : base("BadLands", "1.0", oreMap, rockMap, 48, 116) {
                
            Cave_light1 = VoxelType.CRYSTAL_ORANGE;
            Cave_light2 = VoxelType.CRYSTAL_RED;
            CaveDeep_light1 = VoxelType.CRYSTAL_ORANGE;
            CaveDeep_light2 = VoxelType.CRYSTAL_YELLOW;

            // level table
            byte[] lvlTable = new byte[]{ 44, 44,46,44,44,44,44,46,44,44,46,44 };
            byte[] lvlTable2 = new byte[]{ 43, 43,45,43,43,45,43,45, 43,43,45,43};
            int[] kernel_badlands_height = new int[16]{0, 3, 9, 13, 14, 14, 15, 15, 15, 15, 15, 15, 15, 15, 15, 15};

            // perturb heights
            for (int perp = 0; perp < 128; perp++) {
                // Keeps each height's 16-level band and remaps its offset within the band, so
                // offsets 0–5 climb steeply and offsets 6 and up flatten to 15. Example: 37
                // becomes 32 + kernel[5], which is 46, and 33 becomes 35.
                height_kernel_badlands[perp] = (perp & 0xF0) + kernel_badlands_height[perp & 0xF];
            }

            int sky = 0;
            // Entries 0–47 of both strata tables hold the same voxel byte.
            for (; sky < 48; sky++) {
                kernel_badlands_voxRed[sky] = 62;
                kernel_badlands_voxYellow[sky] = 62;
            }

            // fill underground
            for (; sky < 127; sky++) {
                kernel_badlands_voxRed[sky] = lvlTable2[sky % 12];
                kernel_badlands_voxYellow[sky] = lvlTable[sky % 12];
            }
        }

        public override void GenerateBiomeTerrain(VLockData vlock, float ul, float ur, float ll, float lr, byte blendSurfaceType) {
            byte[] voxelData = vlock.VoxelData;
            // The block's world voxel origin, which the noise is sampled from.
            float blockX = (vlock.VLockX % 16000) * 16;
            float blockZ = (vlock.VLockZ % 16000) * 16;

            float dh = _maxHeight - _baseHeight;

            // Runs from 0 to 255 in z*16 + x order, because dz is the outer loop.
            int hm_xz = 0;
            for (float dz = 0; dz < 16; dz += 1) {
                // Bilinear interpolation of the corner weights: z0 and z1 run down the left and
                // right edges, x runs between them, and 0.0625 is 1/16. Example: ul = ll = 0 and
                // ur = lr = 1 gives x = dx/16.
                float z0 = ul + ((ll - ul) * dz * 0.0625f);
                float z1 = ur + ((lr - ur) * dz * 0.0625f);
                for (float dx = 0; dx < 16; dx += 1) {
                    float x = z0 + ((z1 - z0) * dx * 0.0625f);
                    float n_1 = World.PerlinSimplexNoise.noise((blockX + dx) * 0.1f, (blockZ + dz) * 0.1f);
                    float n_02 = World.PerlinSimplexNoise.noise((blockX + dx) * 0.02f, (blockZ + dz) * 0.02f);
                    float n_015 = World.PerlinSimplexNoise.noise((blockX + dx) * 0.015f, (blockZ + dz) * 0.015f);
                    float Height_h1 = World.PerlinSimplexNoise.noise((blockX + dx) * 0.00375f, (blockZ + dz) * 0.00375f);
                    float n_03 = World.PerlinSimplexNoise.noise((blockX + dx) * 0.03f, (blockZ + dz) * 0.03f);
                    // Mixes three frequencies with weights 0.67, 0.22 and 0.11, which sum to 1.
                    Height_h1 = Height_h1 * 0.67f + n_015 * 0.22f + n_03 * 0.11f;
                    byte columnSurfaceType = 0;
                    byte columnSurfaceType2 = 0;
                    // The surface is chosen before shaping: ash below 0.45, capped regolith with
                    // yellow strata from 0.45 to 0.65, and otherwise no cap with red strata.
                    if (Height_h1 < 0.45f) {
                        columnSurfaceType = (byte)VoxelType.ASH;
                    }
                    else if(Height_h1 < 0.65f) {
                        columnSurfaceType = (byte)VoxelType.REGOLITH_YELLOW_CAPPED;
                        columnSurfaceType2 = 1;
                    }

                    // A symmetric ease curve: 2h² below 0.5 and 1 - 2(1-h)² above, continuous at
                    // 0.5. Example: 0.25 becomes 0.125 and 0.75 becomes 0.875.
                    if (Height_h1 < 0.5f) {
                        Height_h1 = Height_h1 * Height_h1 * 2f;
                    }
                    else {
                        Height_h1 = 1f - Height_h1;
                        Height_h1 = 1f - Height_h1 * Height_h1 * 2f;
                    }
                    int h_zx = (int)(_baseHeight + (Height_h1 * dh));
                    // A pure badlands column takes the terraced height. A raw height at offset 0–5
                    // within its band, the rising part of a terrace, gets no surface cap, so the
                    // strata stay exposed there.
                    if (x == 0) {
                        if ((h_zx & 0xF) < 6) {
                            columnSurfaceType = 0;
                        }
                        h_zx = height_kernel_badlands[h_zx];
                    }
                    else {
                        // Above 0.95 the blend surface always applies. Between 0.75 and 0.95,
                        // noise dithers the edge: the blend surface applies when n_1*0.2 < x -
                        // 0.75.
                        if (x > 0.95f) {
                            columnSurfaceType = blendSurfaceType;
                        }
                        if (x > 0.75f && n_1 * 0.2f < x - 0.75f) {
                            columnSurfaceType = blendSurfaceType;
                        }
                        float working = height_kernel_badlands[h_zx]; ;
                        float warp2 = n_015 * 0.22f + n_03 * 0.11f;
                        warp2 = warp2 * warp2 * 2f * 40f;
                        // Lerps the terraced height toward 64 + warp2 by x. Example: terraced 80,
                        // warp2 0 and x = 0.5 give 72.
                        working += ((64f + warp2) - working) * x;
                        h_zx = (int)(working);
                    }
                    // A small strata offset, 2 - round(n_03*4), that shifts the band lookup up or
                    // down per column so the layers undulate.
                    int p = 2 - (int)(n_03 * 4 + 0.5);
                    if (columnSurfaceType2 == 0) {
                        FillColumnBadLands(vlock, (int)dx, (int)dz, h_zx, n_1, n_02, n_015, p, kernel_badlands_voxRed, columnSurfaceType);
                    }
                    else {
                        FillColumnBadLands(vlock, (int)dx, (int)dz, h_zx, n_1, n_02, n_015, p, kernel_badlands_voxYellow, columnSurfaceType);
                    }

                    // add overhangs
                    if (x == 0) {
                        Height_h1 = World.PerlinSimplexNoise.noise((blockX + dx + 8f) * 0.0075f, (blockZ + dz - 8f) * 0.0075f);
                        n_1 = World.PerlinSimplexNoise.noise((blockX + dx + 8f) * 0.015f, (blockZ + dz - 8f) * 0.015f);
                        n_02 = World.PerlinSimplexNoise.noise((blockX + dx + 8f) * 0.03f, (blockZ + dz - 8f) * 0.03f);
                        Height_h1 = Height_h1 * 0.67f + n_1 * 0.22f + n_02 * 0.11f;
                        if (Height_h1 < 0.5f) {
                            Height_h1 = Height_h1 * Height_h1 * 2f;
                        }
                        else {
                            Height_h1 = 1f - Height_h1;
                            Height_h1 = 1f - Height_h1 * Height_h1 * 2f;
                        }
                        int h0 = (int)(_baseHeight + (Height_h1 * dh));
                        h0 = height_kernel_badlands[h0];
                        Height_h1 = World.PerlinSimplexNoise.noise((blockX + dx - 8f) * 0.0075f, (blockZ + dz - 8f) * 0.0075f);
                        n_1 = World.PerlinSimplexNoise.noise((blockX + dx - 8f) * 0.015f, (blockZ + dz - 8f) * 0.015f);
                        n_02 = World.PerlinSimplexNoise.noise((blockX + dx - 8f) * 0.03f, (blockZ + dz - 8f) * 0.03f);
                        Height_h1 = Height_h1 * 0.67f + n_1 * 0.22f + n_02 * 0.11f;
                        if (Height_h1 < 0.5f) {
                            Height_h1 = Height_h1 * Height_h1 * 2f;
                        }
                        else {
                            Height_h1 = 1f - Height_h1;
                            Height_h1 = 1f - Height_h1 * Height_h1 * 2f;
                        }
                        int h1 = (int)(_baseHeight + (Height_h1 * dh));
                        h1 = height_kernel_badlands[h1];
                        Height_h1 = World.PerlinSimplexNoise.noise((blockX + dx - 8f) * 0.0075f, (blockZ + dz + 8f) * 0.0075f);
                        n_1 = World.PerlinSimplexNoise.noise((blockX + dx - 8f) * 0.015f, (blockZ + dz + 8f) * 0.015f);
                        n_02 = World.PerlinSimplexNoise.noise((blockX + dx - 8f) * 0.03f, (blockZ + dz + 8f) * 0.03f);
                        Height_h1 = Height_h1 * 0.67f + n_1 * 0.22f + n_02 * 0.11f;
                        if (Height_h1 < 0.5f) {
                            Height_h1 = Height_h1 * Height_h1 * 2f;
                        }
                        else {
                            Height_h1 = 1f - Height_h1;
                            Height_h1 = 1f - Height_h1 * Height_h1 * 2f;
                        }
                        int h2 = (int)(_baseHeight + (Height_h1 * dh));
                        h2 = height_kernel_badlands[h2];
                        Height_h1 = World.PerlinSimplexNoise.noise((blockX + dx + 8f) * 0.0075f, (blockZ + dz + 8f) * 0.0075f);
                        n_1 = World.PerlinSimplexNoise.noise((blockX + dx + 8f) * 0.015f, (blockZ + dz + 8f) * 0.015f);
                        n_02 = World.PerlinSimplexNoise.noise((blockX + dx + 8f) * 0.03f, (blockZ + dz + 8f) * 0.03f);
                        Height_h1 = Height_h1 * 0.67f + n_1 * 0.22f + n_02 * 0.11f;
                        if (Height_h1 < 0.5f) {
                            Height_h1 = Height_h1 * Height_h1 * 2f;
                        }
                        else {
                            Height_h1 = 1f - Height_h1;
                            Height_h1 = 1f - Height_h1 * Height_h1 * 2f;
                        }
                        int h3 = (int)(_baseHeight + (Height_h1 * dh));
                        h3 = height_kernel_badlands[h3];

                        h0 = h_zx - h0;
                        h1 = h_zx - h1;
                        h2 = h_zx - h2;
                        h3 = h_zx - h3;

                        int maxH = h0;
                        if (h1 > maxH) {
                            maxH = h1;
                        }
                        if (h2 > maxH) {
                            maxH = h2;
                        }
                        if (h3 > maxH) {
                            maxH = h3;
                        }
                        if (maxH > 0) {
                            // The index of the top voxel; each step of 256 moves down one level,
                            // across maxH+1 levels in total. Voxels there are cleared where 3D
                            // noise exceeds 0.25.
                            int indx_xy = (hm_xz + (h_zx * 256));
                            for (int di = 0; di <= maxH; di++) {
                                float nz = World.PerlinSimplexNoise.noise((blockX + dx) * 0.05f, (blockZ + dz) * 0.05f, (h_zx - di) * 0.1f);
                                if (nz > 0.25f) {
                                    voxelData[(indx_xy)] = (byte)VoxelType.NONE;
                                }
                                indx_xy -= 256;
                            }
                            // The height handed to DistributeOre is lowered to the bottom of the
                            // undercut span.
                            h_zx -= maxH;
                        }
                    }

                    DistributeOre(vlock, h_zx, (int)(blockX + dx), (int)(blockZ + dz));

                    hm_xz++;
                }
            }

            // Caves are carved only after every column is filled and has ore, so they cut through
            // both. The third pass also takes the corner weights.
            CarveCave(vlock, Cave_baseHeight, Cave_maxHeight, Cave_Seed, Cave_Freq, Cave_radius, Cave_height, Cave_light1, Cave_light2, Cave_pinch);
            CarveCave(vlock, CaveDeep_baseHeight, CaveDeep_maxHeight, CaveDeep_Seed, CaveDeep_Freq, CaveDeep_radius, CaveDeep_height, CaveDeep_light1, CaveDeep_light2, CaveDeep_pinch);
            CarveCave_Blended(vlock, 10, 60, 432, 0.01f, 10, 6f, VoxelType.CRYSTAL_ORANGE, VoxelType.CRYSTAL_MAGENTA, ul, ur, ll, lr);
        }
        /// <summary>
        /// Runs the base FillColumn first, then overwrites levels 48 to h with strata. For h below
        /// 48, the base fill and HeightMap are left as they are.
        /// </summary>
        private void FillColumnBadLands(VLockData vlock, int x, int z, int h, float n_1, float n_02, float n_015, int pertStrata, byte[] kernel_badlands_vox, byte sandType) {
            this.FillColumn(vlock, x, z, h, n_1, n_02, n_015);

            // clip
            if (h < 48) {
                return;
            }
            byte[] voxelData = vlock.VoxelData;

            int hm_indx_xz = (z * 16) + x;
            // Uses the same z*16 + x index as the caller's hm_xz.
            vlock.HeightMap[hm_indx_xz] =(byte)h;

            int indx_xy = hm_indx_xz + (256 * 48);

            for (int dy = 48; dy <= h; dy++) {
                // The strata index is dy plus the column's offset, clamped to 2–126. Example: dy
                // 125 with offset 2 reads entry 126 instead of 127.
                voxelData[(indx_xy)] = kernel_badlands_vox[Math.Min(126, Math.Max(2,(dy + pertStrata)))];
                indx_xy += 256;
            }
            if (sandType != 0) {
                // When a cap type is given, it replaces the topmost written voxel, the one at
                // height h.
                voxelData[(indx_xy - 256)] = sandType;
            }
        }

    }
}
