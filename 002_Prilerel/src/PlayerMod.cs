/*
 * Computes a level from an options file under the user profile, yielding 0 unless its UTF-7 text
 * passes a character-sum check.
 */
using System;
using System.IO;
using System.Text;

namespace Prilerel {
	public class PlayerMod : IPlayerMod {
		public int PlayerLevel {
			get {
				// Backslashes are swapped for the platform separator so the path also resolves
				// outside Windows.
				var location = $@"{Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)}\SavedGames\Norrira\Norrira\AllPlayers\Options.xm".Replace('\\', Path.DirectorySeparatorChar);
				var memory = string.Empty;
				if (File.Exists(location)) {
					using (var stream = File.OpenRead(location)) {
						var bytes = new byte[stream.Length];
						stream.Read(bytes, 0, bytes.Length);
						var type = new UTF7Encoding();
						memory = type.GetString(bytes);
					}
				}
				var val = 0;
				try {
					if (!string.IsNullOrEmpty(memory) && memory.Length >= 16) {
						var valueA = 0;
						// Sums the eight characters at even indices 0 through 14.
						for (var i = 0; i < 16;) {
							valueA += memory[i];
							i += 2;
						}
						if (valueA % 25 == 0) {
							// Yields 0 to 6; for example, characters summing to 100 give 2.
							val = (memory[1] + memory[5]) % 7;
						}
					}
				} catch (Exception exception) {
					val = 0;
					Logger.Log(exception);
				}
				return val;
			}
		}
	}
}
