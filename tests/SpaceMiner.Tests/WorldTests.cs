/*
 * Builds worlds over shape-defined or seeded biome terrain and checks generation, block
 * persistence and pathfinding. UseCodex installs voxel properties, and the terrain subclasses
 * decide what is solid. LoadWorld updates a world until its initial vlocks are loaded. Each test
 * then reads voxels back, saves and reloads the change log, or searches paths. The change log is
 * static, so tests flush it before or after use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using CaldeLix.Pathfinding;
using Microsoft.Xna.Framework;
using Prilerel.GameObjects;
using Prilerel.IO;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;
using SpaceMiner.GameObjects;
using SpaceMiner.XM_TerrainSystem;
using Xunit;
using VoxelType = ZalbeTo.VoxelType;
using Path = CaldeLix.Pathfinding.Path;
using World = Prilerel.World.World;

namespace SpaceMiner.Tests
{
    [Collection("Home")]
    public class WorldTests
    {
        /// <summary>Voxel properties as content would give them: only air is walkable and lets light through.</summary>
        static VoxelTypeCodex UseCodex()
        {
            var codex = new VoxelTypeCodex
            {
                DisplayName = new string[256], Density = new int[256], Translucent = new bool[256],
                RadiationTranslucent = new bool[256], IsLight = new bool[256], IsModel = new bool[256],
                Walkable = new bool[256], LightColor = new ushort[256], RadioActivity = new byte[256],
                CanDoorFrameSuck = new bool[256], IsMobSpawn = new bool[256]
            };
            // Only air, type 0, is walkable and translucent; every other type stays false or zero
            // in all arrays.
            codex.Walkable[0] = codex.Translucent[0] = codex.RadiationTranslucent[0] = true;
            codex.Initialize();
            // The null arguments leave every other content unloaded; only the codex is given.
            VET_TerrainSystem.LoadContent(codex, null, null);
            return codex;
        }

        /// <summary>Terrain made of bedrock wherever solid(x, y, z) says, in world coordinates.</summary>
        class ShapeTerrain : VET_TerrainSystem
        {
            public ShapeTerrain(Func<int, int, int, bool> solid)
            {
                // Both generators share one shape, so whichever one the terrain uses, the result
                // is the same.
                _terrainGeneratorA = _terrainGeneratorB = new ShapeGenerator { Solid = solid };
            }
        }

        class ShapeGenerator : TerrainGenerator
        {
            public Func<int, int, int, bool> Solid;

            public override void Generate(VLockData vlock, List<Vector3i> mobSpawnPoints)
            {
                // Only the bottom 32 layers are filled. Index i keeps x in bits 0–3, z in bits 4–7
                // and y above. For example, i = 419 gives x = 3, z = 10 and y = 1. This matches
                // the y * 256 + column layout read back in the bedrock test.
                for (int i = 0; i < 32 * 256; i++)
                    if (Solid(vlock.VLockX * 16 + (i & 15), i >> 8, vlock.VLockZ * 16 + ((i >> 4) & 15)))
                        vlock.VoxelData[i] = (byte)VoxelType.BEDROCK;
            }
        }

        /// <summary>The biome terrain without the game's life and item systems, which take the synced items.</summary>
        class BiomeTerrain : NorriraBiome_TerrainSystem
        {
            public TerrainGenerator Generator { get { return _terrainGeneratorA; } }

            /// <summary>
            /// Left empty, so the items and spawn points passed in are dropped.
            /// </summary>
            public override void SyncItems(VLockData vlock, List<Vector3i> mobSpawnPoints, List<Vector3i> itemVects)
            {
            }
        }

        /// <summary>
        /// Solid for y from 0 to 9, so y = 10 is the first air layer.
        /// </summary>
        static bool Floor(int x, int y, int z) { return y < 10; }

        /// <summary>Starts a world on the terrain and updates it from (8, 60, 8) until the vlocks around are live.</summary>
        static World LoadWorld(VET_TerrainSystem terrain)
        {
            var world = new World(null, true, terrain, false);
            world.Start();
            var view = new PlayerViewState(new Vector3(8, 60, 8), Vector3.Forward);
            // A two-minute deadline; the assert after the loop fails the test if loading never
            // finishes.
            var until = DateTime.UtcNow.AddMinutes(2);
            while (!world.InitalLoadFinished && DateTime.UtcNow < until)
            {
                world.Update(view);
                Thread.Sleep(5);
            }
            Assert.True(world.InitalLoadFinished);
            return world;
        }

        static BiomeTerrain NewBiomeTerrain(uint seed)
        {
            UseCodex();
            // Clears changes logged by earlier tests, so generation is compared without their
            // edits.
            VLockChangeLog.FlushLog();
            // Creates a Player without running its constructor. Reflection then gives it only a
            // controller at the origin before it becomes Player.PlayerOne.
            var player = (Player)RuntimeHelpers.GetUninitializedObject(typeof(Player));
            typeof(Player).GetField("_playerController", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(player, new PlayerController(new Vector3i()));
            Player.PlayerOne = player;
            var terrain = new BiomeTerrain();
            terrain.Initialize(seed, null);
            return terrain;
        }

        static byte[] BiomeWorldVoxels(uint seed)
        {
            World world = LoadWorld(NewBiomeTerrain(seed));
            // x and z run from -16 to 31, three vlocks of 16 per axis. That gives 48 * 48 * 128 =
            // 294912 voxels.
            var voxels = new byte[48 * 48 * 128];
            int i = 0;
            for (int x = -16; x < 32; x++)
                for (int z = -16; z < 32; z++)
                    for (int y = 0; y < 128; y++)
                        voxels[i++] = world.VoxelAt(x, y, z);
            world.Stop();
            return voxels;
        }

        [Fact]
        public void AWorldIsRegeneratedTheSameFromItsSeedAndDiffersForAnother()
        {
            byte[] first = BiomeWorldVoxels(1234);
            Assert.Equal(first, BiomeWorldVoxels(1234));
            Assert.NotEqual(first, BiomeWorldVoxels(98765));
        }

        [Fact]
        public void BiomeTerrainHasBedrockAtTheBottomAndAirAboveTheHeightMap()
        {
            TerrainGenerator generator = NewBiomeTerrain(77).Generator;
            // Four vlocks at (0, 0), (7, -5), (14, -10) and (21, -15).
            for (int v = 0; v < 4; v++)
            {
                var vlock = new VLockData(v * 7, -v * 5);
                generator.Generate(vlock, new List<Vector3i>());
                for (int column = 0; column < 256; column++)
                {
                    // Columns 0 to 255 of the array are the y = 0 layer.
                    Assert.Equal((byte)VoxelType.BEDROCK, vlock.VoxelData[column]);
                    for (int y = vlock.HeightMap[column] + 1; y < 128; y++)
                        Assert.Equal(0, vlock.VoxelData[y * 256 + column]);
                }
            }
        }

        [Fact]
        public void APlacedBlockIsLoggedSavedAndKeptWhenItsVlockIsRegenerated()
        {
            // Points HOME at a fresh temporary directory, so the saved log does not touch a real
            // home folder.
            Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("home").FullName);
            StorageContainerIO.Initialize("Norrira");
            UseCodex();
            VLockChangeLog.Load("WorldTest");
            World world = LoadWorld(new ShapeTerrain(Floor));
            var pos = new Vector3i(3, 10, -4);
            byte glass = (byte)VoxelType.GLASS;

            // Placed as the P.I.C.K. places a block: through the world items' SetVoxel.
            var block = (VoxelTypeItem)ItemFactory.GetItem(VoxelType.GLASS);
            block.Position = pos;
            Assert.True(new WorldItems().SetVoxel(block, null));
            SetVoxelCommand.FinalizeCommands();
            Assert.Equal(glass, world.VoxelAt(pos));
            // The finished command released its voxel.
            Assert.True(VoxelLock.LockVoxel(VoxelLock.GetLockKey(pos), 0));
            VoxelLock.Flush();

            VLockChangeLog.Save();
            world.Stop();
            // Empties the in-memory log. The lookup then returns ERROR, showing no entry remains.
            VLockChangeLog.FlushLog();
            Assert.Equal((byte)VoxelType.ERROR, VLockChangeLog.GatherTypeAt(pos.X, pos.Y, pos.Z));
            VLockChangeLog.Load("WorldTest");
            Assert.Equal(glass, VLockChangeLog.GatherTypeAt(pos.X, pos.Y, pos.Z));

            // The floor is solid only below y = 10, so glass at (3, 10, -4) can only come from the
            // reloaded log.
            world = LoadWorld(new ShapeTerrain(Floor));
            Assert.Equal(glass, world.VoxelAt(pos));
            world.Stop();
            // Leaves the static log empty for later tests.
            VLockChangeLog.FlushLog();
        }

        /// <summary>
        /// A floor, a short wall across x = 5 and a solid block (x and z 16..24, y 10..18) holding one
        /// sealed empty cell at (20, 14, 20).
        /// </summary>
        static bool WallAndSealedRoom(int x, int y, int z)
        {
            if (y < 10)
                return true;
            // The wall stands on the floor from y = 10 to 12 and spans z = 6 to 10.
            if (x == 5 && z >= 6 && z <= 10 && y < 13)
                return true;
            bool inBlock = x >= 16 && x <= 24 && z >= 16 && z <= 24 && y <= 18;
            return inBlock && !(x == 20 && y == 14 && z == 20);
        }

        [Fact]
        public void APathGoesAroundAWallAndNoneLeadsIntoASealedRoom()
        {
            VoxelTypeCodex codex = UseCodex();
            World world = LoadWorld(new ShapeTerrain(WallAndSealedRoom));
            var end = new Vector3i(9, 10, 8);
            // Start and end both lie on the floor at z = 8, on opposite sides of the wall at x =
            // 5, so the path must detour past z < 6 or z > 10.
            Path path = PathFinder.FindPath(world, new Vector3i(2, 10, 8), end);
            Assert.NotNull(path);
            Vector3i last = default(Vector3i);
            for (; !path.PastEnd(); path.Next())
            {
                last = path.Position();
                // Each position must be air, so no step passes through the wall or floor.
                Assert.True(codex.Walkable[world.VoxelAt(last)]);
            }
            Assert.Equal(end, last);

            // Searched from a goal in the air, the horizontal moves there are all refused; a step
            // left from the last search is never taken in their place.
            path = PathFinder.FindPath(world, new Vector3i(2, 10, 8), new Vector3i(6, 11, 12));
            for (last = path.Position(); !path.PastEnd(); path.Next())
            {
                // Each step must land less than 2 from the one before.
                Assert.True(last.Distance(path.Position()) < 2);
                last = path.Position();
            }

            // The cell at (20, 14, 20) is air, but every neighbour is solid, so no path may reach
            // it.
            Assert.Null(PathFinder.FindPath(world, new Vector3i(12, 10, 20), new Vector3i(20, 14, 20)));
            world.Stop();
        }
    }
}
