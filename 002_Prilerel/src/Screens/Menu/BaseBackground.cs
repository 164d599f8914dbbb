using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// The panel behind a dialog. With nine source rectangles (SetSourceBounds) the backplate is
	/// drawn nine-sliced to the dialog's size, corners and edges at their own size times Scale;
	/// without them it is drawn whole. SetBounds takes the size in screen pixels (0 for the default)
	/// and sets _innerBounds, the content area relative to the panel's top left.
	/// </summary>
	public abstract class BaseBackground {
		protected Rectangle _innerBounds;
		private Rectangle[] _sourceBounds;
		private Point _size;

		protected BaseBackground(Texture2D backplate) {
			Backplate = backplate;
			ShowTitle = true;
		}

		protected Texture2D Backplate { get; set; }
		public bool ShowTitle { get; set; }
		protected bool CenterTitle { get; set; }
		protected SpriteFont TitleFont { get; set; }

		/// <summary>
		/// Offset of the title from the panel's top left, in screen pixels.
		/// </summary>
		protected Vector2 TitlePosition { get; set; }

		/// <summary>
		/// Offset of the close button from the panel's top right, in screen pixels.
		/// </summary>
		protected Vector2 CloseOffset { get; set; }

		/// <summary>
		/// The panel's top left on screen, set by the dialog.
		/// </summary>
		public Vector2 Position { get; set; }

		protected float Scale {
			get { return GameScreen.Scale; }
		}

		public Rectangle Bounds {
			get { return new Rectangle((int)Position.X, (int)Position.Y, _size.X, _size.Y); }
		}

		public Rectangle InnerBounds {
			get { return new Rectangle(_innerBounds.X + (int)Position.X, _innerBounds.Y + (int)Position.Y, _innerBounds.Width, _innerBounds.Height); }
		}

		public Vector2 ClosePosition {
			get { return new Vector2(Position.X + _size.X, Position.Y) + CloseOffset; }
		}

		/// <summary>
		/// A fresh background of the same kind.
		/// </summary>
		public virtual BaseBackground Clone() {
			return (BaseBackground)MemberwiseClone();
		}

		protected int ScaleValue(int value) {
			return (int)(value * Scale);
		}

		protected void SetSourceBounds(Rectangle[] nineSliceSourceRects) {
			_sourceBounds = nineSliceSourceRects;
		}

		/// <summary>
		/// Fills a size of 0 with the backplate's size, scaled.
		/// </summary>
		protected virtual void SetDefault(ref int width, ref int height) {
			if (width == 0)
				width = ScaleValue(Backplate.Width);
			if (height == 0)
				height = ScaleValue(Backplate.Height);
		}

		public virtual void SetBounds(int width, int height) {
			SetDefault(ref width, ref height);
			_size = new Point(width, height);
			if (_sourceBounds == null) {
				_innerBounds = new Rectangle(0, 0, width, height);
				return;
			}
			var left = ScaleValue(_sourceBounds[3].Width);
			var top = ScaleValue(_sourceBounds[0].Height);
			var right = ScaleValue(_sourceBounds[5].Width);
			var bottom = ScaleValue(_sourceBounds[6].Height);
			_innerBounds = new Rectangle(left, top, width - left - right, height - top - bottom);
		}

		public virtual void Draw(SpriteBatch spriteBatch, string title, Color titleColor, float transitionAlpha) {
			var color = Color.White * transitionAlpha;
			var bounds = Bounds;
			if (Backplate != null && _sourceBounds == null) {
				spriteBatch.Draw(Backplate, bounds, color);
			} else if (Backplate != null) {
				var s = _sourceBounds;
				int[] xs = { bounds.X, bounds.X + ScaleValue(s[0].Width), bounds.Right - ScaleValue(s[2].Width), bounds.Right };
				int[] ys = { bounds.Y, bounds.Y + ScaleValue(s[0].Height), bounds.Bottom - ScaleValue(s[6].Height), bounds.Bottom };
				for (var row = 0; row < 3; row++)
					for (var column = 0; column < 3; column++)
						spriteBatch.Draw(Backplate, new Rectangle(xs[column], ys[row], xs[column + 1] - xs[column], ys[row + 1] - ys[row]), s[row * 3 + column], color);
			}
			var font = TitleFont ?? LookAndFeel.DialogTitleFont;
			if (!ShowTitle || string.IsNullOrEmpty(title) || font == null)
				return;
			var position = Position + TitlePosition;
			if (CenterTitle)
				position.X = bounds.Center.X - font.MeasureString(title).X * Scale / 2f;
			spriteBatch.DrawShadowString(font, title, position, Scale, titleColor, transitionAlpha);
		}
	}
}
