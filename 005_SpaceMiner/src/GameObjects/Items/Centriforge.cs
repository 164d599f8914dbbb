/*
 * A powered placeable item that opens a CraftingScreen when a player triggers an X interaction
 * with it.
 */
using Microsoft.Xna.Framework;
using Prilerel.Primitive;
using ZalbeTo;
using SpaceMiner.Screens;

namespace SpaceMiner.GameObjects.Items
{
    public class Centriforge : PowerSink, IInteractive
    {
        public override BaseModel Model
        {
            get { return BaseModel.GetModel("CENTRIFORGE"); }
        }

        public Centriforge()
            : base("Centriforge 4D Fabricator", VoxelType.CENTRIFORGE, 2000)
        {
            Scale = 0.5f;
        }

        protected override BaseItem Clone()
        {
            return new Centriforge();
        }

        public void PlayerInteract(Player player, bool interact)
        {
            // Only an actual interaction opens the screen.
            if (!interact)
                return;
            // The crafting screen gets the processing power that the world reports at this item's
            // X/Z position.
            SpaceMiner.GameWorld.AddScreen(new CraftingScreen(player, GameWorld.GetProcessingPower(new Vector2(Position.X, Position.Z)), false));
        }

        public bool IsInteractType(InteractionType type)
        {
            return type == InteractionType.XInteract;
        }
    }
}
