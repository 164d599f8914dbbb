namespace Prilerel.Network {
	/// <summary>
	/// Property slots of a session beyond slot 0 (privacy).
	/// </summary>
	public enum SessionProperties {
		/// <summary>
		/// The game's difficulty, 1 Easy to 3 Hard.
		/// </summary>
		SinglePlayerSeed = 1,
	}
}
