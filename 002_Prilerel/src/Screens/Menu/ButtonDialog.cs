using System.Linq;
using Microsoft.Xna.Framework;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// A dialog of text buttons in a column under the title. Without a set height the dialog fits
	/// its rows (MaxEntries of them when set; they scroll with the selection).
	/// </summary>
	public abstract class ButtonDialog : BaseDialog {
		protected const float RowGap = 6;
		private int _laidOutTop = -1, _laidOutCount = -1;

		protected ButtonDialog(string title) : base(title) {
		}

		public override void LoadContent() {
			if (DialogHeight == 0 && Font != null) {
				var rows = MaxEntries > 0 ? System.Math.Min(MaxEntries, MenuEntries.Count) : MenuEntries.Count;
				var rowHeight = MenuEntries.Count > 0 ? MenuEntries.Max(x => x.Font == null ? Font.LineSpacing : x.Height) : Font.LineSpacing;
				SetHeight(120 + rows * (rowHeight + RowGap));
			}
			base.LoadContent();
		}

		/// <summary>
		/// Lays the rows out again when the shown rows change.
		/// </summary>
		protected override void UpdateMenu(GameTime gameTime) {
			if (_laidOutTop != FirstVisible || _laidOutCount != MenuEntries.Count)
				LayoutMenu();
			base.UpdateMenu(gameTime);
		}

		protected override void LayoutMenu() {
			_laidOutTop = FirstVisible;
			_laidOutCount = MenuEntries.Count;
			var y = InnerBounds.Y + RowGap * Scale;
			foreach (var entry in VisibleEntries) {
				entry.Position = new Vector2(RowX(entry), y);
				y += (entry.Height + RowGap) * Scale;
			}
		}

		/// <summary>
		/// Where a row starts across the dialog.
		/// </summary>
		internal virtual float RowX(MenuEntry entry) {
			return InnerBounds.X + 10 * Scale;
		}
	}
}
