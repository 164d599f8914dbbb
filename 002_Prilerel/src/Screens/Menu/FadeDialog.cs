using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// A read-only text panel whose lines fade in one after another; headers are drawn in the HUD
	/// colour. Up and down scroll it a line at a time when it holds more than fits (or MaxEntries).
	/// </summary>
	public abstract class FadeDialog : BaseDialog {
		private const double LineDelay = 0.05, FadeTime = 0.3;
		private readonly List<KeyValuePair<string, bool>> _lines = new List<KeyValuePair<string, bool>>();
		private double _time;

		protected FadeDialog(string title) : base(title) {
		}

		protected void AddText(string text, bool isHeader) {
			_lines.Add(new KeyValuePair<string, bool>(text, isHeader));
		}

		private int Rows {
			get {
				var fit = Font == null ? _lines.Count : (int)(InnerBounds.Height / (Font.LineSpacing * Scale));
				return MaxEntries > 0 ? Math.Min(MaxEntries, fit) : fit;
			}
		}

		protected override bool MoveUp() {
			if (FirstVisible == 0)
				return false;
			FirstVisible--;
			return true;
		}

		protected override bool MoveDown() {
			if (FirstVisible + Rows >= _lines.Count)
				return false;
			FirstVisible++;
			return true;
		}

		protected override void Update(GameTime gameTime) {
			_time += gameTime.ElapsedGameTime.TotalSeconds;
		}

		protected override void DrawMenu(GameTime gameTime) {
			base.DrawMenu(gameTime);
			var position = InnerBounds.TopLeft() + new Vector2(10, 0) * Scale;
			for (var i = FirstVisible; i < _lines.Count && i < FirstVisible + Rows; i++) {
				var alpha = (float)MathHelper.Clamp((float)((_time - (i - FirstVisible) * LineDelay) / FadeTime), 0f, 1f);
				var color = _lines[i].Value ? LookAndFeel.Hud : LookAndFeel.Normal;
				SpriteBatch.DrawShadowString(Font, _lines[i].Key, position, Scale, color, alpha * TransitionAlpha);
				position.Y += Font.LineSpacing * Scale;
			}
		}
	}
}
