/*
 * Holds one interaction: a key action, a gamepad button, a callback taking player index and game
 * time, and a press flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Prilerel;

namespace SpaceMiner.GameObjects
{
    public class InteractiveInfo
    {
        public GameActions KeyAction { get; set; }

        public Buttons Button { get; set; }

        public System.Action<PlayerIndex, GameTime> InteractiveAction { get; set; }

        public bool IsPressInteraction { get; set; }
    }
}
