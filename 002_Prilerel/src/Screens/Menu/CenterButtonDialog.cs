namespace Prilerel.Screens.Menu {
	/// <summary>
	/// A button dialog whose rows are centred across it.
	/// </summary>
	public abstract class CenterButtonDialog : ButtonDialog {
		protected CenterButtonDialog(string title) : base(title) {
		}

		internal override float RowX(MenuEntry entry) {
			return CenterHorizontal(entry);
		}
	}
}
