using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// A list of entries inside a screen, in Bounds (layout units), showing maxEntries rows; with
	/// SelectionScroll the rows scroll to keep the selection shown. The owner updates and draws it
	/// inside its own sprite batch.
	/// </summary>
	public class MenuList {
		private readonly MenuScreen _owner;
		private readonly int _maxEntries;
		private int _selected = -1;
		private int _top;

		public MenuList(MenuScreen owner, int maxEntries) {
			_owner = owner;
			_maxEntries = Math.Max(1, maxEntries);
			MenuEntries = new List<MenuEntry>();
		}

		public List<MenuEntry> MenuEntries { get; private set; }
		public Rectangle Bounds { get; set; }
		public bool SelectionScroll { get; set; }

		public void Add(MenuEntry entry) {
			MenuEntries.Add(entry);
		}

		public MenuEntry SelectedEntry() {
			return _selected >= 0 && _selected < MenuEntries.Count ? MenuEntries[_selected] : null;
		}

		public bool MoveUp() {
			return Move(-1);
		}

		public bool MoveDown() {
			return Move(1);
		}

		private bool Move(int step) {
			for (var i = _selected + step; i >= 0 && i < MenuEntries.Count; i += step) {
				if (!MenuEntries[i].CanSelect)
					continue;
				_selected = i;
				if (SelectionScroll)
					_top = MathHelper.Clamp(_top, _selected - _maxEntries + 1, _selected);
				return true;
			}
			return false;
		}

		public void Update(GameTime gameTime) {
			var bounds = Bounds.Scale(GameScreen.Scale);
			var y = (float)bounds.Y;
			for (var i = 0; i < MenuEntries.Count; i++) {
				var entry = MenuEntries[i];
				entry.Update(_owner, i == _selected, gameTime);
				if (i < _top || i >= _top + _maxEntries)
					continue;
				entry.Position = new Vector2(bounds.X, y);
				y += entry.Height * GameScreen.Scale;
			}
		}

		public void Draw(GameTime gameTime) {
			for (var i = _top; i < MenuEntries.Count && i < _top + _maxEntries; i++)
				MenuEntries[i].Draw(_owner, gameTime);
		}
	}
}
