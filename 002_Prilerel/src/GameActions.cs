namespace Prilerel {
	/// <summary>
	/// Actions whose key can be rebound; ActionMap holds the key of each.
	/// </summary>
	public enum GameActions {
		MoveForward,
		MoveBackward,
		MoveLeft,
		MoveRight,
		JumpUp,
		AscendJetPack,
		GravityUp,
		GravityDown,
		GravityLeft,
		GravityRight,
		Inventory,
		Flashlight,
		DropItem,
		InteractionA,
		InteractionB,
		InteractionC,
		InteractionD
	}
}
