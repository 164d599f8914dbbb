using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Prilerel.Screens.Menu {
	/// <summary>
	/// A checkbox of a ButtonGroup: choosing it selects it and clears the others of the group.
	/// </summary>
	public class RadioButton : Checkbox {
		public RadioButton(SpriteFont font, string text) : base(font, text, @"MenuTextures\radio", @"MenuTextures\radio-checked") {
		}

		public ButtonGroup Group { get; set; }

		protected internal override void Select(MenuScreen screen, PlayerIndex playerIndex) {
			if (Group != null)
				Group.Select(this);
			else
				Selected = true;
		}
	}
}
