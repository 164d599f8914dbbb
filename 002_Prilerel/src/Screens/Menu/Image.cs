using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// A texture at a screen position, drawn with SpriteBatch.DrawImage.
	/// </summary>
	public class Image {
		public Texture2D Texture { get; set; }
		public Vector2 Position { get; set; }
	}
}
