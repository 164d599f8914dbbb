/*
 * A dialog titled "Ask Daisy" that shows a back display button and one "Recorded Dialog" entry,
 * and opens AskDaisyScreenPast when that entry is clicked.
 */
using Microsoft.Xna.Framework;
using Prilerel;
using static Prilerel.Network.PrilerelNetworkHandler;
using Prilerel.Screens;
using Prilerel.Screens.Dialogs;
using Prilerel.Screens.Menu;
using SpaceMiner.GameObjects;
using Prilerel.Names;

namespace SpaceMiner
{
    /// <summary>
    /// A screen for talking to Daisy
    /// </summary>
    public class AskDaisyScreenStart : ButtonDialog
    {
        #region consts

        /// <summary>
        /// This label is both the button text and the case key in HandleClick. Renaming it changes
        /// both at once, so they stay matched.
        /// </summary>
        private const string Past = "Recorded Dialog";

        #endregion consts

        #region Constructor/LoadContent

        public AskDaisyScreenStart()
            : base ("Ask Daisy")
        {
            MaxEntries = 6;

            SelectionScroll = true;
            YPosition = -1;
        }

        public override void LoadContent()
        {
            AddDisplayButton("B", "b-back");

            Player player1 = Player.PlayerOne;
            AddButton(Past);
            base.LoadContent();
        }

        #endregion Constructor/LoadContent

        #region entry behavior
        public override void HandleClick(Button button)
        {
            // With no controlling player set, every click is ignored.
            if (ControllingPlayer == null) return;
            PlayerIndex i = (PlayerIndex)ControllingPlayer;
            // Clicks are routed by the button's text. Any text without a case falls to default and
            // does nothing.
            switch (button.Text)
            {
                default: break;
                case Past:
                    AddScreen(new AskDaisyScreenPast(), false);
                    break;
            }
        }
        #endregion
    }
}
