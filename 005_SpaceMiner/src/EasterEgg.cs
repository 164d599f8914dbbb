/*
 * Static entry point over one shared WinInputEasterEggHandler; eggs registered with AddInputEgg
 * stay in it for the program's lifetime and are checked on every HandleInput call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Prilerel;

namespace SpaceMiner
{
    public static class EasterEgg
    {
        private static readonly InputEasterEggHandler InputEggs = new WinInputEasterEggHandler();

        public static void AddInputEgg(InputEasterEgg egg)
        {
            InputEggs.Add(egg);
        }

        public static void HandleInput(InputState input, PlayerIndex playerIndex)
        {
            InputEggs.HandleInput(input, playerIndex);
        }
    }
}
