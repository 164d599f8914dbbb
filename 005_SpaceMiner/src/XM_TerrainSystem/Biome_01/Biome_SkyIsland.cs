/*
 * Sky-island biome generator: selection cell noise, warped by low-frequency offsets and raised by
 * the blend weight, decides per column whether a floating island, an island's edge ring or plain
 * ground is built. Islands take a top height from cenOut and a thickness from ren; FillSkyColumn
 * writes ground, an air gap and the island, while FillSkyGround writes ground alone, both from
 * precomputed strata kernels. Ore, lava-vent crystals and three cave passes follow.
 */
using System;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;
using Prilerel.World;
using ZalbeTo;
using SpaceMiner.XM_TerrainSystem;

namespace SpaceMiner.XM_TerrainSystem.Biome_01
{
    public class Biome_SkyIsland : Biome
    {

        public override VoxelType SurfaceType
        {
            get
            {
                return VoxelType.REGOLITH_YELLOW_CAPPED;
            }
        }

        /// <summary>
        /// Strata kernels indexed by height: basalt up to 29, then a 12-voxel repeating sandstone
        /// pattern through 126; index 127 stays zero and is never read because lookups clamp to
        /// 2..126.
        /// </summary>
        private byte[] kernel_skyisland_voxSand = new byte[128];
        private byte[] kernel_skyisland_voxBrown = new byte[128];

        public Biome_SkyIsland(OreMap oreMap, RockMap rockMap)
            : base("SkyIsland", "1.0", oreMap, rockMap, 40, 100)
        {
            Cave_light1 = VoxelType.CRYSTAL_YELLOW;
            Cave_light2 = VoxelType.CRYSTAL_WHITE;
            CaveDeep_light1 = VoxelType.CRYSTAL_MAGENTA;
            CaveDeep_light2 = VoxelType.CRYSTAL_WHITE;

            // Positions 2 and 7 of each 12 hold the contrasting stripe, so with z % 12 a stripe
            // falls at heights such as 38 and 43.
            byte[] n1 = { (byte)VoxelType.SANDSTONE_YELLOW, (byte)VoxelType.SANDSTONE_YELLOW, (byte)VoxelType.SANDSTONE_YRY, (byte)VoxelType.SANDSTONE_YELLOW, (byte)VoxelType.SANDSTONE_YELLOW, (byte)VoxelType.SANDSTONE_YELLOW, (byte)VoxelType.SANDSTONE_YELLOW, (byte)VoxelType.SANDSTONE_YRY, (byte)VoxelType.SANDSTONE_YELLOW, (byte)VoxelType.SANDSTONE_YELLOW, (byte)VoxelType.SANDSTONE_YELLOW, (byte)VoxelType.SANDSTONE_YELLOW };
            byte[] n2 = { (byte)VoxelType.SANDSTONE_BROWN, (byte)VoxelType.SANDSTONE_BROWN, (byte)VoxelType.SAND, (byte)VoxelType.SANDSTONE_BROWN, (byte)VoxelType.SANDSTONE_BROWN, (byte)VoxelType.SANDSTONE_BROWN, (byte)VoxelType.SANDSTONE_BROWN, (byte)VoxelType.SAND, (byte)VoxelType.SANDSTONE_BROWN, (byte)VoxelType.SANDSTONE_BROWN, (byte)VoxelType.SANDSTONE_BROWN, (byte)VoxelType.SANDSTONE_BROWN };

            int z = 0;
            for (; z < 30; z++)
            {
                kernel_skyisland_voxSand[z] = (byte)VoxelType.BASALT2;
                kernel_skyisland_voxBrown[z] = (byte)VoxelType.BASALT2;
            }
            for (; z < 127; z++)
            {
                kernel_skyisland_voxSand[z] = n1[z % 12];
                kernel_skyisland_voxBrown[z] = n2[z % 12];
            }

        }

