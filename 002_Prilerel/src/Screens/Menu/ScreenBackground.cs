using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// A single image, already loaded, drawn whole at its own size times Scale.
	/// </summary>
	public abstract class ScreenBackground : BaseBackground {
		protected ScreenBackground(Texture2D backplate) : base(backplate) {
		}

		public override void SetBounds(int width, int height) {
			base.SetBounds(ScaleValue(Backplate.Width), ScaleValue(Backplate.Height));
		}
	}
}
