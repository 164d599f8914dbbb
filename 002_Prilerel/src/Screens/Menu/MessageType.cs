namespace Prilerel.Screens.Menu {
	/// <summary>
	/// The buttons of a message box: Ok alone, or Yes and No (YesNo, and Alert for a warning).
	/// </summary>
	public enum MessageType {
		Ok,
		YesNo,
		Alert
	}
}
