/*
 * Declares two dialog screens derived from DaisyDialog that only pass a fixed title to the base
 * constructor and add no behaviour of their own.
 */
using Microsoft.Xna.Framework;
using SpaceMiner.GameObjects;
using Microsoft.Xna.Framework.Graphics;

namespace SpaceMiner
{
    public class AskDaisyScreenInventory : DaisyDialog
    {
        private const string Inventory = "Inventory";

        public AskDaisyScreenInventory() : base("Ask Daisy - Inventory")
        {
        }
    }

    public class AskDaisyScreenCentriforge : DaisyDialog
    {
        private const string Centriforge = "Centriforge";

        public AskDaisyScreenCentriforge()
            : base("Ask Daisy - Centriforge")
        {
        }
    }
}
