using System.Collections.Generic;
using Prilerel.IO;

namespace Prilerel.Network.IO {
	/// <summary>
	/// What the host keeps for the running world, in the world's folder: the unique id handed to each gamertag that
	/// joined (its place in Gamertags plus one, so it stays the same across sessions) and the banned gamertags.
	/// </summary>
	public class HostIO : BaseIO {
		static readonly object _lock = new object();
		static HostIO _hostInfo;
		string _world;

		public List<string> Gamertags = new List<string>();
		public List<string> Banned = new List<string>();

		protected override string Filename { get { return "HostInfo"; } }

		/// <summary>
		/// The records of the world now named in GlobalHelpers.worldName.
		/// </summary>
		public static HostIO HostInfo {
			get {
				lock (_lock) {
					if (_hostInfo == null || _hostInfo._world != GlobalHelpers.worldName) {
						_hostInfo = new HostIO { _world = GlobalHelpers.worldName };
						_hostInfo.Load(_hostInfo._world);
					}
					return _hostInfo;
				}
			}
		}

		public static List<string> GetBannedPlayers() {
			lock (_lock)
				return new List<string>(HostInfo.Banned);
		}

		protected override void Deserialize(object deserialized) {
			var loaded = (HostIO)deserialized;
			Gamertags = loaded.Gamertags;
			Banned = loaded.Banned;
		}

		public int GetUniqueId(string gamertag) {
			lock (_lock) {
				int index = Gamertags.IndexOf(gamertag);
				if (index < 0) {
					Gamertags.Add(gamertag);
					Save(_world);
					index = Gamertags.Count - 1;
				}
				return index + 1;
			}
		}

		public void BanPlayer(string gamertag) {
			lock (_lock) {
				if (!Banned.Contains(gamertag))
					Banned.Add(gamertag);
				Save(_world);
			}
		}

		public void UnbanPlayer(string gamertag) {
			lock (_lock) {
				Banned.Remove(gamertag);
				Save(_world);
			}
		}
	}
}
