using Microsoft.Xna.Framework;

namespace Prilerel {
	/// <summary>
	/// The running game as the engine sees it: one instance, and the player that controls it.
	/// </summary>
	public abstract class SMasterGame : Game {
		public static SMasterGame Instance { get; private set; }

		protected SMasterGame() {
			Instance = this;
		}

		public PlayerIndex? ControllingPlayer {
			get { return GlobalHelpers.ControllingPlayer; }
		}
	}
}
