using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// A controller hint shown by a dialog: the image of a button and what it does.
	/// </summary>
	public class DisplayButton {
		public DisplayButton(string textureName) {
			TextureName = textureName;
		}

		public string TextureName { get; private set; }
		public Texture2D Image { get; internal set; }
		public Vector2 Position { get; set; }
	}
}
