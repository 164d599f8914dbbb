/*
 * Builds message boxes through the static factories, which all go through the private constructor
 * that adds a single Ok button or Yes followed by No, and Quit also preselects No. LoadContent
 * wraps the message to the dialog width and, if no height has been set, sizes the dialog to fit
 * the text. LayoutMenu then places the buttons and links them to each other. Clicks and cancel
 * both go through Answer, and DrawScreen draws the wrapped text under the title.
 */
using System;
using Microsoft.Xna.Framework;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// A popup with a message and Ok, or Yes and No. Choosing raises Selected with an MbMessage as
	/// the sender (IsYes is the answer; its handler closes the box); cancel answers No. A box nobody
	/// listens to closes itself.
	/// </summary>
	public class MessageBox : BaseDialog {
		public const string Yes = "Yes";
		public const string No = "No";
		public const string Ok = "Ok";
		private const float Width = 500;

		private readonly string _message;
		private string _wrapped;

		public event EventHandler<PlayerIndexEventArgs> Selected;

		protected MessageBox(string title, string message) : base(title) {
			// A null message becomes empty, so wrapping and measuring in LoadContent always get a
			// string.
			_message = message ?? string.Empty;
			IsPopup = true;
			FadeBackground = 0.5f;
			SetWidth(Width);
		}

		private MessageBox(string title, string message, MessageType type, int yPosition) : this(title, message) {
			YPosition = yPosition;
			// Only MessageType.Ok gives one button; YesNo and Alert both give Yes and No.
			if (type == MessageType.Ok) {
				AddButton(Ok);
			} else {
				AddButton(Yes);
				AddButton(No);
			}
		}

		public static MessageBox Create(string title, string message, MessageType type, int yPosition = -1) {
			return new MessageBox(title, message, type, yPosition);
		}

		public static MessageBox CreateConfirm(string title, string message, int yPosition = -1) {
			return Create(title, message, MessageType.YesNo, yPosition);
		}

		public static MessageBox CreateOk(string title, string message, int yPosition) {
			return Create(title, message, MessageType.Ok, yPosition);
		}

		public static MessageBox CreateOk(string message, int yPosition) {
			return CreateOk(string.Empty, message, yPosition);
		}

		public static MessageBox Quit(int yPosition) {
			var box = CreateConfirm("Quit", "Are you sure you want to quit?", yPosition);
			box.DefaultSelection = No;
			return box;
		}

		private float MessageHeight {
			get { return LookAndFeel.MessageBoxFont.MeasureString(_wrapped).Y; }
		}

		public override void LoadContent() {
			var font = LookAndFeel.MessageBoxFont;
			// The text is wrapped first because MessageHeight measures _wrapped. Its width is the
			// dialog width less 80 layout units, scaled to screen pixels as WrapText expects.
			_wrapped = WordWrapper.WrapText(font, _message, (DialogWidth - 80) * Scale, Scale);
			if (DialogHeight == 0)
				SetHeight(130 + MessageHeight + (Font == null ? 0 : Font.LineSpacing));
			base.LoadContent();
		}

		/// <summary>
		/// The buttons in a row at the bottom, centred.
		/// </summary>
		protected override void LayoutMenu() {
			var total = 0f;
			foreach (var entry in MenuEntries)
				total += (entry.Width + 30) * Scale;
			// The added 15 is half of one gap, so the row is centred including its gaps.
			var x = InnerBounds.X + (InnerBounds.Width - total) / 2f + 15 * Scale;
			foreach (var entry in MenuEntries) {
				// Each button's bottom edge sits 8 layout units above the inner bottom.
				entry.Position = new Vector2(x, InnerBounds.Bottom - (entry.Height + 8) * Scale);
				x += (entry.Width + 30) * Scale;
			}
			for (var i = 0; i < MenuEntries.Count; i++)
				MenuEntries[i].Left = MenuEntries[(i + MenuEntries.Count - 1) % MenuEntries.Count];
			for (var i = 0; i < MenuEntries.Count; i++)
				MenuEntries[i].Right = MenuEntries[(i + 1) % MenuEntries.Count];
		}

		public override void HandleClick(Button button) {
			// Any button but No answers yes, so Ok counts as yes. Without a controlling player,
			// PlayerIndex.One is reported.
			Answer(button.Text != No, ControllingPlayer ?? PlayerIndex.One);
		}

		protected override void OnCancel(PlayerIndex playerIndex) {
			Answer(false, playerIndex);
		}

		private void Answer(bool isYes, PlayerIndex playerIndex) {
			if (Selected == null) {
				ExitScreen();
				return;
			}
			// The box stays open until the handler exits it.
			Selected(new MbMessage(this, isYes), new PlayerIndexEventArgs(playerIndex));
		}

		protected override void DrawScreen(GameTime gameTime) {
			base.DrawScreen(gameTime);
			// The text starts 20 by 10 layout units in from the inner top-left and fades with
			// TransitionAlpha.
			SpriteBatch.DrawShadowString(LookAndFeel.MessageBoxFont, _wrapped, InnerBounds.TopLeft() + new Vector2(20, 10) * Scale, Scale, LookAndFeel.Normal, TransitionAlpha);
		}
	}
}
