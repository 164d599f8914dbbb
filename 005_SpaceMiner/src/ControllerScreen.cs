/*
 * Shows a fixed-size controller-setup dialog that has only a B back button and draws a controller
 * picture inside its inner area. The picture's position is computed once at load and reused on
 * every draw.
 */
#region Using Statements
using Prilerel.Screens.Menu;
using Prilerel.Screens;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

#endregion

namespace SpaceMiner
{
    public class ControllerScreen : BaseDialog
    {
        Texture2D _controller;
        Vector2 _controllerPosition;

        public ControllerScreen()
            : base("CONTROLLER SET UP")
        {
            YPosition = -1;
            SetWidth(835);
            SetHeight(500);
        }

        public override void LoadContent()
        {
            AddDisplayButton("B", "b-back");
            base.LoadContent();
            _controller = Content.Load<Texture2D>("MenuTextures\\XboxController");
            // The picture sits at the inner area's left edge and 25 units, times the screen scale,
            // above its top edge. At scale 2 that is 50 pixels up.
            _controllerPosition = new Vector2(InnerBounds.X, InnerBounds.Y - 25 * GameScreen.Scale);
        }

        protected override void DrawScreen(GameTime gameTime)
        {
            base.DrawScreen(gameTime);
            // Colour is multiplied by TransitionAlpha so the picture fades in and out with the
            // dialog.
            SpriteBatch.Draw(_controller, _controllerPosition, null, Color.White * TransitionAlpha, 0.0f, Vector2.Zero, GameScreen.Scale, SpriteEffects.None, 0);
        }
    }
}
