using System.Text;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens {
	/// <summary>
	/// Breaks text into lines that fit a width, at spaces; existing line breaks are kept. The result
	/// ends with a line break ("\r\n"), which the HUD message box cuts off before splitting lines.
	/// </summary>
	public static class WordWrapper {
		public static string WrapText(SpriteFont font, string text, float maxLineWidth) {
			return WrapText(font, text, maxLineWidth, 1f);
		}

		/// <summary>
		/// The width is in screen pixels of text drawn at scale.
		/// </summary>
		public static string WrapText(SpriteFont font, string text, float maxLineWidth, float scale) {
			if (text == null)
				return text;
			var result = new StringBuilder();
			var spaceWidth = font.MeasureString(" ").X * scale;
			foreach (var paragraph in text.Split('\n')) {
				if (result.Length > 0)
					result.Append('\n');
				var lineWidth = 0f;
				foreach (var word in paragraph.Split(' ')) {
					var wordWidth = font.MeasureString(word).X * scale;
					if (lineWidth > 0 && lineWidth + spaceWidth + wordWidth > maxLineWidth) {
						result.Append('\n');
						lineWidth = 0;
					} else if (lineWidth > 0) {
						result.Append(' ');
						lineWidth += spaceWidth;
					}
					result.Append(word);
					lineWidth += wordWidth;
				}
			}
			return result.Append("\r\n").ToString();
		}
	}
}
