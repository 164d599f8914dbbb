using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// A single image loaded by asset name, drawn whole at its own size times Scale.
	/// </summary>
	public abstract class LoadedScreenBackground : BaseBackground {
		protected LoadedScreenBackground(string assetName) : base(GlobalHelpers.screenManager.Game.Content.Load<Texture2D>(assetName)) {
		}

		public override void SetBounds(int width, int height) {
			base.SetBounds(ScaleValue(Backplate.Width), ScaleValue(Backplate.Height));
		}
	}
}
