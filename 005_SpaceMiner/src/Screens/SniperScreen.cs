/*
 * Draws a scope overlay: a full-screen glass texture and a red-tinted ring texture, both scaled by
 * the screen's Scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens;

namespace SpaceMiner.Screens
{
    public class SniperScreen : CoverScreen
    {
        private Texture2D _backGlass;
        private Texture2D _reticleEnhancement;
        private Vector2 _reticlePosition;

        public override void LoadContent()
        {
            _backGlass = Content.Load<Texture2D>("Sniper");
            _reticleEnhancement = Content.Load<Texture2D>("HUD\\Outter_Rings1");
            // The ring position is fixed at (540, 284) before scaling, so a uniform Scale of 2
            // places it at (1080, 568).
            _reticlePosition = new Vector2(540, 284) * Scale;
            // Base loading runs after the textures load, and it hides the gameplay HUD.
            base.LoadContent();
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch.Begin();

            SpriteBatch.Draw(_backGlass, Vector2.Zero, Scale, Color.White);
            SpriteBatch.Draw(_reticleEnhancement, _reticlePosition, Scale, Color.Red);

            SpriteBatch.End();
        }
    }
}
