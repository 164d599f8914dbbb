/*
 * Lists every supported resolution as a radio button in one group and preselects the entry that
 * matches the stored option. Set writes the chosen text into the OptionsIO object and then tells
 * the player to save the options and restart.
 */
using Microsoft.Xna.Framework;
using Prilerel;
using Prilerel.Screens;
using Prilerel.Screens.Menu;
using SpaceMiner.IO;
using static SpaceMiner.MainMenu;

namespace SpaceMiner
{
    public class ResolutionDialog : CenterButtonDialog
    {
        #region Private Members

        private const string
            Save = "Set";

        private readonly OptionsIO _options;

        private readonly ButtonGroup _resolutionGroup = new ButtonGroup();

        #endregion

        public ResolutionDialog(OptionsIO options)
            : base("Screen")
        {
            YPosition = TitleYPos;

            _options = options;
        }

        public override void LoadContent()
        {
            // If no resolution matches the stored one, the entry at MenuEntries index 1 stays
            // selected.
            int index = 1;

            foreach (var resolution in ResolutionHelper.SupportedResolutions)
            {
                var menu = new RadioButton(Font, resolution);
                menu.Load(Content);
                menu.Group = _resolutionGroup;

                if (_options.Resolution == resolution)
                {
                    // Count is read before Add, so it equals the index the new entry is about to
                    // get.
                    index = MenuEntries.Count;
                }

                MenuEntries.Add(menu);
            }

            _resolutionGroup.Select(MenuEntries[index] as RadioButton);

            AddButton(Save);

            base.LoadContent();
        }


        public override void HandleClick(Button button)
        {
            if (button.Text == Save)
            {
                var selectedOption = _resolutionGroup.SelectedItem;
                // With nothing selected the stored resolution is left unchanged, but the message
                // still appears.
                if (selectedOption != null)
                {
                    _options.Resolution = selectedOption.Text;
                }

                AddScreen(MessageBox.CreateOk("You must save options for these changes to take effect.\n\n" +
                                              "Video changes required a game restart.", TitleYPos), true);
            }
        }
    }
}
