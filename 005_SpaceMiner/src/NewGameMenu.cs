/*
 * Lets the player choose a world name, a seed and a difficulty, then starts gameplay with those
 * values. The constructor draws a random seed and picks the first free "WorldNN" name from the
 * saved directory names. LoadContent shows the three values in title/value buttons and adds Start
 * and Random Seed buttons. HandleClick routes each button to the difficulty submenu, to on-screen
 * keyboard input, to a seed reroll or to StartGame. Keyboard results return through SetWorldName
 * and SetWorldSeed, which check the input and then update both the field and its button text.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.IO;
using Prilerel.Save;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using SpaceMiner.GameObjects;
using SpaceMiner.IO;
using static SpaceMiner.MainMenu;

#endregion

namespace SpaceMiner
{
    public class NewGameMenu : CenterButtonDialog
    {
        #region Constants

        /// <summary>
        /// SeedMax is the exclusive upper bound for Random.Next, so random seeds fall in 1..99998.
        /// Maxworldlength is the length limit passed to AlphaNumeric.
        /// </summary>
        const int
            SeedMax = 99999,
            Maxworldlength = 12;

        const string
            Start = "Start",
            RandomSeed = "Random Seed",
            WorldTitle = "WORLD NAME",
            SeedTitle = "WORLD SEED",
            DifficultyTitle = "DIFFICULTY";

        #endregion

        #region Private Members

        private Button _worldButton,
                       _seedButton,
                       _difficultyButton;

        /// <summary>
        /// Each menu instance draws its own starting seed.
        /// </summary>
        uint _seedNum = (uint)new Random().Next(1, SeedMax);
        List<String> _names;
        string _seedText, _worldName = "";

        #endregion

        public NewGameMenu()
            : base("NEW GAME")
        {
            YPosition = TitleYPos;
            DefaultSelection = Start;

            _seedText = _seedNum.ToString(CultureInfo.InvariantCulture);

            // These names are used only to find a free default name here; SetWorldName reads them
            // again before its duplicate check.
            _names = StorageContainerIO.GetDirectoryNamesOnStartup();

            // Difficulty resets to Normal every time the menu is built, so the difficulty button
            // starts with that value.
            PlayerOptions.SetMode("Normal");

            // Counts up from 1 until the name is free. If World01 and World02 exist, the result is
            // World03. From 100 on the names have three digits, because PadLeft pads only to two.
            // Contains here is case-sensitive.
            int i = 1;
            while (true)
            {
                string num = i.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0');
                if (!_names.Contains("World" + num))
                {
                    _worldName = "World" + num;
                    break;
                }
                i++;
            }
            if (_names.Count == 0 && _worldName == "")
            {
                _worldName = "NullDeviceName";
            }
        }

        #region LoadContent

        public override void LoadContent()
        {
            AddDisplayButton("A", "a-select");
            AddDisplayButton("B", "b-back");

            #region World Name & Seed

            //World name
            _worldButton = new MultiTextButton(WorldTitle, _worldName);

            //World Seed
            _seedButton = new MultiTextButton(SeedTitle, _seedText);

            _difficultyButton = new MultiTextButton(DifficultyTitle, PlayerOptions.Mode);

           

            AddButton(_worldButton);
            AddButton(_seedButton);
            AddButton(_difficultyButton);

            AddButton(Start);
            AddButton(RandomSeed);

            #endregion

            base.LoadContent();
        }

        #endregion

        /// <summary>
        /// Returns true as soon as any entry equals name, ignoring case under the current culture;
        /// an empty list gives false.
        /// </summary>
        private bool DupName(List<String> names, string name)
        {
            foreach (var profile in names)
            {
                if (profile.Equals(name, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        public override void HandleClick(Button button)
        {
            const string
                StartText = "Start",
                Cancel = "Cancel";

            // Keyboard input and the gameplay screen both need a PlayerIndex, so a click with no
            // controlling player does nothing.
            if (!ControllingPlayer.HasValue) return;

            var player = ControllingPlayer.Value;

            #region Handle Button menu selection

            string name = button.Text;

            // A MultiTextButton's Text holds the changing value, so these buttons are matched by
            // their fixed Title instead.
            if (button is MultiTextButton)
            {
                name = ((MultiTextButton) button).Title;
            }

            switch (name)
            {
                case DifficultyTitle:

                    var difficultyMenu = new DifficultyMenu();
                    // When the submenu closes, the button shows whatever PlayerOptions.Mode holds
                    // at that moment.
                    difficultyMenu.OnClose += (o, e) => _difficultyButton.Text = PlayerOptions.Mode;

                    AddScreen(difficultyMenu, false);

                    break;

                case WorldTitle:

                    // The current name is the default text, and the entered text goes to
                    // SetWorldName.
                    KeyboardHelper.GetKeyboardInput(

                        ScreenManager, player, "World Name", "Enter a World name", _worldName, SetWorldName);

                    break;

                case SeedTitle:

                    KeyboardHelper.GetKeyboardInput(

                        ScreenManager, player, "SeedNumber", "Enter a World seed", _seedText, SetWorldSeed);

                    break;

                case RandomSeed:
                    // The number, its text and the button are updated together so that StartGame
                    // uses the same seed the player sees.
                    _seedNum = (uint)new Random().Next(1, SeedMax);
                    _seedText = _seedNum.ToString(CultureInfo.InvariantCulture);
                    _seedButton.Text = _seedText;
                    break;

                case StartText:

                    StartGame(player);
                    break;

                case Cancel:
                    break;
            }

            #endregion
        }

        #region MenuLogic

        void StartGame(PlayerIndex plIndex)
        {
            GlobalHelpers.worldName = _worldName;

            GlobalHelpers.WorldSeed = _seedNum;
            // Seeding GlobalRandom from the world seed makes the same seed give the same random
            // sequence.
            GlobalHelpers.GlobalRandom = new Random((int)_seedNum);
            GlobalHelpers.placedBot = false;
            bool trialMode = GlobalHelpers.IsXboxTrial;
            // In trial mode the play timer starts from a fixed time of 4:15:00 on day one instead
            // of StartTime.
            GlobalHelpers.GamePlayTimeTemp = (trialMode) ? new DateTime(1, 1, 1, 4, 15, 0) : GlobalHelpers.StartTime;

            var gameplayScreen = new GameplayScreen(ScreenManager, plIndex, true);

            LoadingScreen.LoadNew(gameplayScreen);
        }

        void LayoutWorldName()
        {
            _worldButton.Text = _worldName;
            // The text width changes with the name, so the button is centred again on its current
            // row.
            _worldButton.Position = new Vector2(CenterHorizontal(_worldButton), _worldButton.Position.Y);
        }

        void SetWorldName(string worldNameText)
        {
            // Empty input, for example a cancelled keyboard, keeps the current name.
            if (string.IsNullOrEmpty(worldNameText)) return;

            // When EnableEnhancement accepts the text, the text is used up and the world name
            // stays as it was.
            if (Equipinator2000.EnableEnhancement(worldNameText)) return;

            // The names are read again so the duplicate check also sees worlds saved after the
            // menu opened.
            _names = StorageContainerIO.GetDirectoryNamesOnStartup();

            // An empty result after AlphaNumeric with limit Maxworldlength is rejected with a
            // message, and the name is not changed.
            string formatted = worldNameText.AlphaNumeric(Maxworldlength);
            if (string.IsNullOrEmpty(formatted))
            {
                DisplayOk("Invalid Name", "Invalid world name", TitleYPos);
                return;
            }

            if (_names.HasDuplicate(formatted))
            {
                DisplayOk("World exists", String.Format("{0} already exists", formatted), TitleYPos);
                return;
            }

            _worldName = formatted;

            LayoutWorldName();
        }

        void SetWorldSeed(string seedText)
        {
            if (string.IsNullOrEmpty(seedText)) return;
            uint val;

            // Numeric text is used as is and may be 0 or above SeedMax. Other text is hashed: each
            // character code is multiplied by 8 to the power of its position, and the sum is taken
            // mod 99999. For example, "ab" gives 97*1 + 98*8 = 881. In the default unchecked
            // context the multiplier wraps to zero from the twelfth character on.
            if (!UInt32.TryParse(seedText, out val))
            {
                val = 0;
                uint multiplier = 1;
                for (int i = 0; i < seedText.Length; i++)
                {
                    char c = seedText[i];
                    val += c * multiplier;
                    multiplier *= 8;
                }
                val = (uint)(val % 99999);
            }

            _seedNum = val;
            _seedText = _seedNum.ToString(CultureInfo.InvariantCulture);
            _seedButton.Text = _seedText;

        }

        #endregion
    }
}
