using Microsoft.Xna.Framework;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// A dialog whose entries are a scrolling list in ScrollBounds (screen pixels; the content area
	/// when not set), laid out again every update since the list may change.
	/// </summary>
	public abstract class ScrollDialog : BaseDialog {
		private const float Margin = 5;

		protected ScrollDialog(string title) : base(title) {
		}

		protected Rectangle? ScrollBounds { get; set; }

		/// <summary>
		/// Width of a row of the list.
		/// </summary>
		protected float ScrollWidth {
			get { return Area.Width - 2 * Margin * Scale; }
		}

		private Rectangle Area {
			get {
				if (ScrollBounds.HasValue)
					return ScrollBounds.Value;
				return new Rectangle((int)InnerBounds.X, (int)InnerBounds.Y, InnerBounds.Width, InnerBounds.Height);
			}
		}

		protected override void UpdateMenu(GameTime gameTime) {
			LayoutMenu();
			base.UpdateMenu(gameTime);
		}

		protected override void LayoutMenu() {
			var area = Area;
			var y = area.Y + Margin * Scale;
			foreach (var entry in VisibleEntries) {
				entry.Position = new Vector2(area.X + Margin * Scale, y);
				y += entry.Height * Scale;
			}
		}
	}
}
