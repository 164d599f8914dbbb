using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// A row or control of a menu. Position is in screen pixels; Width and Height are in layout
	/// units (multiply by Scale on screen). The menu passes the focus through Update and draws it
	/// inside its sprite batch.
	/// </summary>
	public class MenuEntry {
		private float? _width;

		/// <summary>
		/// Entries linked by Link, for left and right moves between columns.
		/// </summary>
		internal MenuEntry Left, Right;

		protected MenuEntry(SpriteFont font, string text) {
			Font = font;
			Text = text;
			IsEnabled = true;
			CanSelect = true;
		}

		protected static float Scale {
			get { return GameScreen.Scale; }
		}

		public string Text { get; set; }
		public Vector2 Position { get; set; }
		public bool IsEnabled { get; set; }

		/// <summary>
		/// False for headings: the selection passes over them.
		/// </summary>
		public bool CanSelect { get; set; }

		protected internal SpriteFont Font { get; set; }
		protected bool HasFocus { get; private set; }

		public event EventHandler<PlayerIndexEventArgs> OnSelected;

		public virtual float Width {
			get { return _width ?? (Font == null || Text == null ? 0 : Font.MeasureString(Text).X); }
			set { _width = value; }
		}

		public virtual float Height {
			get { return Font == null ? 0 : Font.LineSpacing; }
		}

		protected virtual Color TextColor {
			get {
				if (!IsEnabled)
					return LookAndFeel.Disabled;
				return HasFocus ? LookAndFeel.Highlight : LookAndFeel.Normal;
			}
		}

		public bool Contains(Vector2 position) {
			return position.X >= Position.X && position.Y >= Position.Y && position.X < Position.X + Width * Scale && position.Y < Position.Y + Height * Scale;
		}

		public virtual void Update(MenuScreen screen, bool hasFocus, GameTime gameTime) {
			HasFocus = hasFocus;
			UpdateEntry();
		}

		/// <summary>
		/// Per-frame hook of the entry itself.
		/// </summary>
		protected virtual void UpdateEntry() {
		}

		/// <summary>
		/// Lets the focused entry take the input first; true when it did.
		/// </summary>
		public virtual bool HandleInput(MenuScreen screen, GameTime gameTime, InputState input) {
			return false;
		}

		public virtual void Draw(MenuScreen screen, GameTime gameTime) {
			if (Font == null || string.IsNullOrEmpty(Text))
				return;
			screen.SpriteBatch.DrawShadowString(Font, Text, Position, Scale, TextColor, screen.TransitionAlpha);
		}

		/// <summary>
		/// The entry was chosen: raises OnSelected. Controls add their own effect.
		/// </summary>
		protected internal virtual void Select(MenuScreen screen, PlayerIndex playerIndex) {
			if (OnSelected != null)
				OnSelected(this, new PlayerIndexEventArgs(playerIndex));
		}

		/// <summary>
		/// Links entries in a row for left and right moves; with wrap the ends link to each other.
		/// Null entries are left out.
		/// </summary>
		public static void Link(bool wrap, params MenuEntry[] entries) {
			MenuEntry first = null, previous = null;
			foreach (var entry in entries) {
				if (entry == null)
					continue;
				if (previous != null) {
					previous.Right = entry;
					entry.Left = previous;
				}
				first = first ?? entry;
				previous = entry;
			}
			if (wrap && first != null && previous != first) {
				previous.Right = first;
				first.Left = previous;
			}
		}
	}
}
