using System.Collections.Generic;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// Radio buttons of which at most one is selected.
	/// </summary>
	public class ButtonGroup {
		private readonly List<RadioButton> _buttons = new List<RadioButton>();

		public RadioButton SelectedItem { get; private set; }

		/// <summary>
		/// Selects the button (null selects none) and clears every other one seen so far.
		/// </summary>
		public void Select(RadioButton button) {
			if (button != null && !_buttons.Contains(button))
				_buttons.Add(button);
			foreach (var other in _buttons)
				other.Selected = other == button;
			SelectedItem = button;
		}
	}
}
