/*
 * A crosshair named "target" that adds a red inner ring, drawn at the same Position after the base
 * crosshair. The ring is scaled to a fixed on-screen width.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Content;
using Prilerel.Screens;

namespace SpaceMiner.Screens.Hud
{
    public class TargetCrosshairs : Crosshairs
    {
        private Texture2D _innerRing;
        private Vector2 _origin;
        private float _scale;

        public TargetCrosshairs()
            : base("target")
        {
        }

        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            base.LoadContent(contentManager, font);
            _innerRing = contentManager.Load("Inner_Rings");
            _origin = new Vector2(_innerRing.Width / 2, _innerRing.Height / 2);
            // Scales the ring to 200 pixels wide whatever its texture size; for example, a
            // 400-wide texture gives 0.5.
            _scale = 200f / _innerRing.Width;
            
        }
        
        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // The base crosshair is drawn first and the ring after it.
            base.Draw(spriteBatch, gameTime);
            spriteBatch.Draw(_innerRing, Position, null, Color.Red, 0, _origin, _scale,
                SpriteEffects.None, 0);
            
        }
    }
}
