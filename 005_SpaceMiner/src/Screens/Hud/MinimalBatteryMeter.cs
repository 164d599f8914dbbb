/*
 * Draws the compact battery meter. The colour is eased toward GetColor's result each frame, and
 * the icon is drawn with a one-pixel black shadow. A glow bar for the current Value is drawn
 * through HudEffects, placed by a matrix built from the shared meter-bar texture. Each battery
 * other than the one in use then becomes a small square shaded from red to green by its charge.
 */
using SpaceMiner.GameObjects.Items;
using static SpaceMiner.GameObjects.Player;
namespace SpaceMiner.Screens.Hud
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    using Prilerel;

    /// <summary>
    /// Minimal battery meter.
    /// </summary>
    public class MinimalBatteryMeter : BatteryMeter
    {
        /// <summary>
        /// The draw.
        /// </summary>
        /// <param name="spriteBatch"> The sprite batch. </param>
        /// <param name="gameTime"> The game time. </param>
        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            Color finalColor = this.GetColor(gameTime, this.Value);

            // Blend a little
            finalColor = Color.Lerp(this._oldColor, finalColor, 0.09f);
            // Stored so the next frame blends from here. At 0.09 the colour moves 9% of the way to
            // the target each frame.
            this._oldColor = finalColor;

            spriteBatch.Draw(_icon, this.Position + new Vector2(-10, -30), Color.Black);
            spriteBatch.Draw(_icon, this.Position + new Vector2(-9, -29), GlobalHelpers.HudGreenColor);

            List<Battery> batteries = PlayerOne.GetBatteries();

            int count = batteries.Count();

            Matrix batteryMat = Matrix.Identity;
            // Position.Y counts up from the bottom of the viewport. With a 720-pixel viewport, a
            // 16-pixel bar and Position.Y 35, this gives 720 - 32 - 35 = 653, then 673 after the
            // 20-pixel shift below.
            Vector3 position = new Vector3(this.Position.X, GameWorld.GAMEWORLD.graphicsDevice.Viewport.Height - VitalsMeter._meterBar.Height * 2 - this.Position.Y, 0f);
            position += new Vector3(0, 20, 0);

            batteryMat = Matrix.CreateScale((float)VitalsMeter._meterBar.Width, (float)VitalsMeter._meterBar.Height, 1f) * Matrix.CreateTranslation(position);

            // Render glow
            HudEffects.EffectsHelper.RenderHudGlowImage(VitalsMeter._meterBar, VitalsMeter._meterGlow, this.Value, finalColor, batteryMat);

            int batteryNum = 1;
            Vector2 battOffset = new Vector2(VitalsMeter._meterBar.Width - 70, -20);
            // The battery in use is skipped. Each spare square sits 10 pixels right of the last,
            // starting at bar width minus 70 and 20 pixels up.
            foreach (Battery bat in batteries)
            {
                if (bat != PlayerOne.Battery)
                {
                    batteryNum++;
                    // The colour follows the charge percent: 100 gives full green, 0 full red, 50
                    // the midpoint.
                    Color col = Color.Lerp(GlobalHelpers.HudRedColor, GlobalHelpers.HudGreenColor, bat.PercentPower / 100f);
                        spriteBatch.Draw(MinimalBatteryMeter._squareTex, this.Position + battOffset, col);
                    battOffset += new Vector2(10, 0);
                }
            }
        }
    }
}
