namespace Prilerel {
	/// <summary>
	/// Whether a player only watches. Sent over the network as a byte, so the values must not change. The host
	/// screens say On/Off, the player says Observer/Active for the same two states.
	/// </summary>
	public enum ObserverMode : byte {
		None = 0,
		Off = 1,
		On = 2,
		PermanentlyOff = 3,
		Local = 4,
		Observer = On,
		Active = Off,
	}
}
