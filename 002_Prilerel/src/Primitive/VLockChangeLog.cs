using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Prilerel.IO;
using Prilerel.TerrainSystem;

namespace Prilerel.Primitive
{
    /// <summary>
    /// Every voxel edit of a world, by vlock. A world is its seed plus this log: a vlock is
    /// regenerated from the seed and then the log is applied to it. The log is saved per world
    /// and sent whole to a joining client.
    /// </summary>
    public static class VLockChangeLog
    {
        static readonly object _sync = new object();
        static Dictionary<long, Dictionary<ushort, byte>> _log = new Dictionary<long, Dictionary<ushort, byte>>();
        static string _worldName;

        /// <summary>
        /// The vlock key: vlock X in the high 32 bits, vlock Z in the low 32.
        /// </summary>
        public static long GenerateVLockHashKey(Vector3i worldPosition)
        {
            return VLockKey(worldPosition.X >> 4, worldPosition.Z >> 4);
        }

        internal static long VLockKey(int vlockX, int vlockZ)
        {
            return ((long)vlockX << 32) | (uint)vlockZ;
        }

        /// <summary>
        /// The index inside the vlock, the same as the VoxelData index y * 256 + z * 16 + x.
        /// </summary>
        public static ushort GenVLockInternalKey(Vector3i worldPosition)
        {
            return (ushort)(((worldPosition.Y & 255) << 8) | ((worldPosition.Z & 15) << 4) | (worldPosition.X & 15));
        }

        public static Vector3i UnpackVLockKeyToWorldPosition_v3i(long key)
        {
            return new Vector3i((int)(key >> 32) * 16, 0, (int)key * 16);
        }

        /// <summary>
        /// The world position of the vlock's lowest corner.
        /// </summary>
        public static Vector3 UnpackVLockKeyToWorldPosition(long key)
        {
            return UnpackVLockKeyToWorldPosition_v3i(key).asVector3();
        }

        public static void LogChange(int x, int y, int z, byte type)
        {
            Vector3i p = new Vector3i(x, y, z);
            long key = GenerateVLockHashKey(p);
            lock (_sync)
            {
                Dictionary<ushort, byte> changes;
                if (!_log.TryGetValue(key, out changes))
                    _log[key] = changes = new Dictionary<ushort, byte>();
                changes[GenVLockInternalKey(p)] = type;
            }
        }

        public static bool VLockInLog(VLockData vlock)
        {
            lock (_sync)
                return _log.ContainsKey(VLockKey(vlock.VLockX, vlock.VLockZ));
        }

        /// <summary>
        /// The logged type at a world voxel, or ERROR when it was never edited (as VoxelAt answers
        /// for a voxel whose vlock is not loaded).
        /// </summary>
        public static byte GatherTypeAt(int x, int y, int z)
        {
            Vector3i p = new Vector3i(x, y, z);
            lock (_sync)
            {
                Dictionary<ushort, byte> changes;
                byte type;
                if (_log.TryGetValue(GenerateVLockHashKey(p), out changes) && changes.TryGetValue(GenVLockInternalKey(p), out type))
                    return type;
            }
            return (byte)ZalbeTo.VoxelType.ERROR;
        }

        public static List<long> GatherVLockKeys()
        {
            lock (_sync)
                return new List<long>(_log.Keys);
        }

        /// <summary>
        /// Replays the logged edits of a freshly generated vlock onto it. A light voxel registers
        /// its light, and a light that is edited away is unregistered.
        /// </summary>
        internal static void ApplyTo(VLockData vlock)
        {
            KeyValuePair<ushort, byte>[] changes;
            lock (_sync)
            {
                Dictionary<ushort, byte> log;
                if (!_log.TryGetValue(VLockKey(vlock.VLockX, vlock.VLockZ), out log))
                    return;
                changes = new KeyValuePair<ushort, byte>[log.Count];
                ((ICollection<KeyValuePair<ushort, byte>>)log).CopyTo(changes, 0);
            }
            bool[] isLight = VET_TerrainSystem._voxelCodex.IsLight;
            foreach (KeyValuePair<ushort, byte> change in changes)
            {
                int x = change.Key & 15, z = (change.Key >> 4) & 15, y = change.Key >> 8;
                Vector3i world = new Vector3i(vlock.VLockX * 16 + x, y, vlock.VLockZ * 16 + z);
                if (isLight[vlock.VoxelData[change.Key]])
                    vlock.RemoveLightSource(world);
                VoxLight light = default(VoxLight);
                if (VoxLight.GetVoxLight((ZalbeTo.VoxelType)change.Value, ref light, new Vector3i(x, y, z)))
                    vlock.SetLightSource_PreWorldCoord(light);
                else
                    vlock.SetVoxel(x, y, z, change.Value);
            }
        }

