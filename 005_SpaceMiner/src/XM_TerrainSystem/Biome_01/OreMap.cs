/*
 * Generates deterministic ore placement for ten stacked 64×64 layers from a world seed. OreTypes,
 * DistTypes and the columns of OreFrequency are parallel arrays indexed by ore type. For each
 * layer and ore type, Init turns the frequency into a cell budget, then drops rectangular patches
 * at pseudo-random spots until that budget is used up. It draws the spots from a linear
 * congruential sequence, so the same seed always gives the same map.
 */
using Prilerel.World;
using SpaceMiner.GameObjects.Tiles;

namespace SpaceMiner.XM_TerrainSystem.Biome_01
{
    public class OreMap
    {
        protected enum DistType
        {
            VEIN_CLUMP,
            LONG_VEIN,
            LARGE_CLUMP,
            VEIN,
            CLUMP,
            ISO
        }

        /// <summary>
        /// Layers is set to 10 in the constructor and must match the 10 rows of OreFrequency.
        /// Changing LayerX or LayerZ after construction would disagree with the sizes of the
        /// allocated arrays.
        /// </summary>
        public int Layers;
        public int LayerX = 64;
        public int LayerZ = 64;
        
        /// <summary>
        /// Each layer is a flat array indexed as z * LayerX + x. A cell holds an OreTypes value,
        /// and 0 (the array default) in cells that got no ore.
        /// </summary>
        public byte[][] OreLayers;

        public byte[] OreTypes = { 
            (byte)TileType.Iron, 
            (byte)TileType.Sulfur, 
            (byte)TileType.Copper, 
            (byte)TileType.Nickel, 
            (byte)TileType.Cobalt,
            (byte)TileType.Arkenium,
            (byte)TileType.Grayfelt,
            (byte)TileType.Uranium,
            (byte)TileType.UraniumII,
        };
        /// <summary>
        /// Entry i sets the patch shape for OreTypes[i], so reordering one array means reordering
        /// the other.
        /// </summary>
        protected DistType[] DistTypes = {
            DistType.VEIN_CLUMP, 
            DistType.LONG_VEIN, 
            DistType.LARGE_CLUMP, 
            DistType.VEIN, 
            DistType.VEIN, 
            DistType.CLUMP,
            DistType.ISO,
            DistType.LARGE_CLUMP,
            DistType.ISO
        };
                    
        /// <summary>
        /// Row = layer, column = ore type. Each value is the fraction of a layer's cells to fill,
        /// e.g. iron on layer 0: 0.1 × 64 × 64 = 409.6, which truncates to 409 cells.
        /// </summary>
        public float[,] OreFrequency = {
	                {0.1f, 0.03f, 0.005f, 0f, 0f, 0f, 0f, 0f, 0f},          //Layer 0
                    {0.08f, 0.02f, 0.01f, 0f, 0f, 0f, 0f, 0f, 0f},
                    {0.06f, 0.01f, 0.03f, 0.005f, 0f, 0f, 0f, 0f, 0f},
                    {0.06f, 0f, 0.01f, 0.01f, 0f, 0f, 0f, 0f, 0f},
                    {0.04f, 0f, 0f, 0.02f, 0f, 0f, 0f, 0f, 0f},
                    {0.02f, 0f, 0f, 0.01f, 0f, 0f, 0f, 0f, 0f},              //Layer 5
                    {0.01f, 0.00125f, 0f, 0.00125f, 0.01f, 0.01f, 0f, 0f, 0f},
                    {0f, 0.00125f, 0.005f, 0.00125f, 0.02f, 0.03f, 0.01f, 0f, 0f},
                    {0f, 0f, 0.00125f, 0.005f, 0.01f, 0.01f, 0.01f, 0.01f, 0.0025f},
                    {0f, 0f, 0f, 0.005f, 0f, 0f, 0.02f, 0.005f, 0.005f},
	            };

        public OreMap()
	    {
            Layers = 10;
            OreLayers = new byte[Layers][];
            for (int layer = 0; layer < Layers; layer++)
            {
                OreLayers[layer] = new byte[LayerX*LayerZ];
            }
	    }
        
