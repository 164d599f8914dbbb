/*
 * Draws the radiation level as a sine wave with an icon, a backplate and the value as a number.
 * The wave's phase, offset, grows every frame at a rate that rises with Value. Draw expects a
 * begun SpriteBatch and restarts it before EffectsHelper.RenderSineWave, so the sprites queued so
 * far are flushed first. MinimalRadiationWave adds an oval backplate and draws no icon or number.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using static SpaceMiner.Screens.Hud.HudEffects;
using Prilerel;
using Prilerel.Screens;
using System.Text;

namespace SpaceMiner.Screens.Hud
{
    public class RadiationWave : HudItem
    {
        #region Fields

        protected Texture2D _texture;
        protected Texture2D _label;
        protected Texture2D _backplate;
        protected Texture2D _vitalsBackplate;
        protected Texture2D _icon;

        protected float offset;


        StringBuilder Text = new StringBuilder();
        #endregion

        #region Constructors

        public RadiationWave()
        {
            OffWhenFocusLost = true;
        }

        #endregion

        #region Methods

        public override void LoadContent(ContentManager contentManager, SpriteFont font)
        {
            _texture = contentManager.Load("Radiation_Wave");
            _label = contentManager.Load("Radiation_Text");
            _backplate = contentManager.Load("Sine_Wave_Bkd");
            _vitalsBackplate = contentManager.Load("feathered_oval");
            _icon = contentManager.Load("Radiation_Icon");
            Position = new Vector2(540, 15);
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // The black copy sits 1 px down-right of the green icon, as a shadow.
            spriteBatch.Draw(_icon, Position + new Vector2(191, -26), Color.Black);
            spriteBatch.Draw(_icon, Position + new Vector2(190, -27), Prilerel.GlobalHelpers.HudGreenColor);
            Text.Length = 0;
            Text.AppendNumber((int)Value);

            // Phase grows by (Value + 1) / 3 per second. For example, Value 2 adds 1 per second,
            // and Value 0 still adds 1/3.
            offset += (float)gameTime.ElapsedGameTime.TotalSeconds * ((Value) + 1) / 3f;


            // The origin is the top-left, so the 1.1 scale grows the backplate right and down.
            spriteBatch.Draw(_backplate, Position + new Vector2(-8, -13), null, Color.White, 0,
                new Vector2(0, 0), 1.1f, SpriteEffects.None, 0);


            spriteBatch.End();
            spriteBatch.Begin();


            var matrix = Matrix.Identity;

            // Y is viewport height minus texture height minus Position.Y; for example, a 720-high
            // viewport, a 40-high texture and Position.Y 15 give 665.
            Vector3 transVec = new Vector3(Position.X - 6, GameWorld.GAMEWORLD.graphicsDevice.Viewport.Height - _texture.Height - Position.Y, 0);
            matrix = Matrix.CreateScale(_texture.Width + 18, _texture.Height, 1) * Matrix.CreateTranslation(transVec);
            // The last numeric input is Value / 30 + 5, for example 6 at Value 30.
            EffectsHelper.RenderSineWave(_texture, matrix, offset, Value / 30f + 5, Prilerel.GlobalHelpers.HudGreenColor);

            // The number is queued after the wave, so it is drawn over it, right-aligned just left
            // of the icon, with a 1 px black shadow as in RadiationBar.
            var width = (int)GameFonts.MediumFont.MeasureString(Text).X;
            spriteBatch.DrawString(GameFonts.MediumFont, Text, Position + new Vector2(187 - width, 3), Color.Black);
            spriteBatch.DrawString(GameFonts.MediumFont, Text, Position + new Vector2(186 - width, 2), Prilerel.GlobalHelpers.HudGreenColor);
        }



        #endregion
    }

    public class MinimalRadiationWave : RadiationWave
    {
        #region Methods

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {

            offset += (float)gameTime.ElapsedGameTime.TotalSeconds * ((Value) + 1) / 3f;


            spriteBatch.Draw(_backplate, Position + new Vector2(-8, -13), null, Color.White, 0,
                new Vector2(0, 0), 1.1f, SpriteEffects.None, 0);

            // Queued after the sine backplate, so the oval is drawn over it.
            spriteBatch.Draw(_vitalsBackplate, Position + new Vector2(-230, -160), null, Color.White, 0,
                new Vector2(0, 0), 1.1f, SpriteEffects.None, 0);

            spriteBatch.End();
            spriteBatch.Begin();

            var matrix = Matrix.Identity;
            //Following line works well with SineWave effect
            Vector3 transVec = new Vector3(Position.X - 6, GameWorld.GAMEWORLD.graphicsDevice.Viewport.Height - _texture.Height - Position.Y + 10, 0);
            // transVec is 10 larger in Y than in RadiationWave. Text is never refilled here.
            matrix = Matrix.CreateScale(_texture.Width + 18, _texture.Height, 1) * Matrix.CreateTranslation(transVec);
            EffectsHelper.RenderSineWave(_texture, matrix, offset, Value / 30f + 5, Prilerel.GlobalHelpers.HudGreenColor);
        }
        #endregion
    }
}
