using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens.Menu;

namespace Prilerel {
	/// <summary>
	/// Textures the engine owns: a white pixel for filled rectangles, the title and loading art, and
	/// the list arrows of the menu theme. Loaded before the game's resources.
	/// </summary>
	public static class PrilerelResources {
		public static Texture2D Blank;
		public static Texture2D Background;
		public static Texture2D TitleCopyright;

		public static void LoadContent(ContentManager content) {
			var device = ((IGraphicsDeviceService)content.ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
			Blank = new Texture2D(device, 1, 1);
			Blank.SetData(new[] { Color.White });
			Background = content.Load<Texture2D>(@"MenuTextures\Backgrounds\title");
			TitleCopyright = content.Load<Texture2D>(@"MenuTextures\Backgrounds\title-copyright");
			LookAndFeel.UpArrow = content.Load<Texture2D>(@"MenuTextures\arrow-up");
			LookAndFeel.DownArrow = content.Load<Texture2D>(@"MenuTextures\arrow-down");
		}
	}
}
