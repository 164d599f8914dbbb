/*
 * Lets the player pick a difficulty from PlayerOptions.Modes, with one button per mode and the
 * stored mode preselected. Clicking a button stores its text as the mode and closes the screen. If
 * there is a subscriber and a controlling player, it then raises OnClose with that player's index.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Prilerel.GameObjects;
using Prilerel.Network;
using Prilerel.Screens.Menu;
using SpaceMiner.GameObjects;

namespace SpaceMiner
{
    public class DifficultyMenu : ButtonDialog
    {
        public event EventHandler<PlayerIndexEventArgs> OnClose;

        public DifficultyMenu() : base("Difficulty")
        {
            YPosition = TitleYPos;
            DefaultSelection = PlayerOptions.Mode;
        }

        public override void LoadContent()
        {
            AddDisplayButton("A", "a-select");
            AddDisplayButton("B", "b-back");
            foreach (string mode in PlayerOptions.Modes)
            {
                AddButton(mode);
            }
            base.LoadContent();
        }

        public override void HandleClick(Button button)
        {
            SetMode(button.Text);
        }

        void SetMode(string mode)
        {
            PlayerOptions.SetMode(mode);
            ExitScreen();
            // The event is skipped when nobody has subscribed or no player controls the screen,
            // since there would be no index to pass.
            if (OnClose == null || !ControllingPlayer.HasValue) return;
            OnClose(this, new PlayerIndexEventArgs(ControllingPlayer.Value));
        }
    }
}
