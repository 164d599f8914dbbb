namespace Prilerel.PC {
	/// <summary>
	/// Finds the player's mod level on the PC.
	/// </summary>
	public static class ModCheck {
		/// <summary>The PC player, whose level is read from the options file.</summary>
		public static IPlayerMod GetPlayer() {
			return new PlayerMod();
		}
	}
}
