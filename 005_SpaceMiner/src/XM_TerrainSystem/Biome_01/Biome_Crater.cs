/*
 * Crater biome generator that fills a 16 by 16 chunk column by column: cell noise shapes craters
 * and bluffs, Perlin noise perturbs them, and corner weights blend height and surface toward the
 * neighbouring biome. Ore and crystals are seeded per column, and three cave passes carve the
 * finished chunk.
 */
using Prilerel;
using Prilerel.Primitive;
using Prilerel.World;
using ZalbeTo;

namespace SpaceMiner.XM_TerrainSystem.Biome_01
{
    public class Biome_Crater : Biome
    {
        public const float CraterFloor = 40;
        public const float CraterLip = 80;

        public Biome_Crater(OreMap oreMap, RockMap rockMap)
            : base("Crater", "1.0", oreMap, rockMap, CraterFloor, CraterLip)
        {
            Cave_light1 = VoxelType.CRYSTAL_RED;
            Cave_light2 = VoxelType.CRYSTAL_MAGENTA;
            CaveDeep_light1 = VoxelType.CRYSTAL_RED;
            CaveDeep_light2 = VoxelType.CRYSTAL_WHITE;
        }

        public override VoxelType SurfaceType
        {
            get
            {
                return VoxelType.DARK_BASALT;
            }
        }

