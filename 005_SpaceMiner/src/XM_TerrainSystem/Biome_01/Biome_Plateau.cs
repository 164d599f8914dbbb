/*
 * Generates the plateau biome inside one vlock of 16 × 16 voxel columns, with voxels indexed as
 * z·16 + x + y·256. For each column it samples simplex noise at several frequencies and cell
 * noise. Where the cell noise exceeds 1 the ground is flat; elsewhere it is raised toward the top
 * of the range, and it is pulled back toward the flat height as the column nears a neighbouring
 * biome. Some columns then get a banded "anvil" top up to the maximum height. The gap between base
 * height and surface is filled with 3D-noise sand or regolith, and ore is placed per column. After
 * every column is done, two cave layers and a blended cave are carved.
 */
using Prilerel;
using Prilerel.World;
using Prilerel.Primitive;
using System;
using Reflection = System.Reflection;

namespace SpaceMiner.XM_TerrainSystem.Biome_01
{
    class Biome_Plateau : Biome
    {
        public override ZalbeTo.VoxelType SurfaceType
        {
            get { return ZalbeTo.VoxelType.REGOLITH_YELLOW_CAPPED; }
        }
        /// <summary>
        /// Maps a height to a stepped one. Below 100 it is unchanged. From 100 up, each run of 8
        /// goes 0,0,0,1,2,4,6,7 above its start: 103 gives 101, 107 gives 107, 111 gives 109.
        /// </summary>
        int[] height_kernel_plateau = new int[128];
        public Biome_Plateau(OreMap oreMap, RockMap rockMap)
            : base("Plateau", "1.0", oreMap, rockMap, 64f, 100f)
        {
            // These crystal types go to the CarveCave calls at the end of generation.
            Cave_light1 = ZalbeTo.VoxelType.CRYSTAL_YELLOW;
            Cave_light2 = ZalbeTo.VoxelType.CRYSTAL_GREEN;

            CaveDeep_light1 = ZalbeTo.VoxelType.CRYSTAL_RED;
            CaveDeep_light2 = ZalbeTo.VoxelType.CRYSTAL_ORANGE;

            int[] kern = new int[] { 
                0, 0, 0, 1, 2, 4, 6, 7 };
            for (int x = 0; x < 128; ++x)
            {
                if (x < 100)
                    height_kernel_plateau[x] = x;
                else
                    height_kernel_plateau[x] = kern[(x - 100) & 7] + ((x - 100) & ~7) + 100;
            }
        }

