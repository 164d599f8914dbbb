namespace Prilerel.Screens.Menu {
	/// <summary>
	/// Builds the game's title menu; asked each time the title is shown.
	/// </summary>
	public abstract class MenuManager {
		public abstract MenuScreen GetMainMenu();
	}
}
