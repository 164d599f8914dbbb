/*
 * Base for consumable items that are used by a fresh secondary press: the subclass's Activate
 * supplies the effect, then one unit of the stack is spent.
 */
using System.Diagnostics.Contracts;
using SpaceMiner.GameObjects.Items;
using SpaceMiner.Statistics;
using Prilerel;
using Microsoft.Xna.Framework;
using Prilerel.Audio;

namespace SpaceMiner.GameObjects {
    public abstract class ActivateGeneralItem : GeneralItem {
        protected ActivateGeneralItem(string name)
            : base(name) {
            HotbarItem = true;
        }
        public ActivateGeneralItem() { }
        public override bool Activate(Player player, GameTime gameTime, float deltaTime, bool isPrimary, PressState pressState, out bool remove) {
            remove = false;
            // A primary use, or any press state other than JustBeenPressed, leaves the item
            // untouched and returns false.
            if (isPrimary || pressState != PressState.JustBeenPressed)
                return false;

            Activate(Owner);
            // The decrement happens first, so a stack of 1 drops to 0 and is flagged for removal.
            remove = (--Amount) == 0;
            return true;
        }
        protected abstract void Activate(Player player);
    }
}
