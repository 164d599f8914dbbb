namespace Prilerel.Screens.Menu {
	/// <summary>
	/// The "x" button that closes its screen; it loads its textures once the screen has content.
	/// </summary>
	public class CloseButton : MouseButton {
		public CloseButton(MenuScreen screen) : base(screen, "MenuTextures", "x", "x-hover") {
			Selected = screen.CloseMenu;
		}
	}
}
