/*
 * Dialog that shows the player's stored options as checkboxes, sliders and a resolution button,
 * and writes them back when Save is pressed. LoadContent builds the controls from the shared
 * OptionsIO instance. UpdateOptions later reads them back by matching each control's Text against
 * the same label constants, so those labels must stay unique. Saving applies the audio settings,
 * passes the options to any running game world, persists them and closes the dialog. The
 * resolution button opens a ResolutionDialog on the same options object, and UpdateDialog
 * refreshes the button's label so changes made there show up.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;

using SpaceMiner.IO;

using Prilerel;
using Prilerel.Audio;
using Prilerel.Network;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner
{
    public class UserOptions : BaseDialog
    {
        private const string InvertY = "Invert Y";
        private const string ShowTutorials = "Show Tutorials";
        private const string Music = "Music";
        private const string Effects = "Effects";
        private const string Save = "Save";
        private const string Sensitivity = "Sensitivity";
        private const string Brightness = "Brightness";
        private const string ModelStyle = "Use Avatars";
        private const string PeacefulMode = "Peaceful Mode";
        private const int Gap = 4;
        private const string SaveSuccess = "Game settings saved";
        private const string SaveFailure = "Failed to save game settings";
        private readonly OptionsIO _options;
       

        private Button _resolutionButton;

        public UserOptions() : base("USER OPTIONS")
        {
            SetWidth(400f);
            SetHeight(420f);
            _options = OptionsIO.Options;
            // Without a running game world the dialog uses the title screen's vertical position;
            // otherwise -1 is used.
            YPosition = GameWorld.GAMEWORLD == null ? TitleYPos : -1;
        }

        public override void LoadContent()
        {
            AddDisplayButton("A", "a-select");
            AddDisplayButton("B", "b-back");
            base.LoadContent();

            // leftX, y and maxWidth are shared cursors: each AddCheckBox call moves y down, tracks
            // the widest checkbox and may wrap to a new column.
            var leftX = InnerBounds.X;
            var y = InnerBounds.Y;
            var maxWidth = 0f;
            bool isPaused = false;

            var leftColumn1 = AddCheckBox(InvertY, ref leftX, ref y, ref maxWidth, _options.InvertY);
            var leftColumn2 = AddCheckBox(ShowTutorials, ref leftX, ref y, ref maxWidth, _options.ShowTutorials);
            var leftColumn3 = AddCheckBox(PeacefulMode, ref leftX, ref y, ref maxWidth, _options.PeacefulMode);


            // Disable our ability to change Peaceful Mode if we're not the host.
            if(PrilerelNetworkHandler.NetworkHandler.IsNetworkGame && !PrilerelNetworkHandler.NetworkHandler.IsHost)
            {
                leftColumn3.IsEnabled = false;
            }
            else
            {
                leftColumn3.IsEnabled = true;
            }
                

            // height collects what sits below the right column's two rows (the third checkbox and
            // the resolution button), so that the sliders start below the taller left column.
            var height = leftColumn3.Height;
            // "LeftColumn4"
            var leftColumn4 = isPaused
                ? AddCheckBox(ModelStyle, ref leftX, ref y, ref maxWidth, _options.UseAvatars)
                : null;
            height += isPaused ? leftColumn4.Height : 0;

            _resolutionButton = AddButton(new Button(Font, string.Empty));
            _resolutionButton.Position = new Vector2(CenterHorizontal(_resolutionButton), y);
            SetResolutionText();
            height += _resolutionButton.Height;

            // The right column starts past the widest left checkbox plus a 10-unit margin scaled
            // by Scale, back at the top of the inner area.
            leftX += maxWidth + 10 * Scale;
            y = InnerBounds.Y;
            maxWidth = 0;
            var rightColumn1 = AddCheckBox(Music, ref leftX, ref y, ref maxWidth, _options.PlayMusic);

            var rightColumn2 = AddCheckBox(Effects, ref leftX, ref y, ref maxWidth, _options.PlaySounds);
            y += height;

            MenuEntry.Link(true, leftColumn1, rightColumn1);
            MenuEntry.Link(true, leftColumn2, rightColumn2);
            MenuEntry.Link(true, leftColumn4);
            
            // Sliders span the inner width less a 20-unit scaled margin, are centered, and are
            // separated by Gap and then 10 scaled units.
            var width = InnerBounds.Width - 20 * Scale;
            y += Gap * Scale;
            AddSlider(Sensitivity, width, _options.Sensitivity, ref y);
            y += 10 * Scale;
            AddSlider(Brightness, width, _options.Brightness, ref y);
            
            var save = AddButton(Save);
            // Save is pinned 9 scaled units above the dialog's inner bottom, wherever the sliders
            // ended.
            y = (int)(InnerBounds.Bottom - save.Height - 9f * Scale);
            save.Position = new Vector2(CenterHorizontal(save), y);
        }
        
        /// <summary>
        /// Returns early until LoadContent has created the button. It decodes the stored resolution
        /// with ResolutionHelper.Set and shows either a full-screen label or the width and height.
        /// </summary>
        private void SetResolutionText()
        {
            if (_resolutionButton == null)
                return;

            var width = 0;
            var height = 0;
            var isFullscreen = false;
            ResolutionHelper.Set(_options.Resolution, ref width, ref height, ref isFullscreen);
            if(isFullscreen)
                _resolutionButton.Text = "Full Screen";
            else                
                _resolutionButton.Text = string.Format("{0} x {1}", width, height);
        }

        protected override void UpdateDialog()
        {
            SetResolutionText();
        }

        /// <summary>
        /// Places a checkbox at the cursor, loads and registers it, then moves y past it plus Gap.
        /// Once y reaches the inner bottom, the cursor wraps to the top of a new column, shifted
        /// right by the widest width plus Gap.
        /// </summary>
        private Checkbox AddCheckBox(string text, ref float x, ref float y, ref float maxWidth, bool check)
        {
            var checkbox = new Checkbox(Font, text)
                           {Selected = check, Position = new Vector2(x, y)};
            checkbox.Load(Content);
            MenuEntries.Add(checkbox);
            maxWidth = Math.Max(maxWidth, checkbox.Width);
            y += checkbox.Height + Gap;
            if (y >= InnerBounds.Bottom)
            {
                y = InnerBounds.Y;
                x += maxWidth + Gap;
                maxWidth = 0;
            }

            return checkbox;
        }

        /// <summary>
        /// Creates a 0 to 100 slider centered at y, with arrow buttons whose Selected handlers call
        /// SlideLeft and SlideRight. The left arrow sits its own scaled width left of the slider
        /// and the right arrow just past its width, both 10 scaled units lower. Only the slider is
        /// added to MenuEntries here.
        /// </summary>
        private void AddSlider(string text, float width, int value, ref float y)
        {
            var slider = new Slider(Font, text, 0, 100) { MaxWidth = width, Value = value };
            slider.Position = new Vector2(CenterHorizontal(slider), y);
            var left = MouseButton.LoadButton(this, Content, "MenuTextures", "arrow-left");
            left.Selected = slider.SlideLeft;
            left.Position = slider.Position - new Vector2(left.Width, -10f) * Scale;
            var right = MouseButton.LoadButton(this, Content, "MenuTextures", "arrow-right");
            right.Selected = slider.SlideRight;
            right.Position = slider.Position + new Vector2(width, 10f * Scale);

            y += slider.Height;
            MenuEntries.Add(slider);
        }

        /// <summary>
        /// Save is matched by its label, while the resolution button is matched by reference
        /// because its text changes.
        /// </summary>
        public override void HandleClick(Button button)
        {
            if (button.Text == Save)
            {
                OnSave();
                return;
            }

            if (button == _resolutionButton)
            {
                AddScreen(new ResolutionDialog(_options), false);
            }
        }

        /// <summary>
        /// Both the default and the current audio flags are set, so the choice takes effect now and
        /// stays the default. The message box shows success or failure, and the dialog closes
        /// either way.
        /// </summary>
        private void OnSave()
        {
            UpdateOptions();
            AudioManager.DefaultPlaySound = _options.PlaySounds;
            AudioManager.DefaultPlayMusic = _options.PlayMusic;
            AudioManager.PlayMusic = _options.PlayMusic;
            AudioManager.PlaySounds = _options.PlaySounds;
            var world = GameWorld.GAMEWORLD;
            if (world != null)
                world.SetOptions(_options);

            var message = _options.Save() ? SaveSuccess : SaveFailure;
            Display(MessageBox.CreateOk(message, YPosition));
            ExitScreen();
        }

        /// <summary>
        /// Copies control states into the options object, truncating slider values to int; a label
        /// with no matching control yields false or 0.
        /// </summary>
        private void UpdateOptions()
        {
            _options.InvertY = Checked(InvertY);
            _options.ShowTutorials = Checked(ShowTutorials);
            _options.PlayMusic = Checked(Music);
            _options.PlaySounds = Checked(Effects);
            _options.Brightness = (int)SliderValue(Brightness);
            _options.Sensitivity = (int)SliderValue(Sensitivity);
            _options.UseAvatars = Checked(ModelStyle);
            _options.PeacefulMode = Checked(PeacefulMode);
            
            // As the host, tell the other players about the current setting.
            if (PrilerelNetworkHandler.NetworkHandler.IsNetworkGame && PrilerelNetworkHandler.NetworkHandler.IsHost)
            {
                var update = Networking.NetMessages.UpdateGameSettings.PackMessage(_options.PeacefulMode);
                update.Gamer_From = PrilerelNetworkHandler.NetworkHandler.Host;
                update.Broadcast = true;
                PrilerelNetworkHandler.NetworkHandler.SendMessageR(update);
            }
        }
    

        /// <summary>
        /// Finds the first entry whose Text equals the label; a missing entry or one that is not a
        /// Checkbox reads as unchecked.
        /// </summary>
        private bool Checked(string text)
        {
            var checkbox = MenuEntries.FirstOrDefault(x => x.Text == text) as Checkbox;
            return checkbox != null && checkbox.Selected;
        }

        /// <summary>
        /// Uses the same lookup for sliders; a missing or mismatched entry reads as 0.
        /// </summary>
        private float SliderValue(string text)
        {
            var slider = MenuEntries.FirstOrDefault(x => x.Text == text) as Slider;
            if (slider == null)
                return 0f;
            return slider.Value;
        }
    }
}