        /// <summary>
        /// Writes onto the existing OreLayers without clearing them. Later patches overwrite
        /// earlier ones, including ore of a type placed earlier in the same layer. xadd and zadd
        /// persist across placements, so a type with no case in the switch (CLUMP) reuses the
        /// previous placement's offsets, or 0,0 on the very first one.
        /// </summary>
        public void Init(int worldSeed)
        {
            int xadd = 0, zadd = 0;
            uint rand = (uint)worldSeed;

	        for(int layer = 0; layer < Layers; layer++)
            {
                for (int type = 0; type < OreTypes.Length; type++)
                {
                    // A frequency small enough to give under one cell truncates to 0, and that
                    // type is skipped for the layer.
                    int clumps = (int)(OreFrequency[layer, type] * LayerX * LayerZ);

                    while (clumps != 0)
                    {
                        rand = CellNoise.lcgRandom(rand);
                        // rand / uint.MaxValue lies in [0,1]. Scaling by 63 and adding 0.5 before
                        // truncating rounds it to 0..63, so the edge cells get half the chance of
                        // the others.
                        int x = (int)(((LayerX - 1) * ((float)rand / (float)uint.MaxValue)) + 0.5f);
                        rand = CellNoise.lcgRandom(rand);
                        int z = (int)(((LayerZ - 1) * ((float)rand / (float)uint.MaxValue)) + 0.5f);

                        switch (DistTypes[type])
                        {
                            case DistType.VEIN_CLUMP:
                                rand = CellNoise.lcgRandom(rand);
                                // The low bit of the next random value picks the orientation.
                                // VEIN_CLUMP, for example, gives 2,6 or 6,2.
                                if ((rand & 0x1) == 1)
                                {
                                    xadd = 2;
                                    zadd = 6;
                                }
                                else
                                {
                                    xadd = 6;
                                    zadd = 2;
                                }
                                break;
                            case DistType.LONG_VEIN:
                                    rand = CellNoise.lcgRandom(rand);
                                    if ((rand & 0x1) == 1)
                                    {
                                        xadd = 0;
                                        zadd = 5;
                                    }
                                    else
                                    {
                                        xadd = 5;
                                        zadd = 0;
                                    }
                                    break;
                            case DistType.LARGE_CLUMP:
                                rand = CellNoise.lcgRandom(rand);
                                if ((rand & 0x1) == 1)
                                {
                                    xadd = 1;
                                    zadd = 2;
                                }
                                else
                                {
                                    xadd = 2;
                                    zadd = 1;
                                }
                                    break;
                            case DistType.VEIN:
                                rand = CellNoise.lcgRandom(rand);
                                if ((rand & 0x1) == 1)
                                {
                                    xadd = 0;
                                    zadd = 3;
                                }
                                else
                                {
                                    xadd = 3;
                                    zadd = 0;
                                }
                                break;
                            // ISO draws no new value and reuses the low bit of the z draw.
                            case DistType.ISO: // Iso 1/4 Vein
                                if ((rand & 0x1) == 1)
                                {
                                    xadd = 0;
                                    zadd = 1;
                                }
                                else
                                {
                                    xadd = 1;
                                    zadd = 0;
                                }
                                break;
                        }

                        // The patch is (2·xadd+1) × (2·zadd+1) cells. VEIN_CLUMP gives 5 × 13 = 65
                        // cells, and ISO gives 3.
                        for (int vz = -zadd; vz <= zadd; vz++)
                        {
                            for (int vx = -xadd; vx <= xadd; vx++)
                            {
                                // The budget can run out partway through a rectangle, so the last
                                // patch of a type may be cut short. Cells that were already ore
                                // still count against the budget.
                                if (clumps != 0)
                                {
                                    // Adding LayerZ or LayerX before the modulo keeps the index
                                    // non-negative, since no offset goes below -6. Patches
                                    // therefore wrap around the layer edges, e.g. x = 0 with vx =
                                    // -2 lands on column 62.
                                    OreLayers[layer][((z + vz + LayerZ) % LayerZ) * LayerX + (x + vx + LayerX) % LayerX] = OreTypes[type];
                                    clumps--;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
