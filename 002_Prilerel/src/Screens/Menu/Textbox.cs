using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Prilerel.Input;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// A text field with its label (TextLeft) to the left. Choosing it gives it the input focus:
	/// then named keys go to HandleInput, typed characters arrive in Input.Buffer for HandleKeyInput,
	/// and Enter or Escape ends the editing.
	/// </summary>
	public class Textbox : MenuEntry {
		public enum Filter {
			All,
			AlphaNum
		}

		private const float BlinkSeconds = 0.5f;
		private readonly float _width;
		private double _blink;

		public Textbox(SpriteFont font, float width) : base(font, string.Empty) {
			_width = width;
			MaxLength = 32;
			TextData = new StringBuilder();
			Input = new KeyboardBuffer();
			BackgroundColor = Color.Black * 0.5f;
			BorderColor = LookAndFeel.Normal;
		}

		public int MaxLength { get; set; }
		public Filter TextFilter { get; set; }
		public string TextLeft { get; set; }
		public Color BackgroundColor { get; set; }
		public Color BorderColor { get; set; }

		protected StringBuilder TextData { get; private set; }
		protected KeyboardBuffer Input { get; private set; }
		protected bool HasInputFocus { get; private set; }

		/// <summary>
		/// The text, for the engine's own dialogs.
		/// </summary>
		internal StringBuilder Data {
			get { return TextData; }
		}

		/// <summary>
		/// Gives the field the typing without choosing it.
		/// </summary>
		internal void BeginInput() {
			HasInputFocus = true;
			Input.Buffer.Clear();
		}

		protected bool CursorOn {
			get { return _blink < BlinkSeconds; }
		}

		/// <summary>
		/// Where the caret goes, from Position: after the text.
		/// </summary>
		protected Vector2 CursorPosition {
			get { return new Vector2(2 + Font.MeasureString(TextData).X * Scale, 2); }
		}

		public override float Width {
			get { return _width; }
		}

		public override float Height {
			get { return Font.LineSpacing + 4; }
		}

		public override void Update(MenuScreen screen, bool hasFocus, GameTime gameTime) {
			base.Update(screen, hasFocus, gameTime);
			if (!hasFocus)
				HasInputFocus = false;
			_blink = (_blink + gameTime.ElapsedGameTime.TotalSeconds) % (BlinkSeconds * 2);
		}

		protected internal override void Select(MenuScreen screen, PlayerIndex playerIndex) {
			HasInputFocus = true;
			Input.Buffer.Clear();
			base.Select(screen, playerIndex);
		}

		public override bool HandleInput(MenuScreen screen, GameTime gameTime, InputState input) {
			if (!HasInputFocus)
				return false;
			var playerIndex = screen.ControllingPlayer ?? PlayerIndex.One;
			if (input.IsNewKeyPress(Keys.Enter, playerIndex) || input.IsNewKeyPress(Keys.Escape, playerIndex)) {
				HasInputFocus = false;
				return true;
			}
			if (HandleInput(input, playerIndex))
				return true;
			Input.Append(input);
			HandleKeyInput();
			return true;
		}

		/// <summary>
		/// Named keys while editing: Backspace deletes the last character. True when one was used.
		/// </summary>
		protected virtual bool HandleInput(InputState input, PlayerIndex playerIndex) {
			if (!input.IsNewKeyPress(Keys.Back, playerIndex))
				return false;
			if (TextData.Length > 0)
				TextData.Length--;
			return true;
		}

		/// <summary>
		/// Takes the typed characters that pass the filter, up to MaxLength, and clears the buffer.
		/// </summary>
		protected virtual bool HandleKeyInput() {
			var buffer = Input.Buffer;
			for (var i = 0; i < buffer.Length && TextData.Length < MaxLength; i++)
				if (FilterKey(buffer[i]))
					TextData.Append(buffer[i]);
			buffer.Clear();
			return true;
		}

		protected bool FilterKey(char key) {
			switch (TextFilter) {
				case Filter.AlphaNum: return char.IsLetterOrDigit(key);
				default: return !char.IsControl(key);
			}
		}

		public override void Draw(MenuScreen screen, GameTime gameTime) {
			var batch = screen.SpriteBatch;
			var alpha = screen.TransitionAlpha;
			var box = new Rectangle((int)Position.X, (int)Position.Y, (int)(Width * Scale), (int)(Height * Scale));
			batch.Draw(PrilerelResources.Blank, box, BackgroundColor * alpha);
			var border = HasFocus ? LookAndFeel.Highlight : BorderColor;
			batch.Draw(PrilerelResources.Blank, new Rectangle(box.X, box.Y, box.Width, 1), border * alpha);
			batch.Draw(PrilerelResources.Blank, new Rectangle(box.X, box.Bottom - 1, box.Width, 1), border * alpha);
			batch.Draw(PrilerelResources.Blank, new Rectangle(box.X, box.Y, 1, box.Height), border * alpha);
			batch.Draw(PrilerelResources.Blank, new Rectangle(box.Right - 1, box.Y, 1, box.Height), border * alpha);
			if (!string.IsNullOrEmpty(TextLeft)) {
				var labelWidth = (Font.MeasureString(TextLeft).X + 10) * Scale;
				batch.DrawShadowString(Font, TextLeft, Position - new Vector2(labelWidth, 0), Scale, LookAndFeel.Normal, alpha);
			}
			DrawText(batch, TextColor, alpha);
		}

		protected virtual void DrawText(SpriteBatch spriteBatch, Color textColor, float transitionAlpha) {
			spriteBatch.DrawString(Font, TextData, Position + new Vector2(2, 2), Scale, textColor * transitionAlpha);
			if (HasInputFocus && CursorOn)
				spriteBatch.Draw(PrilerelResources.Blank, new Rectangle((int)(Position.X + CursorPosition.X), (int)(Position.Y + CursorPosition.Y), 2, (int)((Height - 4) * Scale)), textColor * transitionAlpha);
		}
	}
}
