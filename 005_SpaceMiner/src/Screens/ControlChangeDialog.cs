/*
 * A dialog for rebinding keys. LoadContent lays out two columns of headings and one-character key
 * boxes. Each box is labelled with a display name that is also its key into _actionChanges, and
 * its starting key comes from ActionMap.Map. Clicking Save writes every key box back into
 * ActionMap.Map, saves the map and closes the dialog. Each Add helper moves the shared y position
 * down past what it placed, so the order of calls sets the vertical layout.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpaceMiner.Screens;
using Prilerel;
using Prilerel.Primitive;
using Prilerel.Screens;
using Prilerel.Screens.Menu;

namespace SpaceMiner.Screens
{
    public class ControlChangeDialog : BaseDialog
    {
        private const string Save = "Save";
        private const string Inventory = "Inventory";
        private const string Flashlight = "Flashlight";
        private const string MoveForward = "Move Forward";
        private const string MoveBackward = "Move Backward";
        private const string StrafeLeft = "Strafe Left";
        private const string StrafeRight = "Strafe Right";
        private const string Jetpack = "Jetpack";
        private const string GravUp = "Shift Up";
        private const string GravDown = "Shift Down";
        private const string GravLeft = "Shift Left";
        private const string GravRight = "Shift Right";
        private const string Binoculars = "Binoculars";
        private const string DropItem = "Drop Item";
        private const string Jump = "Jump";

        #region Props
        protected float Gap { get; set; }
        #endregion Props
        #region Fields
        /// <summary>
        /// Maps each key box label to its action. SaveControls and AddTextbox look labels up here,
        /// so a box whose label is missing would throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, GameActions> _actionChanges = new Dictionary<string, GameActions> {
			{ Inventory, GameActions.Inventory },
			{ Flashlight, GameActions.Flashlight },
			{ MoveForward, GameActions.MoveForward },
			{ MoveBackward, GameActions.MoveBackward },
			{ StrafeLeft, GameActions.MoveLeft },
			{ StrafeRight, GameActions.MoveRight },
			{ Jetpack, GameActions.AscendJetPack },
			{ GravUp, GameActions.GravityUp },
			{ GravDown, GameActions.GravityDown },
			{ GravLeft, GameActions.GravityLeft },
			{ GravRight, GameActions.GravityRight },
			{ DropItem, GameActions.DropItem },
			{ Jump, GameActions.JumpUp },
		};
        #endregion Fields
        public ControlChangeDialog()
            : base("Controls")
        {
            SetWidth(600);
            SetHeight(540);
        }

        public override void LoadContent()
        {
            // Base content loads first. Gap is then set from the current Scale (10 at Scale 1, 15
            // at 1.5) before any layout uses it.
            base.LoadContent();
            //Initilize stuff
            Gap = 10 * GameScreen.Scale;
            //Do logic
            #region Do logic
            float x = InnerBounds.X + 180 * GameScreen.Scale;
            // The left column is centred 180 scaled units into the inner bounds and starts one Gap
            // below their top.
            float y = InnerBounds.Y + Gap;
            AddText(x, ref y, "Movement");
            AddTextbox(x, ref y, MoveForward);
            AddTextbox(x, ref y, MoveBackward);
            AddTextbox(x, ref y, StrafeLeft);
            AddTextbox(x, ref y, StrafeRight);
            // Two extra Gaps separate the movement group from the gravity group.
            y += Gap * 2;
            AddText(x, ref y, "Gravity Boots");
            AddTextbox(x, ref y, GravUp);
            AddTextbox(x, ref y, GravDown);
            AddTextbox(x, ref y, GravLeft);
            AddTextbox(x, ref y, GravRight);
            //Now for the second half
            x = InnerBounds.X + (int)(420 * GameScreen.Scale);
            // The right column restarts at the top, 420 scaled units in, so its heading lines up
            // with the left one.
            y = InnerBounds.Y + Gap;
            AddText(x, ref y, "Miscellaneous");
            AddTextbox(x, ref y, Inventory);
            AddTextbox(x, ref y, Flashlight);
            AddTextbox(x, ref y, Jetpack);
            AddTextbox(x, ref y, DropItem);
            AddTextbox(x, ref y, Jump);
            var button = new Button(Font, Save);
            // Places the button in the bottom-right corner of the inner bounds, inset by Gap on
            // both sides.
            button.Position = new Vector2(InnerBounds.Right - button.Width - Gap, InnerBounds.Bottom - button.Height - Gap);
            AddButton(button);
            #endregion Do logic
        }

        /// <summary>
        /// Handles dialog button click.
        /// </summary>
        /// <param name="button">Button that was clicked, and has focus.</param>
        public override void HandleClick(Button button)
        {
            // Only the Save button acts, and the dialog closes right after saving.
            if (button.Text == Save)
            {
                SaveControls();
                ExitScreen();
            }
        }

        private void SaveControls()
        {
            foreach (var entry in MenuEntries)
            {
                var keyBox = entry as KeyTextbox;
                if (keyBox != null)
                {
                    // Only KeyTextbox entries are written; headings fail the type check and are
                    // skipped.
                    ActionMap.Map[_actionChanges[keyBox.TextLeft]] = keyBox.Key;
                }
            }
            // Persists the map after every box has been written.
            ActionMap.Save();
        }

        /// <summary>
        /// Adds a KeyTextbox that corrisponds to the specified GameAction
        /// </summary>
        /// <param name="x">X coord of text box</param>
        /// <param name="y">Y coord of textbox</param>
        /// <param name="text">Name of the GameAction to represent (used for look up in dictionary)</param>
        private Textbox AddTextbox(float x, ref float y, string text)
        {
            KeyTextbox textbox = new KeyTextbox(Font);
            textbox.TextFilter = Textbox.Filter.AlphaNum;
            textbox.TextLeft = text;
            textbox.Position = new Vector2(x, y);
            // Starts from the current binding, so unchanged boxes save their existing key.
            textbox.Key = ActionMap.Map[_actionChanges[text]];
            textbox.MaxLength = 1;
            // Advances y by the scaled height, truncated to an integer, plus Gap: a 30-high box at
            // Scale 1 with Gap 10 moves y by 40.
            y += (int)(textbox.Height * GameScreen.Scale) + Gap;
            MenuEntries.Add(textbox);
            return textbox;
        }

        private void AddText(float x, ref float y, string value)
        {
            var text = new Text(Font, value) { IsEnabled = false };
            // Centres the heading on x by moving it left by half its scaled width.
            text.Position = new Vector2(x - (text.Width / 2 * GameScreen.Scale), y);
            MenuEntries.Add(text);
            y += (int)(text.Height * GameScreen.Scale) + Gap;
        }
    }
}
