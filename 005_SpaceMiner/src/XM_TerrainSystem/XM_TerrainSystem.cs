/*
 * Norrira_TerrainSystem loads voxel content, builds the terrain system in InitializeSystem, and
 * passes mob spawn points and light positions from synced chunks to the life and item systems.
 * NorriraBiome_TerrainSystem assigns biomes to cells through cell noise and records each ID in a
 * BiomeTypeLogger keyed by the scaled noise result, so a key keeps its first biome. GetBiomeWeight
 * compares a cell's four corners with a surrounding window to get border blend weights. Initialize
 * seeds ore and rock maps and sets the logger, which SelectBiome needs, then either keeps the
 * classic spawn or searches for an open crater for the spawn and a nearby bot pylon. Those
 * structures are built later by VLockGenerated as their chunks are generated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.TerrainSystem;
using Prilerel.IO;
using CaldeLix.WorldModel;
using CaldeLix.EntityObjects;
using Prilerel.Primitive;
using SpaceMiner.XM_TerrainSystem.Biome_01;
using static SpaceMiner.GameObjects.Player;
using static SpaceMiner.GameWorld;
using Prilerel.World;
using Prilerel.TerrainSystem.GenerationStrat;
using GlobalHelpers = Prilerel.GlobalHelpers;
using CaldeLix;

namespace SpaceMiner.XM_TerrainSystem
{
    public class Norrira_TerrainSystem : VET_TerrainSystem
    {
        public enum TerrainVersion
        {
            CLASSIC,
            BIOME_1,
        }
        /// <summary>
        /// Static and shared by every instance. LoadContent sets it to BIOME_1, and the subclass
        /// constructors overwrite it when they run.
        /// </summary>
        public static TerrainVersion _TerrainVersion = TerrainVersion.CLASSIC;


        public BiomeTypeLogger BiomeTypeLog { get; protected set; }

        public Norrira_TerrainSystem()
            : base()
        {
        }

        /// <summary>
        /// No-op here; the biome subclass overrides it to record the biome of a changed voxel's
        /// cell.
        /// </summary>
        public virtual void LogClientVoxelChange(Vector3i voxelPosition)
        {
        }

        public static void LoadContent(Game xnaGame, ContentManager content, GraphicsDevice graphics)
        {
            Norrira_VoxelTypeCodex codex = new Norrira_VoxelTypeCodex();
            codex.Initialize(content);

            // The texture sheet definition is read from under the content root. The block face
            // mapper and voxel effect are built from it before the base LoadContent receives the
            // codex and mapper.
            String blockdefFile = content.RootDirectory + "\\WorldTextures\\TS_ColNormSpec_Un_62.xml";
            VETTextureSheetDef sheetDef = (VETTextureSheetDef)Serialize.DeserializeXMLFile(blockdefFile, typeof(VETTextureSheetDef));

            BlockFaceMapper mapper = BlockFaceMapper.AllocateBlockFaceMapper(sheetDef);

            EffectVoxMap.EffectsHelper.SetVoxEffect(xnaGame, sheetDef);
            VET_TerrainSystem.LoadContent(codex, mapper, graphics);

            _TerrainVersion = TerrainVersion.BIOME_1;
        }

        public static Norrira_TerrainSystem InitializeSystem(uint worldSeed, BiomeTypeLogger biomeTypeLog)
        {
            Norrira_TerrainSystem system = null;
            // Either value creates NorriraBiome_TerrainSystem, whose constructor sets the
            // version to BIOME_1.
            switch (_TerrainVersion)
            {
                case TerrainVersion.CLASSIC:
                    system = new NorriraBiome_TerrainSystem();
                    break;
                case TerrainVersion.BIOME_1:
                    system = new NorriraBiome_TerrainSystem();
                    break;
            }

            // Initialize runs right after construction; for the biome system it sets the seed,
            // maps and logger that biome selection depends on.
            system.Initialize(worldSeed, biomeTypeLog);
            return system;
        }

        public virtual void Initialize(uint worldSeed, BiomeTypeLogger biomeTypeLog)
        {
        }

        public override void SyncItems(VLockData vlock, List<Vector3i> mobSpawnPoints, List<Vector3i> itemVects)
        {
            // Each spawn position becomes a nest-hunter spawn point, and they are handed to the
            // life system as one batch.
            if (mobSpawnPoints.Count > 0)
            {
                if (mobSpawnPoints.Count != 0)
                {
                    List<MobSpawnPoint> spawnPoints = new List<MobSpawnPoint>();
                    foreach (Vector3i spawn in mobSpawnPoints)
                    {
                        spawnPoints.Add(new MobSpawnPointNestHunter(spawn, false)); // This excludes the nest as an anchored location
                    }
                    LifeManager.LifeSystem.AddMobSpawnPoints(spawnPoints);
                }
            }
            if (itemVects.Count > 0)
            {
                // Light item positions are forwarded together with the chunk they came from.
                SpaceMiner.GameWorld.GAMEWORLD.WorldItems.SyncLights(vlock, itemVects);
            }
        }
    }

    public class NorriraClassic_TerrainSystem : Norrira_TerrainSystem
    {
        public NorriraClassic_TerrainSystem()
            : base()
        {
            // InitializeSystem never constructs this class in the code shown; constructing it
            // directly resets the shared version flag to CLASSIC.
            _TerrainVersion = TerrainVersion.CLASSIC;
        }

        public override void Initialize(uint worldSeed, BiomeTypeLogger biomeTypeLog)
        {
            _terrainGeneratorA = new ClassicTerrain();
            _terrainGeneratorB = new ClassicTerrain();
        }
    }

    public class NorriraBiome_TerrainSystem : Norrira_TerrainSystem
    {
        /// <summary>
        /// Count is not a biome. It is the number of biomes (4) and is passed as the range to
        /// SelectBiome.
        /// </summary>
        public enum BiomeType
        {
            BadLands,
            Craters,
            Plateaus,
            SkyIslands,

            Count
        }

        public OreMap OreDistributionMap { get; private set; }
        public RockMap RockDistributionMap { get; private set; }

        /// <summary>
        /// Filled during Initialize and consulted each time a chunk is generated.
        /// </summary>
        protected List<XenoStructure> _worldStructs = new List<XenoStructure>();

        public const float BiomeNeutral = 64f;
        /// <summary>
        /// The blend window reaches 4 cells before and 5 cells after a cell on each axis, a 10 × 10
        /// square.
        /// </summary>
        private static int blendRadius = 4;

        /// <summary>
        /// Cell coordinates are multiplied by 0.025 before noise sampling, so 40 cells span one
        /// noise unit.
        /// </summary>
        private const float _biomeX = 0.025f;
        private const float _biomeZ = 0.025f;

        protected int _worldSeed;

        public NorriraBiome_TerrainSystem()
            : base()
        {
            _TerrainVersion = TerrainVersion.BIOME_1;
        }

        protected void SetBiomeTypeLogger(BiomeTypeLogger biomeTypeLog)
        {
            // A missing logger is replaced by a new one synced with the classic change log. Its
            // ContainsClassic flag later decides how the spawn is chosen.
            if (biomeTypeLog == null)
            {
                biomeTypeLog = new BiomeTypeLogger();
                biomeTypeLog.SyncWithClassicChangeLog(this);
            }
            BiomeTypeLog = biomeTypeLog;
        }

        public override void Initialize(uint worldSeed, BiomeTypeLogger biomeTypeLog)
        {
            // The uint seed is cast to int, so seeds above int.MaxValue become negative in an
            // unchecked context.
            _worldSeed = (int)worldSeed;
            this.OreDistributionMap = new OreMap();
            this.OreDistributionMap.Init(_worldSeed);
            this.RockDistributionMap = new RockMap();
            this.RockDistributionMap.Init(_worldSeed);

            SetBiomeTypeLogger(biomeTypeLog);

            _terrainGeneratorA = new BiomeTerrainGenerator(this);
            _terrainGeneratorB = new BiomeTerrainGenerator(this);

            if (BiomeTypeLog.ContainsClassic)
            {
                // A world holding classic data keeps the fixed spawn at the middle of cell Spawn
                // (Spawn × 16 + 8), and its height is then forced to 120.
                GlobalHelpers.SpawnPoint = new Vector3i((GlobalHelpers.Spawn * 16) + 8, GlobalHelpers.SpawnHeight, (GlobalHelpers.Spawn * 16) + 8);
                GlobalHelpers.SpawnPoint.Y = 120;
            }
            else
            {
                // For other worlds, the crater search sets the spawn, the pylon is placed relative
                // to it, and both structures are queued for building.
                GlobalHelpers.SpawnPoint = SelectSpawnPoint(BiomeType.Craters);
                GlobalHelpers.SpawnPoint.Y = 120;

                GlobalHelpers.BotPilonPosition = SelectBotPilon(GlobalHelpers.SpawnPoint);
                CrashSite c = new CrashSite(GlobalHelpers.SpawnPoint);
                XenoBotPilon b = new XenoBotPilon(GlobalHelpers.BotPilonPosition);
                _worldStructs.Add(c);
                _worldStructs.Add(b);
            }

            // A loaded player keeps its saved position; otherwise the player starts at the spawn
            // point.
            if (PlayerOne.IsLoaded)
                PlayerOne.PlayerController.SetPositionOnInit(PlayerOne.Position);
            else
                PlayerOne.PlayerController.SetPositionOnInit(GlobalHelpers.GetSpawnPoint());
        }

        public override void VLockGenerated(VLockData vlock)
        {
            foreach (XenoStructure s in _worldStructs)
            {
                // Every structure is tested against each generated chunk and builds only where its
                // location test passes.
                if (s.TestLocationInVlock(vlock))
                {
                    s.BuildStructure(vlock, this);
                }
            }
        }

        public int SelectBiome(int vlckX, int vlckZ, int range)
        {
            Vector2 baseCellResult = Vector2.Zero;

            CellNoise.CellNoise2DFuncSelectBiome((float)vlckX * _biomeX, (float)vlckZ * _biomeZ, _worldSeed, ref baseCellResult);

            // The noise result is scaled by 100 and truncated to form the logger key, so cells
            // whose noise lands on the same key share one biome.
            int x = (int)(baseCellResult.X * 100);
            int z = (int)(baseCellResult.Y * 100);
            short id = -1;
            // A key already in the log returns its stored ID, so the first ID chosen for a key is
            // kept.
            if (BiomeTypeLog.ReturnExistingID(x, z, out id))
            {
                return id;
            }
            // The ID is (z % 100 × 100 + x % 100) % range. For x = 37, z = 12 and range 4, this
            // gives 1237 % 4 = 1. Negative keys can yield negative IDs.
            int result = (short)(((((((int)z) % 100) * 100) + (((int)x) %100)) % ((int)range)));
            // The new ID is stored, so later calls for this key reuse it.
            BiomeTypeLog.SetID(x, z, (short)result);
            return result;
        }

        /// <summary>
        /// Returns the raw noise key in X and Z with Y = 0, without reading or writing the biome
        /// log.
        /// </summary>
        public Vector3i GetBiomeID(int vlckX, int vlckZ)
        {
            Vector3i result = new Vector3i();
            Vector2 baseCellResult = Vector2.Zero;
            CellNoise.CellNoise2DFuncSelectBiome((float)vlckX * _biomeX, (float)vlckZ * _biomeZ, _worldSeed, ref baseCellResult);
            result.X = (int)(baseCellResult.X * 100);
            result.Z = (int)(baseCellResult.Y * 100);
            result.Y = 0;
            return result;
        }

        /// <summary>
        /// For the four corners (x,z), (x+1,z), (x,z+1) and (x+1,z+1), finds the smallest squared
        /// distance from each corner to a cell in the window whose biome differs from that
        /// corner's. The results are turned into weights that are 1 right at a border and 0 far
        /// from one. blendID only ever decreases, ending as the smaller of its starting value and
        /// the lowest ID in the window.
        /// </summary>
        public void GetBiomeWeight(int x,
                                   int z,
                                   int biomeTypes,
                                   ref float ul,
                                   ref float ur,
                                   ref float ll,
                                   ref float lr,
                                   ref int blendID)
        {
            int ulID, urID, llID, lrID;
            ulID = SelectBiome(x, z, biomeTypes);
            urID = SelectBiome(x + 1, z, biomeTypes);
            llID = SelectBiome(x, z + 1, biomeTypes);
            lrID = SelectBiome(x + 1, z + 1, biomeTypes);

            // 100000 stands for "no different biome found" and always leads to a weight of 0.
            int ulDiff = 100000, urDiff = 100000, llDiff = 100000, lrDiff = 100000;
            {
                for (int j = -blendRadius; j <= blendRadius + 1; j++)
                {
                    for (int k = -blendRadius; k <= blendRadius + 1; k++)
                    {
                        int id = SelectBiome(x + k, z + j, biomeTypes);
                        blendID = Math.Min(id, blendID);
                        if (id != ulID)
                        {
                            // The squared distance is measured from the upper-left corner; the
                            // other corners subtract 1 from k, j or both to measure from their own
                            // position.
                            int value = (((j) * (j)) + ((k) * (k)));
                            if (value < ulDiff)
                            {
                                ulDiff = value;
                            }
                        }
                        if (id != urID)
                        {
                            int value = (((j) * (j)) + ((k - 1) * (k - 1)));
                            if (value < urDiff)
                            {
                                urDiff = value;
                            }
                        }
                        if (id != llID)
                        {
                            int value = (((j - 1) * (j - 1)) + ((k) * (k)));
                            if (value < llDiff)
                            {
                                llDiff = value;
                            }
                        }
                        if (id != lrID)
                        {
                            int value = (((j - 1) * (j - 1)) + ((k - 1) * (k - 1)));
                            if (value < lrDiff)
                            {
                                lrDiff = value;
                            }
                        }
                    }
                }
            }
            // Distance 2 or less gives weight 1, and 16 or more gives 0. Values in between fall
            // off linearly as 1 − (d − 2) / 14; for example, d = 9 gives 1 − 7/14 = 0.5.
            ul = 0;
            if (ulDiff < (blendRadius * blendRadius))
            {
                if (ulDiff <= 2)
                {
                    ul = 1;
                }
                else
                {
                    ul = 1 - (((float)(ulDiff - 2)) / (((blendRadius) * (blendRadius)) - 2));
                }
            }
            ur = 0;
            if (urDiff < (blendRadius * blendRadius))
            {
                if (urDiff <= 2)
                {
                    ur = 1;
                }
                else
                {
                    ur = 1 - (((float)(urDiff - 2)) / (((blendRadius) * (blendRadius)) - 2));
                }
            }
            ll = 0;
            if (llDiff < (blendRadius * blendRadius))
            {
                if (llDiff <= 2)
                {
                    ll = 1;
                }
                else
                {
                    ll = 1 - (((float)(llDiff - 2)) / (((blendRadius) * (blendRadius)) - 2));
                }
            }
            lr = 0;
            if (lrDiff < (blendRadius * blendRadius))
            {
                if (lrDiff <= 2)
                {
                    lr = 1;
                }
                else
                {
                    lr = 1 - (((float)(lrDiff - 2)) / (((blendRadius) * (blendRadius)) - 2));
                }
            }
        }

        /// <summary>
        /// Samples cells from 4000 to 4990 in steps of 10 on both axes. Where a sample has all four
        /// weights at 0 and is Craters, it searches the surrounding 41 × 41 cells for a border-free
        /// Craters cell whose crater noise is at most 0.2. It returns that cell's voxel centre with
        /// Y = 0, or (0,0,0) if nothing qualifies.
        /// </summary>
        protected Vector3i SelectSpawnPoint(BiomeType biomeType)
        {
            Vector3i res = new Vector3i(0, 0, 0);
            float UL = 0, UR = 0, LL = 0, LR;
            int id;
            LL = UR = UL = LR = 0;

            int xmin = 4000;
            int xmax = 5000;
            int zmin = 4000;
            int zmax = 5000;

            for (int x2 = xmin; x2 < xmax; x2 += 10)
            {
                for (int z2 = zmin; z2 < zmax; z2 += 10)
                {
                    int terrainID = SelectBiome(x2, z2, (int)BiomeType.Count);
                    id = 0;
                    GetBiomeWeight(x2, z2, (int)BiomeType.Count, ref UL, ref UR, ref LL, ref LR, ref id);
                    if ((UL + UR + LL + LR) == 0)
                    {
                        if (terrainID == (int)BiomeType.Craters)
                        {
                            for (int x = -20; x <= 20; x++)
                            {
                                for (int z = -20; z <= 20; z++)
                                {
                                    int cur = SelectBiome(x2 + x, z2 + z, (int)BiomeType.Count);
                                    if (cur == (int)BiomeType.Craters)
                                    {
                                        GetBiomeWeight(x2 + x, z2 + z, (int)BiomeType.Count, ref UL, ref UR, ref LL, ref LR, ref id);
                                        if ((UL + UR + LL + LR) == 0)
                                        {
                                            // The cell centre in voxels is cell × XZVox + XZVox /
                                            // 2, scaled by 0.004 and sampled with the fixed seed
                                            // 123. The returned point uses the same centre.
                                            float cr = CellNoise.CellNoise2DFuncCraterFast2((float)(((x2 + x) * TC_Const.XZVox) + (TC_Const.XZVox / 2)) * 0.004f, (float)(((z2 + z) * TC_Const.XZVox) + (TC_Const.XZVox / 2)) * 0.004f, 123);
                                            if (cr <= 0.2f)
                                            {
                                                res = new Vector3i(
                                                    ((x2 + x) * TC_Const.XZVox) + (TC_Const.XZVox / 2),
                                                    0,
                                                    ((z2 + z) * TC_Const.XZVox) + (TC_Const.XZVox / 2)
                                                    );
                                                return res;

                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // After any border-free sample, both x2 and z2 jump an extra 20, so the
                        // following samples skip ahead.
                        x2 += 20;
                        z2 += 20;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Starts from a default 3.5 cells along X and Z from the spawn. It then scans the 41 × 41
        /// cells around the spawn's cell for border-free Craters cells with crater noise at most
        /// 0.2, and keeps the one nearest the spawn that lies strictly more than 6 cells' worth of
        /// voxels away.
        /// </summary>
        protected Vector3i SelectBotPilon(Vector3i spawnPoint)
        {
            int vx = spawnPoint.X / TC_Const.XZVox;
            int vz = spawnPoint.Z / TC_Const.XZVox;
            Vector3i botPillarPos = spawnPoint;
            botPillarPos.X += TC_Const.XZVox * 3 + TC_Const.XZVox/2;
            botPillarPos.Z += TC_Const.XZVox * 3 + TC_Const.XZVox/2; 
            botPillarPos.Y = 40;
            float ul = 0, ur = 0, ll = 0, lr;
            int id;
            ll = ur = ul = lr = 0;
            double objDistanceSquared = double.MaxValue;
            int xmin = -20;
            int xmax = 20;
            int zmin = -20;
            int zmax = 20;
            for (int x = xmin; x <= xmax; x++)
            {
                for (int z = zmin; z <= zmax; z++)
                {
                    int terrainID = SelectBiome(vx + x, vz + z, (int)BiomeType.Count);
                    if (terrainID == (int)BiomeType.Craters)
                    {

                        id = 0;
                        GetBiomeWeight(vx + x, vz + z, (int)BiomeType.Count, ref ul, ref ur, ref ll, ref lr, ref id);
                        if ((ul + ur + ll + lr) == 0)
                        {
                            float cr = CellNoise.CellNoise2DFuncCraterFast2((float)((vx + x) * TC_Const.XZVox) * 0.004f, (float)(((vz + z) * TC_Const.XZVox) + (TC_Const.XZVox / 2)) * 0.004f, 123);
                            if (cr <= 0.2f)
                            {
                                Vector3i newPosition = new Vector3i(
                                        ((vx + x) * TC_Const.XZVox) + (TC_Const.XZVox / 2),
                                        spawnPoint.Y,
                                        ((vz + z) * TC_Const.XZVox) + (TC_Const.XZVox / 2)
                                    );
                                double distSq = Vector3i.DistanceSquared(newPosition, spawnPoint);
                                // The squared distance must beat the best so far and exceed (6 ×
                                // XZVox)²; a candidate at exactly that distance is rejected.
                                if (distSq < objDistanceSquared && distSq > Math.Pow(TC_Const.XZVox * 6, 2))
                                {
                                    objDistanceSquared = distSq;
                                    botPillarPos = newPosition;
                                }                            
                            }
                        }
                    }
                }
            }
            // The height comes from the crater noise at the final position: 0.5 or less gives Y =
            // 40, otherwise Y = 80.
            float cr2 = CellNoise.CellNoise2DFuncCraterFast2((float)(botPillarPos.X) * 0.004f, (float)(botPillarPos.Z) * 0.004f, 123);
            if (cr2 <= 0.5f)
            {
                botPillarPos.Y = 40;
            }
            else
            {
                botPillarPos.Y = 80;
            }
            
            return botPillarPos;
        }

        public override void LogClientVoxelChange(Vector3i voxelPosition)
        {
            // Converts the voxel position to a cell and calls SelectBiome only so the cell's biome
            // ID gets recorded in the log; the returned ID is discarded.
            int x = voxelPosition.X >> 4;
            int z = voxelPosition.Z >> 4;
            this.SelectBiome(x, z, (int)BiomeType.Count);
        }
    }
}
