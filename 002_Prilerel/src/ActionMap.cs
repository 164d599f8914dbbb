/*
 * Holds the key bound to each game action: defaults first, then any saved bindings, read once on
 * first use. Save writes the whole map back in the same one-pair-a-line form the loader parses, so
 * a saved file loads again unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Input;

namespace Prilerel {
	/// <summary>
	/// The key bound to each GameAction. Starts from the defaults, then the saved bindings
	/// (AllPlayers\Controls.xm beside the options file, one "Action Key" pair a line).
	/// </summary>
	public static class ActionMap {
		public static Dictionary<GameActions, Keys> Map = new Dictionary<GameActions, Keys> {
			{ GameActions.MoveForward, Keys.W },
			{ GameActions.MoveBackward, Keys.S },
			{ GameActions.MoveLeft, Keys.A },
			{ GameActions.MoveRight, Keys.D },
			{ GameActions.JumpUp, Keys.Space },
			{ GameActions.AscendJetPack, Keys.LeftShift },
			{ GameActions.GravityUp, Keys.Up },
			{ GameActions.GravityDown, Keys.Down },
			{ GameActions.GravityLeft, Keys.Left },
			{ GameActions.GravityRight, Keys.Right },
			{ GameActions.Inventory, Keys.I },
			{ GameActions.Flashlight, Keys.F },
			{ GameActions.DropItem, Keys.G },
			{ GameActions.InteractionA, Keys.Up },
			{ GameActions.InteractionB, Keys.Down },
			{ GameActions.InteractionC, Keys.Right },
			{ GameActions.InteractionD, Keys.Left }
		};

		private static string Location {
			// Backslashes become the platform's separator, so the same path works where that
			// separator is a slash.
			get { return $@"{Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)}\SavedGames\Norrira\Norrira\AllPlayers\Controls.xm".Replace('\\', Path.DirectorySeparatorChar); }
		}

		static ActionMap() {
			try {
				if (!File.Exists(Location))
					return;
				foreach (var line in File.ReadAllLines(Location)) {
					var parts = line.Split(' ');
					GameActions action;
					Keys key;
					// A line that is not exactly two known names split by one space is skipped; a
					// later line for the same action wins, and unlisted actions keep their
					// default.
					if (parts.Length == 2 && Enum.TryParse(parts[0], out action) && Enum.TryParse(parts[1], out key))
						Map[action] = key;
				}
			} catch (Exception exception) {
				// A read error leaves the defaults plus whatever lines were already applied.
				Logger.Log(exception);
			}
		}

		public static void Save() {
			var lines = new List<string>();
			foreach (var pair in Map)
				lines.Add(pair.Key + " " + pair.Value);
			try {
				// The folder may not exist before the first save.
				Directory.CreateDirectory(Path.GetDirectoryName(Location));
				File.WriteAllLines(Location, lines);
			} catch (Exception exception) {
				Logger.Log(exception);
			}
		}
	}
}
