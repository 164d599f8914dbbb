/*
 * Draws the compact health meter as a heartbeat trace. The trace position advances faster at low
 * health. Each time it passes 3, a beat fires: a queued vibration while vibrateCount lasts, and a
 * heartbeat sound below 95 health. The trace is drawn by HudEffects with a matrix built from the
 * shared health-bar texture and placed up from the bottom of the viewport.
 */
using SpaceMiner.GameObjects.Items;
using static SpaceMiner.GameObjects.Player;

namespace SpaceMiner.Screens.Hud
{
    using System;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Graphics;

    using Prilerel;

    using Prilerel.Audio;
    using Microsoft.Xna.Framework.Graphics.PackedVector;

    /// <summary>
    /// Minimal health meter.
    /// </summary>
    public class MinimalHealthMeter : HealthMeter
    {
        /// <summary>
        /// The draw.
        /// </summary>
        /// <param name="spriteBatch"> The sprite batch. </param>
        /// <param name="gameTime"> The game time. </param>
        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            Color finalColor = this.GetColor(gameTime);

            // Blend a little
            finalColor = Color.Lerp(this._oldColor, finalColor, 0.07f);
            this._oldColor = finalColor;

            // Speed is 0.5 × (3 - 2 × (Value/600)³) per second: 1.5 at Value 0 and 0.5 at Value
            // 600.
            this._tracePos += (float)(gameTime.ElapsedGameTime.TotalSeconds * 0.5 * (3 - (2 * Math.Pow(this.Value / 600, 3))));

            // Beep
            if (this._tracePos > 3)
            {
                // After a beat the position drops by 1, so it sits just above 2, and each later
                // beat comes after one more unit of travel.
                if (this.vibrateCount > 0)
                {
                    this.vibrateCount--;
                    // Strength is 1 - Value/30, clamped to 0–1. Value 15 gives 0.5; 30 or more
                    // gives no shake.
                    PlayerOne.vibrate.Enqueue(MathHelper.Clamp(1 - (this.Value / 30), 0f, 1f), 0.5f);
                }

                if (this.Value < 95)
                {
                    Cue c = AudioManager.PlayCue(SoundType.HudHealthbeat, null, true);
                    // Pitch and volume both scale with health.
                    c.SetVariable("Pitch", this.Value / 6);
                    c.SetVariable("Volume", this.Value / 6);
                }

                this._tracePos -= 1f;
            }

            Matrix traceMat = Matrix.Identity;
            Vector3 position = new Vector3(
                (float)(this.Position.X - 6), 
                (float)GameWorld.GAMEWORLD.graphicsDevice.Viewport.Height - VitalsMeter._healthBar.Height - this.Position.Y, 
                0f);
            // The trace is 20 pixels wider than the health bar and starts 6 pixels left of
            // Position.X.
            traceMat = Matrix.CreateScale((float)(VitalsMeter._healthBar.Width + 20), (float)VitalsMeter._healthBar.Height, 1f) * Matrix.CreateTranslation(position);

            HudEffects.EffectsHelper.RenderTrace(VitalsMeter._healthBar, traceMat, this._tracePos, finalColor, gameTime);
        }
    }
}
