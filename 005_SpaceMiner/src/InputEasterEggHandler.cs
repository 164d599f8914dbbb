/*
 * Base for input-driven egg checkers. It holds the registered eggs in a list that subclasses walk
 * in HandleInput, and each subclass decides which input reaches them.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Prilerel;

namespace SpaceMiner
{
    public abstract class InputEasterEggHandler
    {
        protected readonly List<InputEasterEgg> Eggs = new List<InputEasterEgg>();

        public abstract void HandleInput(InputState input, PlayerIndex playerIndex);

        public void Add(InputEasterEgg egg)
        {
            Eggs.Add(egg);
        }
    }
}
