/*
 * The main menu screen, which builds its buttons in LoadContent and sends each click by the
 * button's text. Every action except News first needs the storage device and container to exist.
 * Saved games and joining are refused in trial mode with a message. Quitting, whether from the
 * Quit button, a "Cancel" entry or the cancel input, goes through a yes/no box.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using SpaceMiner.Screens;
using Prilerel;
using Prilerel.IO;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner
{

    public class MainMenu : ButtonDialog
    {
        private const string NewGame = "New Game";
        private const string SavedGames = "Saved Games";
        private const string JoinGame = "Join Game";
        private const string UserOptions = "User Options";
        private const string News = "NEWS";
        private const string Quit = "Quit";
        #region Constructor

        public MainMenu() : base("MAIN MENU")
        {
            // The menu is laid out at the title's vertical position, and every message box it
            // opens reuses that position.
            YPosition = TitleYPos;
        }

        public override void LoadContent()
        {
            // These are on-screen hints showing which controller button selects and which exits.
            AddDisplayButton("A", "a-select");
            AddDisplayButton("B", "b-exit");

            AddButton(NewGame);
            AddButton(SavedGames);
            AddButton(JoinGame);
            AddButton(UserOptions);
            AddButton(News);
            AddButton(Quit);

            base.LoadContent();
        }
#endregion

        public override void HandleClick(Button button)
        {
            // News works without storage; any other button does nothing until storage is ready.
            if (((MenuEntry)button).Text != News && !CheckStorage())
                return;

            switch (((MenuEntry)button).Text)
            {
                case NewGame:
                    AddScreen(new NewGameMenu());
					break;

                case SavedGames:
                    HandleSaved();
                    break;

                case JoinGame:
                    // In trial mode a message is shown and the join screen is not opened.
                    if (GlobalHelpers.IsXboxTrial)
                    {
                        DisplayOk(string.Empty, "Multiplayer during Trial Mode prohibited by service.", YPosition);
                        break;
                    }

                    AddScreen(new JoinMenu());
                    break;

                case UserOptions:
                    AddScreen(new UserOptions());
					break;

                case News:
                    AddScreen(new NewsDialog());
					break;

                case Quit:
                // A "Cancel" entry leads to the same confirmation as Quit.
                case "Cancel":
                    DisplayQuit();
					break;
            }
        }

        /// <summary>
        /// Opens the saved-games screen only outside trial mode and only when at least one save
        /// directory exists. Otherwise it explains why.
        /// </summary>
        private void HandleSaved()
        {
            bool trial = GlobalHelpers.IsXboxTrial;
            if (trial)
            {
                DisplayOk(string.Empty, "Saved games are not available in Trial Mode.", YPosition);
                return;
            }

            if (SavedGamesAvailable())
                AddScreen(new SavedGamesMenu());
            else
                DisplayOk(string.Empty, "No saved worlds exist.", YPosition);
        }

        private bool SavedGamesAvailable()
        {
            try
            {
                // A read failure is reported to the player and treated as "no saves". HandleSaved
                // then also shows "No saved worlds exist." after the error message.
                return StorageContainerIO.GetDirectoryNamesOnStartup().Any();
            }
            catch (Exception)
            {
                DisplayOk(string.Empty, "Error reading from hard drive.", YPosition);
            }
            return false;
        }

        private void DisplayQuit()
        {
            var messageBox = MessageBox.Quit(YPosition);
            // ConfirmQuit handles the choice the player makes in this box.
            messageBox.Selected += ConfirmQuit;
            Display(messageBox);
        }

        private void ConfirmQuit(object sender, PlayerIndexEventArgs e)
        {
            var message = sender as MbMessage;
            if (message == null)
                return;

            // A yes answer exits the game; any other answer just closes the box.
            if (message.IsYes)
                GameManager.Exit();
            else
                message.Close();
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            DisplayQuit();
        }

        private bool CheckStorage()
        {
            return StorageContainerIO.DeviceExists && StorageContainerIO.ContainerExists;
        }
    }
}
