using Microsoft.Xna.Framework;

namespace Prilerel.Screens.Dialogs {
	/// <summary>
	/// A dialog's content area in screen pixels: the position as floats (layout code adds to it),
	/// the size in whole pixels.
	/// </summary>
	public struct DialogBounds {
		public float X;
		public float Y;
		public int Width;
		public int Height;

		public DialogBounds(Rectangle rectangle) {
			X = rectangle.X;
			Y = rectangle.Y;
			Width = rectangle.Width;
			Height = rectangle.Height;
		}

		public float Right {
			get { return X + Width; }
		}

		public float Bottom {
			get { return Y + Height; }
		}

		public Vector2 TopLeft() {
			return new Vector2(X, Y);
		}
	}
}
