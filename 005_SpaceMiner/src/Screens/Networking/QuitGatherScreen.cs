/*
 * Shows a "Saving" dialog that ignores input and displays a wrapped notice while the host saves.
 * On each update it checks whether a network game is still running and resets the game once it is
 * not.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Prilerel;
using static Prilerel.Network.PrilerelNetworkHandler;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens.Networking
{
    public class QuitGatherScreen : BaseDialog
    {
        #region Private Members

        string _text;

        #endregion

        public QuitGatherScreen()
            : base("Saving")
        {
            IgnoreInput = true;
        }

        protected override void LoadContent(ContentManager content)
        {
            // The message is wrapped once, to the inner width at load time.
            _text = WordWrapper.WrapText(Font, "Host is saving player data. Do not turn off the console", InnerBounds.Width);
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Checked on every update after the base update has run.
            if (!NetworkHandler.IsNetworkGame)
                GameManager.ResetGame();
        }

        protected override void DrawScreen(GameTime gameTime)
        {
            base.DrawScreen(gameTime);

            // Multiplying by TransitionAlpha makes the text fade with the dialog's transitions.
            SpriteBatch.DrawShadowString(Font, _text,
                                         InnerBounds.TopLeft(), Color.White*TransitionAlpha);
        }
    }
}
