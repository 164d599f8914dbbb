using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Audio;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// The menu theme: fonts, colours, the default dialog background and the game's menu manager,
	/// set by the game as it loads.
	/// </summary>
	public static class LookAndFeel {
		/// <summary>
		/// Y of a dialog shown on the title screen, below the title art.
		/// </summary>
		public const int TitleYPos = 200;

		public static SpriteFont MenuFont;
		public static SpriteFont DialogTitleFont;
		public static SpriteFont MessageBoxFont;
		public static BaseBackground DefaultDialog;
		public static MenuManager MenuManager;
		public static Texture2D UpArrow;
		public static Texture2D DownArrow;
		public static Color Normal = Color.White;
		public static Color Highlight = new Color(255, 210, 0);
		public static Color Hud = new Color(12, 144, 246);
		public static Color Disabled = Color.Gray;
		public static SoundType MenuMoved = SoundType.MenuMoved;
		public static SoundType MenuSelect = SoundType.Accept;
		public static SoundType MenuDisabledSelect = SoundType.ActionDenied;
	}
}
