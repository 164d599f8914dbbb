/*
 * Builds a seeded grid of byte layer values, 17 levels of 16 by 16 cells. Init fills the grid with
 * two base values, then carves three passes of features: big crosses, medium spheres and vertical
 * columns. Each pass writes its own value over whatever was there, so later passes win where they
 * overlap. Every random choice comes from advancing tempSeed through CellNoise.lcgRandom, so
 * changing the number or order of draws changes every placement that follows.
 */
using System;
using System.Linq;
using Prilerel.World;

namespace SpaceMiner.XM_TerrainSystem.Biome_01
{
    public class RockMap
    {
        public const int HALF_CHUNKS_WIDE = 16;
        public const int HALF_CHUNKS_HIGH = 17;

        public byte[] RockLayers;

        public RockMap()
        {
            // The flat layout is level-major: index = y*256 + z*16 + x, so 17 * 16 * 16 = 4352
            // entries.
            RockLayers = new byte[HALF_CHUNKS_HIGH * HALF_CHUNKS_WIDE * HALF_CHUNKS_WIDE];
        }

        public void Init(int worldSeed)
        {
            //----// Add caves 
            for (int i = 0; i < 512; i++)
            {
                // 512 entries are exactly levels 0 and 1 (2 * 256), which get one value; all
                // higher levels get the other.
                RockLayers[i] = 8;
            }
            for (int i = 512; i < HALF_CHUNKS_HIGH * HALF_CHUNKS_WIDE * HALF_CHUNKS_WIDE; i++)
            {
                RockLayers[i] = 62;
            }

            uint tempSeed = (uint)worldSeed;

            tempSeed = CellNoise.lcgRandom(tempSeed);
            // Between 5 and 9 big features, because tempSeed % 5 gives 0 to 4.
            uint numBigCaves = (tempSeed % 5) + 5;
            for (int i = 0; i < numBigCaves; i++)
            {
                {
                    tempSeed = CellNoise.lcgRandom(tempSeed);
                    int xPos = (int)(tempSeed % HALF_CHUNKS_WIDE);
                    tempSeed = CellNoise.lcgRandom(tempSeed);
                    int yPos = 0;
                    // The same draw sets both the depth band and the level offset, so the two
                    // values are correlated.
                    int depth = (int)(tempSeed % HALF_CHUNKS_WIDE);
                    if (depth >= HALF_CHUNKS_WIDE - 2)
                    {
                        // Depth 14 or 15 places the feature on levels 12 to 15; depth 11 to 13
                        // places it on levels 8 to 11; lower depths give levels 4 to 7.
                        yPos = 12 + (int)(tempSeed % 4);
                    }
                    else if (depth >= HALF_CHUNKS_WIDE - 5)
                    {
                        yPos = 8 + (int)(tempSeed % 4);
                    }
                    else if (depth >= HALF_CHUNKS_WIDE - 9)
                    {
                        yPos = 4 + (int)(tempSeed % 4);
                    }
                    else
                    {
                        yPos = 4 + (int)(tempSeed % 4);
                    }

                    tempSeed = CellNoise.lcgRandom(tempSeed);
                    int zPos = (int)(tempSeed % HALF_CHUNKS_WIDE);

                    for (int depthStep = -2; depthStep <= 2; depthStep++)
                    {
                        for (int xStep = -1; xStep <= 1; xStep++)
                        {
                            for (int zStep = -1; zStep <= 1; zStep++)
                            {
                                // Keeps only the centre and its four edge neighbours, a plus
                                // shape, on each of the five levels from yPos-2 to yPos+2.
                                if ((zStep * zStep + xStep * xStep) <= 1)
                                {
                                    // The level is clamped to 0..16, which always stays inside the
                                    // 17 levels; overshooting offsets pile onto the edge level.
                                    int sY = Math.Max(0, Math.Min(HALF_CHUNKS_WIDE, yPos + depthStep));
                                    // Adding 16 before the modulo makes negative offsets wrap: x =
                                    // 0 with step -1 gives (0 - 1 + 16) % 16 = 15.
                                    int sX = (xPos + zStep + HALF_CHUNKS_WIDE) % HALF_CHUNKS_WIDE;
                                    int sZ = (zPos + xStep + HALF_CHUNKS_WIDE) % HALF_CHUNKS_WIDE;
                                    RockLayers[sY * HALF_CHUNKS_WIDE * HALF_CHUNKS_WIDE + sZ * HALF_CHUNKS_WIDE + sX] = 8;
                                }
                            }
                        }
                    }
                }
            }

            tempSeed = CellNoise.lcgRandom(tempSeed);
            // Between 10 and 29 medium features.
            uint numMediumCaves = (tempSeed % 20) + 10;
            for (int i = 0; i < numMediumCaves; i++)
            {
                {
                    tempSeed = CellNoise.lcgRandom(tempSeed);
                    int xPos = (int)(tempSeed % HALF_CHUNKS_WIDE);
                    tempSeed = CellNoise.lcgRandom(tempSeed);
                    int yPos = 0;

                    // The level ranges over 0 to 16, so these can reach the top and bottom levels.
                    yPos = (int)(tempSeed % (HALF_CHUNKS_WIDE + 1));

                    tempSeed = CellNoise.lcgRandom(tempSeed);
                    int zPos = (int)(tempSeed % HALF_CHUNKS_WIDE);

                    for (int depthStep = -2; depthStep <= 2; depthStep++)
                    {
                        for (int xStep = -2; xStep <= 2; xStep++)
                        {
                            for (int zStep = -2; zStep <= 2; zStep++)
                            {
                                // A sphere of radius 2 over all three axes: (1, 1, 1) is kept
                                // since 3 <= 4, but (2, 1, 0) is dropped since 5 > 4.
                                if ((zStep * zStep + xStep * xStep + depthStep * depthStep) <= 4)
                                {
                                    int sY = Math.Max(0, Math.Min(HALF_CHUNKS_WIDE, yPos + depthStep));
                                    int sX = (xPos + zStep + HALF_CHUNKS_WIDE) % HALF_CHUNKS_WIDE;
                                    int sZ = (zPos + xStep + HALF_CHUNKS_WIDE) % HALF_CHUNKS_WIDE;
                                    RockLayers[sY * HALF_CHUNKS_WIDE * HALF_CHUNKS_WIDE + sZ * HALF_CHUNKS_WIDE + sX] = 2;
                                }
                            }
                        }
                    }
                }
            }

            tempSeed = CellNoise.lcgRandom(tempSeed);
            // Between 20 and 59 columns, each carved in a single x and z cell with no wrapping.
            uint numChasms = (tempSeed % 40) + 20;
            for (int i = 0; i < numChasms; i++)
            {
                {
                    tempSeed = CellNoise.lcgRandom(tempSeed);
                    int xPos = (int)(tempSeed % HALF_CHUNKS_WIDE);
                    tempSeed = CellNoise.lcgRandom(tempSeed);
                    int yPos = 0;
                    yPos = (int)(tempSeed % (HALF_CHUNKS_WIDE + 1));

                    tempSeed = CellNoise.lcgRandom(tempSeed);
                    int zPos = (int)(tempSeed % HALF_CHUNKS_WIDE);

                    for (int depthStep = -5; depthStep <= 5; depthStep++)
                    {
                        // The eleven levels yPos-5..yPos+5 are clamped, so a column starting at
                        // yPos = 2 writes level 0 four times and reaches only up to level 7.
                        int sY = Math.Max(0, Math.Min(HALF_CHUNKS_WIDE, yPos + depthStep));
                        RockLayers[sY * HALF_CHUNKS_WIDE * HALF_CHUNKS_WIDE + zPos * HALF_CHUNKS_WIDE + xPos] = 7;
                    }
                }
            }
        }
    }
}
