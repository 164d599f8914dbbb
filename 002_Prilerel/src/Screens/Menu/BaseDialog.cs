using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens.Dialogs;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// A titled panel: a background from GetBackground (by default a copy of
	/// LookAndFeel.DefaultDialog) sized by SetWidth/SetHeight in layout units, centred across the
	/// screen and at YPosition down it (-1 centres it). LoadContent lays it out; InnerBounds is valid
	/// after it. Controller hints added with AddDisplayButton are drawn under the panel and can be
	/// clicked; buttons chosen in the dialog go to HandleClick.
	/// </summary>
	public abstract class BaseDialog : MenuScreen {
		protected const int TitleYPos = LookAndFeel.TitleYPos;
		private const int HintGap = 8;

		private readonly string _title;
		private readonly List<KeyValuePair<Button, Action>> _contexts = new List<KeyValuePair<Button, Action>>();
		private readonly List<Button> _placedButtons = new List<Button>();
		internal float DialogWidth, DialogHeight;

		protected BaseDialog(string title) {
			_title = title;
			YPosition = -1;
			Font = LookAndFeel.MenuFont;
			TitleColor = LookAndFeel.Normal;
			ButtonList = new Dictionary<string, DisplayButton>();
		}

		/// <summary>
		/// Text of the entry selected when the dialog opens.
		/// </summary>
		public string DefaultSelection { get; set; }

		/// <summary>
		/// Controller layout (hints only, no mouse); false on this PC build.
		/// </summary>
		public bool XboxDisplay { get; protected set; }

		protected BaseBackground Background { get; private set; }
		protected DialogBounds InnerBounds { get; private set; }
		protected Dictionary<string, DisplayButton> ButtonList { get; private set; }
		protected int YPosition { get; set; }
		protected Color TitleColor { get; set; }
		protected bool ShowClose { get; set; }

		/// <summary>
		/// How much the screens behind are darkened, 0 to 1.
		/// </summary>
		protected float FadeBackground { get; set; }

		protected void SetWidth(float width) {
			DialogWidth = width;
		}

		protected void SetHeight(float height) {
			DialogHeight = height;
		}

		protected virtual BaseBackground GetBackground() {
			return LookAndFeel.DefaultDialog.Clone();
		}

		#region Building
		protected Button AddButton(string text) {
			return AddButton(new Button(Font, text));
		}

		protected Button AddButton(Button button) {
			if (button.Font == null)
				button.Font = Font;
			MenuEntries.Add(button);
			return button;
		}

		/// <summary>
		/// A button that its owner draws and updates itself at x, y; the dialog only clicks it.
		/// </summary>
		public void AddButton(Button button, float x, float y) {
			if (button.Font == null)
				button.Font = Font;
			button.Position = new Vector2(x, y);
			_placedButtons.Add(button);
		}

		protected bool Remove(MenuEntry entry) {
			var index = MenuEntries.IndexOf(entry);
			if (index < 0)
				return false;
			MenuEntries.RemoveAt(index);
			if (MenuIndex >= MenuEntries.Count || (index < MenuIndex))
				MenuIndex = Math.Max(0, MenuIndex - 1);
			LayoutMenu();
			return true;
		}

		/// <summary>
		/// An action on the current entry, offered as a label under the panel for the mouse.
		/// </summary>
		protected void AddContext(string text, Action action) {
			_contexts.Add(new KeyValuePair<Button, Action>(new Button(Font, text), action));
		}

		/// <summary>
		/// A hint for a controller button ("A", "B", "X", "Y"), image ButtonTextures\textureName.
		/// </summary>
		protected void AddDisplayButton(string button, string textureName) {
			ButtonList[button] = new DisplayButton(textureName);
		}

		protected virtual void AddCloseButton(ContentManager content) {
			var close = new CloseButton(this) { Position = Background.ClosePosition };
			close.Load(content);
			close.Selected = () => OnCancel(ControllingPlayer ?? PlayerIndex.One);
		}
		#endregion

		#region Layout
		public override void LoadContent() {
			Background = GetBackground();
			Background.SetBounds((int)(DialogWidth * Scale), (int)(DialogHeight * Scale));
			var bounds = Background.Bounds;
			var y = YPosition == -1 ? (Viewport.Height - bounds.Height) / 2f : YPosition * Scale;
			Background.Position = new Vector2((Viewport.Width - bounds.Width) / 2f, y);
			InnerBounds = new DialogBounds(Background.InnerBounds);
			foreach (var button in ButtonList.Values)
				button.Image = Content.Load<Texture2D>(@"ButtonTextures\" + button.TextureName);
			foreach (var entry in MenuEntries)
				if (entry.Font == null)
					entry.Font = Font;
			LoadContent(Content);
			LayoutMenu();
			LayoutDisplayButtons();
			if (ShowClose)
				AddCloseButton(Content);
			var selected = MenuEntries.FindIndex(x => x.Text == DefaultSelection || (x as MultiTextButton)?.Title == DefaultSelection);
			MenuIndex = selected >= 0 ? selected : 0;
			base.LoadContent();
		}

		/// <summary>
		/// Hook with the content manager once InnerBounds is known.
		/// </summary>
		protected virtual void LoadContent(ContentManager content) {
		}

		/// <summary>
		/// Places the entries; a plain dialog leaves them where they were put.
		/// </summary>
		protected virtual void LayoutMenu() {
		}

		/// <summary>
		/// The hints in a row under the panel, right aligned, then the context labels to their left.
		/// </summary>
		protected virtual void LayoutDisplayButtons() {
			var bounds = Background.Bounds;
			var x = (float)bounds.Right;
			foreach (var button in ButtonList.Values.Reverse()) {
				x -= button.Image.Width * Scale;
				button.Position = new Vector2(x, bounds.Bottom + HintGap * Scale);
				x -= HintGap * Scale;
			}
			foreach (var context in _contexts) {
				x -= context.Key.Width * Scale;
				context.Key.Position = new Vector2(x, bounds.Bottom + HintGap * Scale);
				x -= HintGap * 2 * Scale;
			}
		}

		protected float CenterHorizontal(MenuEntry entry) {
			return InnerBounds.X + (InnerBounds.Width - entry.Width * Scale) / 2f;
		}

		protected float CenterHorizontal(StringBuilder text) {
			return InnerBounds.X + (InnerBounds.Width - Font.MeasureString(text).X * Scale) / 2f;
		}

		protected float CenterVertical(StringBuilder text) {
			return InnerBounds.Y + (InnerBounds.Height - Font.MeasureString(text).Y * Scale) / 2f;
		}
		#endregion

		#region Other screens
		/// <summary>
		/// Shows another screen (a message box, a progress screen) above this dialog.
		/// </summary>
		protected void Display(GameScreen screen) {
			ScreenManager.AddScreen(screen, ControllingPlayer);
		}

		protected void DisplayOk(string title, string message, int yPosition) {
			Display(MessageBox.CreateOk(title, message, yPosition));
		}
		#endregion

		#region Update and input
		/// <summary>
		/// Called when a button of the dialog is chosen.
		/// </summary>
		public virtual void HandleClick(Button button) {
		}

		protected override void UpdateMenu(GameTime gameTime) {
			base.UpdateMenu(gameTime);
			UpdateDialog();
		}

		/// <summary>
		/// Per-frame hook of the dialog.
		/// </summary>
		protected virtual void UpdateDialog() {
		}

		/// <summary>
		/// A click on a hint acts as its controller button; on a context label, runs its action; on a
		/// placed button, chooses it.
		/// </summary>
		protected override bool HandleMouseMenu(GameTime gameTime, bool clicked) {
			var playerIndex = ControllingPlayer ?? PlayerIndex.One;
			foreach (var button in _placedButtons) {
				button.MouseOver = button.Contains(MousePos);
				if (button.MouseOver && clicked) {
					button.Select(this, playerIndex);
					return true;
				}
			}
			if (clicked) {
				foreach (var context in _contexts) {
					if (context.Key.Contains(MousePos)) {
						context.Value();
						return true;
					}
				}
				foreach (var hint in ButtonList) {
					var image = hint.Value.Image;
					if (image == null || !new Rectangle((int)hint.Value.Position.X, (int)hint.Value.Position.Y, (int)(image.Width * Scale), (int)(image.Height * Scale)).Contains(MousePos))
						continue;
					switch (hint.Key) {
						case "A":
							bool disabled;
							OnSelect(playerIndex, out disabled);
							break;
						case "B":
							OnCancel(playerIndex);
							break;
						case "X":
							OnXPressed(playerIndex);
							break;
						case "Y":
							OnEdit(playerIndex);
							break;
					}
					return true;
				}
			}
			return base.HandleMouseMenu(gameTime, clicked);
		}
		#endregion

		#region Draw
		public override void Draw(GameTime gameTime) {
			if (FadeBackground > 0)
				ScreenManager.FadeBackBufferToBlack(FadeBackground * TransitionAlpha);
			base.Draw(gameTime);
		}

		/// <summary>
		/// The background and title, the entries (DrawMenu), then the hints; the mouse buttons follow (MenuScreen.Draw).
		/// </summary>
		protected override void DrawScreen(GameTime gameTime) {
			Background.Draw(SpriteBatch, _title, TitleColor, TransitionAlpha);
			base.DrawScreen(gameTime);
			var color = Color.White * TransitionAlpha;
			foreach (var button in ButtonList.Values)
				if (button.Image != null)
					SpriteBatch.Draw(button.Image, button.Position, Scale, color);
			foreach (var context in _contexts)
				SpriteBatch.DrawShadowString(context.Key.Font, context.Key.Text, context.Key.Position, Scale, LookAndFeel.Normal, TransitionAlpha);
		}
		#endregion
	}
}
