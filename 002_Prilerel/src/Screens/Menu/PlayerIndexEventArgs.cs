using System;
using Microsoft.Xna.Framework;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// The player that raised an event.
	/// </summary>
	public class PlayerIndexEventArgs : EventArgs {
		public PlayerIndexEventArgs(PlayerIndex playerIndex) {
			PlayerIndex = playerIndex;
		}

		public PlayerIndex PlayerIndex { get; private set; }
	}
}
