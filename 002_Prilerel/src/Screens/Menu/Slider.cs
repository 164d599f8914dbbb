using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// A labelled bar for a value from min to max; left and right (or the arrow buttons beside it)
	/// move it by a twentieth of the range. MaxWidth is the bar's width in screen pixels.
	/// </summary>
	public class Slider : MenuEntry {
		private const int BarHeight = 12;
		private readonly int _min, _max;
		private float _value;

		public Slider(SpriteFont font, string text, int min, int max) : base(font, text) {
			_min = min;
			_max = max;
			_value = min;
		}

		public float MaxWidth { get; set; }

		public float Value {
			get { return _value; }
			set { _value = MathHelper.Clamp(value, _min, _max); }
		}

		public override float Height {
			get { return base.Height + BarHeight + 4; }
		}

		public override float Width {
			get { return MaxWidth / Scale; }
		}

		public void SlideLeft() {
			Value -= (_max - _min) / 20f;
		}

		public void SlideRight() {
			Value += (_max - _min) / 20f;
		}

		public override void Draw(MenuScreen screen, GameTime gameTime) {
			var batch = screen.SpriteBatch;
			var alpha = screen.TransitionAlpha;
			batch.DrawShadowString(Font, Text, Position, Scale, TextColor, alpha);
			var valueText = ((int)Value).ToString();
			batch.DrawShadowString(Font, valueText, Position + new Vector2(MaxWidth - Font.MeasureString(valueText).X * Scale, 0), Scale, TextColor, alpha);
			var bar = new Rectangle((int)Position.X, (int)(Position.Y + (base.Height + 2) * Scale), (int)MaxWidth, (int)(BarHeight * Scale));
			batch.Draw(PrilerelResources.Blank, bar, LookAndFeel.Disabled * (0.5f * alpha));
			var filled = bar;
			filled.Width = (int)(bar.Width * (Value - _min) / (_max - _min));
			batch.Draw(PrilerelResources.Blank, filled, TextColor * alpha);
		}
	}
}
