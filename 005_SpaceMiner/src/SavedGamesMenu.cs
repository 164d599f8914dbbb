/*
 * Lists saved worlds as buttons and lets the player load, copy or delete them. Clicking a world
 * only records a pending load; the next Update does the load through WorldIO, copies its values
 * into GlobalHelpers and hands off to either a save-conversion screen or a gameplay loading
 * screen. Delete asks for confirmation in a message box and copy asks for a new name through the
 * keyboard helper. Both then work inside a StorageContainerIO callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.Screens.Menu;
using Prilerel.IO;
using Prilerel.Screens;
using SpaceMiner.IO;

namespace SpaceMiner
{
    public class SavedGamesMenu : ButtonDialog
    {
        /// <summary>
        /// Holds every directory name, including the "__" ones that get no button, and is what copy
        /// names are checked against.
        /// </summary>
        private List<string> _worlds = new List<string>();
        /// <summary>
        /// Set by LoadGame and cleared by Update, so a second click is ignored until the pending
        /// load has been handled.
        /// </summary>
        private bool _loadPending = false;
        private string _worldName = string.Empty;

        public SavedGamesMenu() 
            : base("SAVED GAMES")
        {
            MaxEntries = 6;
            SelectionScroll = true;
            YPosition = TitleYPos;

            AddContext("Copy", () => OnEdit(ControllingPlayer.Value));
            AddContext("Delete", () => OnXPressed(ControllingPlayer.Value));
        }

        public override void LoadContent()
        {
            _worlds = StorageContainerIO.GetDirectoryNamesOnStartup();
            foreach (string world in _worlds)
            {
                // Directories whose names start with two underscores are not offered as worlds.
                if (!world.StartsWith("__"))
                    AddButton(world);
            }

            AddDisplayButton("A", "a-select");
            AddDisplayButton("B", "b-back");
            AddDisplayButton("Y", "y-copy");
            AddDisplayButton("X", "x-delete");

            base.LoadContent();
        }

        public override void HandleClick(Button button)
        {
            LoadGame(button.Text);
        }

        private void LoadGame(string worldName)
        {
            // Ignores empty names, a missing controlling player, or a click while a load is still
            // pending.
            if (string.IsNullOrEmpty(worldName) || !ControllingPlayer.HasValue || _loadPending)
                return;

            _loadPending = true;
            _worldName = worldName;

            GlobalHelpers.worldName = worldName;
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (_loadPending)
            {
                WorldIO worldIO = new WorldIO();

                // Filenames are reset before loading, and reset again if the load fails.
                StorageContainerIO.ResetFilenames();

                if (!worldIO.Load(_worldName))
                {
                    // Clearing the flag on failure lets the player pick another world after the
                    // error box.
                    _loadPending = false;
                    DisplayOk("LOAD ERROR", "World failed to load.", YPosition);
                    StorageContainerIO.ResetFilenames();
                    return;
                }

                GlobalHelpers.WorldSeed         = worldIO.WorldSeed;
                GlobalHelpers.SpawnHeight       = worldIO.SpawnHeight;
                GlobalHelpers.Spawn             = worldIO.Spawn;
                GlobalHelpers.botPosition       = worldIO.BotPosition;
                GlobalHelpers.placedBot         = worldIO.PlacedBot;
                GlobalHelpers.GamePlayTimeTemp  = worldIO.GameDateTime;
                GlobalHelpers.worldName         = _worldName;

                // The terrain version is set first because it decides whether the BIOME_1 spawn
                // point and pylon position are copied.
                XM_TerrainSystem.Norrira_TerrainSystem._TerrainVersion = worldIO.TerrainVersion;

                if (worldIO.TerrainVersion == XM_TerrainSystem.Norrira_TerrainSystem.TerrainVersion.BIOME_1)
                {
                    GlobalHelpers.SpawnPoint    = worldIO.SpawnPoint;
                    GlobalHelpers.BotPilonPosition = worldIO.BotPilonPosition;
                }

                // look for old filenames
                var filenames = NeedConvert();
                // If any old-style filenames are found, the save goes through the conversion
                // screen instead of straight into gameplay.
                if (filenames.Count() > 0)
                {
                    LoadingScreen.ConvertSave(ScreenManager, ControllingPlayer.Value, filenames);
                }
                else
                {
                    GameplayScreen gs = new GameplayScreen(ScreenManager, ControllingPlayer.Value, true);
                    LoadingScreen.LoadSave(gs);
                }

                // Cleared after the hand-off so the next Update does not load the world again.
                _loadPending = false;
            }
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            base.HandleInput(gameTime, input);
        }

        /// <summary>
        /// Keeps the bare file name after the last backslash when it splits on '-' into exactly two
        /// parts: "x-y" is kept, while "x-y-z" and "xy" are not.
        /// </summary>
        private List<string> NeedConvert()
        {
            List<string> filenames = new List<string>();
            foreach (var sfile in StorageContainerIO.SCIO.Filenames)
            {
                string filename = sfile.Substring(sfile.LastIndexOf('\\') + 1);

                if (filename.Contains("-"))
                {
                    var parts = filename.Split('-');

                    if (parts.Length == 2)
                        filenames.Add(filename);
                }
            }
            return filenames;
        }

        protected override void OnXPressed(PlayerIndex playerIndex)
        {
            MenuEntry entry = CurrentEntry;

            if (entry == null)
                return;

            var menu = MessageBox.CreateConfirm("Delete", string.Format("Are you sure you want to delete {0}?", entry.Text), YPosition);
            // The confirm box starts on "No", so accepting without moving does not delete.
            menu.DefaultSelection = "No";
            menu.Selected += ConfirmDeleteAccepted;
            Display(menu);
        }

        private void DeleteGame()
        {
            // The callback reads CurrentEntry again when it runs, and uses its text as the
            // directory to delete.
            StorageContainerIO.UseStorageContainer(DeleteGameCallBack, CurrentEntry);
        }

        private bool DeleteGameCallBack(StorageContainerIO sc, object entry)
        {
            // Without a storage container nothing is deleted and false is returned.
            if (sc == null)
                return false;

            try
            {
                string worldName = CurrentEntry.Text;
                sc.DeleteDirectory(worldName);
                // The entry leaves the menu only after the directory delete succeeded; on an
                // exception it stays and an error box is shown.
                Remove(CurrentEntry);
                return true;
            }
            catch (Exception e)
            {
                Logger.Log(e);
                DisplayOk("DELETE ERROR", "Failed to delete world.", YPosition);
            }
            return false;
        }

        private void ConfirmDeleteAccepted(object sender, PlayerIndexEventArgs e)
        {
            MbMessage menu = sender as MbMessage;

            // A sender that is not an MbMessage is ignored and nothing is closed.
            if (menu == null)
                return;

            if (menu.IsYes)
                DeleteGame();

            menu.Close();
        }

        protected override void OnEdit(PlayerIndex playerIndex)
        {
            if (CurrentEntry == null)
                return;

            string copyWorld = CurrentEntry.Text;

            KeyboardHelper.GetKeyboardInput(ScreenManager, playerIndex, "Copy", "Enter name of world", string.Empty,
                delegate(string name)
                {
                    string cpy = name.AlphaNumeric(12);

                    // If AlphaNumeric(12) leaves nothing of the typed name, the copy is refused.
                    if (string.IsNullOrEmpty(cpy))
                    {    
                        DisplayOk("Invalid Name", "Cannot copy world", TitleYPos);
                        return;
                    }

                    if (_worlds.HasDuplicate(cpy))
                    {
                        DisplayOk("Name exists", string.Format("{0} already exists", cpy), TitleYPos);
                        return;
                    }

                    // Source and new name travel as one state string joined by ':', e.g.
                    // "Base:Copy1", which CopyFile splits back into files[0] and files[1].
                    StorageContainerIO.UseStorageContainer(CopyFile, string.Format("{0}:{1}", copyWorld, cpy));
                });
        }

        private bool CopyFile(StorageContainerIO sc, object copyData)
        {
            if (sc == null)
                return false;

            try
            {
                var files = copyData.ToString().Split(':');

                sc.CopyDirectory(files[0], files[1]);
                // After a successful copy the menu removes itself instead of adding a button for
                // the new world.
                ScreenManager.RemoveScreen(this);
                return true;
            }
            catch (Exception)
            {
                // Copy failures show an error box and return false.
                DisplayOk("COPY ERROR", "Failed to copy world.", YPosition);
            }

            return false;
        }
    }
}
