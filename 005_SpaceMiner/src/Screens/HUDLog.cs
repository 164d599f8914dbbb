/*
 * A fading "Sensor HUD Log" dialog with a B back button. It shows up to 15 entries, with the view
 * scrolling to follow the selection. Its entries are refreshed through UpdateHUDLog once when
 * content loads and again after any up or down move that the base dialog reports as having changed
 * the selection.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens
{
    public class HUDLog : FadeDialog
    {
        public HUDLog() : base("Sensor HUD Log") { YPosition = -1; MaxEntries = 15; SelectionScroll = true; }
        public override void LoadContent()
        {
            AddDisplayButton("B", "b-back");
            UpdateHUDLog();
            base.LoadContent();
        }

        protected override bool MoveDown()
        {
            // The refresh runs only when the base class returns true, so a move that is blocked at
            // either end of the list triggers no refresh.
            bool move = base.MoveDown();
            if (move)
            {
                UpdateHUDLog();
            }
            return move;
        }

        protected override bool MoveUp()
        {
            bool move = base.MoveUp();
            if (move)
            {
                UpdateHUDLog();
            }
            return move;
        }

        private void UpdateHUDLog()
        {
        }
    }
}
