/*
 * Fills one chunk's voxel bytes, indexed y*256 + z*16 + x, with terrain, caves, ores, at most one
 * tree, and either a spawn-area structure or a mob nest. Generate first samples noise on a coarse
 * grid of 5x5 columns by 33 levels, spaced four voxels apart, into instance arrays that each call
 * clears and refills. It then interpolates those samples for every voxel column, blends several
 * biome height maps into a surface height, and walks down from y 126 choosing voxel types, with
 * ore choice delegated to GetDepthType and the ore-chance tables built in the constructor. Terrain
 * bytes are written only where the byte is still 0, so nonzero bytes already set by tree building
 * are kept. StructureGenerator runs last and overwrites terrain with the crash site, the bot tower
 * or a nest, chosen by the chunk's position relative to GlobalHelpers.Spawn.
 */
namespace SpaceMiner.XM_TerrainSystem {
    using System;
    using Prilerel;
    using Prilerel.TerrainSystem;
    using Prilerel.ParticleSystems;
    using Prilerel.Primitive;
    using Prilerel.World;
    using Microsoft.Xna.Framework;
    using SpaceMiner.GameObjects;
    using ZalbeTo;

    class ClassicTerrain : TerrainGenerator {

        /// <summary>
        /// Spacing of the coarse sample grid in voxels. SMOOTHSIZE_INV (1/4) and SMOOTHSIZE_SHIFT
        /// (log2 of 4) must match it, because the interpolation finds a voxel's cell with &gt;&gt;
        /// SMOOTHSIZE_SHIFT and its position inside the cell with &amp; (SMOOTHSIZE - 1) and *
        /// SMOOTHSIZE_INV.
        /// </summary>
        const int SMOOTHSIZE = 4;
        const double SMOOTHSIZE_INV = 1.0 / 4;
        const int SMOOTHSIZE_SHIFT = 2;
        const int SMOOTHSIZEY = 4;
        const int TREESAFERADIUS = 6;
        /// <summary>
        /// Five samples per horizontal axis is 16/4 + 1, so the last cell (samples 3 and 4) reaches
        /// the chunk's far edge. 33 levels is 128/4 + 1. Generate also uses literal 5, 25 and 4 in
        /// its index math, so changing these constants requires changing those literals too.
        /// </summary>
        const int arrayWidth = 5;
        const int arrayHeight = 33;
        /// <summary>
        /// Measured in chunks. BuildMobSpawn skips every chunk whose squared chunk distance from
        /// the spawn chunk is below 25.
        /// </summary>
        const int MOB_SPAWN_FREE_ZONE_RADIUS = 5;
        /// <summary>
        /// Upper bound on the per-chunk noise value. A nest is attempted only when that value lies
        /// in (0, 0.05], and the value also picks the nest's column.
        /// </summary>
        const float MOB_SPAWN_PLACE_CHANCE = 0.05f;


        /// <summary>
        /// Face a light disk is mounted on. AddLightDisk sets a position and normal only for
        /// TopFace and BottomFace. The side values leave both at Vector3.Zero.
        /// </summary>
        public enum LightPosition {
            TopFace,
            BottomFace,
            SideFace1,
            SideFace2,
            SideFace3,
            SideFace4,
        }

        /// <summary>
        /// Set spawn height to be used as reference for spawn point
        /// </summary>
        /// <param name="spawnheight"></param>
        void SetPlayerSpawnHeight(int spawnheight) {

            // The spawn is placed three voxels above the surface voxel passed in. For example, a
            // surface found at y 55 gives a SpawnHeight and SpawnPoint.Y of 58. SpawnHeightSet
            // marks the value as valid.
            GlobalHelpers.SpawnHeight = spawnheight+3;
            GlobalHelpers.SpawnPoint.Y = spawnheight + 3;
            GlobalHelpers.SpawnHeightSet = true;

            // A player that is not yet loaded is reset and placed at its current avatar position.
            // The particle origin below follows that position in either case.
            if (!Player.PlayerOne.IsLoaded) {
                Player.PlayerOne.PlayerController.ResetForRespawn(0);
                Player.PlayerOne.PlayerController.SetPositionOnInit(((Prilerel.GameObjects.WorldAvatar)Player.PlayerOne).Position);
            }

            ParticleSystemManager.Manager.ParticleSystemOrigin = ((Prilerel.GameObjects.WorldAvatar)Player.PlayerOne).Position;

        }

        /// <summary>
        /// Base height for every height map and for the altitude thresholds that pick surface and
        /// subsurface types.
        /// </summary>
        private int GROUNDHEIGHT = 64;
        
        /// <summary>
        /// 5x5 per-column sample grids indexed x + z*5, filled in Generate's first pass and read
        /// back by bilinear interpolation.
        /// </summary>
        double[] cratersHeights = new double[arrayWidth * arrayWidth];
        double[] mountainHeights = new double[arrayWidth * arrayWidth];
        double[] crevasseHeights = new double[arrayWidth * arrayWidth];
        double[] spireHeights = new double[arrayWidth * arrayWidth];
        double[] islands = new double[arrayWidth * arrayWidth];
        double[] craters = new double[arrayWidth * arrayWidth];
        /// <summary>
        /// 5x5x33 volume grids indexed x + z*5 + y*25, for 825 entries each. densities drives caves
        /// and rock bands. The four ore grids feed GetDepthType.
        /// </summary>
        double[] densities = new double[arrayWidth * arrayWidth * arrayHeight];
        double[] biomes = new double[arrayWidth * arrayWidth];
        double[] ore1Densities = new double[arrayWidth * arrayWidth * arrayHeight];
        double[] ore2Densities = new double[arrayWidth * arrayWidth * arrayHeight];
        double[] ore3Densities = new double[arrayWidth * arrayWidth * arrayHeight];
        double[] ore4Densities = new double[arrayWidth * arrayWidth * arrayHeight];
        double[] treeDensities = new double[arrayWidth * arrayWidth];
        /// <summary>
        /// One-element scratch buffer passed by ref to every CellNoise call here, shared by
        /// Generate and treeValue.
        /// </summary>
        float[] dc_array = new float[1];

        /// <summary>
        /// Precomputes getOreChance for y from -128 to 128 into slot 128 + y of the three span
        /// tables (each centred on 0 with density 1). GetDepthType reads slot 128 + y - k, so the
        /// tables must be filled before any Generate call.
        /// </summary>
        public ClassicTerrain() {

            ///LITTLE OPTIMIZATION TO MAKE ORE GENERATION FASTER
            for (int y = -128; y <= 128; y++) {
                // Example for span 20: y = 10 gives 1 - 100/400 = 0.75, and any |y| of 20 or more
                // gives 0.
                span20_oreChanceTable[128 + y] = getOreChance(y, 20, 0, 1d);
                span25_oreChanceTable[128 + y] = getOreChance(y, 25, 0, 1d);
                span30_oreChanceTable[128 + y] = getOreChance(y, 30, 0, 1d);
            }
        }

        /// <summary>
        /// All four corner weights are 0, so circularity3 is 0 in every column and the
        /// island-height noise is never sampled.
        /// </summary>
        public override void Generate(VLockData vlock, System.Collections.Generic.List<Prilerel.Primitive.Vector3i> mobSpawnPoints) {
            Generate(vlock, mobSpawnPoints, 0, 0, 0, 0);
        }

