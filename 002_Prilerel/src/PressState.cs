namespace Prilerel {
	/// <summary>
	/// State of a trigger or mouse button this frame: not pressed, pressed this frame only, held
	/// since an earlier frame, or let go this frame.
	/// </summary>
	public enum PressState {
		RawNone,
		JustBeenPressed,
		Pressed,
		JustBeenReleased
	}
}
