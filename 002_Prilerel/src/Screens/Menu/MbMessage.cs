namespace Prilerel.Screens.Menu {
	/// <summary>
	/// The answer a message box hands to its Selected handlers.
	/// </summary>
	public class MbMessage {
		public MbMessage(MessageBox screen, bool isYes) {
			Screen = screen;
			IsYes = isYes;
		}

		public bool IsYes { get; private set; }
		public GameScreen Screen { get; private set; }

		/// <summary>
		/// Closes the message box.
		/// </summary>
		public void Close() {
			Screen.ExitScreen();
		}
	}
}
