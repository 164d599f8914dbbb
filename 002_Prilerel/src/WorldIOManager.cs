using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Prilerel.IO;
using Prilerel.Primitive;
using Prilerel.TerrainSystem;

namespace Prilerel {
	/// <summary>
	/// Converts a world saved in the old format, one file of raw voxel bytes per vlock named "X-Z" (layout
	/// y * 256 + z * 16 + x), into the change log: each vlock is generated afresh and every voxel that differs
	/// from the saved one is logged. Runs on its own thread; each old file is deleted once converted.
	/// </summary>
	public class WorldIOManager {
		readonly string _worldName;
		List<string> _files = new List<string>();
		int _converted;
		Thread _thread;

		public WorldIOManager(string worldName) {
			_worldName = worldName;
		}

		public void StartConversion(List<string> oldFiles, TerrainGenerator generator) {
			_files = oldFiles;
			VLockChangeLog.Load(_worldName);
			_thread = new Thread(() => Convert(generator)) { IsBackground = true, Name = "WorldIOManager" };
			_thread.Start();
		}

		void Convert(TerrainGenerator generator) {
			foreach (string file in _files) {
				try {
					string[] parts = file.Split('-');
					VLockData vlock = new VLockData(int.Parse(parts[0]), int.Parse(parts[1]));
					byte[] saved = null;
					StorageContainerIO.UseStorageContainer((sc, path) => {
						if (sc == null || !sc.CheckFileExists((string)path))
							return false;
						using (Stream stream = sc.SC.OpenFile((string)path, FileMode.Open)) {
							saved = new byte[stream.Length];
							stream.ReadExactly(saved, 0, saved.Length);
						}
						return true;
					}, _worldName + "\\" + file);
					if (saved == null)
						continue;
					generator.Generate(vlock, null);
					int count = Math.Min(saved.Length, vlock.VoxelData.Length);
					for (int i = 0; i < count; i++)
						if (saved[i] != vlock.VoxelData[i])
							VLockChangeLog.LogChange(vlock.VLockX * 16 + (i & 15), i >> 8, vlock.VLockZ * 16 + ((i >> 4) & 15), saved[i]);
					StorageContainerIO.UseStorageContainer((sc, path) => {
						sc.SC.DeleteFile((string)path);
						return true;
					}, _worldName + "\\" + file);
				} catch (Exception e) {
					Logger.Log(e);
				} finally {
					Interlocked.Increment(ref _converted);
				}
			}
		}

		/// <summary>The part converted, from 0 to exactly 1 when every file is done.</summary>
		public float ConversionPercent() {
			return _files.Count == 0 ? 1f : (float)Volatile.Read(ref _converted) / _files.Count;
		}

		/// <summary>Waits for the conversion, then saves the world's change log and clears it for the load.</summary>
		public void FinalizeConvert() {
			if (_thread != null)
				_thread.Join();
			VLockChangeLog.Save();
			VLockChangeLog.FlushLog();
			StorageContainerIO.ResetFilenames();
		}
	}
}