        public override void GenerateBiomeTerrain(VLockData vlock, float ul, float ur, float ll, float lr, byte blendSurfaceType)
        {
            byte[] voxelData = vlock.VoxelData;
            float x = (((int)vlock.VLockX) % 16000) * 16.0f;
            float y = (((int)vlock.VLockZ) % 16000) * 16.0f;
            int groundStrata;
            byte strataTo2 = 1;
            Vector2 cenOut = Vector2.Zero;
            int x_z_off = 0;
            VoxLight vl = default(VoxLight);

            int topHeight = (int)_maxHeight;

            for (float x1 = 0; x1 < 16; x1++)
            {
                float aL = ul + ((ll - ul) * x1) / 16.0f;
                float aR = ur + ((lr - ur) * x1) / 16.0f;
                for (float y1 = 0; y1 < 16; y1++)
                {
                    float aM = aL + ((aR - aL) * y1) / 16.0f;

                    float n_1 = PerlinSimplexNoise.noise((x + y1) * 0.1f, (y + x1) * 0.1f); // 0 to 1

                    float n_02 = PerlinSimplexNoise.noise((x + y1) * 0.02f, (y + x1) * 0.02f);
                    float n_015 = PerlinSimplexNoise.noise((x + y1) * 0.015f, (y + x1) * 0.015f);
                    float n_05 = PerlinSimplexNoise.noise((x + y1) * 0.03f, (y + x1) * 0.03f);

                    // With noise in 0..1 these offsets stay within 25 voxels either way and warp
                    // the cell lookup coordinates.
                    float strataOff1 = (0.5f - PerlinSimplexNoise.noise((x + y1) * 0.01f, (y + x1) * 0.01f)) * 50f;
                    float strataOff2 = (0.5f - PerlinSimplexNoise.noise((y + x1) * 0.01f, (x + y1) * 0.01f)) * 50f;

                    // ren grows with the blend weight, pushing blended columns out of the island
                    // range; cenOut is filled by the call and sets the island top below.
                    float ren = 5f * CellNoise.CellNoise2DFuncSelectBiome((x + y1 + strataOff1) * 0.004f, (y + x1 + strataOff2) * 0.004f, 123, ref cenOut);
                    ren += aM;

                    float hScale = (n_015 * 0.22f + n_05 * 0.11f);
                    hScale *= hScale * 2 * (float)40;
                    groundStrata = 6 - (int)(n_015 * 12 + 0.5);

                    bool hasIsland = false;
                    int h = 0;

                    int hGround = 0;

                    int hTop = 0;
                    int ice = 0;

                    float tn = PerlinSimplexNoise.noise((x + y1) * 0.00375f, (y + x1) * 0.00375f);
                    // Below 0.5 the column is marked icy, with the 0.4 to 0.5 band dithered by
                    // fine noise: at tn 0.45 the flag is cleared where that noise is under 0.5.
                    // The flag later selects the brown kernel and an ice cap.
                    if (tn < 0.5f)
                    {
                        ice = 1;
                        if (tn > 0.4f && PerlinSimplexNoise.noise((x + y1) * 0.05f, (y + x1) * 0.05f) * 0.1f < tn - .4f)
                        {
                            ice = 0;
                        }
                    }

                    // Below 0.55 the column is island: under 0.5 a full floating island, from 0.5
                    // an edge ring of ground only.
                    if (ren < 0.55f)
                    {
                        //floating island

                        float ren2 = n_1;
                        float ren4 = n_02;
                        // Top height depends only on cenOut, so columns sharing it share a top;
                        // rand 0 puts it 40 below _maxHeight, rand 99 at _maxHeight.
                        int rand = ((int)cenOut.LengthSquared()) % 100;
                        int h1 = ((100 - rand) * 2) / 5;

                        hTop = topHeight - h1;

                        if (ren < 0.5f)
                        {

                            // Thickness shrinks to 0 as ren nears 0.5; e.g. ren 0.25 with 50
                            // voxels from base to top gives hs 25, ren4 0.5 gives hg 18.75, ren2
                            // 0.4 adds 6 for 24.75, so the underside sits about 24 below the top
                            // and the ground dips about 12 below _baseHeight.
                            float hs = (0.5f - ren) * 2f * Math.Max(30f, hTop - _baseHeight);
                            float hg = hs * (0.5f + ren4 * 0.5f);
                            hg += Math.Min(hg, 15f) * ren2;

                            hGround = (int)(hTop - hg);
                            h = (int)(_baseHeight - (hg * 0.5f));

                            int pertStrata = (int)(((0.5f - ren) * 0.5f + ren4 * 0.2f) * 4);
                            // By position, h fills the ground, pertStrata becomes the iceHeight
                            // layers, the underside and top are shifted by hScale, groundStrata
                            // becomes the strata shift and ice the stone type.
                            FillSkyColumn(vlock, (int)y1, (int)x1, h, pertStrata, n_1, n_02, n_015, hGround + (int)hScale, hTop + (int)hScale, groundStrata, ice);

                        }
                        else
                        {
                            float hs = (0.55f - ren) * 2f * Math.Max(30f, hTop - _baseHeight);
                            float hg = hs * (0.5f + ren4 * 0.5f);
                            hg += Math.Min(hg, 15f) * ren2;

                            h = (int)(_baseHeight - (hg * 0.5f));
                            h += (int)hScale;

                            // h is passed as both heights, so no surface layer is written and
                            // strataTo2 goes unused here.
                            FillSkyGround(vlock, (int)y1, (int)x1, h, n_1, n_02, n_015, h, strataTo2, groundStrata, ice);

                        }

                        hasIsland = true;

                    }

                    // hGround is still 0 in the edge ring, but vents need ren under 0.4, which
                    // only full islands reach.
                    if (hasIsland)
                    {
                        if (n_05 > 0.7f && ren < 0.4f)
                        { //lava vent

                            float f = CellNoise.CellNoise2DFuncCraterFast2((y + x1) * 0.2f, (x + y1) * 0.2f, 12);
                            if (f < 0.08f)
                            {
                                VoxelType lava = VoxelType.CRYSTAL_ORANGE;

                                // Vent crystals stack upward from the island underside, one to
                                // three voxels as f climbs by 0.04 to 0.1.
                                while (f < 0.1f)
                                {
                                    voxelData[x_z_off + (hGround * 256)] = (byte)lava;
                                    VoxLight.GetVoxLight(lava, ref vl, new Vector3i((int)y1, hGround, (int)x1));
                                    vlock.SetLightSource_PreWorldCoord(vl);
                                    hGround++;
                                    f += 0.04f;
                                }
                            }
                        }

                    }
                    else
                    {

                        //skyscape ground

                        groundStrata = 3;
                        strataTo2 = (byte)SurfaceType;
                        if (ice == 1)
                            strataTo2 = (byte)(VoxelType.ICE);
                        if (aM > 0)
                        {
                            if (aM > .95f)
                            {
                                strataTo2 = blendSurfaceType;
                            }
                            else if (aM > 0.75f && n_1 * 0.2f < aM - .75f)
                            {
                                strataTo2 = blendSurfaceType;
                            }
                        }
                        // Ground height moves from _baseHeight plus hScale toward 64 plus hScale
                        // with the blend weight.
                        float h2 = _baseHeight + hScale;
                        h2 += (64f + hScale - h2) * aM;
                        // The surface layer is 1 to 3 voxels: h2 45.7 with n_05 0.5 gives h 43, so
                        // heights 44 and 45 take strataTo2.
                        h = (int)h2 - 1 - (int)(groundStrata * n_05);

                        hGround = h;
                        FillSkyGround(vlock, (int)y1, (int)x1, h, n_1, n_02, n_015, (int)h2, strataTo2, groundStrata, ice);
                    }

                    //spawn ore

                    if (hasIsland)
                    {
                        // Islands get regular ore near the ground and sky ore from midway up to
                        // the top; the sky pass only replaces solid voxels, so the air gap gains
                        // no ore.
                        DistributeOre(vlock, h + 2, (int)(x + y1), (int)(y + x1));
                        DistributeOre_SkyIsland(vlock, (h + hTop) / 2, hTop, (int)(x + y1), (int)(y + x1));

                    }
                    else
                    {
                        DistributeOre(vlock, hGround, (int)(x + y1), (int)(y + x1));
                    }
                    x_z_off++;
                }
            }

            CarveCave(vlock, Cave_baseHeight, Cave_maxHeight, Cave_Seed, Cave_Freq, Cave_radius, Cave_height, Cave_light1, Cave_light2, Cave_pinch);
            CarveCave(vlock, CaveDeep_baseHeight, CaveDeep_maxHeight, CaveDeep_Seed, CaveDeep_Freq, CaveDeep_radius, CaveDeep_height, CaveDeep_light1, CaveDeep_light2, CaveDeep_pinch);
            CarveCave(vlock, 60, 90, 432, 0.02f, 10, 4.0f, VoxelType.CRYSTAL_YELLOW, VoxelType.CRYSTAL_YELLOW, false);
        }


