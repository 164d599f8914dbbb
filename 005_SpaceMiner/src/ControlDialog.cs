/*
 * Shows a dialog titled CONTROLS holding one keyboard-mapping image and a B back button. The image
 * is drawn over the dialog body and fades with the transition alpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner
{
    public class ControlDialog : BaseDialog
    {
        Texture2D _controller;
        Vector2 _controllerPosition;

        public ControlDialog() : base("CONTROLS")
        {
            YPosition = -1;
            SetWidth(835);
            SetHeight(600);
        }

        public override void LoadContent()
        {
            AddDisplayButton("B", "b-back");
            
            base.LoadContent();

            _controller = Content.Load<Texture2D>("MenuTextures\\Keyboard_Mapper");
            // The scaled image is centred once, here. With InnerBounds at X 10 and width 800, a
            // 400-wide texture and scale 1, X is 10 + (800 − 400) / 2 = 210. Later changes to the
            // bounds or scale do not move it.
            _controllerPosition = new Vector2(InnerBounds.X + (InnerBounds.Width - (_controller.Width * GameScreen.Scale)) / 2,
                                                         InnerBounds.Y + (InnerBounds.Height - (_controller.Height * GameScreen.Scale)) / 2);
        }

        protected override void DrawScreen(GameTime gameTime)
        {
            base.DrawScreen(gameTime);

            SpriteBatch.Draw(_controller, _controllerPosition, null, Color.White*TransitionAlpha, 0, Vector2.Zero, GameScreen.Scale, SpriteEffects.None, 0);
        }
    }
}