        public override void GenerateBiomeTerrain(VLockData vlock, float ul, float ur, float ll, float lr, byte blendSurfaceType)
        {
            byte[] voxels = vlock.VoxelData;

            // The vlock index modulo 16000, times 16 voxels per vlock, gives the noise start.
            // VLockX 16005 gives 80; a negative index keeps a negative remainder.
            float voxStartX = (vlock.VLockX % 16000) * 16;
            float voxStartZ = (vlock.VLockZ % 16000) * 16;

            byte baseType = (byte)SurfaceType;

            int maxHeight = (int)_maxHeight;
            float rangeHeight = (_maxHeight - _baseHeight);

            int idx = 0;
            for (float z = 0; z < 16; ++z)
            {
                // Blends the four corner weights bilinearly: z moves ul toward ll and ur toward
                // lr, then x blends between them. With ul = 0, ll = 1 and z = 8, xStart is 0.5.
                // Dividing by 16 means z = 15 reaches 15/16, not the full corner value.
                float xStart = ul + ((ll - ul) * z) * (1f / 16f);
                float xEnd = ur + ((lr - ur) * z) * (1f / 16f);

                for (float x = 0; x < 16; ++x)
                {
                    float biomeBlend = xStart + ((xEnd - xStart) * x) * (1f / 16f);

                    float noise9lo = (PerlinSimplexNoise.noise((voxStartX + x) * 0.1f, (voxStartZ + z) * 0.1f));

                    float noise6Hi = (PerlinSimplexNoise.noise((voxStartX + x) * 0.02f, (voxStartZ + z) * 0.02f));

                    float noise7Hir1 = (PerlinSimplexNoise.noise((voxStartX + x) * 0.015f, (voxStartZ + z) * 0.015f));
                    float noise7Hir2 = (PerlinSimplexNoise.noise((voxStartX + x) * 0.030f, (voxStartZ + z) * 0.030f));

                    float noise7r3 = (noise7Hir1 * 0.22f + noise7Hir2 * 0.11f);
                    // Squaring makes this bump never negative, so the flat base is 64 or higher.
                    noise7r3 *= noise7r3 * 2 * 40;

                    float baseHeight = 64f + noise7r3;
                    int baseHeightInt = (int)baseHeight;

                    float baseHeightReduction = 9999;
                    float treeChance = 9999;
                    float currentHeight;

                    {
                        baseType = (byte)SurfaceType;
                        {
                            float h6s = (noise6Hi * 50);
                            float h7s = (noise7Hir1 * 50);
                            baseHeightReduction = 0.05f * (CellNoise.CellNoise2DFuncCaveFast2(
                                (voxStartX + x + h6s) * 0.0045f, (voxStartZ + z + h7s) * 0.0045f, 123));
                            baseHeightReduction *= 15f;

                            treeChance = 0.05f * (CellNoise.CellNoise2DFuncCaveFast2(
                                (voxStartX + x - h7s) * 0.0045f, (voxStartZ + z - h6s) * 0.0045f, 123));
                            treeChance *= 15f;

                            treeChance += noise9lo * 0.25f;
                            treeChance += noise6Hi * 0.15f;

                            treeChance += biomeBlend * 5;
                        }

                        // A cell value above 1 leaves the column flat at the base height.
                        // Otherwise the value r is reshaped. With noise9lo and noise6Hi both 0, r
                        // = 0.5 gives 1 - 0.5⁴ = 0.9375 of rangeHeight above _baseHeight, r = 0
                        // gives the full range, and r = 1 gives none.
                        if (baseHeightReduction > 1)
                        {
                            baseHeightReduction = 0;
                            currentHeight = baseHeightInt;
                        }
                        else
                        {
                            baseHeightReduction += (1 - baseHeightReduction) * noise9lo * baseHeightReduction;
                            baseHeightReduction *= baseHeightReduction;
                            baseHeightReduction *= baseHeightReduction;
                            baseHeightReduction = (1 - baseHeightReduction);
                            baseHeightReduction = ((baseHeightReduction * (1 - noise6Hi * 0.15f) + noise6Hi * 0.15f) * rangeHeight);


                            currentHeight = _baseHeight + baseHeightReduction;
                        }

                        // Near a neighbour, the height is pulled toward 64 + noise7r3 in
                        // proportion to the blend. The surface switches to the neighbour's type
                        // above 0.95, or above 0.75 when noise9lo × 0.2 is below blend - 0.75:
                        // blend 0.85 with noise9lo 0.3 gives 0.06 < 0.1, so it switches.
                        if (biomeBlend != 0)
                        {
                            baseType = (byte)SurfaceType;
                            if (biomeBlend > 0.95f)
                            {
                                baseType = blendSurfaceType;
                            }
                            else if (biomeBlend > 0.75f && (noise9lo * 0.2f) < (biomeBlend - 0.75f))
                            {
                                baseType = blendSurfaceType;
                            }
                            currentHeight = currentHeight + (((64f + noise7r3) - currentHeight) * biomeBlend);
                        }
                    }

                    int fillHeight = (int)currentHeight;
                    int lastFillHeight = fillHeight;

                    // Raised columns use FillColumn's shorter call. Flat ones fill to five below
                    // the surface and pass the surface height and its type.
                    if (baseHeightInt < fillHeight)
                    {
                        FillColumn(vlock, (int)x, (int)z, fillHeight, noise9lo, noise6Hi, noise7Hir1);
                    }
                    else
                    {

                        FillColumn(vlock, (int)x, (int)z, fillHeight - 5, noise9lo, noise6Hi, noise7Hir1, fillHeight, baseType);
                    }

                    {
                        // Only cell values under 1 get an anvil top. biomeBlend × 5 is added to
                        // treeChance, so a strong blend pushes columns near a border out of this
                        // branch.
                        if (treeChance < 1)
                        {
                            float treeChanceInv = (1f - treeChance);
                            float h8r2 = _maxHeight - baseHeight;
                            // Less than 5 voxels of headroom are raised to 5. Otherwise treeChance
                            // is reshaped as inv³ + 0.25 × inv: 0.5 gives 0.25, which then scales
                            // the headroom.
                            if (h8r2 < 5)
                            {
                                h8r2 = 5;
                            }
                            else
                            {
                                treeChance = treeChanceInv * treeChanceInv * treeChanceInv + treeChanceInv * .25f;
                                h8r2 = (_maxHeight - baseHeight) * treeChance;
                            }

                            int ofst = 0;
                            if (treeChance > .05f)
                            {

                                ofst = (int)(noise6Hi * noise9lo * PerlinSimplexNoise.noise((voxStartX + x) * 0.05f, (voxStartZ + z) * 0.05f) * 9);
                                h8r2 = h8r2 + ((0.5f - noise6Hi) * 10 + noise9lo * 5);

                            }
                            else
                            {
                                h8r2 = h8r2 + (((0.5f - noise6Hi) * 10 + noise9lo * 5) * treeChanceInv);
                            }

                            // The anvil never starts below this column's terrain top.
                            int minHeight = Math.Max(fillHeight, maxHeight - (int)h8r2);
                            // The top is stepped through the kernel, shifted by a noise offset
                            // only when the reshaped chance exceeds 0.05.
                            int blockHeight = height_kernel_plateau[maxHeight + ofst];

                            FillAnvilColumn(vlock, (int)x, (int)z, minHeight,
                                maxHeight, blockHeight,
                                noise9lo, noise6Hi, noise7Hir1);
                        }
                    }



                    // Fills from the base height up to the surface, inclusive, one 256-byte layer
                    // per step. 3D noise above 0.5 gives sand, below 0.2 yellow regolith, and
                    // anything between red regolith.
                    if (baseHeightInt < lastFillHeight)
                    {
                        int curentHole = idx + (baseHeightInt * 256);
                        for (; baseHeightInt <= lastFillHeight; ++baseHeightInt)
                        {
                            float pr = PerlinSimplexNoise.noise((voxStartX + x) * 0.05f, (voxStartZ + z) * 0.05f, baseHeightInt * 0.05f);

                            if (pr > 0.5f)
                            {
                                voxels[curentHole] = (byte)ZalbeTo.VoxelType.SAND;
                            }
                            else if (pr < 0.2f)
                            {
                                voxels[curentHole] = (byte)ZalbeTo.VoxelType.REGOLITH_YELLOW_NOT_CAPPED;
                            }
                            else
                            {
                                voxels[curentHole] = (byte)ZalbeTo.VoxelType.REGOLITH_RED_NOT_CAPPED;
                            }
                            curentHole += 256;
                        }
                    }


                    idx++;
                    // idx is advanced before this call. Ore is placed from five below the surface,
                    // using world voxel coordinates.
                    DistributeOre(vlock, (int)fillHeight - 5, (int)(voxStartX + x), (int)(voxStartZ + z));
                }
            }

            // Caves are carved only after every column is filled, so they cut through the placed
            // ore as well.
            CarveCave(vlock,
                Cave_baseHeight, Cave_maxHeight, Cave_Seed, Cave_Freq, Cave_radius, Cave_height,
                Cave_light1, Cave_light2, Cave_pinch);
            CarveCave(vlock,
                CaveDeep_baseHeight, CaveDeep_maxHeight, CaveDeep_Seed, CaveDeep_Freq, CaveDeep_radius, CaveDeep_height,
                CaveDeep_light1, CaveDeep_light2, CaveDeep_pinch);


            // A third cave with literal settings, shaped by the same corner blend weights as the
            // terrain.
            CarveCave_Blended(vlock, 20, 55, 432, 0.003f,
                24, 10, ZalbeTo.VoxelType.CRYSTAL_PURPLE, ZalbeTo.VoxelType.CRYSTAL_GREEN, ul, ur, ll, lr);
        }


