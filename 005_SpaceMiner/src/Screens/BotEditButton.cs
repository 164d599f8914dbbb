/*
 * A button on the bot-editing screen. It holds a position, label, action, links to its neighbours
 * and state flags set by the caller. The static Load must run before any button is built, because
 * the constructor looks up its texture in the shared dictionaries to size Bounds. Draw picks a
 * texture by action and state: a running PressedDelay wins over selection, then the selected
 * state, then passive selection drawn in gray. Repeat buttons instead use four fixed textures
 * chosen by isOn and isSelected. Actions other than AddChar, ItemType, Macro and SetRepeat draw
 * nothing here.
 */
using SpaceMiner;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Prilerel.Screens;
using GlobalHelpers = Prilerel.GlobalHelpers;
using System.Collections.Generic;

namespace SpaceMiner.Screens
{
    public class BotEditButton
    {
        #region Containers/Enums

        public enum BotMenuActions { AddChar, SetRepeat, ChangeName, Save, Cancel, Macro, ItemType, BackSpace }

        #endregion

        #region Initialization

        #region Fields

        // Contains information about this button's image and input
        private Vector2 _position;
        /// <summary>
        /// Returned by CanSelect. A false value marks a slot the cursor should not stop on.
        /// </summary>
        private bool _available;
        private string _text;

        // Image resources for this button
        public static Texture2D _repeatTexOnSelected;
        public static Texture2D _repeatTexOffSelected;
        public static Texture2D _repeatTexOnUnselected;
        public static Texture2D _repeatTexOffUnselected;

        // Button neighbor references
        public BotEditButton leftButton;
        public BotEditButton rightButton;
        public BotEditButton upButton;
        public BotEditButton downButton;

        // Button state vars
        public bool isSelected;
        public bool isOn;
        /// <summary>
        /// Gives a gray-tinted selected look, but only for AddChar and Macro buttons. ItemType
        /// buttons ignore it.
        /// </summary>
        public bool passiveSelected;

        // Pressed timer
        public float PressedDelay;

        // For buttons that affect the bot stack
        public BotMenuActions buttonAction;


#endregion

        #region Methods

        // Load method
        // Loads button textures
        public static void Load(ContentManager contentManager)
        {
            // 17 single-character keys and 8 macro keys, 25 in all. Each needs Unselected,
            // Selected and Pressed textures under BotScreen.
            string[] names = {   "m", "a", "b", "l", "r", "f", "u", "d", "z", "1","2","3","4","5","6","7","8",
                                 "Macro_A","Macro_B","Macro_C","Macro_D","Macro_E","Macro_F","Macro_G","Macro_H"
                             };
            foreach (string name in names)
            {
                // Any exception skips the rest of that name. If a later load fails, earlier
                // dictionaries keep the key and later ones don't, and drawing that state then
                // throws KeyNotFoundException. Calling Load a second time makes each Add throw on
                // the duplicate key, so the dictionaries stay as they were.
                try
                {
                    _charButtonTex.Add(name, contentManager.Load<Texture2D>("BotScreen\\" + name + "_Unselected"));
                    _charButtonSelectedTex.Add(name, contentManager.Load<Texture2D>("BotScreen\\" + name + "_Selected"));
                    _charButtonPressedTex.Add(name, contentManager.Load<Texture2D>("BotScreen\\" + name + "_Pressed"));
                }
                catch
                {
                    continue;
                }
            }

            // These loads sit outside the try, so a missing repeat texture throws out of Load.
            _repeatTexOnSelected = contentManager.Load<Texture2D>("BotScreen\\Repeat_Button_On_Selected");
            _repeatTexOffSelected = contentManager.Load<Texture2D>("BotScreen\\Repeat_Button_Off_Selected");
            _repeatTexOnUnselected = contentManager.Load<Texture2D>("BotScreen\\Repeat_Button_On_Unselected");
            _repeatTexOffUnselected = contentManager.Load<Texture2D>("BotScreen\\Repeat_Button_Off_Unselected");
        }

        #endregion Methods

        #endregion Initialization

        #region Update and Draw

        /// <summary>
        /// Read once when the button is built, before the constructor body runs. A later change to
        /// GameScale does not move or resize this button.
        /// </summary>
        private float _scale = GlobalHelpers.GameScale;
        private readonly SpriteFont _font = GameFonts.SmallFont;
        private readonly SpriteFont _alienFont = NorriRaFonts.AlienFontBmp;
        public Rectangle Bounds { get; private set; }
        #region Methods

