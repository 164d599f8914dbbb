using System.Collections.Generic;
using Prilerel.IO;

namespace Prilerel.Network {
	/// <summary>
	/// The observer mode the host chose for each gamertag, kept at the container root. A gamertag never set
	/// watches (Observer), as every newly joined player does.
	/// </summary>
	public class ObserverModeIO : BaseIO {
		static readonly object _lock = new object();
		static ObserverModeIO _observerIO;

		public List<string> Gamertags = new List<string>();
		public List<ObserverMode> Modes = new List<ObserverMode>();

		protected override string Filename { get { return "ObserverModes"; } }

		public static ObserverModeIO ObserverIO {
			get {
				lock (_lock) {
					if (_observerIO == null) {
						_observerIO = new ObserverModeIO();
						_observerIO.Load();
					}
					return _observerIO;
				}
			}
		}

		protected override void Deserialize(object deserialized) {
			var loaded = (ObserverModeIO)deserialized;
			Gamertags = loaded.Gamertags;
			Modes = loaded.Modes;
		}

		/// <summary>
		/// Records the mode; true when it changed, so the caller knows to Save.
		/// </summary>
		public static bool Update(string gamertag, ObserverMode mode) {
			ObserverModeIO io = ObserverIO;
			lock (_lock) {
				int index = io.Gamertags.IndexOf(gamertag);
				if (index < 0) {
					io.Gamertags.Add(gamertag);
					io.Modes.Add(mode);
					return true;
				}
				if (io.Modes[index] == mode)
					return false;
				io.Modes[index] = mode;
				return true;
			}
		}

		public static ObserverMode GetObserverMode(string gamertag) {
			ObserverModeIO io = ObserverIO;
			lock (_lock) {
				int index = io.Gamertags.IndexOf(gamertag);
				return index < 0 ? ObserverMode.Observer : io.Modes[index];
			}
		}
	}
}
