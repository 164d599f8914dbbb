/*
 * Builds a compact vitals panel. After base loading, the oxygen, battery and health meter fields
 * are filled with their minimal versions, each loaded with the same content manager and font. The
 * panel then takes the background's size, and each meter gets a fixed position.
 */
using Microsoft.Xna.Framework;

using static SpaceMiner.GameObjects.Player;


namespace SpaceMiner.Screens.Hud
{
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Minimal vital item.
    /// </summary>
    public class MinimalVitalItem : VitalsItem
    {
        /// <summary>
        /// The load content.
        /// </summary>
        /// <param name="contentManager"> The content manager. </param>
        /// <param name="font"> The font. </param>
        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            // Base loading comes first, so the minimal meters assigned below are what the fields
            // hold afterwards.
            base.LoadContent(contentManager, font);

            this._oxygenMeter = new MinimalOxygenMeter();
            this._oxygenMeter.LoadContent(contentManager, font);

            this._batteryMeter = new MinimalBatteryMeter();
            this._batteryMeter.LoadContent(contentManager, font);

            this._healthMeter = new MinimalHealthMeter();
            this._healthMeter.LoadContent(contentManager, font);

            this.Width = _background.Width;
            this.Height = _background.Height;

            float height = this._healthMeter.Height + this._oxygenMeter.Height + this._batteryMeter.Height;
            float space = (this.Height - height) / 4f;

            // Fixed pixel positions. The minimal meters' Draw methods read Position.Y as a
            // distance up from the bottom of the viewport.
            this._healthMeter.Position = new Vector2(540, 5);
            this._oxygenMeter.Position = new Vector2(430, 35);
            this._batteryMeter.Position = new Vector2(770, 35);
        }
    }
}
