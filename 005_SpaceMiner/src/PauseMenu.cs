/*
 * A pause dialog built on ButtonDialog, titled "GAME PAUSED" offline and "OPTIONS" in a network
 * game. LoadContent adds the labelled buttons. HandleClick matches the clicked button's text
 * against the same constants and opens a screen or a message box. Respawn and quitting both go
 * through a Yes/No box: its Selected handler acts only on Yes and closes the box in either case. A
 * confirmed quit in a local world is followed by saving: the host stops new joins and shows the
 * host save screen, and any other player saves through LoadingScreen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

using static SpaceMiner.GameObjects.Player;
using SpaceMiner.Screens;

using Prilerel.IO;
using Prilerel.Screens.Menu;
using Prilerel.Network;
using static Prilerel.Network.PrilerelNetworkHandler;
using Prilerel;
using Prilerel.Audio;

namespace SpaceMiner
{
    public class PauseMenu : ButtonDialog
    {
        /// <summary>
        /// Read once in the constructor. It decides whether Save and Quit or plain Quit is shown,
        /// and whether ConfirmQuit saves.
        /// </summary>
        private readonly bool _isLocal;

        public PauseMenu()
            : base(!NetworkHandler.IsNetworkGame ? "GAME PAUSED" : "OPTIONS")
        {
            _isLocal = GameWorld.GAMEWORLD.IsLocal;
            // Every message box this menu creates is given this YPosition.
            YPosition = -1;
        }

        /// <summary>
        /// Each constant is both a button label and a case label in HandleClick, so renaming one
        /// changes which click it matches.
        /// </summary>
        const string Buy = "Buy Now";
        const string Stats = "Stats";
        const string Awards = "Awards";
        const string AskDaisy = "Ask Daisy";
        const string Controller = "Controls";
        const string Options = "User Options";
        const string HostOptions = "Multiplayer BETA";
        const string Respawn = "Respawn";
        const string SaveQuit = "Save and Quit";
        const string Quit = "Quit";

        public override void LoadContent()
        {
            AddDisplayButton("A", "a-select");
            AddDisplayButton("B", "b-back");

            bool isDemo = false;
            if (isDemo)
            {
                AddButton(Buy);
            }
            AddButton(Stats);
            AddButton(Awards);
            AddButton(AskDaisy);
            AddButton(Controller);
            AddButton(Options);
            AddButton(HostOptions);
            AddButton(Respawn);
            // If quitting, we need to save (unless told not to)
            if (_isLocal && !isDemo)
            {
                // Only local players get Save and Quit; others get Quit, whose confirmation skips
                // saving because _isLocal is false.
                AddButton(SaveQuit);
            }
            else
            {
                AddButton(Quit);
            }

            base.LoadContent();
        }

        public override void HandleClick(Button button)
        {
            bool isDemo = false;
            // A click with no controlling player is ignored.
            if (!ControllingPlayer.HasValue) return;
            PlayerIndex playerIndex = ControllingPlayer.Value;
            // Dispatch is by label text. Once Buy relabels its button to "Thank you!", that button
            // matches no case and later clicks do nothing.
            switch (button.Text)
            {
                case Buy:
                    // Any exception from opening the marketplace, a privilege failure or
                    // otherwise, ends in the same profile-required message.
                    try
                    {
                        Guide.ShowMarketplace(playerIndex);
                        if (!isDemo)
                        {
                            button.Text = "Thank you!";
                        }
                    }
                    catch (GamerPrivilegeException)
                    {
                        DisplayMarketplaceError("A signed in gamer profile is required to perform this operation. A LIVE profile may also be required.");
                    }
                    catch (Exception)
                    {
                        DisplayMarketplaceError("A signed in gamer profile is required to perform this operation. A LIVE profile may also be required.");
                    }
                    break;
                case Stats:
                    AddScreen(new StatsScreen(), false);
                    break;
                case AskDaisy:
                    AddScreen(new AskDaisyScreenStart(), false);
                    break;
                case Awards:
                    AddScreen(new AwardsScreen(), false);
                    break;
                case Controller:
                    AddScreen(new ControlChangeDialog(), false);
                    break;
                case  Options:
                    AddScreen(new UserOptions(), false);
                    break;
                case HostOptions:
                    HostMenu.ShowHostMenu(GameWorld.GAMEWORLD);
                    break;
                case Respawn:
                    DisplayRespawnMSB();
                    break;
                case SaveQuit:
                    // Save and Quit needs a storage device. Without one, only an error box is
                    // shown and the game keeps running.
                    if (StorageContainerIO.DeviceExists)
                    {
                        DisplayQuit();
                    }
                    else
                    {
                        DisplayNoStorageError();
                    }
                    break;
                case Quit:
                    DisplayQuit();
                    break;
            }
        }

        private void DisplayRespawnMSB()
        {
            // The box defaults to No, so a careless confirm keeps the player's storage.
            MessageBox msb = MessageBox.Create("RESPAWN", "Your personal storage will be emptied.\nAre you sure?", MessageType.YesNo, YPosition);
            msb.Selected += ConfirmRespawn;
            msb.DefaultSelection = MessageBox.No;

            Display(msb);
        }


        private void DisplayMarketplaceError(string message)
        {
            // The text is replaced only when empty; the callers here always pass their own text.
            if (string.IsNullOrEmpty(message))
            {
                message = "There was an error connecting to the market place.";
            }
            MessageBox msb = MessageBox.Create("ERROR", message, MessageType.Ok, YPosition);
            Display(msb);
        }

        private void ConfirmRespawn(object sender, PlayerIndexEventArgs e)
        {
            // If the sender is not an MbMessage, the handler returns without closing anything.
            MbMessage msb = sender as MbMessage;
            if (msb == null) return;

            if (msb.IsYes)
            {
                // On Yes, the pause menu exits after the respawn. On No, only the box closes.
                PlayerOne.Respawn();
                ExitScreen();
            }
            msb.Close();
        }

        private void DisplayQuit()
        {
            MessageBox msb = MessageBox.Quit(YPosition);
            msb.Selected += ConfirmQuit;
            Display(msb);
        }

        private void DisplayNoStorageError()
        {
            DisplayOk("Storage Error", "Memory Unit or Storage Device missing: Please reconnect.", YPosition);
        }

        private void ConfirmQuit(object sender, PlayerIndexEventArgs e)
        {
            MbMessage msb = sender as MbMessage;
            if (msb == null) return;

            if (msb.IsYes)
            {
                // The world is quit before any saving. A non-local player skips both branches
                // below and leaves without saving.
                GameWorld.GAMEWORLD.Quit();
                if (_isLocal)
                {
                    if (NetworkHandler.IsHost)
                    {
                        // The host stops joins before the save screen is added.
                        NetworkHandler.StopJoins();
                        AddScreen(new SpaceMiner.Screens.Networking.HostSaveScreen(), true);
                    }
                    else
                    {
                        LoadingScreen.SaveGame(ScreenManager);
                    }
                }
            }
            msb.Close();
        }
    }
}
