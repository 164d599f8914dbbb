using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Storage;

namespace Prilerel.IO {
	/// <summary>
	/// The game's storage: one device and one open container (SavedGames/title/title/AllPlayers in the home
	/// folder), shared by every caller. Callbacks run one at a time, on the calling thread, with the shared
	/// instance, which keeps a cache of the names it has seen so lookups need not rescan the folders.
	/// </summary>
	public class StorageContainerIO {
		static readonly object _lock = new object();
		static string _title;
		static StorageDevice _device;
		static StorageContainerIO _scio;

		readonly HashSet<string> _files = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		readonly HashSet<string> _directories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		readonly HashSet<string> _scanned = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>The open container; paths may use '\'.</summary>
		public StorageContainer SC { get; private set; }

		StorageContainerIO(StorageContainer container) {
			SC = container;
		}

		/// <summary>Selects the storage device for the game of that title; the engine calls it at start-up.</summary>
		public static void Initialize(string title) {
			lock (_lock) {
				DeInit();
				_title = title;
				_device = new StorageDevice(title);
			}
		}

		public static bool DeviceExists {
			get { return _device != null && _device.IsConnected; }
		}

		public static bool ContainerExists {
			get { return SCIO != null; }
		}

		/// <summary>The shared instance; the container is opened again on demand after DeInit.</summary>
		public static StorageContainerIO SCIO {
			get {
				lock (_lock) {
					if (_scio == null && DeviceExists)
						_scio = new StorageContainerIO(_device.OpenContainer(_title));
					return _scio;
				}
			}
		}

		/// <summary>
		/// Runs the callback with the shared instance (null when there is no storage) and returns its result.
		/// </summary>
		public static bool UseStorageContainer(Func<StorageContainerIO, object, bool> callback, object state) {
			lock (_lock) {
				return callback(SCIO, state);
			}
		}

		/// <summary>The world folders, read afresh each time.</summary>
		public static List<string> GetDirectoryNamesOnStartup() {
			lock (_lock) {
				StorageContainerIO scio = SCIO;
				if (scio == null)
					return new List<string>();
				return scio.SC.GetDirectoryNames("").ToList();
			}
		}

		/// <summary>Forgets the cached names, so the next lookups read the folders again.</summary>
		public static void ResetFilenames() {
			lock (_lock) {
				if (_scio != null) {
					_scio._files.Clear();
					_scio._directories.Clear();
					_scio._scanned.Clear();
				}
			}
		}

		/// <summary>Closes the container and drops its cache; the device stays selected.</summary>
		public static void DeInit() {
			lock (_lock) {
				if (_scio != null)
					_scio.SC.Dispose();
				_scio = null;
			}
		}

		/// <summary>The files seen so far, as container paths with '\'.</summary>
		public IEnumerable<string> Filenames {
			get { lock (_lock) return _files.ToList(); }
		}

		static string Normalize(string path) {
			return (path ?? "").Replace('/', '\\').Trim('\\');
		}

		static string Parent(string path) {
			int slash = path.LastIndexOf('\\');
			return slash < 0 ? "" : path.Substring(0, slash);
		}

		/// <summary>Reads a folder's files into the cache once.</summary>
		void Scan(string directory) {
			if (_scanned.Contains(directory) || !SC.DirectoryExists(directory))
				return;
			_scanned.Add(directory);
			foreach (string file in SC.GetFileNames(directory))
				_files.Add(file);
		}

		public bool CheckFileExists(string file) {
			lock (_lock) {
				file = Normalize(file);
				Scan(Parent(file));
				bool exists = SC.FileExists(file);
				if (exists)
					_files.Add(file);
				else
					_files.Remove(file);
				return exists;
			}
		}

		public bool DirectoryExists(string directory) {
			lock (_lock) {
				directory = Normalize(directory);
				if (directory.Length == 0 || _directories.Contains(directory))
					return true;
				if (!SC.DirectoryExists(directory))
					return false;
				_directories.Add(directory);
				return true;
			}
		}

		public void AddFile(string file) {
			lock (_lock) _files.Add(Normalize(file));
		}

		public void AddDirectory(string directory) {
			lock (_lock) _directories.Add(Normalize(directory));
		}

		/// <summary>Deletes a folder with everything in it and drops its names from the cache.</summary>
		public void DeleteDirectory(string directory) {
			lock (_lock) {
				directory = Normalize(directory);
				SC.DeleteDirectory(directory);
				string prefix = directory + "\\";
				_files.RemoveWhere(f => f.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
				_directories.RemoveWhere(d => d.Equals(directory, StringComparison.OrdinalIgnoreCase) || d.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
				_scanned.RemoveWhere(d => d.Equals(directory, StringComparison.OrdinalIgnoreCase) || d.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
			}
		}

		/// <summary>Copies a folder with everything in it to a new folder.</summary>
		public void CopyDirectory(string from, string to) {
			lock (_lock) {
				from = Normalize(from);
				to = Normalize(to);
				SC.CreateDirectory(to);
				_directories.Add(to);
				foreach (string file in SC.GetFileNames(from)) {
					string target = to + file.Substring(from.Length);
					using (var source = SC.OpenFile(file, System.IO.FileMode.Open))
					using (var copy = SC.CreateFile(target))
						source.CopyTo(copy);
					_files.Add(target);
				}
				foreach (string directory in SC.GetDirectoryNames(from))
					CopyDirectory(directory, to + directory.Substring(from.Length));
			}
		}
	}
}