        /// <summary>
        /// ul, ur, ll and lr are corner weights that are blended bilinearly across the chunk. Where
        /// the blended weight is nonzero, an island height replaces part of the biome height.
        /// </summary>
        public void Generate(VLockData vlock, System.Collections.Generic.List<Prilerel.Primitive.Vector3i> mobSpawnPoints, float ul, float ur, float ll, float lr) {
            // WorldSeed is added only to the X sampling coordinate, so a different seed slides the
            // noise field along X. The uint casts wrap negative chunk coordinates, and the int
            // casts below turn them back into signed starts.
            uint globalX = (uint)(vlock.VLockX * 16) + GlobalHelpers.WorldSeed;
            uint globalZ = (uint)(vlock.VLockZ * 16);

            int startX = (int)globalX;
            int startZ = (int)globalZ;

            // Chunk coordinate taken modulo 16000 and then scaled to voxels. It is used only for
            // the island noise. C# % keeps the sign, so negative chunks give negative offsets.
            float offsetX = vlock.VLockX % 16000 * 16;
            float offsetZ = vlock.VLockZ % 16000 * 16;

            byte[] data = vlock.VoxelData;

            // A structure is chosen purely by chunk position: the chunk at (Spawn + 3, Spawn - 3)
            // gets the bot tower, the chunk at (Spawn, Spawn) gets the crash site, and every other
            // chunk gets None. treesAllowed limits each chunk to one tree.
            StructureType structType = StructureType.None;
            int structHeight = 0;
            bool treesAllowed = true;

            if (vlock.VLockX == GlobalHelpers.Spawn + 3 && vlock.VLockZ == GlobalHelpers.Spawn - 3) {
                structType = StructureType.BotTower1;
            }

            if (vlock.VLockX == GlobalHelpers.Spawn && vlock.VLockZ == GlobalHelpers.Spawn) {
                structType = StructureType.CrashSite;
            }


            // The sample arrays are fields reused from the previous call, so they are zeroed here
            // before the first pass refills them.
            System.Array.Clear(cratersHeights, 0, 25);
            System.Array.Clear(mountainHeights, 0, 25);
            System.Array.Clear(crevasseHeights, 0, 25);
            System.Array.Clear(spireHeights, 0, 25);
            System.Array.Clear(cratersHeights, 0, 25);
            System.Array.Clear(islands, 0, 25);
            System.Array.Clear(craters, 0, 25);
            System.Array.Clear(biomes, 0, 25);
            System.Array.Clear(treeDensities, 0, 25);
            System.Array.Clear(densities, 0, arrayWidth * arrayWidth * arrayHeight);
            System.Array.Clear(ore1Densities, 0, arrayWidth * arrayWidth * arrayHeight);
            System.Array.Clear(ore2Densities, 0, arrayWidth * arrayWidth * arrayHeight);
            System.Array.Clear(ore3Densities, 0, arrayWidth * arrayWidth * arrayHeight);
            System.Array.Clear(ore4Densities, 0, arrayWidth * arrayWidth * arrayHeight);

            // First pass: sample columns x and z from 0 to 4, four voxels apart. Sample 4 lies at
            // startX + 16, which is sample 0 of the next chunk along X, so interpolated values
            // meet at chunk borders.
            for (int x = 0; x <= 4; x++) {
                uint hl_x = (uint)(startX + x * 4);
                for (int z = 0; z <= 4; z++) {
                    uint hl_z = (uint)(startZ + z * 4);

                    // Three cell-noise lookups per column at scales 200, 100 and 40 with different
                    // seeds. Only the X component of each result is used, for valleys, crater
                    // density and larger craters.
                    Vector4 valleys = CellNoise.CellNoise2DFunc(new Vector2(hl_x / 200f, hl_z / 200f), 123, ref dc_array, 2);
                    Vector4 craterDensity = CellNoise.CellNoise2DFuncCrater(new Vector2(hl_x / 100f, hl_z / 100f), 12, ref dc_array, 2);
                    Vector4 largerCraters = CellNoise.CellNoise2DFuncCrater(new Vector2(hl_x / 40f, hl_z / 40f), 1234, ref dc_array, 1);

                    // Vertical samples 0 to 32 are taken every four voxels, so they cover heights
                    // 0 to 128.
                    for (int y = 0; y <= 32; y++) {
                        uint hl_y = (uint)(y * 4);

                        // Cave and rock density mixes four noise scales with weights 0.1, 0.3, 0.3
                        // and 0.1. The 0.02 vertical factor on the first term stretches that layer
                        // less along Y than along X and Z.
                        double perlinFeatures = PerlinSimplexNoise.noise(hl_x * 0.001f, hl_y * 0.02f, hl_z * 0.001f);
                        double largePerlinFeatures = PerlinSimplexNoise.noise(hl_x * 0.025f, hl_y * 0.025f, hl_z * 0.025f);
                        double caveFeatures = PerlinSimplexNoise.noise(hl_x * 0.05f, hl_y * 0.05f, hl_z * 0.05f);
                        double perlin = PerlinSimplexNoise.noise(hl_x * 1f, hl_y * 1f, hl_z * 1f);
                        // Volume layout: x varies fastest, then z (stride 5), then y (stride 25).
                        int index3D = (x + z * 5 + y * 5 * 5);

                        densities[index3D] = perlinFeatures * 0.1 + largePerlinFeatures * 0.3 + caveFeatures * 0.3 + perlin * 0.1;

                        // The four ore fields come from the same noise with X shifted by 0, +10,
                        // -200 and -100, which gives four separate fields. Later they are
                        // interpolated into d1 to d4 for GetDepthType.
                        ore1Densities[index3D] = PerlinSimplexNoise.noise(hl_x * 0.6f, hl_y * 1f, hl_z * 0.6f);
                        ore2Densities[index3D] = PerlinSimplexNoise.noise((hl_x + 10) * 0.6f, hl_y * 1f, hl_z * 0.6f);
                        ore3Densities[index3D] = PerlinSimplexNoise.noise((hl_x - 200) * 0.6f, hl_y * 1f, hl_z * 0.6f);
                        ore4Densities[index3D] = PerlinSimplexNoise.noise((hl_x - 100) * 0.5f, hl_y * 1f, hl_z * 0.5f);

                    }

                    // Crater biome height around GROUNDHEIGHT. Example: with valleys.X = 1,
                    // craterDensity.X = 0.1 and largerCraters.X = 1, it is 64 + (5 - 0 - (1 - 1))
                    // - 0 = 69. Lower cell-noise values lower the ground.
                    cratersHeights[x + z * arrayWidth] = GROUNDHEIGHT + (5d - (1f - valleys.X) * 15f - (1f - craterDensity.X * 10)) - (1f - largerCraters.X) * 5;
                    // densities[x + z*5] is the y = 0 level of this column in the volume grid, so
                    // mountain and spire heights use the bottom density sample.
                    mountainHeights[x + z * arrayWidth] = GROUNDHEIGHT + (5 + densities[x + z * arrayWidth] * 30);
                    spireHeights[x + z * arrayWidth] = GROUNDHEIGHT + (densities[x + z * arrayWidth] * 5 + (1f - largerCraters.X) * 20);
                    double pnoise = 0;
                    // Crevasse profile from low-frequency noise: 0 up to 0.5, rising linearly to 1
                    // by 0.6, flat to 0.7, falling to 0 by 0.8, and 0 above. Height is 64 + 15 -
                    // 15*pnoise + density*5. For example, noise 0.55 gives pnoise 0.5 and a base
                    // of 71.5.
                    double weightedCrevasses = PerlinSimplexNoise.noise(hl_x * 0.01f, hl_z * 0.01f);
                    if (weightedCrevasses > 0.8) {
                        pnoise = 0;
                    } else if (weightedCrevasses > 0.7) {
                        pnoise = 1 - (weightedCrevasses - 0.7) * 10;
                    } else if (weightedCrevasses > 0.6) {
                        pnoise = 1;
                    } else if (weightedCrevasses > 0.5) {
                        pnoise = ((weightedCrevasses - 0.5) * 10);
                    } else {
                        pnoise = 0;
                    }
                    crevasseHeights[x + z * arrayWidth] = GROUNDHEIGHT + (15 - pnoise * 15 + densities[x + z * arrayWidth] * 5);
                    // Very low-frequency biome value, later mapped to crevasse, crater, spire and
                    // mountain weights. treeDensities feeds treeValue.
                    biomes[x + z * arrayWidth] = PerlinSimplexNoise.noise(hl_x * 0.0003f, hl_z * 0.0003f);
                    treeDensities[x + z * arrayWidth] = PerlinSimplexNoise.noise(hl_x * 0.005f, hl_z * 0.005f);

                    // Raw cell-noise values kept for interpolation. island scales the floating ore
                    // layers and picks surface colours, and craters (read as islandCraters) gates
                    // the biome surface types.
                    islands[x + z * arrayWidth] = craterDensity.X;
                    craters[x + z * arrayWidth] = largerCraters.X;


                }
            }

            // Presets the y = 0 layer (the first 256 bytes). The column walk below stops at y 1,
            // so this layer is not touched again by Generate.
            for (int index = 0; index < 256; index++)
                data[index] = 9;

            // isSpawn covers the 3x3 block of chunks from Spawn - 1 to Spawn + 1 on both axes.
            bool isSpawn = vlock.VLockZ >= GlobalHelpers.Spawn - 1 && vlock.VLockZ <= GlobalHelpers.Spawn + 1 && vlock.VLockX >= GlobalHelpers.Spawn - 1 && !(vlock.VLockX > GlobalHelpers.Spawn + 1);
            // sx comes from VLockZ and is later offset by inLockZ, and sz comes from VLockX and is
            // offset by inLockX. Each sum is therefore the offset from the world voxel Spawn*16 +
            // 8 along a single axis.
            float sx = vlock.VLockZ * 16 - (GlobalHelpers.Spawn * 16 + 8);
            float sz = vlock.VLockX * 16 - (GlobalHelpers.Spawn * 16 + 8);

            // Scratch light filled by VoxLight.GetVoxLight for each light-emitting voxel type
            // placed in the walk.
            VoxLight light = default(VoxLight);

            // Per-X interpolation weights. Example: inLockX 6 gives cell 1, distanceX 2.5 and
            // weight 0.625, so the value is 0.375 of sample 1 plus 0.625 of sample 2. The +0.5
            // keeps weights between 0.125 and 0.875, never exactly on a sample.
            for (int inLockX = 0; inLockX < 16; inLockX++) {
                int NearestX = inLockX >> SMOOTHSIZE_SHIFT;

                double distanceX = (inLockX & (SMOOTHSIZE - 1)) + 0.5;

                double distanceXPercent = distanceX * SMOOTHSIZE_INV;
                double distanceInvX = (1 - distanceXPercent);

                for (int inLockZ = 0; inLockZ < 16; inLockZ++) {
                    // Bilinear blend of the corner weights, first along Z (ul to ll and ur to lr)
                    // and then across X, in 1/16 steps. Example with ul = 1 and the rest 0 at
                    // (8,8): circularity is 0.5, circularity2 is 0 and circularity3 is 0.25.
                    float circularity = ul + (ll - ul) * (inLockZ) * 0.0625f;
                    float circularity2 = ur + (lr - ur) * (inLockZ) * 0.0625f;
                    float circularity3 = circularity + (circularity2 - circularity) * inLockX * 0.0625f;
                    float islandHeight = 0;
                    // Island height is computed only where the blended weight is nonzero. The
                    // squared map value is never negative, so islands sit at or above
                    // GROUNDHEIGHT. For example, mapx 0.5 and mapy 0 give 0.11^2 * 80 = 0.968.
                    if (circularity3 != 0) {
                        float mapx = PerlinSimplexNoise.noise((offsetX + inLockX) * 0.015f, (offsetZ + inLockZ) * 0.015f);
                        float mapy = PerlinSimplexNoise.noise((offsetX + inLockX) * 0.03f, (offsetZ + inLockZ) * 0.03f);
                        float map = mapx * 0.22f + mapy * 0.11f;
                        map = map * map * 2 * 40;
                        islandHeight = GROUNDHEIGHT + map;
                    }
                    int NearestZ = inLockZ >> SMOOTHSIZE_SHIFT;

                    double distanceZ = (inLockZ & (SMOOTHSIZE - 1)) + 0.5;
                    double distanceZPercent = distanceZ * SMOOTHSIZE_INV;
                    double distanceInvZ = (1 - distanceZPercent);

                    // Grid corners for the bilinear blends: +5 is the next Z sample and +1 is the
                    // next X sample. Each blend mixes along X on row z (tx1) and on row z + 1
                    // (tx2), then mixes those along Z.
                    int TopLeft = NearestX + NearestZ * 5;
                    int TopRight = TopLeft + 5;
                    int BottomLeft = TopLeft + 1;
                    int BottomRight = TopLeft + 5 + 1;

                    //biome generation code
                    double tx1 = distanceInvX * biomes[TopLeft] + distanceXPercent * biomes[BottomLeft];
                    double tx2 = distanceInvX * biomes[TopRight] + distanceXPercent * biomes[BottomRight];
                    double biome = distanceInvZ * tx1 + distanceZPercent*tx2;

                    tx1 = distanceInvX * islands[TopLeft] + distanceXPercent * islands[BottomLeft];
                    tx2 = distanceInvX * islands[TopRight] + distanceXPercent * islands[BottomRight];
                    double island = distanceInvZ * tx1 + distanceZPercent * tx2;

                    tx1 = distanceInvX * treeDensities[TopLeft] + distanceXPercent * treeDensities[BottomLeft];
                    tx2 = distanceInvX * treeDensities[TopRight] + distanceXPercent * treeDensities[BottomRight];
                    double treeDensity = distanceInvZ * tx1 + distanceZPercent * tx2;


                    tx1 = distanceInvX * craters[TopLeft] + distanceXPercent * craters[BottomLeft];
                    tx2 = distanceInvX * craters[TopRight] + distanceXPercent * craters[BottomRight];
                    double islandCraters = distanceInvZ * tx1 + distanceZPercent * tx2;

                    tx1 = distanceInvX * cratersHeights[TopLeft] + distanceXPercent * cratersHeights[BottomLeft];
                    tx2 = distanceInvX * cratersHeights[TopRight] + distanceXPercent * cratersHeights[BottomRight];
                    double crater = distanceInvZ * tx1 + distanceZPercent * tx2;

                    tx1 = distanceInvX * mountainHeights[TopLeft] + distanceXPercent * mountainHeights[BottomLeft];
                    tx2 = distanceInvX * mountainHeights[TopRight] + distanceXPercent * mountainHeights[BottomRight];
                    double mountains = distanceInvZ * tx1 + distanceZPercent * tx2;

                    tx1 = distanceInvX * crevasseHeights[TopLeft] + distanceXPercent * crevasseHeights[BottomLeft];
                    tx2 = distanceInvX * crevasseHeights[TopRight] + distanceXPercent * crevasseHeights[BottomRight];
                    double crevasses = distanceInvZ * tx1 + distanceZPercent * tx2;

                    tx1 = distanceInvX * spireHeights[TopLeft] + distanceXPercent * spireHeights[BottomLeft];
                    tx2 = distanceInvX * spireHeights[TopRight] + distanceXPercent * spireHeights[BottomRight];
                    double spires = distanceInvZ * tx1 + distanceZPercent * tx2;

                    // A value of 1 means no tree, since a tree needs treeChance below 0.005. Only
                    // columns 7 to 9 on both axes are tested, which keeps the ±6 reach of
                    // BuildBase and BuildCanopy inside local 1 to 15.
                    float treeChance = 1f;

                    if (inLockX > 6 && inLockX < 10 && inLockZ > 6 && inLockZ < 10) {

                        treeChance = treeValue(startX + inLockX, startZ + inLockZ, treeDensity);

                    }


                    // scale flattens the spawn area toward height 55. distanceFromCenter is a
                    // squared distance: below 64 (radius 8) the ground is fully flattened, and
                    // between 64 and 576 (radius 24) flattening falls off linearly over 514. For
                    // example, a squared distance of 320 gives scale ≈ 0.502.
                    double scale = 0;
                    if (isSpawn) {

                        float distanceFromCenter_X = sx + inLockZ;
                        float distanceFromCenter_Z = sz + inLockX;
                        float distanceFromCenter = distanceFromCenter_X * distanceFromCenter_X + distanceFromCenter_Z * distanceFromCenter_Z;

                        if (distanceFromCenter < 64f) {

                            scale = 1;

                        } else if (distanceFromCenter < 576f) {
                            scale = 1 - (distanceFromCenter - 64f) / 514d;

                        }

                        // Trees are suppressed anywhere in the 3x3 spawn block.
                        treeChance = 1f;
                    }

                    // Biome weights that sum to 1. s12 weights crevasses, dist12 craters, dist32
                    // spires and dist22 mountains. Below 0.2 the biome is all crevasse, 0.2 to 0.3
                    // fades crevasse into crater, 0.3 to 0.45 is crater, 0.45 to 0.55 fades into
                    // spires, 0.55 to 0.7 is spires, 0.7 to 0.8 fades into mountains, and above
                    // that is mountains. Example: biome 0.5 gives dist12 = dist32 = 0.5.
                    float dist12 = 0;
                    float dist22 = 0;
                    float dist32 = 0;
                    float s12 = 0;
                    if (biome < 0.2) {
                        s12 = 1;
                    } else if (biome < 0.3) {
                        s12 = 1 - (float)((biome - 0.2) * 10d);
                        dist12 = (float)((biome - 0.2) * 10d);
                    } else if (biome < 0.45) {
                        dist12 = 1;
                    } else if (biome < 0.55) {
                        dist32 = (float)((biome - 0.45) * 10d);
                        dist12 = 1 - (float)((biome - 0.45) * 10d);
                    } else if (biome < 0.7) {
                        dist32 = 1;
                    } else if (biome < 0.8) {
                        dist22 = (float)((biome - 0.7) * 10d);
                        dist32 = 1 - (float)((biome - 0.7) * 10d);
                    } else {
                        dist22 = 1;
                    }

                    // The blended height is then mixed with the island height by circularity3, and
                    // then with 55 by scale. Example: a height of 70 with scale 0.5 gives 62.5,
                    // truncated to 62.
                    double heightAtPoint = dist12 * crater + dist22 * mountains + crevasses * s12 + spires * dist32;
                    heightAtPoint = islandHeight * circularity3 + (1 - circularity3) * heightAtPoint;
                    int terrainTopValue = (int)((1 - scale) * heightAtPoint + scale * 55d);
                    // setFirstPass stays true until the first voxel that is not carved in the
                    // terrain branch, which becomes the surface. depth counts the terrain voxels
                    // placed since then.
                    bool setFirstPass = true;
                    int depth = 0;

                    // Walks top-down so that the first solid voxel met is the surface. Layer 0 is
                    // preset, and layer 127 is not written by this loop.
                    for (int inLockY = 126; inLockY >= 1; inLockY--) {
                        int NearestY = inLockY >> SMOOTHSIZE_SHIFT;
                        double distanceY = (inLockY & (SMOOTHSIZE - 1)) + 0.5;

                        double distanceYPercent = distanceY * SMOOTHSIZE_INV;
                        double distanceInvY = (1 - distanceYPercent);

                        // Volume corners for trilinear interpolation: +1 is the next X, +5 the
                        // next Z and +25 the next Y level. The TopRight names here are the upper
                        // level and the TopLeft names the lower one. NearestY reaches at most 31,
                        // so +25 stays within the 33 levels.
                        int TopLeftNear = NearestX + NearestY * 5 * 5 + NearestZ * 5;

                        int TopLeftFar = TopLeftNear + 5;
                        int TopRightNear = TopLeftNear + 5 * 5;
                        int TopRightFar = TopLeftNear + 5 * 5 + 5;
                        int BottomLeftNear = TopLeftNear + 1;
                        int BottomLeftFar = TopLeftNear + 5 + 1;
                        int BottomRightNear = TopLeftNear + 5 * 5 + 1;
                        int BottomRightFar = TopLeftNear + 5 * 5 + 5 + 1;



                        //compute noise function
                        double ty1Density = distanceInvX * densities[TopRightNear] + distanceXPercent * densities[BottomRightNear];
                        double ty2Density = distanceInvX * densities[TopRightFar] + distanceXPercent * densities[BottomRightFar];
                        double yDensity = distanceInvZ * ty1Density + distanceZPercent * ty2Density;


                        double by1Density = distanceInvX * densities[TopLeftNear] + distanceXPercent * densities[BottomLeftNear];
                        double by2Density = distanceInvX * densities[TopLeftFar] + distanceXPercent * densities[BottomLeftFar];
                        double yLowDensity = distanceInvZ * by1Density + distanceZPercent * by2Density;

                        // The upper-level blend is weighted by distanceYPercent. This interpolated
                        // density drives cave carving, the rock bands and the floating layers.
                        double density = distanceYPercent * yDensity + distanceInvY * yLowDensity;

                        VoxelType voxType;

                        //ORES FIRST
                        if (inLockY > terrainTopValue + 20 && dist12 > 0) {

                            // Floating layers exist only more than 20 voxels above the surface in
                            // crater-weighted biomes. densityMax is surface + 60, capped at 110.
                            // For example, a surface of 40 puts it at 100.
                            double densityMax = Math.Min(110, terrainTopValue + 60);
                            double surfaceOreFactor = 0;


                            // Above densityMax the factor falls linearly to 0 over five voxels.
                            // Below it, the factor is 1/(1 + d/5)^2 capped at 1, so 10 voxels
                            // under densityMax gives 1/9 ≈ 0.111.
                            if (inLockY > densityMax) {
                                surfaceOreFactor = 1 - (inLockY - densityMax) / 5d;
                            } else {

                                surfaceOreFactor = 1d / Math.Pow(1 + (densityMax - inLockY) / 5d, 2);
                                surfaceOreFactor = Math.Min(surfaceOreFactor, 1);

                            }

                            // Scaling by density makes the factor negative wherever density is
                            // negative, so those voxels fail the 0.01 test below and stay air. The
                            // (1 - island) term thins layers where the island noise is high.
                            surfaceOreFactor = (1 - island) * surfaceOreFactor * dist12 * density;

                            // Sand and dirt cap the islands: sand more than 3 above densityMax,
                            // dirt up to 3 above it. A band of ENDURIUM_ORE_HIGH sits at densityMax when
                            // island < 0.03. Strong densities (|d| > 0.4) become air.
                            if (inLockY < densityMax + 6 + Math.Abs(density * 6) && surfaceOreFactor > 0.01) {


                                if (density > 0.4 || density < -0.4) {

                                    voxType = VoxelType.NONE;

                                } else if (inLockY > densityMax + 3) {
                                    voxType = VoxelType.SAND;
                                } else if (inLockY > densityMax) {
                                    voxType = VoxelType.REGOLITH_RED_NOT_CAPPED;
                                } else if (inLockY >= densityMax - 1 && island < 0.03) {
                                    // densityMax is a whole number here, so this band covers at
                                    // most the two layers at densityMax - 1 and densityMax.
                                    voxType = VoxelType.ENDURIUM_ORE_HIGH;
                                } else {

                                    // Interpolates the four ore fields at this voxel with the same
                                    // corners and weights as density, producing d1 to d4.
                                    ty1Density = distanceInvX * ore1Densities[TopRightNear] + distanceXPercent * ore1Densities[BottomRightNear];
                                    ty2Density = distanceInvX * ore1Densities[TopRightFar] + distanceXPercent * ore1Densities[BottomRightFar];

                                    yDensity = distanceInvZ * ty1Density + distanceZPercent * ty2Density;

                                    by1Density = distanceInvX * ore1Densities[TopLeftNear] + distanceXPercent * ore1Densities[BottomLeftNear];
                                    by2Density = distanceInvX * ore1Densities[TopLeftFar] + distanceXPercent * ore1Densities[BottomLeftFar];
                                    yLowDensity = distanceInvZ * by1Density + distanceZPercent * by2Density;

                                    double d1 = distanceYPercent * yDensity + distanceInvY * yLowDensity;


                                    ty1Density = distanceInvX * ore2Densities[TopRightNear] + distanceXPercent * ore2Densities[BottomRightNear];
                                    ty2Density = distanceInvX * ore2Densities[TopRightFar] + distanceXPercent * ore2Densities[BottomRightFar];
                                    yDensity = distanceInvZ * ty1Density + distanceZPercent * ty2Density;


                                    by1Density = distanceInvX * ore2Densities[TopLeftNear] + distanceXPercent * ore2Densities[BottomLeftNear];
                                    by2Density = distanceInvX * ore2Densities[TopLeftFar] + distanceXPercent * ore2Densities[BottomLeftFar];
                                    yLowDensity = distanceInvZ * by1Density + distanceZPercent * by2Density;

                                    double d2 = distanceYPercent * yDensity + distanceInvY * yLowDensity;


                                    ty1Density = distanceInvX * ore3Densities[TopRightNear] + distanceXPercent * ore3Densities[BottomRightNear];
                                    ty2Density = distanceInvX * ore3Densities[TopRightFar] + distanceXPercent * ore3Densities[BottomRightFar];
                                    yDensity = distanceInvZ * ty1Density + distanceZPercent * ty2Density;

                                    by1Density = distanceInvX * ore3Densities[TopLeftNear] + distanceXPercent * ore3Densities[BottomLeftNear];
                                    by2Density = distanceInvX * ore3Densities[TopLeftFar] + distanceXPercent * ore3Densities[BottomLeftFar];
                                    yLowDensity = distanceInvZ * by1Density + distanceZPercent * by2Density;

                                    double d3 = distanceYPercent * yDensity + distanceInvY * yLowDensity;


                                    ty1Density = distanceInvX * ore4Densities[TopRightNear] + distanceXPercent * ore4Densities[BottomRightNear];
                                    ty2Density = distanceInvX * ore4Densities[TopRightFar] + distanceXPercent * ore4Densities[BottomRightFar];
                                    yDensity = distanceInvZ * ty1Density + distanceZPercent * ty2Density;

                                    by1Density = distanceInvX * ore4Densities[TopLeftNear] + distanceXPercent * ore4Densities[BottomLeftNear];
                                    by2Density = distanceInvX * ore4Densities[TopLeftFar] + distanceXPercent * ore4Densities[BottomLeftFar];
                                    yLowDensity = distanceInvZ * by1Density + distanceZPercent * by2Density;

                                    double d4 = distanceYPercent * yDensity + distanceInvY * yLowDensity;

                                    voxType = GetDepthType(d1, d2, d3, d4, density, inLockY);

                                }
                            } else {
                                // Voxels inside the floating-layer height window but outside its
                                // shape stay air.
                                voxType = VoxelType.NONE;
                            }

                        } else if (inLockY > terrainTopValue) {
                            // The gap between the surface and surface + 20, and anything above the
                            // surface outside crater biomes, is air.
                            voxType = VoxelType.NONE;
                        }
                        //terrain
                        else {
                            // Three cave-carving windows, all skipped in the crash site chunk so
                            // its ground stays solid. The first window depends on height: at y 64,
                            // y/128 is 0.5, so density between -1.0 and -0.7 is carved. Carved
                            // voxels do not clear setFirstPass, so the surface is the first
                            // uncarved voxel below them.
                            if (density + inLockY / 128f < -0.2 && density + inLockY / 128f > -0.5 && structType != StructureType.CrashSite) {
                                voxType = VoxelType.NONE;

                            } else if (density < -0.25 && density > -0.40 && structType != StructureType.CrashSite) {
                                // Second window: a fixed density band from -0.40 to -0.25, at any
                                // height.
                                voxType = VoxelType.NONE;
                            } else if (density > 0.4 && inLockY > GROUNDHEIGHT - density * 5 && structType != StructureType.CrashSite) {
                                // Third window: high density cuts voxels above GROUNDHEIGHT -
                                // 5*density. For example, density 0.6 carves everything above y
                                // 61.
                                voxType = VoxelType.NONE;
                            } else if (setFirstPass) {

                                // The surface type is picked by the first matching test, in this
                                // order: the spawn core, low crevasse ground, crater-biome or
                                // spire-biome colours where islandCraters ≤ 0.1, then altitude
                                // (above 76 + 4*density is LIGHT_BASALT, above 69 is capped
                                // regolith, otherwise SAND).
                                VoxelType terrainType;

                                if (structType == StructureType.BotTower1) {
                                    // structHeight becomes the surface y of the tower's column
                                    // (7,7) or the crash site's column (8,8), which anchors
                                    // everything StructureGenerator builds.
                                    if (inLockX == 7 && inLockZ == 7) {
                                        structHeight = inLockY;
                                    }
                                } else if (structType == StructureType.CrashSite) {
                                    if (inLockX == 8 && inLockZ == 8) {
                                        structHeight = inLockY;
                                    }
                                }

                                if (structType != StructureType.BotTower1 && structType != StructureType.CrashSite) {
                                    // Clearing treesAllowed limits the chunk to one tree.
                                    // BuildTree writes straight into data, overwriting columns
                                    // already walked, while columns walked later keep those bytes
                                    // because of the zero check below.
                                    if (treesAllowed && treeChance < 0.005f && dist12 > 0) {
                                        treesAllowed = false;
                                        BuildTree(inLockX, inLockY, inLockZ, vlock, startX, startZ);
                                    }
                                }

                                // SetPlayerSpawnHeight runs only while SpawnHeight is 0 and only
                                // at column (8,8) of the spawn chunk, so the first surface found
                                // there fixes it.
                                if (vlock.VLockX == GlobalHelpers.Spawn && vlock.VLockZ == GlobalHelpers.Spawn) {
                                    if (GlobalHelpers.SpawnHeight == 0 && inLockZ == 8 && inLockX == 8)
                                        SetPlayerSpawnHeight(inLockY);
                                }

                                // The flat core of the spawn area gets CRASH_FOAM as its surface.
                                if (vlock.VLockX == GlobalHelpers.Spawn && vlock.VLockZ == GlobalHelpers.Spawn && scale == 1) {
                                    terrainType = VoxelType.CRASH_FOAM;
                                } else if (s12 > 0.6 && inLockY < GROUNDHEIGHT + density * 3) {
                                    terrainType = VoxelType.LIGHT_BASALT;
                                } else if (islandCraters <= 0.1f && dist12 > 0.5) {
                                    if (island > 0.9) {
                                        terrainType = VoxelType.REGOLITH_YELLOW_CAPPED;
                                    } else {
                                        terrainType = VoxelType.SAND_BROWN;
                                    }
                                } else if (islandCraters <= 0.1f && dist32 > 0.5) {
                                    if (island > 0.9) {
                                        terrainType = VoxelType.SANDSTONE_RED;
                                    } else {
                                        terrainType = VoxelType.ASH;
                                    }
                                } else if (inLockY > GROUNDHEIGHT + 12 + density * 4) {
                                    terrainType = VoxelType.LIGHT_BASALT;
                                } else if (inLockY > GROUNDHEIGHT + 5) {
                                    terrainType = VoxelType.REGOLITH_RED_CAPPED;
                                } else {
                                    terrainType = VoxelType.SAND;
                                }

                                // From here on, deeper terrain voxels in this column take the
                                // subsurface branch.
                                depth++;
                                setFirstPass = false;

                                voxType = terrainType;
                            } else {
                                // The first two voxels under the surface are dirt above
                                // GROUNDHEIGHT + 5 and SANDSTONE below it. Ore selection starts
                                // at depth 2.
                                if (depth < 2) {
                                    // The two voxels under the surface are chosen only by
                                    // altitude. Ore selection begins at depth 2.
                                    if (inLockY > GROUNDHEIGHT + 5) {
                                        voxType = VoxelType.REGOLITH_RED_NOT_CAPPED;
                                    } else {
                                        voxType = VoxelType.SANDSTONE;
                                    }
                                } else {

                                    // Same four-field ore interpolation as in the floating layers,
                                    // for solid ground below depth 2.
                                    ty1Density = distanceInvX * ore1Densities[TopRightNear] + distanceXPercent * ore1Densities[BottomRightNear];
                                    ty2Density = distanceInvX * ore1Densities[TopRightFar] + distanceXPercent * ore1Densities[BottomRightFar];

                                    yDensity = distanceInvZ * ty1Density + distanceZPercent * ty2Density;

                                    by1Density = distanceInvX * ore1Densities[TopLeftNear] + distanceXPercent * ore1Densities[BottomLeftNear];
                                    by2Density = distanceInvX * ore1Densities[TopLeftFar] + distanceXPercent * ore1Densities[BottomLeftFar];
                                    yLowDensity = distanceInvZ * by1Density + distanceZPercent * by2Density;

                                    double d1 = distanceYPercent * yDensity + distanceInvY * yLowDensity;


                                    ty1Density = distanceInvX * ore2Densities[TopRightNear] + distanceXPercent * ore2Densities[BottomRightNear];
                                    ty2Density = distanceInvX * ore2Densities[TopRightFar] + distanceXPercent * ore2Densities[BottomRightFar];
                                    yDensity = distanceInvZ * ty1Density + distanceZPercent * ty2Density;


                                    by1Density = distanceInvX * ore2Densities[TopLeftNear] + distanceXPercent * ore2Densities[BottomLeftNear];
                                    by2Density = distanceInvX * ore2Densities[TopLeftFar] + distanceXPercent * ore2Densities[BottomLeftFar];
                                    yLowDensity = distanceInvZ * by1Density + distanceZPercent * by2Density;

                                    double d2 = distanceYPercent * yDensity + distanceInvY * yLowDensity;


                                    ty1Density = distanceInvX * ore3Densities[TopRightNear] + distanceXPercent * ore3Densities[BottomRightNear];
                                    ty2Density = distanceInvX * ore3Densities[TopRightFar] + distanceXPercent * ore3Densities[BottomRightFar];
                                    yDensity = distanceInvZ * ty1Density + distanceZPercent * ty2Density;

                                    by1Density = distanceInvX * ore3Densities[TopLeftNear] + distanceXPercent * ore3Densities[BottomLeftNear];
                                    by2Density = distanceInvX * ore3Densities[TopLeftFar] + distanceXPercent * ore3Densities[BottomLeftFar];
                                    yLowDensity = distanceInvZ * by1Density + distanceZPercent * by2Density;

                                    double d3 = distanceYPercent * yDensity + distanceInvY * yLowDensity;


                                    ty1Density = distanceInvX * ore4Densities[TopRightNear] + distanceXPercent * ore4Densities[BottomRightNear];
                                    ty2Density = distanceInvX * ore4Densities[TopRightFar] + distanceXPercent * ore4Densities[BottomRightFar];
                                    yDensity = distanceInvZ * ty1Density + distanceZPercent * ty2Density;

                                    by1Density = distanceInvX * ore4Densities[TopLeftNear] + distanceXPercent * ore4Densities[BottomLeftNear];
                                    by2Density = distanceInvX * ore4Densities[TopLeftFar] + distanceXPercent * ore4Densities[BottomLeftFar];
                                    yLowDensity = distanceInvZ * by1Density + distanceZPercent * by2Density;

                                    double d4 = distanceYPercent * yDensity + distanceInvY * yLowDensity;

                                    voxType = GetDepthType(d1, d2, d3, d4, density, inLockY);
                                }
                                // depth keeps counting past 2. Only the first two values change
                                // the choice above.
                                depth++;
                            }
                        }
                        // Voxel index is y*256 + z*16 + x. Writing only while the byte is 0
                        // preserves voxels already set by BuildTree in this call.
                        int index3 = (inLockY << 8) + (inLockZ << 4) + inLockX;
                        if (data[index3] == 0) data[index3] = (byte)voxType;

                        // Light-emitting types get a light source registered at chunk-local
                        // coordinates.
                        if (Prilerel.TerrainSystem.VET_TerrainSystem._voxelCodex.IsLight[(byte)voxType]) {
                            if (VoxLight.GetVoxLight(voxType, ref light, new Prilerel.Primitive.Vector3i(inLockX, inLockY, inLockZ)))
                                vlock.SetLightSource_PreWorldCoord(light);
                        }

                    }
                }
            }

            // Runs after the full column pass, so structures are placed on the final terrain and
            // overwrite it.
            StructureGenerator(vlock, structType, structHeight, mobSpawnPoints);
        }

