using System.Text;
using Microsoft.Xna.Framework.Input;

namespace Prilerel.Input {
	/// <summary>
	/// Characters typed since the buffer was last cleared: letters (upper case with shift), digits,
	/// space and a few signs, from the keys newly pressed each frame.
	/// </summary>
	public class KeyboardBuffer {
		public readonly StringBuilder Buffer = new StringBuilder();

		public void Append(InputState input) {
			var shift = input.CurrentKeyboardState.IsKeyDown(Keys.LeftShift) || input.CurrentKeyboardState.IsKeyDown(Keys.RightShift);
			foreach (var key in input.CurrentKeyboardState.GetPressedKeys()) {
				if (!input.LastKeyboardState.IsKeyUp(key))
					continue;
				var c = ToChar(key, shift);
				if (c != '\0')
					Buffer.Append(c);
			}
		}

		private static char ToChar(Keys key, bool shift) {
			if (key >= Keys.A && key <= Keys.Z)
				return (char)(shift ? key : key + 32);
			if (key >= Keys.D0 && key <= Keys.D9)
				return (char)('0' + (key - Keys.D0));
			if (key >= Keys.NumPad0 && key <= Keys.NumPad9)
				return (char)('0' + (key - Keys.NumPad0));
			switch (key) {
				case Keys.Space: return ' ';
				case Keys.OemMinus: return shift ? '_' : '-';
				case Keys.OemPeriod: return '.';
				case Keys.OemComma: return ',';
				default: return '\0';
			}
		}
	}
}
