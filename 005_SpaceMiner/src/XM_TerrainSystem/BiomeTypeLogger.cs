/*
 * Keeps a map from packed biome coordinates to short biome IDs, where -1 marks biomes around
 * vlocks that have been changed. A key holds Z in its high 32 bits and X in its low ones.
 * SyncWithClassicChangeLog fills the -1 marks, and ReturnExistingID and SetID read and write under
 * a lock. The binary form is an entry count followed by key/value pairs. Load and Save read and
 * write it as "<world>\BiomeID.log" through StorageContainerIO callbacks.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Prilerel;
using Prilerel.IO;
using Prilerel.Primitive;
namespace SpaceMiner.XM_TerrainSystem
{
	/// <summary>
	/// A wrapper for the biome log Dictionary, including methods for serialization
	/// </summary>
	public class BiomeTypeLogger
	{
        public bool ContainsClassic { get; protected set; }

		/// <summary>
		/// Guards the dictionary in ReturnExistingID, SetID and SerializeLog.
		/// </summary>
		object _logLock = new object();
		Dictionary<long, short> _biomeLog = new Dictionary<long, short>();
		public const short CLASSIC_LOG_ID = -1;

		public static long GenBiomeHashKey(int biomeX_100, int biomeZ_100)
        {
            // X = 3, Z = 2 gives 0x0000000200000003. Any negative Z makes the key negative, and
            // SetID and DeserializeLog drop such keys.
            return ((long)biomeZ_100 << 32) + biomeX_100;
        }

        public static Vector3i UnpackBiomeHashKey(long key)
        {
            // Z comes back from an arithmetic shift of the high half, X from the low 32 bits.
            return new Vector3i 
            { 
                Z = (int)(key >> 32),
                X = (int)(key & 0x00000000FFFFFFFFL)
            };
        }

		public BiomeTypeLogger () {}
		/// <summary>
		/// Keeps the given dictionary itself as the log.
		/// </summary>
		public BiomeTypeLogger (Dictionary<long, short> btLog) { _biomeLog = btLog;	}

        /// <summary>
        /// accumulates a list of vlock keys from the change log and marks the biomes
        /// around each changed vlock with the classic biome ID
        /// </summary>
        public void SyncWithClassicChangeLog
            (NorriraBiome_TerrainSystem terrainSystem)
        {
            List<long> changedBiomes = VLockChangeLog.GatherVLockKeys();
            // Cleared first, so it stays false when the change log is empty.
            ContainsClassic = false;

            if (changedBiomes.Count != 0)
            {
                ContainsClassic = true;

                for (int i = 0; i < changedBiomes.Count; i++)
                {
                    long lkey = changedBiomes[i];
                    Vector3i worldPos = VLockChangeLog.UnpackVLockKeyToWorldPosition_v3i(lkey);
                    // Shifting by 4 turns voxel positions into vlock coordinates: x = 37 gives 2,
                    // and -1 gives -1, because the shift floors.
                    int xVlock = worldPos.X >> 4;
                    int zVlock = worldPos.Z >> 4;

                    // Marks the 17 × 17 vlock square around each changed vlock, mapping each vlock
                    // to its biome through GetBiomeID. Any earlier ID is overwritten, and repeated
                    // biomes fall on the same key.
                    for (int z = -8; z <= 8; z++)
                    {
                        for (int x = -8; x <= 8; x++)
                        {
                            Vector3i biomeInfo = terrainSystem.GetBiomeID(xVlock + x, zVlock + z);
                            long key = BiomeTypeLogger.GenBiomeHashKey(biomeInfo.X, biomeInfo.Z);

                            _biomeLog[key] = CLASSIC_LOG_ID; // ID=-1 is our classic biome ID
                        }
                    }
                }
            }
        }

		public bool ReturnExistingID (int biomeX, int biomeZ, out short id)
		{
            long key = BiomeTypeLogger.GenBiomeHashKey(biomeX, biomeZ);
			lock (_logLock) {
				// When the key is absent, this returns false and id is 0.
				return _biomeLog.TryGetValue(key, out id);
			}
		}

		public void SetID (int biomeX, int biomeZ, short id)
		{
            long key = BiomeTypeLogger.GenBiomeHashKey(biomeX, biomeZ);
            // A negative key breaks into the debugger and is not stored.
            if (key < 0)
            { System.Diagnostics.Debugger.Break();  return; }
            
            lock (_logLock) {
				_biomeLog[key] = id;
			}
		}

		public DynamicCustomBinaryBuffer SerializeLog ()
		{
			DynamicCustomBinaryBuffer dcbb = null;
			int entries;
			int totalByteSize;
			lock (_logLock) {
				entries = _biomeLog.Values.Count;
				// 4 bytes for the count plus 10 per entry: 3 entries need 34 bytes.
				totalByteSize = sizeof(int) + entries * (sizeof(long) + sizeof(short));
				
				dcbb = new DynamicCustomBinaryBuffer(totalByteSize);
                dcbb.Write(entries);
				foreach (KeyValuePair<long, short> pair in _biomeLog) {
                    dcbb.Write(pair.Key);
                    dcbb.Write(pair.Value);
				}
			}
			return dcbb;
		}

		public void DeserializeLog (DynamicCustomBinaryBuffer buffer)
		{
			// Reads the layout SerializeLog writes. The new dictionary replaces the whole log, and
			// negative keys are skipped. ContainsClassic is only ever set here, never cleared, so
			// an earlier true stays.
			int entries = buffer.ReadInt32();
			Dictionary<long, short> log = new Dictionary<long, short>();
			for (int i = 0; i < entries; i++) {
                long key = buffer.ReadLong();
                short value = buffer.ReadShort();
                if (key >= 0)
                {
                    ContainsClassic |= (value == CLASSIC_LOG_ID);
                    log[key] = value;
                }
			}
			_biomeLog = log;
		}

		public bool Load (string worldName)
		{
			return StorageContainerIO.UseStorageContainer(LoadBiomeLog_callBack, worldName);
		}

		bool LoadBiomeLog_callBack (StorageContainerIO sc, object world_o)
		{
			string worldName = (string)world_o;

			string filename = string.Format("{0}\\BiomeID.log", worldName);
			FileStream biomeLogFileStream = null;

            // Up to 10 attempts, 100 ms apart, and only on exceptions. A missing file returns
            // false at once. With a debugger attached, the exception is rethrown instead.
            int workTries = 10;
            while (workTries != 0)
            {
                try
                {
                    if (sc.CheckFileExists(filename))
                    {
                        // The whole file is read into a buffer sized to its length, then decoded.
                        biomeLogFileStream = (FileStream)sc.SC.OpenFile(filename, FileMode.Open);
                        DynamicCustomBinaryBuffer outBuff = new DynamicCustomBinaryBuffer(
                            new byte[biomeLogFileStream.Length]);
                        outBuff.ReadFromStream(biomeLogFileStream, (int)biomeLogFileStream.Length);
                        DeserializeLog(outBuff);
                        return true;
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    Prilerel.Logger.Log(ex);
                    if (System.Diagnostics.Debugger.IsAttached)
                    {
                        throw;
                    }
                    System.Threading.Thread.Sleep(100);
                    workTries--;
                }
                finally
                {
                    // Runs on every attempt, including the successful return.
                    if (biomeLogFileStream != null)
                    {
                        biomeLogFileStream.Close();
                        biomeLogFileStream.Dispose();
                    }
                }
            }

            return false;
        }

        public bool Save(string worldName)
        {
            return StorageContainerIO.UseStorageContainer(SaveBiomeLog_callBack, worldName);
        }

        bool SaveBiomeLog_callBack(StorageContainerIO sc, object o_worldName)
        {
            string worldName = o_worldName as string;

            DynamicCustomBinaryBuffer buffer = SerializeLog();
            FileStream biomeLogFileStream = null;

            try
            {
                string fileName = string.Format("{0}\\{1}", worldName, "BiomeID.log");
                // The directory part of the path, which is the world name; it is created and
                // registered if missing.
                String path = Path.GetDirectoryName(fileName);

                if (!sc.DirectoryExists(path))
                {
                    sc.SC.CreateDirectory(path);
                    sc.AddDirectory(path);
                }

                // The new file is registered with the container after creation.
                biomeLogFileStream = (FileStream)sc.SC.CreateFile(fileName);
                sc.AddFile(fileName);

                buffer.WriteToStream(biomeLogFileStream);

                return true;
            }
            catch (Exception ex)
            {
                Prilerel.Logger.Log(ex);
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    throw;
                }
            }
            finally
            {
                if (biomeLogFileStream != null)
                {
                    // Flushed before closing, so buffered bytes reach the file.
                    biomeLogFileStream.Flush();
                    biomeLogFileStream.Close();
                    biomeLogFileStream.Dispose();
                }
            }

            // Reached only after an exception was logged and swallowed.
            return false;
        }
	}
}
