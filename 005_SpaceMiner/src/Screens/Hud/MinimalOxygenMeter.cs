/*
 * Draws a compact oxygen HUD: an icon with a shadow, a glowing bar filled to Value, and a small
 * square for each of PlayerOne's tanks other than its current Tank. The bar colour eases toward
 * the colour that GetColor picks instead of jumping to it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;

namespace SpaceMiner.Screens.Hud {
    public class MinimalOxygenMeter : OxygenMeter {

        public MinimalOxygenMeter() {}

        public override void  Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            Color newColor = GetColor(gameTime, Value);
            // The colour moves 9% of the way from last frame's colour on each call, so a change
            // from red to blue settles over many frames.
            newColor = Color.Lerp(_oldColor, newColor, 0.09f);
            _oldColor = newColor;

            // The black copy sits one pixel right of and one pixel up from the blue copy, which
            // makes a drop shadow.
            spriteBatch.Draw(_icon, Position + new Vector2(68, -30), Color.Black);
            spriteBatch.Draw(_icon, Position + new Vector2(67, -29), GlobalHelpers.HudBlueColor);

            var tanks = GameObjects.Player.PlayerOne.GetTanks();

            Matrix mat = Matrix.Identity;
            // Y is counted up from the bottom of the viewport. For example, with a 720-pixel
            // viewport, a 16-pixel bar and a Position.Y of 100, the next line gives 720 - 32 - 100
            // + 20 = 608.
            Vector3 transPos = new Vector3(Position.X, GameWorld.GAMEWORLD.graphicsDevice.Viewport.Height - (VitalsMeter._meterBar.Height * 2) - Position.Y, 0);
            transPos += new Vector3(0, 20, 0);
            mat = Matrix.CreateScale(VitalsMeter._meterBar.Width, VitalsMeter._meterBar.Height, 1) * Matrix.CreateTranslation(transPos);               

            HudEffects.EffectsHelper.RenderHudGlowImage(VitalsMeter._meterBar, VitalsMeter._meterGlow, Value, newColor, mat);

            int i = 1;
            Vector2 miniTankPos = new Vector2(VitalsMeter._meterBar.Width - 40, -20);
            foreach (GameObjects.Items.Tank tank in tanks){
                // The tank in use is skipped. The other tanks are placed right to left, 10 pixels
                // apart, and are red at an Amount of 0 and blue at 100.
                if (tank != GameObjects.Player.PlayerOne.Tank)
                {
                    i++;
                    Color miniColor = Color.Lerp(GlobalHelpers.HudRedColor, GlobalHelpers.HudBlueColor, tank.Amount / 100.0f);
                    spriteBatch.Draw(VitalsMeter._squareTex, Position + miniTankPos, miniColor);
                    miniTankPos += new Vector2(-10,0);
                }
            }
        }        
    }
}