        /// <summary>
        /// Writes three bands into one column: red regolith up to sandHeight, yellow up to hFlat,
        /// and red again up to hTop. If hBottom is above sandHeight, the first loop is skipped but
        /// y still starts at hBottom. For example, hFlat 100, n_015 0.1 and n_1 0.5 give a
        /// sandHeight of 100 - 2 - 2 = 96.
        /// </summary>
        protected virtual void FillAnvilColumn(VLockData vlock, int x, int z, int hBottom, int hFlat, int hTop, float n_1, float n_02, float n_015)
        {

            int xzIdx = (z * 16 + x);
            int sandHeight = (int)(hFlat - (n_015 * 20d) - 4 * n_1);
            byte[] voxels = vlock.VoxelData;
            xzIdx += hBottom * 256;
            int y = 0;
            for (y = hBottom; y <= sandHeight; ++y)
            {
                voxels[xzIdx] = (byte)ZalbeTo.VoxelType.REGOLITH_RED_NOT_CAPPED;
                xzIdx += 256;
            }


            for (; y <= hFlat; ++y)
            {
                voxels[xzIdx] = (byte)ZalbeTo.VoxelType.REGOLITH_YELLOW_NOT_CAPPED;
                xzIdx += 256;
            }

            for (; y <= hTop; ++y)
            {
                voxels[xzIdx] = (byte)ZalbeTo.VoxelType.REGOLITH_RED_NOT_CAPPED;
                xzIdx += 256;
            }

            if (hTop == _maxHeight)
            {
                // xzIdx has passed the last layer written, so stepping back 256 caps that top
                // voxel with ice when hTop equals the maximum height.
                voxels[xzIdx - 256] = (byte)ZalbeTo.VoxelType.ICE;
            }
        }
    }
}