        protected virtual void FillSkyColumn(VLockData vlock, int x, int z, int hGround, int iceHeight, float n_1, float n_02, float n_015, int hBottom, int hTop, int pertStrata, int stoneType)
        {
            FillColumn(vlock, x, z, hGround, n_1, n_02, n_015);

            byte[] voxelData = vlock.VoxelData;
            int w = (z * 16 + x);
            // The height map records the top of the lower ground plus its extra layers, not the
            // island top.
            vlock.HeightMap[w] = (byte)(hGround + iceHeight);
            byte[] b = kernel_skyisland_voxSand;
            if (stoneType == 1)
                b = kernel_skyisland_voxBrown;

            // When hGround is below 31 the first loop does not run, and w starts one slice above
            // hGround.
            w += (256 * Math.Min(31, hGround + 1));

            // For hGround 31 or more w starts at slice 31 and this loop leaves it at hGround+1, so
            // the later loops continue from there in both cases.
            for (int h = 31; h <= hGround; h++)
            {

                // The strata shift moves the bands: h 40 with shift -2 reads index 38, a stripe
                // position.
                voxelData[w] = b[Math.Min(126, Math.Max(2, h + pertStrata))];
                w += 256;

            }

            // Then come the extra layers of byte 1, an air gap up to hBottom, the island body, and
            // a cap at hTop+1: ice for stone type 1, capped regolith otherwise.
            for (int h = hGround + 1; h <= hGround + iceHeight; h++)
            {
                voxelData[w] = 1;
                w += 256;
            }

            for (int h = hGround + iceHeight + 1; h < hBottom; h++)
            {
                voxelData[w] = 0;
                w += 256;
            }

            for (int h = hBottom; h <= hTop; h++)
            {
                voxelData[w] = b[Math.Min(126, Math.Max(2, h + pertStrata))];
                w += 256;
            }
            if (stoneType == 1)
                voxelData[w] = (byte)(VoxelType.ICE);
            else
                voxelData[w] = (byte)(VoxelType.REGOLITH_YELLOW_CAPPED);
        }