        /// <summary>
        /// Layout: an int vlock count; per vlock its long key, an int change count, then per
        /// change a ushort index and the type byte.
        /// </summary>
        public static DynamicCustomBinaryBuffer SerializeLog()
        {
            lock (_sync)
            {
                int size = sizeof(int);
                foreach (Dictionary<ushort, byte> changes in _log.Values)
                    size += sizeof(long) + sizeof(int) + changes.Count * 3;
                DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(size);
                buffer.Write(_log.Count);
                foreach (KeyValuePair<long, Dictionary<ushort, byte>> vlock in _log)
                {
                    buffer.Write(vlock.Key);
                    buffer.Write(vlock.Value.Count);
                    foreach (KeyValuePair<ushort, byte> change in vlock.Value)
                    {
                        buffer.Write(change.Key);
                        buffer.Write(change.Value);
                    }
                }
                return buffer;
            }
        }

        /// <summary>
        /// Replaces the whole log with the one in buffer.
        /// </summary>
        public static void DeserializeLog(DynamicCustomBinaryBuffer buffer)
        {
            Dictionary<long, Dictionary<ushort, byte>> log = new Dictionary<long, Dictionary<ushort, byte>>();
            int vlocks = buffer.ReadInt32();
            for (int i = 0; i < vlocks; i++)
            {
                long key = buffer.ReadLong();
                int count = buffer.ReadInt32();
                Dictionary<ushort, byte> changes = new Dictionary<ushort, byte>(count);
                for (int c = 0; c < count; c++)
                {
                    ushort index = buffer.ReadUshort();
                    changes[index] = buffer.ReadByte();
                }
                log[key] = changes;
            }
            lock (_sync)
                _log = log;
        }

        /// <summary>
        /// Loads the log of a world. A world without a log file keeps the log there is: empty, as the last world's stop
        /// left it, or for a joiner the host's log, which the join sync hands over before the joiner's world loads.
        /// </summary>
        public static void Load(string worldName)
        {
            _worldName = worldName;
            StorageContainerIO.UseStorageContainer(Load_callBack, worldName);
        }

        static bool Load_callBack(StorageContainerIO sc, object o_worldName)
        {
            string fileName = LogFileName((string)o_worldName);
            if (sc == null || !sc.CheckFileExists(fileName))
                return false;
            using (Stream stream = sc.SC.OpenFile(fileName, FileMode.Open))
            {
                DynamicCustomBinaryBuffer buffer = new DynamicCustomBinaryBuffer(new byte[stream.Length]);
                buffer.ReadFromStream(stream, (int)stream.Length);
                DeserializeLog(buffer);
            }
            return true;
        }

        public static void Save()
        {
            StorageContainerIO.UseStorageContainer(Save_callBack, _worldName);
        }

        static bool Save_callBack(StorageContainerIO sc, object o_worldName)
        {
            if (sc == null)
                return false;
            string worldName = (string)o_worldName;
            if (!sc.DirectoryExists(worldName))
            {
                sc.SC.CreateDirectory(worldName);
                sc.AddDirectory(worldName);
            }
            string fileName = LogFileName(worldName);
            DynamicCustomBinaryBuffer buffer = SerializeLog();
            using (Stream stream = sc.SC.CreateFile(fileName))
                buffer.WriteToStream(stream);
            sc.AddFile(fileName);
            return true;
        }

        static string LogFileName(string worldName)
        {
            return string.Format("{0}\\VLockChange.log", worldName);
        }

        /// <summary>
        /// Empties the log when a world stops, so the next world starts clean.
        /// </summary>
        public static void FlushLog()
        {
            lock (_sync)
                _log = new Dictionary<long, Dictionary<ushort, byte>>();
            _worldName = null;
        }
    }
}
