using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;

namespace Prilerel {
	/// <summary>
	/// Helpers on rectangles, string builders and names.
	/// </summary>
	public static class PrilerelExtensions {
		public static Rectangle Scale(this Rectangle rectangle, float scale) {
			return new Rectangle((int)(rectangle.X * scale), (int)(rectangle.Y * scale), (int)(rectangle.Width * scale), (int)(rectangle.Height * scale));
		}

		/// <summary>
		/// With round true the scaled values are rounded to the nearest pixel instead of cut off.
		/// </summary>
		public static Rectangle Scale(this Rectangle rectangle, float scale, bool round) {
			if (!round)
				return rectangle.Scale(scale);
			return new Rectangle((int)Math.Round(rectangle.X * scale), (int)Math.Round(rectangle.Y * scale), (int)Math.Round(rectangle.Width * scale), (int)Math.Round(rectangle.Height * scale));
		}

		/// <summary>
		/// Replaces the contents.
		/// </summary>
		public static StringBuilder Set(this StringBuilder builder, string value) {
			builder.Length = 0;
			return builder.Append(value);
		}

		/// <summary>
		/// Appends the digits of a number without making a string.
		/// </summary>
		public static StringBuilder AppendNumber(this StringBuilder builder, int number) {
			if (number < 0) {
				builder.Append('-');
				number = -number;
			}
			var start = builder.Length;
			do {
				builder.Insert(start, (char)('0' + number % 10));
				number /= 10;
			} while (number > 0);
			return builder;
		}

		/// <summary>
		/// Keeps only letters and digits, at most maxLength of them.
		/// </summary>
		public static string AlphaNumeric(this string text, int maxLength) {
			var builder = new StringBuilder();
			foreach (var c in text ?? string.Empty) {
				if (builder.Length == maxLength)
					break;
				if (char.IsLetterOrDigit(c))
					builder.Append(c);
			}
			return builder.ToString();
		}

		public static bool HasDuplicate(this List<string> names, string name) {
			return names.Exists(x => string.Equals(x, name, StringComparison.OrdinalIgnoreCase));
		}
	}
}
