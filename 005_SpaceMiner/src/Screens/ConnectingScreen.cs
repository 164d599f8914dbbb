/*
 * Shows a "Connecting" message box while a network session join runs, then moves on to gameplay or
 * back out with an error. The constructor starts the join and passes OnJoin as its callback.
 * OnJoin only records the outcome in two flags, which Update polls every frame. Until the callback
 * fires, Update checks for a join timeout, and ExitScreen shuts the network down whenever the join
 * is not marked as handled.
 */
namespace SpaceMiner.Screens
{
    using Microsoft.Xna.Framework;

    using Prilerel;
    using Prilerel.Network;
    using Prilerel.Network.PC;
    using Prilerel.Screens;
    using Prilerel.Screens.Menu;

    public class ConnectingScreen : MessageBox
    {
        /// <summary>
        /// Outcome passed to OnJoin. It is meaningful only once _handleJoin has been set.
        /// </summary>
        private bool _joinGame;
        /// <summary>
        /// Set once the join callback has fired. ExitScreen stops the network and resets the gamer
        /// only while this is false.
        /// </summary>
        private bool _handleJoin;

        public ConnectingScreen(NetworkSessionInfo session)
            : base("Connecting", string.Format("Connecting to {0}", session.JoinTag))
        {
            this.SetWidth(500);
            this.SetHeight(200);
            this._handleJoin = false;

            PrilerelNetworkHandler.NetworkHandler.JoinGame(session, this.OnJoin);
        }

        public void OnJoin(bool joined)
        {
            this._joinGame = joined;
            this._handleJoin = true;
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!this._handleJoin)
            {
                // Each frame's elapsed seconds go to the handler, which reports when the join has
                // waited too long.
                var timedOut = PrilerelNetworkHandler.NetworkHandler.HasJoinTimedOut((float)gameTime.ElapsedGameTime.TotalSeconds);
                if (timedOut)
                {
                    this.DisplayOk(string.Empty, "Failed to join game. Connection timed out.", this.YPosition);
                    this.ExitScreen();
                }

                return;
            }

            if (this._joinGame)
            {
                var gameplay = new GameplayScreen(this.ScreenManager, this.ControllingPlayer.Value, false);
                LoadingScreen.LoadJoin(gameplay);
            }
            else
            {
                // Cleared so that the ExitScreen call below stops the network and resets the local
                // gamer after a refused join.
                this._handleJoin = false;
                this.DisplayOk(string.Empty, "Failed to join game.", this.YPosition);
                this.ExitScreen();
            }
        }

        public override void ExitScreen()
        {
            if (!this._handleJoin)
            {
                var networkHandlerPC = PrilerelNetworkHandler.NetworkHandler as NetworkHandler_PC;
                if (networkHandlerPC != null)
                {
                    networkHandlerPC.StopNetwork();
                    networkHandlerPC.ResetTHISGamer();
                }

                var networkHandlerXNA = PrilerelNetworkHandler.NetworkHandler as NetworkHandler_XNA;

                if (networkHandlerXNA != null)
                {
                    // Falls back to PlayerIndex.One when no controlling player is recorded.
                    var playerIndex = GlobalHelpers.ControllingPlayer ?? PlayerIndex.One;
                    networkHandlerXNA.StopNetwork();
                    networkHandlerXNA.ResetTHISGamer(playerIndex);
                }
            }

            base.ExitScreen();
        }
    }
}
