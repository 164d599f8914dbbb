using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// A text button; choosing it calls the dialog's HandleClick. With textures it is an image
	/// button whose four textures are: normal, under the mouse, focused, disabled.
	/// </summary>
	public class Button : MenuEntry {
		private readonly Texture2D[] _textures;

		/// <summary>
		/// Set by the menu while the mouse is over the button.
		/// </summary>
		internal bool MouseOver;

		public Button(SpriteFont font, string text) : base(font, text) {
		}

		public Button(SpriteFont font, string text, Texture2D texture1, Texture2D texture2, Texture2D texture3, Texture2D texture4) : base(font, text) {
			_textures = new[] { texture1, texture2, texture3, texture4 };
			Width = texture1.Width;
		}

		public override float Height {
			get { return _textures == null ? base.Height : _textures[0].Height; }
		}

		protected internal override void Select(MenuScreen screen, PlayerIndex playerIndex) {
			base.Select(screen, playerIndex);
			var dialog = screen as BaseDialog;
			if (dialog != null)
				dialog.HandleClick(this);
		}

		public override void Draw(MenuScreen screen, GameTime gameTime) {
			if (_textures == null) {
				base.Draw(screen, gameTime);
				return;
			}
			var texture = !IsEnabled ? _textures[3] : HasFocus ? _textures[2] : MouseOver ? _textures[1] : _textures[0];
			screen.SpriteBatch.Draw(texture, Position, Scale, Color.White * screen.TransitionAlpha);
			if (Font == null || string.IsNullOrEmpty(Text))
				return;
			var size = Font.MeasureString(Text) * Scale;
			var position = Position + (new Vector2(texture.Width, texture.Height) * Scale - size) / 2f;
			screen.SpriteBatch.DrawString(Font, Text, position, Scale, TextColor * screen.TransitionAlpha);
		}
	}
}
