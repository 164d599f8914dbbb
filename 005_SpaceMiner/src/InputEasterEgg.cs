/*
 * Matches a fixed sequence of keys or gamepad buttons entered in order and calls the subclass's
 * Award once the whole sequence has matched. Both Check overloads advance one shared position
 * counter, so key and button progress share it. Any mismatch sends the sequence back to its start.
 */
namespace SpaceMiner
{
    #region

    using Microsoft.Xna.Framework.Input;

    #endregion

    public abstract class InputEasterEgg
    {
        /// <summary>
        /// When true, the counter returns to zero after a match so the sequence can fire again;
        /// otherwise it stays at the end and further input is ignored.
        /// </summary>
        private readonly bool _reset;

        private readonly Keys[] _keys;

        private readonly Buttons[] _buttons;

        private int _index;

        protected InputEasterEgg(bool reset, Keys[] keys, Buttons[] buttons)
        {
            _reset = reset;
            _keys = keys;
            _buttons = buttons;
        }

        public void Check(Keys key)
        {
            // This also returns at once for an empty sequence, so an egg built with no buttons
            // never reacts to gamepad input.
            if (_index >= _keys.Length)
                return;

            if (_keys[_index] == key)
            {
                if (++_index == _keys.Length)
                {
                    Award();
                    if (_reset)
                        _index = 0;
                }
            }
            else
            {
                // The wrong key is not retried as the first element; for the sequence P, R the
                // input P, P, R goes 1, then 0, then stays 0, and never awards.
                _index = 0;
            }
        }

        public void Check(Buttons button)
        {
            if (_index >= _buttons.Length)
                return;

            if (_buttons[_index] == button)
            {
                if (++_index == _buttons.Length)
                {
                    Award();
                    if (_reset)
                        _index = 0;
                }
            }
            else
            {
                _index = 0;
            }
        }

        public abstract void Award();
    }
}
