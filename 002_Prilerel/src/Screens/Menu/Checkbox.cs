/*
 * Draws a box texture picked by Selected, with the label to its right, offset by the box size plus
 * Gap. Choosing the entry flips Selected and then raises OnSelected. Load must run before any box
 * appears. Until it does, the box size falls back to the font's line spacing and only the label is
 * drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// A box that is ticked (Selected) or not, with its label to the right; choosing it toggles it.
	/// </summary>
	public class Checkbox : MenuEntry {
		private const float Gap = 8;
		private readonly string _offTexture, _onTexture;
		private Texture2D _off, _on;

		public Checkbox(SpriteFont font, string text) : this(font, text, @"MenuTextures\checkbox", @"MenuTextures\checkbox-checked") {
		}

		protected Checkbox(SpriteFont font, string text, string offTexture, string onTexture) : base(font, text) {
			_offTexture = offTexture;
			_onTexture = onTexture;
		}

		public bool Selected { get; set; }

		public void Load(ContentManager content) {
			_off = content.Load<Texture2D>(_offTexture);
			_on = content.Load<Texture2D>(_onTexture);
		}

		private float BoxSize {
			// Width and the label offset share this size. For example, line spacing 20 and a label
			// 60 wide give Width 20 + 8 + 60 = 88.
			get { return _off == null ? Font.LineSpacing : _off.Width; }
		}

		public override float Width {
			get { return BoxSize + Gap + base.Width; }
		}

		protected internal override void Select(MenuScreen screen, PlayerIndex playerIndex) {
			// Flipping before base.Select lets OnSelected handlers read the new state.
			Selected = !Selected;
			base.Select(screen, playerIndex);
		}

		public override void Draw(MenuScreen screen, GameTime gameTime) {
			var texture = Selected ? _on : _off;
			if (texture != null)
				screen.SpriteBatch.Draw(texture, Position, Scale, TextColor * screen.TransitionAlpha);
			screen.SpriteBatch.DrawShadowString(Font, Text, Position + new Vector2((BoxSize + Gap) * Scale, 0), Scale, TextColor, screen.TransitionAlpha);
		}
	}
}
