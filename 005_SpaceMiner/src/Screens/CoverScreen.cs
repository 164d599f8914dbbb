/*
 * Base for overlay screens drawn over gameplay. It hides the gameplay HUD on load, shows it again
 * on dispose, and runs the subclass hook UpdateScreen only when it is allowed.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Prilerel.Input;
using Prilerel.Network;
using Prilerel.Primitive;
using Prilerel.Screens;

namespace SpaceMiner.Screens
{
    public abstract class CoverScreen : GameScreen
    {
        protected bool IgnoreUpdate { get; private set; }

        protected bool IsScreenCovered { get; private set; }

        protected CoverScreen()
        {
            KeepRunningGame = IsHUD = IsPopup = true;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            RemoveHud(true);
        }

        protected override void Dispose()
        {
            base.Dispose();

            RemoveHud(false);
        }

        private void RemoveHud(bool remove)
        {
            // Only the first GameplayScreen found is changed, and with none open nothing happens.
            var gs = ScreenManager.GetScreens().FirstOrDefault(x => x is GameplayScreen) as GameplayScreen;
            if (gs == null) return;

            gs.ShowHud = !remove;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The base update always gets "other screen has focus" and "not covered", whatever the
            // real values are. The real covered flag is kept in IsScreenCovered.
            base.Update(gameTime, true, false);

            IsScreenCovered = coveredByOtherScreen;
            // Being covered pauses the screen only offline: a covered screen in a network game
            // still updates, while offline IgnoreUpdate is set and UpdateScreen is skipped.
            IgnoreUpdate = IsScreenCovered && !PrilerelNetworkHandler.NetworkHandler.IsNetworkGame;
            if (IgnoreUpdate) return;

            UpdateScreen(gameTime);
        }

        protected virtual void UpdateScreen(GameTime gameTime)
        {
        }
    }
}
