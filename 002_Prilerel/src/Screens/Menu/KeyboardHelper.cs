using System;
using Microsoft.Xna.Framework;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// Asks for a line of text (the keyboard prompt of a console, as a dialog on the PC): the
	/// callback gets the text, or null when cancelled.
	/// </summary>
	public static class KeyboardHelper {
		public static void GetKeyboardInput(ScreenManager screenManager, PlayerIndex playerIndex, string title, string description, string defaultText, Action<string> onEntered) {
			screenManager.AddScreen(new KeyboardDialog(title, description, defaultText, onEntered), playerIndex);
		}
	}
}
