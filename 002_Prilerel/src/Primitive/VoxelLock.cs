using System.Collections.Generic;

namespace Prilerel.Primitive
{
    /// <summary>
    /// The voxels with a change under way. A voxel is locked before it is changed and stays
    /// locked until SetVoxelCommand finishes the change, so two edits never race on one voxel.
    /// </summary>
    public static class VoxelLock
    {
        static readonly Dictionary<long, byte> _locks = new Dictionary<long, byte>();

        /// <summary>
        /// A key unique to each voxel: 24 bits of X, 24 bits of Z and 8 bits of Y.
        /// </summary>
        public static long GetLockKey(Vector3i worldPosition)
        {
            return ((long)(worldPosition.X & 0xFFFFFF) << 32) | ((long)(worldPosition.Z & 0xFFFFFF) << 8) | (long)(worldPosition.Y & 0xFF);
        }

        /// <summary>
        /// Returns false when the voxel is already locked.
        /// </summary>
        public static bool LockVoxel(long key, byte type)
        {
            lock (_locks)
            {
                if (_locks.ContainsKey(key))
                    return false;
                _locks[key] = type;
                return true;
            }
        }

        public static void UnLockVoxel(long key)
        {
            lock (_locks)
                _locks.Remove(key);
        }

        public static void Flush()
        {
            lock (_locks)
                _locks.Clear();
        }
    }
}
