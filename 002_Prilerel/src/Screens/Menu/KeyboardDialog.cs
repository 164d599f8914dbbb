/*
 * Shows a popup with a description, a text field and Ok and Cancel buttons, and hands the result
 * to a callback. Enter, while the field is selected, or Ok passes the text. Escape or Cancel
 * passes null. Finish closes the screen before calling the callback.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// The text prompt of KeyboardHelper: a description, a text field that takes the typing at once,
	/// and Ok and Cancel. Enter accepts, Escape cancels.
	/// </summary>
	public class KeyboardDialog : BaseDialog {
		private const string Ok = "Ok", Cancel = "Cancel";
		private readonly string _description;
		private readonly Action<string> _onEntered;
		private readonly Textbox _textbox;
		private bool _done;

		public KeyboardDialog(string title, string description, string defaultText, Action<string> onEntered) : base(title) {
			_description = description;
			_onEntered = onEntered;
			IsPopup = true;
			FadeBackground = 0.5f;
			SetWidth(500);
			SetHeight(260);
			_textbox = new Textbox(Font, 440) { MaxLength = 32 };
			_textbox.Data.Append(defaultText);
		}

		public override void LoadContent() {
			// The code below relies on the field being entry 0 and the Ok and Cancel buttons being
			// entries 1 and 2.
			MenuEntries.Add(_textbox);
			AddButton(Ok);
			AddButton(Cancel);
			base.LoadContent();
			_textbox.Position = new Vector2(CenterHorizontal(_textbox), InnerBounds.Y + Font.LineSpacing * 2 * Scale);
			var y = InnerBounds.Bottom - (Font.LineSpacing + 10) * Scale;
			MenuEntries[1].Position = new Vector2(InnerBounds.X + InnerBounds.Width / 4f, y);
			MenuEntries[2].Position = new Vector2(InnerBounds.X + InnerBounds.Width * 0.6f, y);
			// With wrap set, left and right move between the two buttons in either direction.
			MenuEntry.Link(true, MenuEntries[1], MenuEntries[2]);
			MenuIndex = 0;
			_textbox.BeginInput();
		}

		public override void HandleInput(GameTime gameTime, InputState input) {
			var playerIndex = ControllingPlayer ?? PlayerIndex.One;
			// When a button is selected, Enter is not handled here and goes to the base handler
			// instead.
			if (input.IsNewKeyPress(Keys.Enter, playerIndex) && MenuIndex == 0)
				Finish(_textbox.Data.ToString());
			else if (input.IsNewKeyPress(Keys.Escape, playerIndex))
				Finish(null);
			else
				base.HandleInput(gameTime, input);
		}

		public override void HandleClick(Button button) {
			Finish(button.Text == Ok ? _textbox.Data.ToString() : null);
		}

		private void Finish(string text) {
			// This flag stops a second Enter, click or Escape from calling the callback again
			// before the screen closes.
			if (_done)
				return;
			_done = true;
			ExitScreen();
			_onEntered(text);
		}

		protected override void DrawScreen(GameTime gameTime) {
			base.DrawScreen(gameTime);
			SpriteBatch.DrawShadowString(Font, _description, InnerBounds.TopLeft() + new Vector2(10, 0) * Scale, Scale, LookAndFeel.Normal, TransitionAlpha);
		}
	}
}
