using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Primitive;
using Prilerel.Screens;

namespace Prilerel {
	/// <summary>
	/// State shared by the engine and the game: the current world's values handed between menus, loader and
	/// world, the screen and device, the HUD colours and the licence checks.
	/// </summary>
	public static class GlobalHelpers {
		/// <summary>Reseeded from the world seed when a new world starts.</summary>
		public static Random GlobalRandom = new Random();

		/// <summary>Spawn chunk index (x and z); a new world keeps this default, as WorldIO does.</summary>
		public static int Spawn = 5000;
		/// <summary>Height of the spawn point; 0 while not yet known.</summary>
		public static int SpawnHeight;
		public static bool SpawnHeightSet;
		/// <summary>A field, so that callers can set its Y in place.</summary>
		public static Vector3i SpawnPoint;
		public static Vector3i BotPilonPosition;
		/// <summary>Where the first bot goes; zero while no spot is known.</summary>
		public static Vector3 botPosition;
		public static bool placedBot;

		/// <summary>The storage folder of the current world.</summary>
		public static string worldName;
		public static uint WorldSeed;
		/// <summary>Network game id of the current world.</summary>
		public static uint WorldId;
		/// <summary>The game clock handed from the menus to the world.</summary>
		public static DateTime GamePlayTimeTemp;
		/// <summary>Tutorial flags handed from the loader to the tutorial manager.</summary>
		public static bool[] tutorialsTemp;

		/// <summary>Zero point of game time, the same on every machine (network time is minutes since it).</summary>
		public static readonly DateTime StartTime = new DateTime(1, 1, 1, 8, 0, 0);

		public static bool IsIOS;
		/// <summary>Drops a random bar at the player when a world starts.</summary>
		public static bool GiftRandomBars;

		public static ScreenManager screenManager;
		public static GraphicsDevice graphicsDevice;
		/// <summary>The pad that started the game.</summary>
		public static PlayerIndex? ControllingPlayer;
		/// <summary>UI scale.</summary>
		public static float GameScale = 1f;
		/// <summary>Back-buffer height in pixels.</summary>
		public static int screenHeight = 720;

		public static Color HudBlueColor = new Color(0, 174, 239);
		public static Color HudGreenColor = new Color(57, 255, 20);
		public static Color HudRedColor = new Color(255, 40, 40);
		public static Color HudYellowColor = new Color(255, 220, 0);

		/// <summary>True under a trial licence (the console trial checks).</summary>
		public static bool IsXboxTrial {
			get { return Guide.IsTrialMode; }
		}

		/// <summary>True under a trial licence: nothing is saved.</summary>
		public static bool IsTrial {
			get { return Guide.IsTrialMode; }
		}

		/// <summary>The spawn point in world space.</summary>
		public static Vector3 GetSpawnPoint() {
			return new Vector3(SpawnPoint.X, SpawnPoint.Y, SpawnPoint.Z);
		}

		/// <summary>Clears the per-world values before another world (a joined one) is set up.</summary>
		public static void ResetThisFuckingStupidStaticClassBullshit() {
			worldName = null;
			WorldSeed = 0;
			WorldId = 0;
			Spawn = 5000;
			SpawnHeight = 0;
			SpawnHeightSet = false;
			SpawnPoint = new Vector3i();
			BotPilonPosition = new Vector3i();
			botPosition = Vector3.Zero;
			placedBot = false;
			tutorialsTemp = null;
			GamePlayTimeTemp = StartTime;
		}
	}
}