        public override void GenerateBiomeTerrain(VLockData vlock, float ul, float ur, float ll, float lr, byte blendSurfaceType)
        {
            VoxLight vl = default(VoxLight);
            byte[] voxelData = vlock.VoxelData;
            // Chunk coordinates wrap every 16000 before scaling to voxels, so chunk 16005 samples
            // noise like chunk 5.
            float x = (((int)vlock.VLockX) % 16000) * 16.0f;
            float y = (((int)vlock.VLockZ) % 16000) * 16.0f;
            int groundStrata;
            byte strataTo2 = 1;
            float _range = _maxHeight - _baseHeight;
            int x_z_off = 0;

            for (float x1 = 0; x1 < 16; x1++)
            {
                // Bilinear blend of the corner weights: aL and aR run down the edges, aM across;
                // with ur and lr at 1 and the others 0, column y1 8 gets aM 0.5.
                float aL = ul + ((ll - ul) * x1) / 16.0f;
                float aR = ur + ((lr - ur) * x1) / 16.0f;
                for (float y1 = 0; y1 < 16; y1++)
                {
                    float aM = aL + ((aR - aL) * y1) / 16.0f;

                    // World x follows y1 and world z follows x1, which is why FillColumn and the
                    // light positions take y1 first.
                    float n_1 = PerlinSimplexNoise.noise((x + y1) * 0.1f, (y + x1) * 0.1f); // 0 to 1

                    float n_02 = PerlinSimplexNoise.noise((x + y1) * 0.02f, (y + x1) * 0.02f);
                    float n_015 = PerlinSimplexNoise.noise((x + y1) * 0.015f, (y + x1) * 0.015f);

                    float n_craterBase = CellNoise.CellNoise2DFuncCraterFast2((x + y1) * 0.004f, (y + x1) * 0.004f, 123);

                    float n_crater2 = CellNoise.CellNoise2DFuncCraterFast2((x + y1) * 0.025f, (y + x1) * 0.025f, 12);

                    //clamp edges of crater edges
                    float n_facet = n_craterBase + (1 - n_craterBase) * n_1 * n_craterBase;
                    // Three squarings raise the value to the 8th power before inverting, giving a
                    // steep wall: cell value 0.5 with n_1 0.5 yields about 0.98, while 0.9 yields
                    // about 0.36.
                    n_facet *= n_facet;
                    n_facet *= n_facet;
                    n_facet *= n_facet;
                    n_facet = 1 - n_facet;

                    n_crater2 = 1 - n_crater2;

                    // With all inputs in 0..1 the weights top out at 1, so n_facet stays within
                    // 0..1; a higher n_facet lowers the column, since heightOff is subtracted from
                    // _maxHeight.
                    n_facet = n_facet * (0.9f - n_02 * 0.15f) + n_crater2 * 0.1f + n_02 * 0.15f;
                    float heightOff = n_facet * _range;

                    //base facets so all look the same at the base

                    float n_facetBase = n_craterBase;
                    n_facetBase *= n_facetBase;
                    n_facetBase *= n_facetBase;
                    n_facetBase *= n_facetBase;
                    n_facetBase = 1 - n_facetBase;

                    groundStrata = 2;

                    float diff = n_facet - n_facetBase;
                    diff *= diff;
                    strataTo2 = (byte)SurfaceType;
                    // Strata depth classifies the column: 6 where the squared facet gap exceeds
                    // 0.075 or cell value is under 0.8, 3 for a thin ledge band raised one voxel
                    // with surface byte 1, 0 for bluffs below 0.98, otherwise 2.
                    if (diff > .075f || n_craterBase < 0.8f)
                    { //craters
                        groundStrata = 6;
                        if (diff < 0.035f && diff > 0.01f && n_craterBase > 0.3f + (n_02 * 0.25f))
                        {
                            groundStrata = 3;
                            strataTo2 = 1;
                            heightOff -= 1;
                        }
                    }
                    else if (n_craterBase < .98f)
                    { //bluffs
                        groundStrata = 0;
                    }



                    int h;
                    float h1 = _maxHeight - heightOff;
                    // Any nonzero blend weight overrides the classification with depth 3 and pulls
                    // height toward 64 plus hScale, at most about 8.7 voxels of noise; at aM 1 the
                    // height equals it.
                    if (aM != 0)
                    { //raise
                        groundStrata = 3;

                        strataTo2 = (byte)SurfaceType;
                        // Surface switches to the neighbour's type above 0.95, and between 0.75
                        // and 0.95 the switch is dithered by n_1: at aM 0.8 it happens where n_1
                        // is below 0.25.
                        if (aM > .95f)
                        {
                            strataTo2 = blendSurfaceType;
                        }
                        else if (aM > 0.75f && n_1 * 0.2f < aM - .75f)
                        {
                            strataTo2 = blendSurfaceType;
                        }

                        float n_05 = PerlinSimplexNoise.noise((x + y1) * 0.03f, (y + x1) * 0.03f);
                        float hScale = (n_015 * 0.22f + n_05 * 0.11f);
                        hScale *= hScale * 2 * (float)CraterFloor;
                        h1 += (64 + hScale - h1) * aM;
                    }

                    h = (int)h1;

                    if (groundStrata == 0)
                    {
                        FillColumn(vlock, (int)y1, (int)x1, h, n_1, n_02, n_015);
                    }
                    else
                    {
                        FillColumn(vlock, (int)y1, (int)x1, (int)h1 - groundStrata, n_1, n_02, n_015, h, strataTo2);
                    }

                    // Crater columns seed ore from _baseHeight instead of their surface; blended
                    // columns never reach this branch because depth was reset to 3.
                    if (groundStrata == 6)
                    {
                        DistributeOre(vlock, (int)_baseHeight, (int)(x + y1), (int)(y + x1));
                    }
                    else
                    {
                        DistributeOre(vlock, h, (int)(x + y1), (int)(y + x1));
                    }

                    // Where inverted small-crater noise exceeds 0.4 and large-crater noise is
                    // under 0.6, a swapped-axis sample below 0.08 places crystals downward from
                    // the surface; f rises by 0.04 until 0.1, so one to three voxels, purple or
                    // green where n_02 exceeds 0.5.
                    if (n_crater2 > 0.4f && n_craterBase < 0.6f)
                    {
                        float f = CellNoise.CellNoise2DFuncCraterFast2((y + x1) * 0.025f, (x + y1) * 0.025f, 12);
                        if (f < 0.08f)
                        {
                            VoxelType crystal = VoxelType.CRYSTAL_PURPLE;

                            if (n_02 > 0.5f)
                                crystal = VoxelType.CRYSTAL_GREEN;

                            while (f < 0.1f)
                            {
                                voxelData[x_z_off + (h * 256)] = (byte)crystal;
                                VoxLight.GetVoxLight(crystal, ref vl, new Vector3i((int)y1, h, (int)x1));
                                vlock.SetLightSource_PreWorldCoord(vl);
                                h--;
                                f += 0.04f;
                            }
                        }
                    }

                    x_z_off++;
                }
            }

            // Caves are carved only after every column is filled: the first two passes use the
            // biome settings, the last uses fixed parameters and blends with the corner weights.
            CarveCave(vlock, Cave_baseHeight, Cave_maxHeight, Cave_Seed, Cave_Freq, Cave_radius, Cave_height, Cave_light1, Cave_light2, Cave_pinch);
            CarveCave(vlock, CaveDeep_baseHeight, CaveDeep_maxHeight, CaveDeep_Seed, CaveDeep_Freq, CaveDeep_radius, CaveDeep_height, CaveDeep_light1, CaveDeep_light2, CaveDeep_pinch);
            CarveCave_Blended(vlock, 12, 32, 7289, 0.008f, 18, 8f, VoxelType.CRYSTAL_BLUE, VoxelType.CRYSTAL_YELLOW, ul, ur, ll, lr);
        }
    }
}
