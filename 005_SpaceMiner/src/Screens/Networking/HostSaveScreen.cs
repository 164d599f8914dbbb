/*
 * Shows a saving notice that takes no input while the host leaves a networked game. Each Update
 * advances the world's host-exit step. On the first update where the world reports it is no longer
 * exiting, the network is stopped and saving starts through LoadingScreen. With no world present
 * the game is reset instead, and no save starts.
 */
namespace SpaceMiner.Screens.Networking
{
    #region

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;

    using Prilerel;
    using Prilerel.Network;
    using Prilerel.Screens;
    using Prilerel.Screens.Menu;

    #endregion

    public class HostSaveScreen : BaseDialog
    {
        #region Fields

        private string _text;

        #endregion

        #region Constructors and Destructors

        public HostSaveScreen()
            : base("Saving")
        {
            // Input is ignored so the notice cannot be dismissed while the exit and save are under
            // way.
            IgnoreInput = true;
        }

        #endregion

        #region Methods

        protected override void LoadContent(ContentManager content)
        {
            // Wrapped once at load to the inner bounds width; DrawScreen reuses the result every
            // frame.
            _text = WordWrapper.WrapText(Font, "Saving player data. Do not turn off the console", InnerBounds.Width);
        }

        #endregion

        #region Implementation of ...
        protected override void DrawScreen(GameTime gameTime)
        {
            base.DrawScreen(gameTime);
            SpriteBatch.DrawShadowString(Font, _text, InnerBounds.TopLeft(), Color.White * TransitionAlpha);
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            bool exit = false;
            GameWorld gameWorld = GameWorld.GAMEWORLD;
            if (gameWorld != null)
            {
                gameWorld.HostExitUpdate(gameTime);
                // HostExitUpdate runs first, so the exit state read here already reflects this
                // frame's progress.
                exit = !gameWorld.IsHostExiting;
            }
            else
            {
                // exit stays false on this path, so the network is not stopped and no save starts.
                GameManager.ResetGame();
            }

            if (exit)
            {
                PrilerelNetworkHandler.NetworkHandler.StopNetwork();
                LoadingScreen.SaveGame(ScreenManager);
            }
        }

        #endregion
    }
}
