/*
 * Defines mob spawn points that periodically try to spawn a mob near their voxel while a player is
 * close, plus two nest variants. Update advances a timer; when it passes SpawnRateMS and a
 * non-bot, non-observer player is within 50 units, TryToSpawn runs. TryToSpawn rolls spawnChance,
 * searches nearby voxels for an open cell above solid ground and passes it to Spawn. Spawn
 * forwards the request to the host in a networked client, and otherwise has the local life system
 * handle it.
 */
using Prilerel.Primitive;
using Prilerel.World;
using static Prilerel.Network.PrilerelNetworkHandler;
using Prilerel.Network;
using Prilerel.TerrainSystem;
using Prilerel.GameObjects;

namespace CaldeLix.WorldModel
{
    public class MobSpawnPoint
    {
        /// <summary>
        /// Shared cap checked against LifeManager.LifeSystem.MOB_EntitiesSize; at or above it no
        /// spawn is attempted.
        /// </summary>
        public static int MOB_MAX = 5;
        public virtual Vector3i iPosition { get; set; }
        public virtual bool IsActive { get; set; }
        public int SpawnRateMS = 10000;
        public virtual byte spawnType { get; set; }
       
        /// <summary>
        /// Percent chance per attempt, compared with a random value from 0 to 99, so 30 gives a 30
        /// in 100 chance.
        /// </summary>
        protected int spawnChance = 30;

        protected float lastSpawnDT;

        protected virtual void TryToSpawn()
        {
            Vector3i spawnPosition = new Vector3i();
            bool foundSP = false;
            if (LifeManager.LifeSystem.MOB_EntitiesSize >= MOB_MAX)
            {
                return;
            }
            if(Prilerel.GlobalHelpers.GlobalRandom.Next(0, 100) < spawnChance)
            {
                // Vertical offsets are tried in the order 0, 1, 2, 3, -1, -2, -3, and at each
                // offset a 3 by 3 area around the point is checked.
                for (int i = 0; i < 7 && !foundSP; i++)
                {
                    int y = i;
                    if(i > 3)
                    {
                        y = 3 - i;
                    }
                    for (int x = -1; x <= 1 && !foundSP; x++)
                    {
                        for (int z = -1; z <= 1; z++)
                        {
                            // A cell qualifies when the voxel at Y + 1 + y is open and the one
                            // below it is solid, so the mob stands on the floor.
                            if (VET_TerrainSystem._voxelCodex.Walkable[(int)World.WORLD.VoxelAt(this.iPosition.X + x, this.iPosition.Y + 1 + y, this.iPosition.Z + z)] &&
                                !VET_TerrainSystem._voxelCodex.Walkable[(int)World.WORLD.VoxelAt(this.iPosition.X + x, this.iPosition.Y + y, this.iPosition.Z + z)])
                            {
                                spawnPosition = new Vector3i(this.iPosition.X + x, this.iPosition.Y + 1 + y, this.iPosition.Z + z);
                                foundSP = true;
                                // The break leaves only the z loop; the !foundSP conditions end
                                // the x and i loops.
                                break;
                            }
                        }
                    }
                }
                if (foundSP)
                {
                    Spawn(spawnPosition);
                }
            }
            
        }

        protected void Spawn(Vector3i spawnPosition)
        {
            // A networked non-host only sends a spawn request to the host; the host, or a local
            // game, spawns directly.
            if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame && !PrilerelNetworkHandler.NetworkHandler.IsHost)
            {
                NetworkMessage msg = CaldeLix.Networking.Mobs.MobSpawnRequestMsg.PackMessage(
                    spawnType, spawnPosition, LifeManager.ClientID);
                msg.Gamer_To = NetworkHandler.Host;
                NetworkHandler.SendMessageR(msg);
            }
            else
            {
                // The client ID is passed only when a host exists; otherwise 0 is sent.
                LifeManager.LifeSystem.HostHandleSpawnRequest(spawnType, spawnPosition.asVector3(),
                    NetworkHandler.Host != null ? LifeManager.ClientID : 0);
            }
        }

        public void Init()
        {
            // Starts halfway, so the first check comes after half the spawn rate: 5000 of 10000.
            lastSpawnDT = SpawnRateMS * 0.5f;
        }

        public virtual void Update(float lastDT, WorldAvatarListSnapShot _waSnap)
        {
            lastSpawnDT += lastDT;
            if(lastSpawnDT > SpawnRateMS)
            {
                for (int i = 0; i < _waSnap.Length; i++)
                {
                    WorldAvatar wa = _waSnap.UnsafeAccess(i);
                    if (wa.Gamer.IsBot) continue;
                    PlayerBase p = wa as PlayerBase;
                    // 2500 is 50 squared; only the first qualifying player triggers the single
                    // attempt for this period.
                    if (p != null && !p.IsObserver && Vector3i.DistanceSquared(iPosition, wa.Position) < 2500)
                    {
                        TryToSpawn();
                        break;
                    }
                }
                // The timer restarts at a random value below half the rate, so the next check
                // comes after between half and all of SpawnRateMS.
                lastSpawnDT = Prilerel.GlobalHelpers.GlobalRandom.Next(SpawnRateMS / 2);
            }
        }

        public class MobSpawnPointNestSwarmer : MobSpawnPoint
        {
            /// <summary>
            /// 10 squared, compared against squared distances.
            /// </summary>
            public const int SWARMER_EXPLODE_RANGE_SQ = 10 * 10;

            public MobSpawnPointNestSwarmer(Vector3i pos, bool active)
            {
                iPosition = pos;
                IsActive = active;
                spawnType = (byte)0;

                // This variant's Update reads neither the timer, the rate nor the chance.
                SpawnRateMS = 0;
                spawnChance = 0;

                lastSpawnDT = Prilerel.GlobalHelpers.GlobalRandom.Next(SpawnRateMS / 2);
            }

            public override void Update(float lastDT, WorldAvatarListSnapShot waSnap)
            {
                // There is no timer, chance roll or floor search here, and unlike in the base
                // class bots and observers also count; only the mob cap limits spawning.
                if (LifeManager.LifeSystem.MOB_EntitiesSize >= MOB_MAX)
                {
                    return;
                }
                for (int i = 0; i < waSnap.Length; i++)
                {
                    WorldAvatar wa = waSnap.UnsafeAccess(i);
                    // Distance is measured from this spawn point. It spawns once per update
                    // when any avatar is within 10 units.
                    if (Vector3i.DistanceSquared(iPosition, wa.Position) < SWARMER_EXPLODE_RANGE_SQ)
                    {
                        Spawn(iPosition);
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Uses the base timer and chance, with a rate of 10000 and a 30 percent chance (the same
    /// values as the field defaults) and spawn type 0.
    /// </summary>
    public class MobSpawnPointNestHunter : MobSpawnPoint
    {
        public MobSpawnPointNestHunter(Vector3i pos, bool active)
        {
            iPosition = pos;
            IsActive = active;
            spawnType = (byte)0;
            SpawnRateMS = 10000;
            spawnChance = 30;
        }
    }
}
