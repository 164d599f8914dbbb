/*
 * Keyboard egg checker: each new key press made with shift held is passed to every registered
 * egg's Check, and presses without shift reach no egg.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Prilerel;

namespace SpaceMiner
{
    public class WinInputEasterEggHandler : InputEasterEggHandler
    {
        public override void HandleInput(InputState input, PlayerIndex playerIndex)
        {
            Keys key;
            bool shift;
            if(input.IsNewKeyPress(playerIndex, out shift, out key))
            {
                if (shift)
                {
                    foreach (var egg in Eggs)
                    {
                        egg.Check(key);
                    }
                }
            }
        }
    }
}