        // Button constructor
        public BotEditButton(Vector2 position, string let, bool avail, BotMenuActions action)
        {
            // Stored in scaled pixels. Example: (100, 50) at scale 1.5 becomes (150, 75).
            _position = position * _scale;
            _text = let;
            _available = avail;
            buttonAction = action;

            // Macro buttons are keyed by "Macro_" plus the label, so "A" becomes "Macro_A". Every
            // other action, SetRepeat included, needs its label to exist in _charButtonTex, or
            // this throws.
            string key = action == BotMenuActions.Macro ? "Macro_" + let : let;
            Texture2D tex = _charButtonTex[key];
            // The hit area is the unselected texture scaled. Example: a 64×64 texture at 1.5 gives
            // a 96×96 rectangle.
            Bounds = new Rectangle((int)_position.X, (int)_position.Y, (int)(tex.Width * _scale), (int)(tex.Height * _scale));
        }

        // Check whether we intersect a given position
        public bool Contains(Vector2 position)
        {
            // The float coordinates are cut to int before the test.
            return Bounds.Contains(new Point((int)position.X, (int)position.Y));
        }

        // Check whether we can be selected (ie, is this a "real" button)
        public bool CanSelect()
        {
            return _available;
        }

        // Get our contents
        public string Choose()
        {
            return _text;
        }

        #region Drawing

        // Draw us
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Draw a character button
            if (buttonAction == BotMenuActions.AddChar)
            {
                // A pending press is shown even while the button is selected.
                if (PressedDelay > 0)
                {
                    PressedDelay -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    spriteBatch.Draw(_charButtonPressedTex[_text], _position, _scale, Color.White);
                }
                else if (isSelected)
                {
                    spriteBatch.Draw(_charButtonSelectedTex[_text], _position, _scale, Color.White);
                }
                else if (passiveSelected)
                {
                    // Passive selection reuses the selected texture with a gray tint.
                    spriteBatch.Draw(_charButtonSelectedTex[_text], _position, _scale, Color.Gray);
                }
                else
                {
                    spriteBatch.Draw(_charButtonTex[_text], _position, _scale, Color.White);
                }
            }
            // ItemType Button
            if (buttonAction == BotMenuActions.ItemType)
            {
                if (PressedDelay > 0)
                {
                    PressedDelay -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    spriteBatch.Draw(_charButtonPressedTex[_text], _position, _scale, Color.White);
                }
                else if (isSelected)
                {
                    spriteBatch.Draw(_charButtonSelectedTex[_text], _position, _scale, Color.White);
                }
                else
                {
                    spriteBatch.Draw(_charButtonTex[_text], _position, _scale, Color.White);
                }
            }
            // Draw a macro button
            if (buttonAction == BotMenuActions.Macro)
            {
                if (PressedDelay > 0)
                {
                    PressedDelay -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    spriteBatch.Draw(_charButtonPressedTex["Macro_" + _text], _position, _scale, Color.White);
                }
                else if (isSelected)
                {
                    spriteBatch.Draw(_charButtonSelectedTex["Macro_" + _text], _position, _scale, Color.White);
                }
                else if (passiveSelected)
                {
                    spriteBatch.Draw(_charButtonSelectedTex["Macro_" + _text], _position, _scale, Color.Gray);
                }
                else
                {
                    spriteBatch.Draw(_charButtonTex["Macro_" + _text], _position, _scale, Color.White);
                }
            }
            // Draw a repeat button
            if (buttonAction == BotMenuActions.SetRepeat)
            {
                // Repeat buttons ignore PressedDelay and passiveSelected.
                if (isOn)
                {
                    if (isSelected)
                    {
                        spriteBatch.Draw(_repeatTexOnSelected, _position, _scale, Color.White);
                    }
                    else
                    {
                        spriteBatch.Draw(_repeatTexOnUnselected, _position, _scale, Color.White);
                    }
                }
                else
                {
                    if (isSelected)
                    {
                        spriteBatch.Draw(_repeatTexOffSelected, _position, _scale, Color.White);
                    }
                    else
                    {
                        spriteBatch.Draw(_repeatTexOffUnselected, _position, _scale, Color.White);
                    }
                }
            }
        }
        #endregion Drawing
        #endregion Methods

        #endregion Update and Draw
        # region Containers

        // xnb textures
        public static Dictionary<string, Texture2D> _charButtonTex = new Dictionary<string, Texture2D>();
        public static Dictionary<string, Texture2D> _charButtonSelectedTex = new Dictionary<string, Texture2D>();
        public static Dictionary<string, Texture2D> _charButtonPressedTex = new Dictionary<string, Texture2D>();
        
        #endregion Containers
    }
}
