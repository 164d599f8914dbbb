/*
 * Draws the radiation level as a horizontal meter shaded by the RadiationBar effect, which is
 * given Value. Draw expects a begun SpriteBatch. It queues the number, ends the batch, draws the
 * meter in a separate batch with the effect, then begins a default batch again for the caller.
 * MinimalRadiationBar does the same without the number.
 */
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Prilerel;
using Prilerel.Screens;

namespace SpaceMiner.Screens.Hud
{
    class RadiationBar : HudItem
    {
        #region Fields

        protected Texture2D _background;
        protected Effect _effect;

        protected StringBuilder Text = new StringBuilder();
        #endregion

        #region Constructors

        public RadiationBar()
        {
            OffWhenFocusLost = true;
        }

        #endregion

        #region Methods

        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            _background = contentManager.Load("Radiation_Horizontal_Meter");
            Position = new Vector2(647, 40);
            _effect = contentManager.Load<Effect>("RadiationBar");
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            Text.Length = 0;
            // The number is right-aligned at x = 724 with a black copy 1 px down-right; for
            // example, a 30 px wide value starts at 694.
            Text.AppendNumber((int)Value);
           
            var width = (int)GameFonts.MediumFont.MeasureString(Text).X;
            spriteBatch.DrawString(GameFonts.MediumFont, Text, new Vector2(725 - width, 18), Color.Black);
            spriteBatch.DrawString(GameFonts.MediumFont, Text, new Vector2(724 - width, 17), Prilerel.GlobalHelpers.HudGreenColor);
            spriteBatch.End();

            // Set before Begin; in Deferred mode the effect applies when End flushes the meter.
            _effect.Parameters["value"].SetValue(Value);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, _effect);
            // Centred on Position, because the origin is half the texture size.
            spriteBatch.Draw(_background, Position, null, Color.White, 0, new Vector2(_background.Width / 2, _background.Height / 2), 1f, SpriteEffects.None, 1);

            spriteBatch.End();
            // Restarts with default Begin settings, not necessarily the ones the caller used.
            spriteBatch.Begin();
        }
        #endregion
    }

    class MinimalRadiationBar : RadiationBar
    {
        #region Methods

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            spriteBatch.End();

            _effect.Parameters["value"].SetValue(Value);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, _effect);
            spriteBatch.Draw(_background, Position, null, Color.White, 0, new Vector2(_background.Width / 2, _background.Height / 2), 1f, SpriteEffects.None, 1);
            spriteBatch.End();

            spriteBatch.Begin();
        }
        #endregion
    }
}
