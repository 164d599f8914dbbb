using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// A line of text in a menu.
	/// </summary>
	public class Text : MenuEntry {
		public Text(SpriteFont font, string text) : base(font, text) {
		}
	}
}