        protected virtual void FillSkyGround(VLockData vlock, int x, int z, int h1, float n_1, float n_02, float n_015, int h2, byte setTo2, int pertStrata, int stoneType)
        {
            FillColumn(vlock, x, z, h1, n_1, n_02, n_015);
            // Below height 30 only FillColumn's result stays and the height map is left untouched.
            if (h1 < 30)
                return;
            byte[] voxelData = vlock.VoxelData;
            int w = (z * 16 + x);
            vlock.HeightMap[w] = (byte)(h2);

            byte[] b = kernel_skyisland_voxSand;
            if (stoneType == 1)
                b = kernel_skyisland_voxBrown;

            w += (256 * 30);

            for (int h = 30; h <= h1; h++)
            {

                voxelData[w] = b[Math.Min(126, Math.Max(2, h + pertStrata))];
                w += 256;

            }
            for (int h = h1 + 1; h <= h2; h++)
            {
                voxelData[w] = setTo2;
                w += 256;
            }
            for (int h = h2 + 1; h < 128; h++)
            {
                voxelData[w] = 0;
                w += 256;
            }
        }

        protected virtual void DistributeOre_SkyIsland(VLockData vlock, int islandBottom, int islandTop, int x, int z)
        {
            byte[] voxelData = vlock.VoxelData;
            // Ore starts 2 below the top and steps down 8 per pass while above islandBottom;
            // deepDiv is 1, so layers 7, 8, then 9 for the rest, e.g. top 70 over bottom 40 gives
            // passes at 68, 60, 52 and 44.
            islandTop -= 2;
            int oreLayerCount = 3;
            float off0 = (PerlinSimplexNoise.noise(x * 0.05f, z * 0.1f) * 8) + 0.5f;
            float off1 = (PerlinSimplexNoise.noise(z * 0.05f, x * 0.1f) * 8) + 0.5f;
            float deep = 7;
            float deepDiv = Math.Min(1, (oreLayerCount + 2) / (float)3);

            // Addition binds tighter than &, so the shifted coordinate wraps to 0..63 for the 64
            // by 64 ore layer.
            int x1 = x + (int)off0 & 63;
            int z1 = z + (int)off1 & 63;

            while (islandTop > islandBottom)
            {
                int deepi = Math.Min(9, (int)deep);

                byte ore = _oreMap.OreLayers[deepi][(z1 * 64) + x1];
                if (ore != (byte)VoxelType.NONE)
                {
                    if (ore == 17)
                        ore = (byte)VoxelType.COPPER_ORE;
                    else if (ore == 15)
                        ore = (byte)VoxelType.SILICON;
                    else if (ore == 18)
                        ore = (byte)VoxelType.CRYSTAL_YELLOW;

                    float distPush = PerlinSimplexNoise.noise(x * z * 0.05f, z * deepDiv * 0.5f);
                    float pert = distPush * 5;
                    // Each run starts a few voxels below the pass height and covers 1 or 2 voxels
                    // for noise below 1.
                    int oreRunTime = (int)(1 + (PerlinSimplexNoise.noise(x * deepDiv * 0.5f, x * z * 0.05f) * 2));
                    int index = islandTop - (int)pert;
                    // Walks down the local column, stopping above slice 0; air voxels are skipped
                    // yet still use up the run.
                    for (int w = (((z & 0xf) * 16) + (x & 0xf) + (index * 256)); oreRunTime != 0 && w > 255; w -= 256)
                    {
                        if (voxelData[w] != 0)
                        {
                            // Light-emitting ore registers its light at the full x and z passed
                            // in, not chunk-local coordinates.
                            if(VET_TerrainSystem._voxelCodex.IsLight[ore])
                            {
                                VoxLight vl = 
                                    new VoxLight()
                                    {
                                        Color = new Vector3b(VET_TerrainSystem._voxelCodex.LightColor[ore]),
                                        Position = new Vector3i(x, index, z),
                                        VoxType = ore
                                    };
                                vlock.SetLightSource(vl);
                            }                            
                            voxelData[w] = ore;
                        }

                        oreRunTime--;
                        index--;
                    }
                }

                deep += deepDiv;
                islandTop -= 8;
            }
        }

    }
}
