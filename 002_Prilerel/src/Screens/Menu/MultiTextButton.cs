using Microsoft.Xna.Framework;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// A button with a fixed Title and a value (Text) beside it, such as "WORLD NAME  World01". It
	/// takes the dialog's font when added.
	/// </summary>
	public class MultiTextButton : Button {
		private const string Gap = "  ";

		public MultiTextButton(string title, string text) : base(null, text) {
			Title = title;
		}

		public string Title { get; private set; }

		private string Shown {
			get { return Title + Gap + Text; }
		}

		public override float Width {
			get { return Font == null ? 0 : Font.MeasureString(Shown).X; }
		}

		public override void Draw(MenuScreen screen, GameTime gameTime) {
			if (Font == null)
				return;
			screen.SpriteBatch.DrawShadowString(Font, Title + Gap, Position, Scale, TextColor, screen.TransitionAlpha);
			var x = Font.MeasureString(Title + Gap).X * Scale;
			screen.SpriteBatch.DrawShadowString(Font, Text, Position + new Vector2(x, 0), Scale, IsEnabled ? LookAndFeel.Hud : LookAndFeel.Disabled, screen.TransitionAlpha);
		}
	}
}
