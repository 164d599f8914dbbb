/*
 * Wraps SpriteBatch.Draw and DrawString with rotation 0, a zero origin, no effects and depth 0, so
 * callers pass only the target, scale and colour. Rectangle overloads scale the destination
 * itself, while vector overloads pass the scale to SpriteBatch, which multiplies the texture or
 * glyph size. The caller must call these between SpriteBatch.Begin and End.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens.Menu;

namespace Prilerel.Screens {
	/// <summary>
	/// Drawing for screens. A rectangle is given in the 1280 x 720 layout and scaled whole; a position
	/// is given in screen pixels and the scale sizes what is drawn there. A shadowed string fades
	/// with the transition alpha.
	/// </summary>
	public static class ScreenExtensions {
		public static Texture2D Load(this ContentManager content, string assetName) {
			// This is shorthand for the generic Load, which returns the ContentManager's cached
			// asset on repeated names.
			return content.Load<Texture2D>(assetName);
		}

		public static void Draw(this SpriteBatch spriteBatch, Texture2D texture, Rectangle destination, float scale, Color color) {
			// Layout-space destination, converted through Rectangle.Scale before drawing.
			spriteBatch.Draw(texture, destination.Scale(scale), color);
		}

		public static void Draw(this SpriteBatch spriteBatch, Texture2D texture, Rectangle destination, Rectangle? sourceRectangle, float scale, Color color) {
			// A null sourceRectangle draws the whole texture.
			spriteBatch.Draw(texture, destination.Scale(scale), sourceRectangle, color);
		}

		public static void Draw(this SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Rectangle? sourceRectangle, float scale, Color color) {
			// The position is used as given, and scale only sizes the texture.
			spriteBatch.Draw(texture, position, sourceRectangle, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
		}

		public static void Draw(this SpriteBatch spriteBatch, Texture2D texture, Vector2 position, float scale, Color color) {
			spriteBatch.Draw(texture, position, null, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
		}

		public static void DrawImage(this SpriteBatch spriteBatch, Image image, Color color) {
			// The scale is always the global GameScreen.Scale rather than a per-call value.
			spriteBatch.Draw(image.Texture, image.Position, GameScreen.Scale, color);
		}

		/// <summary>
		/// The outline of a rectangle, thickness pixels wide, both in the layout and scaled.
		/// </summary>
		public static void DrawRect(this SpriteBatch spriteBatch, Rectangle rectangle, int thickness, float scale, Color color) {
			var r = rectangle.Scale(scale);
			// The thickness is scaled but never drops below one pixel. Thickness 1 at scale 0.75
			// gives 1, and thickness 3 at scale 1.5 gives 4 after truncation.
			var t = (int)MathHelper.Max(1, thickness * scale);
			// All four strips lie inside r: top and bottom span the full width, and the sides the
			// full height.
			spriteBatch.Draw(PrilerelResources.Blank, new Rectangle(r.X, r.Y, r.Width, t), color);
			spriteBatch.Draw(PrilerelResources.Blank, new Rectangle(r.X, r.Bottom - t, r.Width, t), color);
			spriteBatch.Draw(PrilerelResources.Blank, new Rectangle(r.X, r.Y, t, r.Height), color);
			spriteBatch.Draw(PrilerelResources.Blank, new Rectangle(r.Right - t, r.Y, t, r.Height), color);
		}

		public static void DrawString(this SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, float scale, Color color) {
			spriteBatch.DrawString(font, text, position, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
		}

		public static void DrawString(this SpriteBatch spriteBatch, SpriteFont font, StringBuilder text, Vector2 position, float scale, Color color) {
			spriteBatch.DrawString(font, text, position, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
		}

		public static void DrawShadowString(this SpriteBatch spriteBatch, SpriteFont font, StringBuilder text, Vector2 position, float scale, Color color, float transitionAlpha) {
			// The shadow is drawn first so the text covers it. It is offset 2 by 2 scaled (3
			// pixels at scale 1.5) and is black at 80% of the transition alpha.
			spriteBatch.DrawString(font, text, position + new Vector2(2, 2) * scale, Color.Black * (0.8f * transitionAlpha), 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
			spriteBatch.DrawString(font, text, position, color * transitionAlpha, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
		}

		public static void DrawShadowString(this SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, float scale, Color color, float transitionAlpha) {
			spriteBatch.DrawString(font, text, position + new Vector2(2, 2) * scale, Color.Black * (0.8f * transitionAlpha), 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
			spriteBatch.DrawString(font, text, position, color * transitionAlpha, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
		}

		public static void DrawShadowString(this SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color, float transitionAlpha) {
			// Draws at scale 1.
			spriteBatch.DrawShadowString(font, text, position, 1f, color, transitionAlpha);
		}

		public static void DrawShadowString(this SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 position, Color color) {
			// Draws at scale 1 with full alpha, for text drawn outside a screen transition.
			spriteBatch.DrawShadowString(font, text, position, 1f, color, 1f);
		}
	}
}
