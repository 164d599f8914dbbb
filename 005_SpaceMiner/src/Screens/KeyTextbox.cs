/*
 * A one-key textbox used to show and capture a key binding as text. Special keys are caught in
 * HandleInput by checking each entry of _keyCheck for a new press. Typed characters arrive through
 * the input buffer in HandleKeyInput and are cast to Keys. Setting Key rewrites the displayed name
 * and marks the cursor rectangle to be rebuilt in DrawText.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Prilerel;
using Prilerel.Screens.Menu;
using Prilerel.Screens;

namespace SpaceMiner.Screens
{
    public class KeyTextbox : Textbox
    {
        private Keys _key;
        private Rectangle _cursor;
        private bool _recalcCursor = true;

        /// <summary>
        /// Display names for keys that have no plain character, and also the set of keys
        /// HandleInput checks for presses.
        /// </summary>
        private Dictionary<Keys, string> _keyCheck = new Dictionary<Keys, string>()
        {
            { Keys.LeftShift, "L Shift"},
            { Keys.RightShift, "R Shift"},
            { Keys.LeftAlt, "L Alt"},
            { Keys.RightAlt, "R Alt"},
            { Keys.LeftControl, "L Control"},
            { Keys.RightControl, "R Control"},
            { Keys.Tab, "Tab"},
            { Keys.Left, "Left"},
            { Keys.Right, "Right"},
            { Keys.Back, "Backspace"},
            { Keys.Delete, "Delete"},
            { Keys.Up, "Up"},
            { Keys.Down, "Down"},
            { Keys.OemOpenBrackets, "["},
            { Keys.OemCloseBrackets, "]"},
            { Keys.OemComma, ","},
            { Keys.OemPeriod, "."},
            { Keys.OemSemicolon, ";"},
            { Keys.OemQuotes, "'"},
            { Keys.OemQuestion, "?"},
            { Keys.OemMinus, "-"},
            { Keys.Space, "Space"},
            { Keys.OemPlus, "="},
            { Keys.F1, "F1"},
            { Keys.F2, "F2"},
            { Keys.F3, "F3"},
            { Keys.F4, "F4"},
            { Keys.F5, "F5"},
            { Keys.F6, "F6"},
            { Keys.F7, "F7"},
            { Keys.F8, "F8"},
            { Keys.F9, "F9"},
            { Keys.F10, "F10"},
            { Keys.F11, "F11"},
            { Keys.F12, "F12"},
            { Keys.CapsLock, "Caps"},
            { Keys.OemTilde, "~"}
        };

        public KeyTextbox(SpriteFont font) : base(font, 116f)
        {
            MaxLength = 1;
            TextFilter = Filter.All;
        }

        public Keys Key
        {
            get { return _key; }
            set
            {
                _key = value;

                // Keys missing from the table show their enum name upper-cased, e.g. Keys.A shows
                // "A".
                if (_keyCheck.ContainsKey(value))
                    SetText(_keyCheck[value]);
                else
                    SetText(value.ToString().ToUpper());
            }
        }

        protected override bool HandleInput(InputState input, PlayerIndex playerIndex)
        {
            foreach (var key in _keyCheck.Keys)
            {
                // The first key in the dictionary with a new press wins, and the remaining keys
                // are not checked that frame.
                if (input.IsNewKeyPress(key, playerIndex))
                {
                    Key = key;
                    return true;
                }
            }
            return false;
        }

        private void SetText(string text)
        {
            // The name is placed between two spaces, e.g. "Tab" becomes " Tab ".
            TextData.Set("  ");
            TextData.Insert(1, text);
            _recalcCursor = true;
        }

        private void SetText(char letter)
        {
            TextData.Set("  ");
            TextData.Insert(1, letter);
            _recalcCursor = true;
        }

        protected override bool HandleKeyInput()
        {
            int len = Input.Buffer.Length;

            if (len > 0)
            {
                // Only the last buffered character counts; the buffer is cleared afterwards, so
                // earlier characters are dropped.
                char newKey = Input.Buffer[len - 1];

                if (FilterKey(newKey))
                {
                    char key = Char.ToUpper(newKey);
                    // For letters and digits the upper-case character code equals the Keys value,
                    // e.g. 'A' is 65, which is Keys.A.
                    Key = (Keys)key;
                }

                Input.Buffer.Clear();
            }
            
            // Returns true even when the buffer was empty.
            return true;
        }

        protected override void DrawText(SpriteBatch spriteBatch, Color textColor, float transitionAlpha)
        {
            if (HasInputFocus && CursorOn)
            {
                if (_recalcCursor)
                {
                    // Rebuilt only after the text changes; the highlight is as wide as the whole
                    // padded name and 4 pixels shorter than the box.
                    _cursor = new Rectangle((int)(Position.X + 2), (int)(Position.Y + CursorPosition.Y), (int)Font.MeasureString(TextData).X, (int)(Height - 4));
                    _recalcCursor = false;
                }

                // The highlight is drawn at 40% of the text colour's opacity.
                spriteBatch.Draw(PrilerelResources.Blank, _cursor, null, MenuEntry.Scale, textColor * transitionAlpha * 0.4f);
            }

            spriteBatch.DrawString(Font, TextData, Position + new Vector2(2, 2), MenuEntry.Scale, textColor * transitionAlpha);
        }
    }
}
