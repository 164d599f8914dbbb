/*
 * Stores mob spawn points keyed by the lock key of their voxel position, guarding the dictionary
 * with a lock on itself. Insert and remove calls mark every registered snapshot dirty. A consumer
 * obtains a snapshot once with GetSnapShot and calls UpdateSnapShot, which refreshes its copied
 * list only when the snapshot is dirty. CullSpawnPoints drops points far from a centre on the X
 * and Z axes.
 */
using System.Collections.Generic;
using System.Linq;

using Prilerel.Primitive;

namespace CaldeLix.WorldModel
{
    public class MobSpawnContainer
    {
        /// <summary>
        /// One point per lock key: inserting at a position whose key is already present replaces
        /// the old point.
        /// </summary>
        private Dictionary<long, MobSpawnPoint> _spawnPoints = new Dictionary<long, MobSpawnPoint>();
        /// <summary>
        /// Every snapshot handed out stays registered here and is marked dirty on inserts and
        /// removes.
        /// </summary>
        private List<MobSpawnContainerSnapShot> _snapShots = new List<MobSpawnContainerSnapShot>();

        public void InsertSpawnPoint(MobSpawnPoint sp)
        {
            lock (_spawnPoints)
            {
                long lockKey = VoxelLock.GetLockKey(sp.iPosition);
                _spawnPoints[lockKey] = sp;
                // Init resets the point's spawn timer to half its rate, even when the point
                // replaces an existing one.
                sp.Init();
                setSpawnPointsDirty();
            }
        }
        public void InsertSpawnPoints(List<MobSpawnPoint> spawnPoints)
        {
            lock (_spawnPoints)
            {
                for(int i = 0; i < spawnPoints.Count; i++)
                {
                    long lockKey = VoxelLock.GetLockKey(spawnPoints[i].iPosition);
                    _spawnPoints[lockKey] = spawnPoints[i];
                    spawnPoints[i].Init();
                }
                // Snapshots are marked dirty once for the whole batch.
                setSpawnPointsDirty();
            }
        }

        public void RemoveSpawnPoint(Vector3i sp_iPosition)
        {
            lock (_spawnPoints)
            {
                long lockKey = VoxelLock.GetLockKey(sp_iPosition);
                _spawnPoints.Remove(lockKey);
                setSpawnPointsDirty();
            }
        }

        public MobSpawnPoint GetSpawnPoint(Vector3i sp_iPosition)
        {
            long lockKey = VoxelLock.GetLockKey(sp_iPosition);
            MobSpawnPoint sp;
            lock (_spawnPoints)
            {
                if (_spawnPoints.TryGetValue(lockKey, out sp))
                {
                    return sp;
                }
            }
            return null;
        }

        private long[] cullArray = new long[100];
        public void CullSpawnPoints(Vector3i centerPos)
        {
            // Keep radius of 176 voxels, squared to 30976 so the axis offsets can be compared
            // without roots.
            int r = 176;
            r *= r;
            int cullIdx = 0;
            lock (_spawnPoints)
            {
                bool removeSpawnPoint;
                int x;
                int z;
                foreach (MobSpawnPoint sp in _spawnPoints.Values)
                {
                    removeSpawnPoint = true;
                    x = sp.iPosition.X - centerPos.X;
                    z = sp.iPosition.Z - centerPos.Z;

                    // This is a square test rather than a circle, and Y is ignored: an offset of
                    // (150, 150) is kept, while x = 200 gives 40000 > 30976 and is culled.
                    if(x*x <= r && z*z <= r)
                    {
                        removeSpawnPoint = false;
                    }

                    if (removeSpawnPoint)
                    {
                        // Keys are collected first because the dictionary cannot be changed while
                        // it is enumerated; at most 100 are removed per call, and the rest wait
                        // for later calls.
                        cullArray[cullIdx] = VoxelLock.GetLockKey(sp.iPosition);
                        cullIdx++;
                        if (cullIdx == 100)
                            break;
                    }
                }
                if (cullIdx != 0)
                {
                    for (int i = 0; i < cullIdx; i++)
                    {
                        _spawnPoints.Remove(cullArray[i]);
                    }
                }
            }
        }

        public MobSpawnContainerSnapShot GetSnapShot()
        {
            MobSpawnContainerSnapShot snapShot = new MobSpawnContainerSnapShot();
            lock (_spawnPoints)
            {
                // A new snapshot starts dirty, so its first UpdateSnapShot fills it.
                snapShot.Dirty = true;
                _snapShots.Add(snapShot);
            }
            return snapShot;
        }

        public void UpdateSnapShot(MobSpawnContainerSnapShot snapShot)
        {
            if (!snapShot.Dirty)
            {
                return;
            }
            
            lock (_spawnPoints)
            {
                snapShot.Dirty = false;
                // ToList builds a new list, so the consumer can iterate it without holding the
                // lock while later inserts and removes change only the dictionary.
                snapShot.MobSpawnPoints = _spawnPoints.Values.ToList<MobSpawnPoint>();
            }
        }
        
        /// <summary>
        /// Called from inside the lock by the insert and remove methods.
        /// </summary>
        protected void setSpawnPointsDirty()
        {
            for(int i = 0; i < _snapShots.Count; i++)
            {
                _snapShots[i].Dirty = true;
            }
        }

    }

    public class MobSpawnContainerSnapShot
    {
        public bool Dirty = false;
        public List<MobSpawnPoint> MobSpawnPoints = new List<MobSpawnPoint>();
    }
}