        /// <summary>
        /// Mob nests are considered only in chunks without a structure, and only when the caller
        /// passes a list to collect spawn points. The tower and crash site use the surface y
        /// recorded in the column pass.
        /// </summary>
        public void StructureGenerator(VLockData vlock, StructureType structType, int structHeight, System.Collections.Generic.List<Vector3i> mobSpawnPoints)
        {
            switch (structType)
            {
                case StructureType.None:
                    if (mobSpawnPoints != null)
                        BuildMobSpawn(vlock, mobSpawnPoints);
                    break;
                case StructureType.BotTower1:
                    BuildBotTower1(vlock, structHeight);
                    break;
                case StructureType.CrashSite:
                    BuildCrashSite(vlock, structHeight);
                    break;
            }
            return;
        }

/// <summary>
/// Hand-placed crash-site layout at local coordinates relative to structHeight, the surface y found
/// at column (8,8). inLog is read once from the change log and passed to every CreateWorldItem
/// call.
/// </summary>
public void BuildCrashSite(VLockData vlock, int structHeight) {
            bool inLog = VLockChangeLog.VLockInLog(vlock);
            // Floor of 8x8 CRASH_FOAM at the surface height found at 8,8.
            for (int x = 4; x < 12; x++) {
                for (int z = 4; z < 12; z++) {
                    vlock.SetVoxel(x, structHeight, z, (byte)VoxelType.CRASH_FOAM);
                }
            }

            vlock.SetVoxel(2, structHeight, 5, (byte)VoxelType.ICE);
            vlock.SetVoxel(3, structHeight, 4, (byte)VoxelType.ICE);
            vlock.SetVoxel(5, structHeight, 4, (byte)VoxelType.COPPER_ORE);
            vlock.SetVoxel(5, structHeight, 5, (byte)VoxelType.ICE);
            vlock.SetVoxel(6, structHeight, 4, (byte)VoxelType.COPPER_ORE);


            // INTERIOR_WALL_LIGHTED voxels are paired with a light source at the same in-chunk position.
            vlock.SetVoxel(6, structHeight, 5, (byte)VoxelType.INTERIOR_WALL_LIGHTED);
            // xlamp is filled by GetVoxLight with a chunk-local position and registered. Later
            // lamps refill it with new positions before registering it again.
            VoxLight xlamp = default(VoxLight);
            VoxLight.GetVoxLight(VoxelType.INTERIOR_WALL_LIGHTED, ref xlamp, new Vector3i(6, structHeight, 5) );
            vlock.SetVoxel(6, structHeight, 5, (byte)VoxelType.INTERIOR_WALL_LIGHTED);
            vlock.SetLightSource_PreWorldCoord(xlamp);
            vlock.SetVoxel(7, structHeight, 4, (byte)VoxelType.ICE);
            vlock.SetVoxel(7, structHeight, 5, (byte)VoxelType.ICE);


            // Scattered single voxels one layer above the floor.
            vlock.SetVoxel(2, structHeight + 1, 2, (byte)VoxelType.CRASH_FOAM);
            vlock.SetVoxel(3, structHeight + 1, 2, (byte)VoxelType.CRASH_FOAM);
            vlock.SetVoxel(5, structHeight + 1, 2, (byte)VoxelType.CRASH_FOAM);
            vlock.SetVoxel(2, structHeight + 1, 8, (byte)VoxelType.CRASH_FOAM);
            vlock.SetVoxel(3, structHeight + 1, 8, (byte)VoxelType.CRASH_FOAM);
            vlock.SetVoxel(4, structHeight + 1, 8, (byte)VoxelType.CRASH_FOAM);

            for (int x = 8; x < 13; x++) {
                for (int z = 4; z < 6; z++) {
                    vlock.SetVoxel(x, structHeight, z, (byte)VoxelType.CORAL_TRUNK);
                }
            }

            vlock.SetVoxel(8, structHeight, 6, (byte)VoxelType.CORAL_TRUNK);

            vlock.SetVoxel(8, structHeight, 3, (byte)VoxelType.SANDSTONE);
            vlock.SetVoxel(10, structHeight, 3, (byte)VoxelType.SANDSTONE);

            vlock.SetVoxel(11, structHeight, 5, (byte)VoxelType.SANDSTONE);
            vlock.SetVoxel(13, structHeight, 4, (byte)VoxelType.SANDSTONE);

            vlock.SetVoxel(12, structHeight, 6, (byte)VoxelType.SANDSTONE);
            vlock.SetVoxel(13, structHeight, 6, (byte)VoxelType.SANDSTONE);


            vlock.SetVoxel(9, structHeight, 3, (byte)VoxelType.INTERIOR_WALL_LIGHTED);
            // red_ruby is filled once by GetVoxLight. The following lamps only change its Position
            // before registering it, so they all share the type and colour from this first fill.
            VoxLight red_ruby = default(VoxLight);
            VoxLight.GetVoxLight(VoxelType.INTERIOR_WALL_LIGHTED, ref red_ruby, new Vector3i(9,structHeight,3));
            vlock.SetLightSource_PreWorldCoord(red_ruby);

            vlock.SetVoxel(11, structHeight, 3, (byte)VoxelType.INTERIOR_WALL_LIGHTED);
            red_ruby.Position = new Vector3i(11,structHeight,3);

            vlock.SetLightSource_PreWorldCoord(red_ruby);

            vlock.SetVoxel(12, structHeight, 3, (byte)VoxelType.INTERIOR_WALL_LIGHTED);
            red_ruby.Position = new Vector3i(12, structHeight, 3);

            vlock.SetLightSource_PreWorldCoord(red_ruby);


            vlock.SetVoxel(9, structHeight, 6, (byte)VoxelType.INTERIOR_WALL_LIGHTED);
            red_ruby.Position = new Vector3i(9,structHeight,6);

            vlock.SetLightSource_PreWorldCoord(red_ruby);

            vlock.SetVoxel(10, structHeight, 6, (byte)VoxelType.INTERIOR_WALL_LIGHTED);
            red_ruby.Position =  new Vector3i(10,structHeight,6);

            vlock.SetLightSource_PreWorldCoord(red_ruby);

            vlock.SetVoxel(11, structHeight, 6, (byte)VoxelType.INTERIOR_WALL_LIGHTED);
            red_ruby.Position =  new Vector3i(11,structHeight,6);

            vlock.SetLightSource_PreWorldCoord(red_ruby);

            // Walls rise from y + 1 to y + 3 around the CORAL_TRUNK block, and the loop at y + 4
            // repeats the block's footprint as a roof.
            vlock.SetVoxel(8, structHeight + 1, 2, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(9, structHeight + 1, 2, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(10, structHeight + 1, 2, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(11, structHeight + 1, 2, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(12, structHeight + 1, 2, (byte)VoxelType.CORAL_TRUNK);


            vlock.SetVoxel(12, structHeight + 2, 2, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(13, structHeight + 2, 3, (byte)VoxelType.CORAL_TRUNK);


            vlock.SetVoxel(12, structHeight + 3, 3, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(13, structHeight + 3, 4, (byte)VoxelType.CORAL_TRUNK);


            vlock.SetVoxel(8, structHeight + 2, 2, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(9, structHeight + 2, 2, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(10, structHeight + 2, 2, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(11, structHeight + 2, 2, (byte)VoxelType.CORAL_TRUNK);


            vlock.SetVoxel(8, structHeight + 3, 3, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(9, structHeight + 3, 3, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(10, structHeight + 3, 3, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(11, structHeight + 3, 3, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(12, structHeight + 3, 4, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(12, structHeight + 3, 5, (byte)VoxelType.CORAL_TRUNK);

            vlock.SetVoxel(8, structHeight + 3, 6, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(9, structHeight + 3, 6, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(10, structHeight + 3, 6, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(11, structHeight + 3, 6, (byte)VoxelType.CORAL_TRUNK);

            vlock.SetVoxel(13, structHeight + 2, 5, (byte)VoxelType.CORAL_TRUNK);


            vlock.SetVoxel(12, structHeight + 2, 6, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(11, structHeight + 2, 7, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(8, structHeight + 2, 7, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(9, structHeight + 2, 7, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(10, structHeight + 2, 7, (byte)VoxelType.CORAL_TRUNK);

            for (int x = 8; x < 13; x++) {
                for (int z = 4; z < 6; z++) {
                    vlock.SetVoxel(x, structHeight + 4, z, (byte)VoxelType.CORAL_TRUNK);
                }
            }

            vlock.SetVoxel(7, structHeight + 3, 5, (byte)VoxelType.CORAL_TRUNK);

            vlock.SetVoxel(7, structHeight + 2, 6, (byte)VoxelType.CORAL_TRUNK);

            vlock.SetVoxel(7, structHeight + 1, 6, (byte)VoxelType.CORAL_TRUNK);

            vlock.SetVoxel(8, structHeight + 1, 7, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(9, structHeight + 1, 7, (byte)VoxelType.CORAL_TRUNK);

            vlock.SetVoxel(10, structHeight + 1, 7, (byte)VoxelType.CORAL_TRUNK);

            vlock.SetVoxel(12, structHeight + 1, 8, (byte)VoxelType.CORAL_TRUNK);
            vlock.SetVoxel(14, structHeight + 1, 10, (byte)VoxelType.CORAL_TRUNK);


            vlock.SetVoxel(15, structHeight + 2, 5, (byte)VoxelType.CORAL_TRUNK);

            // Sandstone and foam rubble near the east edge, at x 13 to 15.
            vlock.SetVoxel(15, structHeight + 1, 5, (byte)VoxelType.SANDSTONE);
            vlock.SetVoxel(15, structHeight + 1, 6, (byte)VoxelType.SANDSTONE);
            vlock.SetVoxel(15, structHeight + 1, 7, (byte)VoxelType.SANDSTONE);
            vlock.SetVoxel(14, structHeight + 1, 7, (byte)VoxelType.SANDSTONE);
            vlock.SetVoxel(14, structHeight + 1, 6, (byte)VoxelType.SANDSTONE);

            vlock.SetVoxel(14, structHeight + 2, 7, (byte)VoxelType.SANDSTONE);

            vlock.SetVoxel(13, structHeight + 1, 7, (byte)VoxelType.SANDSTONE);

            vlock.SetVoxel(15, structHeight + 1, 4, (byte)VoxelType.CRASH_FOAM);
            vlock.SetVoxel(14, structHeight + 1, 4, (byte)VoxelType.CRASH_FOAM);
            vlock.SetVoxel(14, structHeight + 1, 5, (byte)VoxelType.CRASH_FOAM);
            vlock.SetVoxel(14, structHeight + 2, 4, (byte)VoxelType.CRASH_FOAM);


            // Further lamps reuse xlamp, refilled by GetVoxLight for each new position.
            vlock.SetVoxel(14, structHeight + 2, 6, (byte)VoxelType.INTERIOR_WALL_LIGHTED);
            VoxLight.GetVoxLight(VoxelType.INTERIOR_WALL_LIGHTED, ref xlamp, new Vector3i(14, structHeight + 2, 6));

            vlock.SetLightSource_PreWorldCoord(xlamp);


            vlock.SetVoxel(14, structHeight + 2, 5, (byte)VoxelType.CRASH_FOAM);



            vlock.SetVoxel(13, structHeight + 1, 3, (byte)VoxelType.CRASH_FOAM);


            vlock.SetVoxel(13, structHeight + 3, 5, (byte)VoxelType.CRASH_FOAM);



            vlock.SetVoxel(13, structHeight + 2, 6, (byte)VoxelType.CRASH_FOAM);


            vlock.SetVoxel(13, structHeight + 2, 7, (byte)VoxelType.INTERIOR_WALL_LIGHTED);
            VoxLight.GetVoxLight(VoxelType.INTERIOR_WALL_LIGHTED, ref xlamp, new Vector3i(13, structHeight + 2, 7));
            vlock.SetLightSource_PreWorldCoord(xlamp);


            vlock.SetVoxel(12, structHeight + 1, 7, (byte)VoxelType.CRASH_FOAM);


            vlock.SetVoxel(11, structHeight + 1, 7, (byte)VoxelType.CRASH_FOAM);


            //SOLAR ARRAYS
            Vector3 SolarCenterPosition3 = new Vector3(vlock.VLockX * 16 + 13, structHeight + 1, vlock.VLockZ * 16 + 10);
            // World items take world coordinates (chunk * 16 + local) with the Y normal: two solar
            // arrays and a processing core, one layer above the floor.
            CreateWorldItem("Class A Solar Array", SolarCenterPosition3, Vector3.UnitY, vlock, inLog);

            Vector3 SolarCenterPosition1 = new Vector3(vlock.VLockX * 16 + 2, structHeight + 1, vlock.VLockZ * 16 + 5);
            CreateWorldItem("Class A Solar Array", SolarCenterPosition1, Vector3.UnitY, vlock, inLog);

            Vector3 computeCenterPosition = new Vector3(vlock.VLockX * 16 + 12, structHeight + 1, vlock.VLockZ * 16 + 5);
            CreateWorldItem("Singlex Processing Core", computeCenterPosition, Vector3.UnitY, vlock, inLog);
        }

        /// <summary>
        /// Creates an item defined by the game world, used for generation of 
        /// game world items.
        /// </summary>
        /// <param name="itemName">Item To Create</param>
        /// <param name="position">World Position (not voxel position)</param>
        /// <param name="faceNormal">FaceNormal</param>
        public void CreateWorldItem(String itemName, Vector3 position, Vector3 faceNormal, VLockData vlock, bool inLog) {
            // An unknown name, or an item that is not a VoxelTypeItem, creates nothing at all.
            VoxelTypeItem item = ItemFactory.GetItem(itemName) as VoxelTypeItem;
            if (item == null)
                return;

            // SetVoxel masks the world position down to chunk-local coordinates, so the item's
            // voxel is placed even when the chunk is in the change log.
            SetVoxel(vlock, (int)position.X, (int)position.Y, (int)position.Z, (byte)item.VoxType);

            // For a chunk listed in the change log, only the voxel is written and the item is not
            // registered.
            if (inLog)
                return;

            item.FaceNormal = faceNormal;
            item.RenderPosition = position;

            // With a live game world, the item is registered there. A light-emitting item also
            // gets a light source at its world position, through SetLightSource rather than the
            // chunk-local SetLightSource_PreWorldCoord.
            if (GameWorld.GAMEWORLD != null) {

                GameWorld.GAMEWORLD.WorldItems.TerrainGenItem(item);

                if (Prilerel.TerrainSystem.VET_TerrainSystem._voxelCodex.IsLight[(byte)item.VoxType]) {

                    // The cast assumes every light-emitting VoxelTypeItem also implements
                    // ILightItem. It throws InvalidCastException otherwise.
                    ILightItem litem = (ILightItem)item;
                    Prilerel.Primitive.VoxLight lightSource = new Prilerel.Primitive.VoxLight {
                        Position = new Vector3i(item.RenderPosition),
                        VoxType = (byte)item.VoxType,
                        Color = litem.Color,
                    };

                    vlock.SetLightSource(lightSource);
                }
            } else {
                // Without a game world, the voxel is written at its world position and the change
                // is recorded with VLockChangeLog.LogChange.
                Vector3i wpos = new Vector3i(position);
                vlock.SetVoxel(wpos, (byte)item.VoxType);
                VLockChangeLog.LogChange(wpos.X, wpos.Y, wpos.Z, (byte)item.VoxType);
            }
        }

        /// <summary>
        /// Six BEVELED_STEEL voxels: the centre, the one above it, and the four horizontal
        /// neighbours. x and z must be between 1 and 14 so the neighbours stay in the chunk.
        /// BuildBotTower1 passes 1 to 13.
        /// </summary>
        void BuildCross(VLockData vlock, int x, int y, int z) {
            vlock.SetVoxel(x, y, z, (byte)VoxelType.BEVELED_STEEL);
            vlock.SetVoxel(x, y + 1, z, (byte)VoxelType.BEVELED_STEEL);
            vlock.SetVoxel(x + 1, y, z, (byte)VoxelType.BEVELED_STEEL);
            vlock.SetVoxel(x - 1, y, z, (byte)VoxelType.BEVELED_STEEL);
            vlock.SetVoxel(x, y, z + 1, (byte)VoxelType.BEVELED_STEEL);
            vlock.SetVoxel(x, y, z - 1, (byte)VoxelType.BEVELED_STEEL);
        }

        /// <summary>
        /// Filled steel disc centred on local (7,7) with a strict radius test, within x and z 1 to
        /// 14. For example, radius 3 takes cells with squared distance below 9.
        /// </summary>
        void BuildPlatform(VLockData vlock, int y, int radius) {
            for (int x = 1; x < 15; x++) {
                for (int z = 1; z < 15; z++) {
                    int dx = 7 - x;
                    int dz = 7 - z;
                    if (dx * dx + dz * dz < radius * radius) {
                        vlock.SetVoxel(x, y, z, (byte)VoxelType.BEVELED_STEEL);
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the whole 16x16 layer. Cells whose truncated distance from (7,7) equals radius
        /// form the ring, and every other cell becomes NONE. Example for radius 5: (3,4) gives 5,
        /// and (4,4) gives sqrt 32 ≈ 5.66, which truncates to 5.
        /// </summary>
        void BuildWall(VLockData vlock, int y, int radius, byte type) {
            VoxLight wallLight = default(VoxLight);
            for (int x = 0; x < 16; x++) {
                for (int z = 0; z < 16; z++) {
                    int dx = 7 - x;
                    int dz = 7 - z;
                    if ((int)Math.Sqrt(dx * dx + dz * dz) == radius) {
                        // For CRYSTAL_BLUE only a light source is registered. This method
                        // does not write a voxel for it.
                        if (type == (byte)VoxelType.CRYSTAL_BLUE) {
                            VoxLight.GetVoxLight(VoxelType.CRYSTAL_BLUE, ref wallLight, new Vector3i(x, y, z));
                            vlock.SetLightSource_PreWorldCoord(wallLight);
                        } else {
                            vlock.SetVoxel(x, y, z, type);
                        }
                    } else {
                        vlock.SetVoxel(x, y, z, (byte)VoxelType.NONE);
                    }
                }
            }
        }

        /// <summary>
        /// Clears a 3x2 shaft at x 6 to 8, z 7 to 8 for 16 layers starting at y.
        /// </summary>
        void BuildEscapeChute(VLockData vlock, int y) {
            for (int h = y; h < y + 16; h++) {
                vlock.SetVoxel(7, h, 8, (byte)VoxelType.NONE);
                vlock.SetVoxel(7, h, 7, (byte)VoxelType.NONE);
                vlock.SetVoxel(6, h, 7, (byte)VoxelType.NONE);
                vlock.SetVoxel(8, h, 7, (byte)VoxelType.NONE);
                vlock.SetVoxel(8, h, 8, (byte)VoxelType.NONE);
                vlock.SetVoxel(6, h, 8, (byte)VoxelType.NONE);
            }
        }

        /// <summary>
        /// Converts local x and z to world coordinates, keeps y as given, and creates a "Green
        /// Light" item facing down for BottomFace or up for TopFace.
        /// </summary>
        void AddLightDisk(VLockData vlock, int x, int y, int z, LightPosition lPosition, bool inLog) {
            Vector3 position = Vector3.Zero;
            Vector3 faceNormal = Vector3.Zero;
            switch (lPosition) {
                case LightPosition.BottomFace:
                    position = new Vector3(vlock.VLockX * 16 + x, y, vlock.VLockZ * 16 + z);
                    faceNormal = -Vector3.UnitY;
                    break;
                case LightPosition.TopFace:
                    position = new Vector3(vlock.VLockX * 16 + x, y, vlock.VLockZ * 16 + z);
                    faceNormal = Vector3.UnitY;
                    break;
            }
            CreateWorldItem("Green Light", position, faceNormal, vlock, inLog);
        }

        /// <summary>
        /// Builds the tower around the surface y found at column (7,7). The order matters: legs,
        /// then platforms and walls, then the chute, which is cleared last so it cuts through the
        /// platforms at +12 to +14. The bot position is stored in world coordinates.
        /// </summary>
        void BuildBotTower1(VLockData vlock, int startHeight) {
            bool inLog = VLockChangeLog.VLockInLog(vlock);

            // The gravity platform item sits one layer above the surface at local (7,7). Two
            // CRYSTAL_BLUE light sources flank it at x 6 and 8.
            Vector3 platformPosition = new Vector3(vlock.VLockX * 16 + 7, startHeight + 1, vlock.VLockZ * 16 + 7);
            CreateWorldItem("Xenotech Gravity Platform", platformPosition, Vector3.UnitY, vlock, inLog);

            VoxLight towerLight = default(VoxLight);
            VoxLight.GetVoxLight(VoxelType.CRYSTAL_BLUE, ref towerLight, new Vector3i(8, startHeight + 1, 7));
            vlock.SetLightSource_PreWorldCoord(towerLight);
            VoxLight.GetVoxLight(VoxelType.CRYSTAL_BLUE, ref towerLight, new Vector3i(6, startHeight + 1, 7));
            vlock.SetLightSource_PreWorldCoord(towerLight);

            // Four legs reach 12 layers above and 12 below the surface and lean inward one cell
            // every two layers: offset h/2 runs 0 to 5, so the legs move from 1 and 13 to 6 and 8.
            for (int h = 0; h < 12; h++) {
                int offset = h / 2;
                BuildCross(vlock, 1 + offset, startHeight + h, 1 + offset);
                BuildCross(vlock, 1 + offset, startHeight + h, 13 - offset);
                BuildCross(vlock, 13 - offset, startHeight + h, 1 + offset);
                BuildCross(vlock, 13 - offset, startHeight + h, 13 - offset);
                BuildCross(vlock, 1 + offset, startHeight - h, 1 + offset);
                BuildCross(vlock, 1 + offset, startHeight - h, 13 - offset);
                BuildCross(vlock, 13 - offset, startHeight - h, 1 + offset);
                BuildCross(vlock, 13 - offset, startHeight - h, 13 - offset);
            }

            // Platforms at heights +12, +13 and +14 have radii 3, 4 and 5.
            for (int h = 12; h < 15; h++) {
                BuildPlatform(vlock, startHeight + h, h - 9);
            }

            // The wall rings at +15 to +19 have radii 5, 6, 7, 6 and 5. The middle ring registers
            // CRYSTAL_BLUE lights only, and +20 is closed by a radius-5 platform.
            BuildWall(vlock, startHeight + 15, 5, (byte)VoxelType.BEVELED_STEEL);
            BuildWall(vlock, startHeight + 16, 6, (byte)VoxelType.BEVELED_STEEL);
            BuildWall(vlock, startHeight + 17, 7, (byte)VoxelType.CRYSTAL_BLUE);
            BuildWall(vlock, startHeight + 18, 6, (byte)VoxelType.BEVELED_STEEL);
            BuildWall(vlock, startHeight + 19, 5, (byte)VoxelType.BEVELED_STEEL);
            BuildPlatform(vlock, startHeight + 20, 5);

            AddLightDisk(vlock, 5, startHeight + 19, 5, LightPosition.BottomFace, inLog);

            // Clears from startHeight + 2 to startHeight + 17 inclusive.
            BuildEscapeChute(vlock, startHeight + 2);

            GlobalHelpers.botPosition = new Vector3(vlock.VLockX * 16 + 7, startHeight + 15, vlock.VLockZ * 16 + 9.5f);
        }

        void BuildMobSpawn(VLockData vlock, System.Collections.Generic.List<Vector3i> mobSpawnPoints) {

            // >> 4 converts world coordinates to chunk coordinates and rounds negatives down, for
            // example -1 >> 4 = -1.
            Vector3 spawnPoint = GlobalHelpers.GetSpawnPoint();
            int spawnChunkX = (int)spawnPoint.X >> 4;
            int spawnChunkZ = (int)spawnPoint.Z >> 4;

            int x = vlock.VLockX - spawnChunkX;
            int z = vlock.VLockZ - spawnChunkZ;

            if (x*x + z*z < MOB_SPAWN_FREE_ZONE_RADIUS*MOB_SPAWN_FREE_ZONE_RADIUS)
                return;

            // Noise sampled at the integer chunk coordinates decides both whether a nest is built
            // and where it goes.
            float nestChance = PerlinSimplexNoise.noise(vlock.VLockX, vlock.VLockZ);
            if (nestChance > MOB_SPAWN_PLACE_CHANCE || nestChance <= 0)
                return;

            // nestChance is in (0, 0.05], so nestChance * 10 / 0.05 is at most 10 and x1 = z1
            // falls between 3 and 13. Example: 0.02 gives 7. This keeps the nest's ±1 neighbours
            // inside the chunk rows.
            int z1 = 3 + (int)(nestChance * 10 / MOB_SPAWN_PLACE_CHANCE);
            int x1 = 3 + (int)(nestChance * 10 / MOB_SPAWN_PLACE_CHANCE);

            byte[] data = vlock.VoxelData;

            int treshholdY = 88;

            // The search starts at y 88 in column (x1, z1) and moves down one layer (256 bytes)
            // per step. treshholdY only seeds this index.
            int index = x1 + (z1 << 4) + (treshholdY << 8);

            while (index > 16*16) {
                // A surface means a byte of 0 above a nonzero byte. Only capped regolith or SAND
                // is accepted; any other surface is passed over and the search keeps descending.
                if (data[index + 16*16] == 0 && data[index] != 0) {
                    if (data[index] == (byte)(VoxelType.REGOLITH_RED_CAPPED) || data[index] == (byte)(VoxelType.SAND)) {
                        CreateSimpleNest(vlock, index, mobSpawnPoints);
                        return;
                    }
                }
                index -= 16*16;
                treshholdY--;
            }
        }

        /// <summary>
        /// Builds a simple mob nest with shape like this:
        /// 
        ///  0 0 4 0 0
        ///  0 4 4 4 0
        ///  4 4 1 4 4
        ///  0 4 4 4 0
        ///  0 0 4 0 0
        /// 
        /// 4 is Mob Nest, 1 is Mob.
        /// </summary>
        /// <param name="vlock">Vlock where the nest is built</param>
        /// <param name="index">Index of the final cube</param>
        /// <param name="mobSpawnPoints">List to put mob spawn points to</param>
        void CreateSimpleNest(VLockData vlock, int index, System.Collections.Generic.List<Vector3i> mobSpawnPoints) {
            // index arrives at the surface voxel found by BuildMobSpawn.
            byte[] data = vlock.VoxelData;

            // Moves up to the layer just above the surface.
            index += 16*16;

            float x = vlock.VLockX * 16;
            float z = vlock.VLockZ * 16;
            // y takes the whole linear index, which serves only as a noise coordinate.
            float y = index;

            int dz = -1;
            int dx;

            // Visits the eight neighbours in the layer above. dz steps along X (±1) and dx along Z
            // (±16). Diagonals have their noise scaled by 0.75, and a neighbour gets byte 50 when
            // the result exceeds 0.25.
            for (; dz < 2; dz++) {
                for (dx = -1; dx < 2; dx++) {
                    if (dz == 0 && dx == 0) continue;

                    float chance = PerlinSimplexNoise.noise(x + dz, y, z + dx);
                    if (dz*dx == 1 || dz*dx == -1)
                        chance *= 0.75f;

                    if (chance > 0.25)
                    {
                        int index2 = index + dz + dx*16;
                        data[index2] = 50;
                    }
                }
            }

            // Back to the surface layer: a plus shape of 50s with 49 in the centre overwrites the
            // surface voxels.
            index -= 16*16;

            data[index - 16] = 50;
            data[index - 1] = 50;
            data[index] = 49;
            data[index + 1] = 50;
            data[index + 16] = 50;

            // Splits the index back into local x, z and y. Example: 7 + 7*16 + 60*256 = 15479
            // gives x 7, z 7, y 60. The spawn point is stored in world X and Z at the surface y.
            dz = index & 15;
            dx = (index & 255) >> 4;
            int dy = index >> 8;

            mobSpawnPoints.Add(new Vector3i(vlock.VLockX * 16 + dz, dy, vlock.VLockZ * 16 + dx));
        }

        /// <summary>
        /// Returns a value that Generate compares against 0.005. Below 0.33 density the method
        /// returns 1, so no tree is placed.
        /// </summary>
        float treeValue(int x, int z, double density) { //how dense vegetation is, not height

            Vector4 VegetationDensity;

            if (density < 0.33) //no vegetation
                return 1;

            // Medium density uses cell noise at scale 30 with argument 1. Density of 0.75 and
            // above uses scale 1 with argument 0. Only the X component is returned.
            if (density < 0.75) {
                VegetationDensity = CellNoise.CellNoise2DFunc(new Vector2(x / 30f, z / 30f), 123, ref dc_array, 1);
            } else {
                VegetationDensity = CellNoise.CellNoise2DFunc(new Vector2(x / 1f, z / 1f), 123, ref dc_array, 0);
            }

            //unsmoothened
            return VegetationDensity.X;
        }

        /// <summary>
        /// Trunk height is 15 + (int)(7 * noise). Example: noise 0.5 gives 18. Trunk, canopy and
        /// base are written in that order, so a later part overwrites an earlier one where they
        /// share a cell.
        /// </summary>
        void BuildTree(int x, int y, int z, VLockData vlock, int worldX, int worldZ) {
            float height = PerlinSimplexNoise.noise(worldX*100 + x, worldZ*100 + z);
            int trunkHeight = 15 + (int)(7d * height);
            BuildTrunk(vlock, x, y, z, trunkHeight);
            BuildCanopy(vlock, x, y, z, worldX, worldZ, trunkHeight);
            BuildBase(vlock, x, y, z, worldX, worldZ);

        }

        /// <summary>
        /// Layers from 5 above to 5 below y use r = 5 - dy and keep cells with r² ≤ d² &lt; (r +
        /// 2)² inside the ±6 square, where the noise is at most -0.05. The square's largest d² is
        /// 72, so layers at dy ≤ -4 (r ≥ 9) place nothing.
        /// </summary>
        void BuildBase(VLockData vlock, int x, int y, int z, int worldX, int worldZ) {
            byte[] data = vlock.VoxelData;

            for (int dy = 5; dy >= -5; dy--) {
                int r = 5-dy;
                for (int dx = -6; dx <= 6; dx++) {
                    for (int dz = -6; dz <= 6; dz++) {
                        if (dx*dx + dz*dz >= r*r && dx*dx + dz*dz < (r+2)*(r+2)) {
                            if (!(PerlinSimplexNoise.noise(worldX + x + dx, y + dy, worldZ + z + dz) > -0.05)) {
                                // Writes directly into the byte array, bypassing SetVoxel and its
                                // light handling.
                                int index = ((y + dy) << 8) + ((z + dz) << 4) + (x + dx);
                                data[index] = (byte)(VoxelType.LIGHT_BASALT);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Ten layers downward from startHeight, with r growing from 0 to 9 as the layers go down,
        /// form a noisy hollow cone. Its top (r = 0) is a small disc with d² &lt; 4, and cells are
        /// kept where the noise is at most 0.
        /// </summary>
        void BuildCanopy(VLockData vlock, int x, int y, int z, int worldX, int worldZ, int startHeight) {
            byte[] data = vlock.VoxelData;
            for (int dy = startHeight; dy > startHeight-10; dy--) {
                int r = startHeight - dy;
                for (int dx = -6; dx <= 6; dx++) {
                    for (int dz = -6; dz <= 6; dz++) {
                        if (dx*dx + dz * dz >= r*r && dx*dx + dz * dz < (r+2)*(r+2)) {
                            if (!(PerlinSimplexNoise.noise(worldX + x + dx, y + dy, worldZ + z + dz) > 0)) {
                                int index = ((y + dy) << 8) + ((z + dz) << 4) + (x + dx);
                                data[index] = (byte)(VoxelType.LIGHT_BASALT);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each level places the centre plus two neighbours in a pattern that turns every four
        /// levels: h%4 = 0 uses (x, z-1) and (x-1, z-1), 1 uses (x-1, z) and (x-1, z+1), 2 uses (x,
        /// z+1) and (x+1, z+1), and 3 uses (x+1, z) and (x+1, z-1). The trunk starts at the surface
        /// layer itself.
        /// </summary>
        void BuildTrunk(VLockData vlock, int x, int y, int z, int startHeight) {
            byte[] data = vlock.VoxelData;

            int index = 0;

            for (int h = 0; h < startHeight; h++) {
                switch (h % 4) {
                    case 0:
                        index = ((y + h) << 8) + ((z) << 4) + (x);
                        data[index] = (byte)(VoxelType.REGOLITH_RED_NOT_CAPPED);
                        data[index - 16] = (byte)(VoxelType.REGOLITH_RED_NOT_CAPPED);
                        data[index - 16 - 1] = (byte)(VoxelType.REGOLITH_RED_NOT_CAPPED);
                        break;
                    case 1:
                        index = ((y + h) << 8) + ((z) << 4) + (x);
                        data[index] = (byte)(VoxelType.REGOLITH_RED_NOT_CAPPED);
                        data[index - 1] = (byte)(VoxelType.REGOLITH_RED_NOT_CAPPED);
                        data[index - 1 + 16] = (byte)(VoxelType.REGOLITH_RED_NOT_CAPPED);
                        break;
                    case 2:
                        index = ((y + h) << 8) + ((z) << 4) + (x);
                        data[index] = (byte)(VoxelType.REGOLITH_RED_NOT_CAPPED);
                        data[index + 16] = (byte)(VoxelType.REGOLITH_RED_NOT_CAPPED);
                        data[index + 16 + 1] = (byte)(VoxelType.REGOLITH_RED_NOT_CAPPED);
                        break;
                    case 3:
                        index = ((y + h) << 8) + ((z) << 4) + (x);
                        data[index] = (byte)(VoxelType.REGOLITH_RED_NOT_CAPPED);
                        data[index + 1] = (byte)(VoxelType.REGOLITH_RED_NOT_CAPPED);
                        data[index - 16 + 1] = (byte)(VoxelType.REGOLITH_RED_NOT_CAPPED);
                        break;
                }
            }
        }

        /// <summary>
        /// Picks a rock or ore type from the four interpolated ore fields, the cave density and y.
        /// The first test that passes wins, and the overlapping y windows are checked in a fixed
        /// order, so earlier blocks take precedence.
        /// </summary>
        VoxelType GetDepthType(double density1, double density2, double density3, double density4, double lowDensity, int y) {

            double tolerance = 0.6;
            // Every ore test multiplies a table value of at most 1 by one field and needs more
            // than 0.6. When all four fields stay within ±0.6, no ore can pass, so only the rock
            // bands are chosen here.
            if (density1 <= tolerance && -density1 <= tolerance && density2 <= tolerance && -density2 <= tolerance && density3 <= tolerance && -density3 <= tolerance && density4 <= tolerance && -density4 <= tolerance) {

                // Thin bands of LIGHT_BASALT where d3 or d2 falls just below 0 (between -0.008 and
                // 0).
                if (density3 > -0.008 && density3 < 0) {
                    return VoxelType.LIGHT_BASALT;
                } else if (density2 > -0.008 && density2 < 0) {
                    return VoxelType.LIGHT_BASALT;
                } else if (lowDensity > 0.55 || (lowDensity < 0.22 && lowDensity > 0.2) || lowDensity < -0.55 || (lowDensity > -0.22 && lowDensity < -0.2)) {
                    // BASALT2 forms density bands beyond ±0.55 or between 0.2 and 0.22 in
                    // magnitude. GRANITE follows for strong density outside y 60 to 90.
                    return VoxelType.BASALT2;
                } else if ((lowDensity > 0.3 || lowDensity < -0.6) && (y < 60 || y > 90)) {
                    return VoxelType.GRANITE;
                }
                return VoxelType.DARK_BASALT;
            }


            double DensityThreshhold = 0;
            // Slot 128 + y - k holds 1 - ((y - k)/span)², which peaks at y = k. For y from 1 to
            // 126 and k up to 105, every slot read in this method stays within 0 to 256. Example:
            // y 40 with k 35 on span 20 gives 1 - 25/400 = 0.9375, so the field must exceed 0.64.
            if (y < 25) {
                // Diamond and high endurium are centred on y 0 with span 20, so they can only
                // appear in the lowest layers. Diamond is tested first because it needs the higher
                // threshold.
                DensityThreshhold = span20_oreChanceTable[128 + y] * density1;
                if (DensityThreshhold > 0.65)
                    return VoxelType.DIAMOND;
                if (DensityThreshhold > 0.6)
                    return VoxelType.ENDURIUM_ORE_HIGH;

                DensityThreshhold = span20_oreChanceTable[128 + y - 10] * -density1;
                if (DensityThreshhold > tolerance)
                    return VoxelType.TITANIUM_ORE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 10] * -density2;
                if (DensityThreshhold > tolerance)
                    return VoxelType.CRYSTAL_BLUE;

                DensityThreshhold = span30_oreChanceTable[128 + y - 10] * density2;
                if (DensityThreshhold > tolerance)
                    return VoxelType.GOLD_ORE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 10] * -density3;
                if (DensityThreshhold > tolerance)
                    return VoxelType.IRON_ORE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 10] * density3;
                if (DensityThreshhold > tolerance)
                    return VoxelType.IRON_ORE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 10] * -density2;
                if (DensityThreshhold > tolerance)
                    return VoxelType.IRON_ORE;
            }

            // Ranges overlap: a voxel at y 20 that fails every test in the y < 25 block is tried
            // again here.
            if (y < 45) {
                DensityThreshhold = span20_oreChanceTable[128 + y - 20] * density3;
                if (DensityThreshhold > tolerance)
                    return VoxelType.ENDURIUM_ORE_LOW;
                DensityThreshhold = span20_oreChanceTable[128 + y - 22] * -density1;
                if (DensityThreshhold > tolerance)
                    return VoxelType.ENDURIUM_ORE_LOW;
                DensityThreshhold = span20_oreChanceTable[128 + y - 24] * -density2;
                if (DensityThreshhold > tolerance)
                    return VoxelType.ENDURIUM_ORE_LOW;

                DensityThreshhold = span20_oreChanceTable[128 + y - 20] * density1;
                if (DensityThreshhold > tolerance)
                    return VoxelType.IRON_ORE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 25] * -density3;
                if (DensityThreshhold > tolerance)
                    return VoxelType.IRON_ORE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 25] * density4;
                if (DensityThreshhold > tolerance)
                    return VoxelType.SILICON;
            }

            if (y > 10 && y < 70) {


                DensityThreshhold = span20_oreChanceTable[128 + y - 35] * density4;
                if (DensityThreshhold > tolerance)
                    return VoxelType.SILICON;

                DensityThreshhold = span20_oreChanceTable[128 + y - 35] * density3;
                if (DensityThreshhold > tolerance)
                    return VoxelType.SILICON;

                DensityThreshhold = span20_oreChanceTable[128 + y - 40] * -density3;
                if (DensityThreshhold > tolerance)
                    return VoxelType.COPPER_ORE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 40] * -density4;
                if (DensityThreshhold > tolerance)
                    return VoxelType.COPPER_ORE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 40] * density1;
                if (DensityThreshhold > tolerance)
                    return VoxelType.COPPER_ORE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 35] * density2;
                if (DensityThreshhold > tolerance)
                    return VoxelType.COPPER_ORE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 38] * -density1;
                if (DensityThreshhold > tolerance)
                    return VoxelType.COPPER_ORE;
            }

            if (y > 25 && y < 80) {
                DensityThreshhold = span20_oreChanceTable[128 + y - 50] * density1;
                if (DensityThreshhold > tolerance)
                    return VoxelType.TITANIUM_ORE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 45] * -density2;
                if (DensityThreshhold > tolerance)
                    return VoxelType.ICE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 45] * -density3;
                if (DensityThreshhold > tolerance)
                    return VoxelType.ICE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 50] * density2;
                if (DensityThreshhold > tolerance)
                    return VoxelType.ICE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 50] * density3;
                if (DensityThreshhold > tolerance)
                    return VoxelType.ALUMINUM_ORE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 50] * density4;
                if (DensityThreshhold > tolerance)
                    return VoxelType.ALUMINUM_ORE;

                DensityThreshhold = span25_oreChanceTable[128 + y - 55] * -density1;
                if (DensityThreshhold > tolerance)
                    return VoxelType.ICE;

                DensityThreshhold = span25_oreChanceTable[128 + y - 55] * density2;
                if (DensityThreshhold > tolerance)
                    return VoxelType.TITANIUM_ORE;

                DensityThreshhold = span25_oreChanceTable[128 + y - 55] * density2;
                if (DensityThreshhold > tolerance)
                    return VoxelType.ALUMINUM_ORE;

                DensityThreshhold = span25_oreChanceTable[128 + y - 55] * -density3;
                if (DensityThreshhold > tolerance)
                    return VoxelType.ALUMINUM_ORE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 55] * -density4;
                if (DensityThreshhold > tolerance)
                    return VoxelType.ALUMINUM_ORE;
            }

            if (y > 30 && y < 90) {
                DensityThreshhold = span25_oreChanceTable[128 + y - 60] * -density1;
                if (DensityThreshhold > tolerance)
                    return VoxelType.ICE;

                DensityThreshhold = span25_oreChanceTable[128 + y - 60] * -density2;
                if (DensityThreshhold > tolerance)
                    return VoxelType.ICE;

                DensityThreshhold = span25_oreChanceTable[128 + y - 60] * -density3;
                if (DensityThreshhold > tolerance)
                    return VoxelType.ICE;

                DensityThreshhold = span25_oreChanceTable[128 + y - 65] * density2;
                if (DensityThreshhold > tolerance)
                    return VoxelType.ALUMINUM_ORE;

                DensityThreshhold = span25_oreChanceTable[128 + y - 65] * density3;
                if (DensityThreshhold > tolerance)
                    return VoxelType.ALUMINUM_ORE;

                DensityThreshhold = span25_oreChanceTable[128 + y - 65] * density4;
                if (DensityThreshhold > tolerance)
                    return VoxelType.ALUMINUM_ORE;
            }

            if (y > 40 && y < 110) {
                DensityThreshhold = span20_oreChanceTable[128 + y - 70] * density3;
                if (DensityThreshhold > tolerance)
                    return VoxelType.ALUMINUM_ORE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 70] * -density2;
                if (DensityThreshhold > tolerance)
                    return VoxelType.ALUMINUM_ORE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 80] * -density1;
                if (DensityThreshhold > tolerance)
                    return VoxelType.COPPER_ORE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 80] * density2;
                if (DensityThreshhold > tolerance)
                    return VoxelType.COPPER_ORE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 80] * -density3;
                if (DensityThreshhold > tolerance)
                    return VoxelType.ALUMINUM_ORE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 80] * density1;
                if (DensityThreshhold > tolerance)
                    return VoxelType.IRON_ORE;
            }

            if (y > 70) {
                DensityThreshhold = span20_oreChanceTable[128 + y - 90] * density4;
                if (DensityThreshhold > tolerance)
                    return VoxelType.ALUMINUM_ORE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 105] * density2;
                if (DensityThreshhold > tolerance)
                    return VoxelType.SILICON;

                DensityThreshhold = span20_oreChanceTable[128 + y - 105] * -density2;
                if (DensityThreshhold > tolerance)
                    return VoxelType.SILICON;

                DensityThreshhold = span20_oreChanceTable[128 + y - 95] * density1;
                if (DensityThreshhold > tolerance)
                    return VoxelType.IRON_ORE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 95] * -density1;
                if (DensityThreshhold > tolerance)
                    return VoxelType.IRON_ORE;

                DensityThreshhold = span20_oreChanceTable[128 + y - 100] * density4;
                if (DensityThreshhold > tolerance)
                    return VoxelType.GOLD_ORE;
            }


            // Fallback when no ore matches: GRANITE for strong density outside y 60 to 90,
            // otherwise DARK_BASALT.
            if (lowDensity > 0.3 || lowDensity < -0.6) {
                if (y < 60 || y > 90) {
                    return VoxelType.GRANITE;
                }
            }

            return VoxelType.DARK_BASALT;
        }

        #region OreChance
        /// <summary>
        /// Indexed 128 + y for y from -128 to 128. They are filled in the constructor with spans
        /// 20, 25 and 30.
        /// </summary>
        double[] span20_oreChanceTable = new double[257];
        double[] span25_oreChanceTable = new double[257];
        double[] span30_oreChanceTable = new double[257];

        /// <summary>
        /// An inverted parabola of the distance from avgHeight, scaled by density, that reaches 0
        /// at span. Example: y 15 with span 30 gives 1 - 225/900 = 0.75.
        /// </summary>
        static double getOreChance(int y, int span, int avgHeight, double density) {
            int distToAvgHeight = (int)Math.Abs(y - avgHeight);
            if (distToAvgHeight >= span)
                return 0;
            else {
                return (1d - distToAvgHeight * distToAvgHeight / ((double)(span * span))) * density;
            }
        }
        #endregion

        protected void SetVoxel(VLockData vlock, int x, int y, int z, byte type) {
            // Masking lets callers pass world coordinates. For example, x 37 becomes 5 and x -3
            // becomes 13.
            x &= 15; y &= 255; z &= 15;

            // If the voxel being replaced emits light, its light source is removed by world
            // position before the new type is set.
            var currentVoxel = vlock.GetVoxel_Forced(x, y, z);

            //Remove light source if there was one set to this position
            if (Prilerel.TerrainSystem.VET_TerrainSystem._voxelCodex.IsLight[currentVoxel])
                vlock.RemoveLightSource(new Vector3i(vlock.VLockX * 16 + x, y, vlock.VLockZ * 16 + z));

            //Place new light source
            if (Prilerel.TerrainSystem.VET_TerrainSystem._voxelCodex.IsLight[type]) {
                // A light-emitting type is registered as a light source with the type and its
                // codex colour at chunk-local coordinates. This branch does not call
                // vlock.SetVoxel.
                VoxLight _tmp = new VoxLight();
                _tmp.Color = new Vector3b(Prilerel.TerrainSystem.VET_TerrainSystem._voxelCodex.LightColor[type]);
                _tmp.Position = new Vector3i(x, y, z);
                _tmp.VoxType = type;
                vlock.SetLightSource_PreWorldCoord(_tmp);
            } else {
                vlock.SetVoxel(x, y, z, type);
            }
        }
    }
}
